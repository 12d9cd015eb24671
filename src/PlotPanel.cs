/*
 * Custom panel that paints a fixed red Verdana caption at (5, 10) behind its children and places
 * every child at the same point.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace Raumplaner2 {
    public class PlotPanel : Panel {
        public PlotPanel() {
        }

        protected override void OnRender(DrawingContext dc) {
            base.OnRender(dc);
            //======================================================

            // Create the initial formatted text string.
            FormattedText formattedText = new FormattedText(
                                        "Hi Prinorex, my PlotPanel",
                                        System.Globalization.CultureInfo.CurrentUICulture,
                                        FlowDirection.LeftToRight,
                                        new Typeface("Verdana"),
                                        20,
                                        Brushes.Red);

            dc.DrawText(formattedText, new Point(5, 10));

        }

        /// <summary>
        /// Each child is measured with the whole available size, but only the last child's desired
        /// size is returned. For example, children of 100x20 and then 40x80 give 40x80; with no
        /// children the panel asks for 0x0.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize) {
            //================================================
            Size sizeChild = new Size();
            foreach (UIElement child in this.InternalChildren) {
                child.Measure(availableSize);
                sizeChild = child.DesiredSize;
            }

            return sizeChild;

        }

        protected override Size ArrangeOverride(Size finalSize) {
            //=========================================
            foreach (UIElement child in this.InternalChildren) {
                // Every child is placed at (50, 50) with its desired size, so several children
                // overlap; the panel claims the full final size.
                double xPos = 50;
                double yPos = 50;
                child.Arrange(new Rect(new Point(xPos, yPos), child.DesiredSize));
            }
            return finalSize;
        }
    } // class PlotPanel
} // namespace Raumplaner2
