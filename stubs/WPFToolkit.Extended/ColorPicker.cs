// Stands in for the ColorPicker of WPFToolkit.Extended: a small working replacement written
// for this project.
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Microsoft.Windows.Controls {
    /// <summary>
    /// Lets the user pick SelectedColor from a drop-down list of the named Colors, each shown
    /// with a swatch. SelectedColorChanged is raised on every change of SelectedColor, also when
    /// it is set in code.
    /// </summary>
    public class ColorPicker : UserControl {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            "SelectedColor", typeof(Color), typeof(ColorPicker),
            new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((ColorPicker)d).OnSelectedColorChanged((Color)e.OldValue, (Color)e.NewValue)));

        public static readonly RoutedEvent SelectedColorChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectedColorChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<Color>), typeof(ColorPicker));

        private readonly ComboBox m_comboBox = new ComboBox();
        // List entry for a SelectedColor that is no named colour; it is put at the top.
        private ColorItem m_customItem;

        public ColorPicker() {
            foreach (PropertyInfo property in typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static)) {
                m_comboBox.Items.Add(new ColorItem(property.Name, (Color)property.GetValue(null)));
            }

            FrameworkElementFactory swatch = new FrameworkElementFactory(typeof(Border));
            swatch.SetValue(WidthProperty, 16.0);
            swatch.SetValue(HeightProperty, 12.0);
            swatch.SetValue(MarginProperty, new Thickness(0, 0, 4, 0));
            swatch.SetValue(Border.BorderBrushProperty, Brushes.Gray);
            swatch.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            swatch.SetBinding(Border.BackgroundProperty, new Binding("Brush"));
            FrameworkElementFactory name = new FrameworkElementFactory(typeof(TextBlock));
            name.SetBinding(TextBlock.TextProperty, new Binding("Name"));
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            panel.AppendChild(swatch);
            panel.AppendChild(name);
            m_comboBox.ItemTemplate = new DataTemplate { VisualTree = panel };

            m_comboBox.SelectionChanged += ComboBox_SelectionChanged;
            Content = m_comboBox;
            ShowColor(SelectedColor);
        }

        public Color SelectedColor {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<Color> SelectedColorChanged {
            add { AddHandler(SelectedColorChangedEvent, value); }
            remove { RemoveHandler(SelectedColorChangedEvent, value); }
        }

        private void OnSelectedColorChanged(Color oldColor, Color newColor) {
            ShowColor(newColor);
            RaiseEvent(new RoutedPropertyChangedEventArgs<Color>(oldColor, newColor, SelectedColorChangedEvent));
        }

        /// <summary>
        /// Selects the list entry of the colour, adding the custom entry when no named colour
        /// matches.
        /// </summary>
        private void ShowColor(Color color) {
            foreach (object item in m_comboBox.Items) {
                if (((ColorItem)item).Color == color) {
                    m_comboBox.SelectedItem = item;
                    return;
                }
            }
            if (m_customItem != null) {
                m_comboBox.Items.Remove(m_customItem);
            }
            m_customItem = new ColorItem(color.ToString(), color);
            m_comboBox.Items.Insert(0, m_customItem);
            m_comboBox.SelectedItem = m_customItem;
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Picking the entry of the current colour changes nothing, so no event is raised.
            ColorItem item = m_comboBox.SelectedItem as ColorItem;
            if (item != null) {
                SelectedColor = item.Color;
            }
        }
    }

    /// <summary>One entry of the ColorPicker list.</summary>
    internal sealed class ColorItem {
        public ColorItem(string name, Color color) {
            Name = name;
            Color = color;
            Brush = new SolidColorBrush(color);
            Brush.Freeze();
        }

        public string Name { get; private set; }
        public Color Color { get; private set; }
        public SolidColorBrush Brush { get; private set; }
    }
}
