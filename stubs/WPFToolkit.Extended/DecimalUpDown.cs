// Stands in for the DecimalUpDown of WPFToolkit.Extended: a small working replacement written
// for this project.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Microsoft.Windows.Controls {
    /// <summary>
    /// A text box for a decimal Value, with buttons that raise or lower it by 1.
    /// </summary>
    public class DecimalUpDown : UserControl {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(decimal?), typeof(DecimalUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((DecimalUpDown)d).ShowValue()));

        private readonly TextBox m_textBox = new TextBox();
        // Set while the user types, so that the text is not rewritten under the cursor.
        private bool m_bTyping;

        public DecimalUpDown() {
            RepeatButton btnUp = new RepeatButton { Content = "▲", FontSize = 7, Padding = new Thickness(2, 0, 2, 0) };
            RepeatButton btnDown = new RepeatButton { Content = "▼", FontSize = 7, Padding = new Thickness(2, 0, 2, 0) };
            btnUp.Click += (s, e) => Value = (Value ?? 0m) + 1m;
            btnDown.Click += (s, e) => Value = (Value ?? 0m) - 1m;

            m_textBox.VerticalContentAlignment = VerticalAlignment.Center;
            m_textBox.TextChanged += TextBox_TextChanged;
            // Text that is no number is replaced by the Value when the box is left.
            m_textBox.LostFocus += (s, e) => ShowValue();

            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            Grid.SetRowSpan(m_textBox, 2);
            Grid.SetColumn(btnUp, 1);
            Grid.SetColumn(btnDown, 1);
            Grid.SetRow(btnDown, 1);
            grid.Children.Add(m_textBox);
            grid.Children.Add(btnUp);
            grid.Children.Add(btnDown);
            Content = grid;
        }

        public decimal? Value {
            get { return (decimal?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private void ShowValue() {
            if (!m_bTyping) {
                m_textBox.Text = Value.HasValue ? Value.Value.ToString(CultureInfo.CurrentCulture) : "";
            }
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e) {
            decimal value;
            if (decimal.TryParse(m_textBox.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out value)) {
                m_bTyping = true;
                Value = value;
                m_bTyping = false;
            }
        }
    }
}
