/*
 * Builds a user control whose drop-down list and WPF grid are filled with fixed entries in the
 * constructor; each grid row is a User whose mfe property holds a new MyFramRendererDay. The same
 * file holds a Windows Forms grid column and cell pair that draws a numeric value as a filled bar
 * bitmap. The column carries the fill colour and maximum, and the cell reads the colour from its
 * owning column when it draws. A template selector that hands every item to the base class
 * completes the file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;


namespace Raumplaner2
{
    /// <summary>
    /// Interaction logic for listmtcontrol1.xaml
    /// </summary>
    public partial class ListMTControl1 : UserControl
    {
        public ListMTControl1()
        {
            this.InitializeComponent();
            // Items appear in the order they are added, duplicates included; the "5" entry appears
            // six times.
            dd.Items.Add("11111111111111111111");
            dd.Items.Add("22222222222222");
            dd.Items.Add("34");
            dd.Items.Add("44");
            dd.Items.Add("5");
            dd.Items.Add("5");
            dd.Items.Add("5");
            dd.Items.Add("5");
            dd.Items.Add("5");
            dd.Items.Add("5");

            // Several rows share Id 3; nothing in this control requires the Ids to be distinct.
            var list = new List<User>
                {
                    new User { Id = 1, Name = "John Doe", Birthday = new DateTime(1971, 7, 23), mfe = new MyFramRendererDay() },
                    new User { Id = 2, Name = "Jane Doe", Birthday = new DateTime(1974, 1, 17), mfe = new MyFramRendererDay() },
                    new User { Id = 3, Name = "Sammy Doe", Birthday = new DateTime(1991, 9, 2), mfe = new MyFramRendererDay() },
                    new User { Id = 3, Name = "Tom", Birthday = new DateTime(1991, 9, 2), mfe = new MyFramRendererDay() },
                    new User { Id = 3, Name = "Anna", Birthday = new DateTime(1991, 9, 2), mfe = new MyFramRendererDay() },
                    new User { Id = 3, Name = "Ben", Birthday = new DateTime(1991, 9, 2), mfe = new MyFramRendererDay() },
                    new User { Id = 3, Name = "Lisa", Birthday = new DateTime(1991, 9, 2), mfe = new MyFramRendererDay() }
                };

            // The grid binds to the list as it stands; a plain List gives no change notifications,
            // so items added to it later do not show until ItemsSource is set again.
            dgUsers.ItemsSource = list;
        }

        private void dd_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }

    /// <summary>
    /// Row type for the grid; mfe carries a whole WPF element per row, so each row holds its own
    /// MyFramRendererDay instance.
    /// </summary>
    public class User
    {
        #region Public Properties
        public int Id { get; set; }
        public string Name { get; set; }
        public DateTime Birthday { get; set; }
        public System.Windows.FrameworkElement mfe { get; set; }
        #endregion
    }

    internal class CustomGridColumn : System.Windows.Forms.DataGridViewColumn
    {
        #region Private fields
        private System.Windows.Forms.DataGridViewCell _cellTemplate;
        #endregion
        #region Overridden Properties
        /// <summary>
        /// Returns whatever template was set, or null if none has been set.
        /// </summary>
        public override System.Windows.Forms.DataGridViewCell CellTemplate
        {
            get
            {
                if (_cellTemplate != null)
                    return _cellTemplate;
                
                return null;
            }
            set
            {
                _cellTemplate = value;
            }
        }
        #endregion
        #region Public Properties
        public System.Drawing.Color FillColor
        {
            get { return (_fillColor); }
            set { _fillColor = value; }
        }

        public double MaximumValue
        {
            get { return (_maximumValue); }
            set { _maximumValue = value; }
        }
        #endregion

        private System.Drawing.Color _fillColor = System.Drawing.Color.Red;
        private double _maximumValue = 100;

        /// <summary>
        /// DataGridViewColumn.Clone copies only base-class state, so the derived settings are
        /// copied by hand; without this, a cloned column would fall back to red and 100.
        /// </summary>
        public override object Clone()
        {
            CustomGridColumn c = (CustomGridColumn)base.Clone();
            c.FillColor = this.FillColor;
            c.MaximumValue = this.MaximumValue;
            return (c);
        }
    }

    /// <summary>
    /// A Windows Forms image cell that draws numeric values as a horizontal bar.
    /// </summary>
    public class ProgressCell : System.Windows.Forms.DataGridViewImageCell
    {
        public ProgressCell()
            : base()
        {
        }
        /// <summary>
        /// Sets the cell's own colour and maximum; drawing uses the cell's MaximumValue but takes
        /// the colour from the owning column.
        /// </summary>
        public ProgressCell(System.Windows.Media.Colors fillColor, double maximumValue)
        {
            FillColor = fillColor;
            MaximumValue = maximumValue;
        }

        private System.Windows.Media.Colors _fillColor;
        private double _maximumValue = 100;

        public System.Windows.Media.Colors FillColor
        {
            get { return (_fillColor); }
            set { _fillColor = value; }
        }

        public double MaximumValue
        {
            get { return (_maximumValue); }
            set { _maximumValue = value; }
        }

        public override object Clone()
        {
            ProgressCell c = (ProgressCell)base.Clone();
            c.FillColor = this.FillColor;
            c.MaximumValue = this.MaximumValue;
            return (c);
        }

        protected override object GetFormattedValue(object value, int rowIndex, ref System.Windows.Forms.DataGridViewCellStyle cellStyle, System.ComponentModel.TypeConverter valueTypeConverter, System.ComponentModel.TypeConverter formattedValueTypeConverter, System.Windows.Forms.DataGridViewDataErrorContexts context)
        {
            // Only int, double, long and short values are drawn as a bar; float, decimal, strings
            // and null go to the base image-cell formatting.
            if (value is int || value is double || value is long || value is short)
            {
                double doubleValue = System.Convert.ToDouble(value);

                // Values above the maximum are clamped, so the bar never grows wider than the
                // cell.
                if (doubleValue > MaximumValue)
                    doubleValue = MaximumValue;

                // The bitmap is sized to the owning column's width and row's height, so the cell
                // must already belong to a grid row and column. The caller receives the bitmap and
                // this method does not dispose it.
                System.Drawing.Bitmap b = new System.Drawing.Bitmap(OwningColumn.Width, OwningRow.Height);

                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(b))
                {
                    // Bar width is the value's share of the maximum: 40 of 100 in a 200-pixel
                    // column gives 80 pixels.
                    int width = (int)((doubleValue / MaximumValue) * b.Width);

                    var r1 = new System.Drawing.Rectangle(0, 0, width, b.Height);
                    // The column's FillColor (red by default); this cell's FillColor holds no colour.
                    using (var brush = new System.Drawing.SolidBrush((OwningColumn as CustomGridColumn)?.FillColor ?? System.Drawing.Color.Red))
                        g.FillRectangle(brush, r1);
                }
                return b;
            }
            else
                return base.GetFormattedValue(value, rowIndex, ref cellStyle, valueTypeConverter, formattedValueTypeConverter, context);
        }
    }
    /// <summary>
    /// Template selector for day items; SelectTemplate returns the base class's choice for every
    /// item.
    /// </summary>
    internal class DataTemplateDay : DataTemplateSelector
    {
        public DataTemplate bigStadium { get; set; }
        public DataTemplate smallStadium { get; set; }
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            return base.SelectTemplate(item, container);
        }
    }
}
