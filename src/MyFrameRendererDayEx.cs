/*
 * Draws a row of three filled rectangles onto a WPF element, using brushes and pens built once in
 * the constructor. The constructor creates these drawing objects and hooks SizeChanged, so each
 * resize stores the new size and requests another OnRender pass. OnRender passes the drawing
 * context to Test and swallows any exception thrown while drawing, so a failure leaves the frame
 * as far as it got instead of ending the program. DayGetXPosFromTime is a separate helper that
 * maps a time of day onto a horizontal offset.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Raumplaner2 {

    public class MyFrameRendererDayEx : FrameworkElement {

        /// <summary>
        /// Last size reported by SizeChanged; the lambda in the constructor keeps it current.
        /// </summary>
        private Size _size;

        private System.Windows.Media.SolidColorBrush m_brBlack = null;
        private System.Windows.Media.SolidColorBrush m_brSunday = null;
        private System.Windows.Media.SolidColorBrush m_brSaturday = null;
        private System.Windows.Media.SolidColorBrush m_brWeekend = null;
        private System.Windows.Media.SolidColorBrush m_brWhite = null;
        private System.Windows.Media.SolidColorBrush m_brGray = null;
        private System.Windows.Media.SolidColorBrush m_brLightGray = null;
        private System.Windows.Media.SolidColorBrush m_brWeek = null;
        private System.Windows.Media.SolidColorBrush m_brNow = null;
        private System.Windows.Media.SolidColorBrush m_brSelected = null;
        private System.Windows.Media.SolidColorBrush m_brActual = null;
        private System.Windows.Media.SolidColorBrush m_brBackground = null;
        private System.Windows.Media.SolidColorBrush m_brPink = null;


        /// <summary>
        /// Pens are built from the brushes above and share those brush instances, e.g. m_penBlue
        /// and m_penBlueThick both draw with m_brSunday.
        /// </summary>
        private System.Windows.Media.Pen m_penBlue = null;
        private System.Windows.Media.Pen m_penBlueThick = null;
        private System.Windows.Media.Pen m_penGrey = null;
        private System.Windows.Media.Pen m_penYellow = null;


        public MyFrameRendererDayEx() {
            try {
                CreateGdiObjects();
                SizeChanged += (o, e) => {
                    _size = e.NewSize;
                    InvalidateVisual();
                };
            } catch (Exception) {
                // Any failure in CreateGdiObjects or the subscription is ignored; a brush left
                // null then fills nothing, since DrawRectangle accepts a null brush.
                ;
            }
        }

        /// <summary>
        /// Override: Rendering on Screen (WPF:  OnRender versus WinForms: OnPaint)
        /// </summary>
        /// <param name="drawingContext"></param>
        protected override void OnRender(DrawingContext drawingContext) {
            base.OnRender(drawingContext);
            System.DateTime dtNow = System.DateTime.Now;
            try {
                Test(drawingContext);

            } catch (Exception) {
                ;
            }

        }

        /// <summary>
        /// Test=====================================================
        /// </summary>
        private void Test(DrawingContext drawingContext) {
            // Three 50 by 20 rectangles along the top edge, each moved 60 pixels right: they start
            // at x = 0, 60 and 120, leaving a 10 pixel gap between them.
            Rect test = new Rect(new Point(0, 0), new Size(50, 20));
            drawingContext.DrawRectangle(m_brPink, null, test);
            test.Offset(60,0);
            drawingContext.DrawRectangle(m_brSunday, null, test);
            test.Offset(60, 0);
            drawingContext.DrawRectangle(m_brWeek, null, test);



        }



        /// <summary>
        /// Initialize GdiObjects
        /// </summary>
        private void CreateGdiObjects() {
            // Each field is created only while it is still null, so a second call keeps the
            // existing instances instead of replacing them.
            if (m_brBlack == null) m_brBlack = new SolidColorBrush(Colors.DarkBlue);
            if (m_brSaturday == null) m_brSaturday = new SolidColorBrush(Colors.LightSteelBlue);
            if (m_brSunday == null) m_brSunday = new SolidColorBrush(Colors.LightBlue);
            if (m_brWeekend == null) m_brWeekend = new SolidColorBrush(Colors.DarkGoldenrod);
            if (m_brPink == null) m_brPink = new SolidColorBrush(Colors.DarkOrange);
            if (m_brWhite == null) m_brWhite = new SolidColorBrush(Colors.White);
            if (m_brLightGray == null) m_brLightGray = new SolidColorBrush(Colors.Wheat);
            if (m_brGray == null) m_brGray = new SolidColorBrush(Colors.Gray);
            if (m_brWeek == null) m_brWeek = new SolidColorBrush(Colors.Tomato);
            if (m_brBackground == null) m_brBackground = new SolidColorBrush(Colors.Wheat);
            if (m_brNow == null) m_brNow = new SolidColorBrush(Colors.LightGreen);
            if (m_brSelected == null) m_brSelected = new SolidColorBrush(Colors.Blue);

            // m_brActual refers to the same object as m_brBlack, not a copy, so a change to that
            // brush's Color shows through both fields.
            if (m_brActual == null) m_brActual = m_brBlack;



            if (m_penBlue == null) m_penBlue = new Pen(m_brSunday, 1);
            if (m_penBlueThick == null) m_penBlueThick = new Pen(m_brSunday, 2);
            if (m_penYellow == null) m_penYellow = new Pen(m_brWeek, 2);
            if (m_penGrey == null) m_penGrey = new Pen(m_brNow, 1);
        }




        /// <summary>
        /// === utititis
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="dWidth"></param>
        /// <returns></returns>
        public double DayGetXPosFromTime(System.DateTime dt, double dWidth) {
            // Seconds since midnight; the date and any fraction of a second are ignored, so the
            // value runs from 0 to 86399.
            long lSeconds = dt.Hour * 3600 + dt.Minute * 60 + dt.Second;
            long lTotalLength = 1440 * 60; // in seconds
            // Fraction of the 86400-second day scaled to dWidth, e.g. 12:00:00 gives 43200 / 86400
            // = 0.5, which is 720 for a width of 1440; 23:59:59 stays just under dWidth.
            return (double)lSeconds / (double)lTotalLength * dWidth;
        }

    } // class MyFrameRendererDayEx
} // namespace Raumplaner2
