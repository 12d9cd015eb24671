/*
 * Draws a planning grid into a WPF element: a column of member names on the left and, to its
 * right, one column per day starting from the first of the selected month. The grid has weekend
 * shading, day numbers, week numbers on Mondays, lines at month boundaries and a dot on today.
 * Each resize refills the member list and stores the new size, then calls InvalidateVisual so that
 * WPF calls OnRender, which draws one month through DrawMonth. DrawMonth gets its column count and
 * column width from GetNoOfDaysInMonth and GetDayWidth, and both of these depend on the day counts
 * from the calendar object. The constructor builds the brushes and pens through CreateGdiObjects
 * before it attaches the resize handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Raumplaner2
{
    /// <summary>
    /// Keeps no state: its constructor takes a string and a day object and ignores both.
    /// </summary>
    public class User2
    {
        public User2(string s, MyFramRendererDay f) 
        {
        }
    }

    /// <summary>
    /// Paints the whole grid itself in OnRender and hosts no child controls. It holds the member
    /// names, the last size it was given and the drawing resources.
    /// </summary>
    class MyFramRenderer : FrameworkElement
    {
        #region Data
        /// <summary>
        /// The last size reported by SizeChanged. It stays 0 by 0 until the first resize, and
        /// DrawMonth treats that as nothing to draw.
        /// </summary>
        Size _size;
        /// <summary>
        /// Holds one string per row. The name loop casts each entry to string, so adding any other
        /// type here would throw InvalidCastException during drawing.
        /// </summary>
        ArrayList m_alMember = new ArrayList();
        public const int g_iUserRowHeight = 17;
        /// <summary>
        /// A 130 by 17 template at the origin. Its width is the left margin of the day columns and
        /// its height is the height of every row. It can use g_iUserWidth before that constant is
        /// declared because the value is a compile-time constant.
        /// </summary>
        private Rect g_rcUserInfo = new Rect(0, 0, g_iUserWidth, g_iUserRowHeight);            // user info at left
        public const int g_iUserWidth = 130;
        private const int c_iMaxDaysInMonth = 31;
        private const int g_iDayStartPos = 24;                // start of day infos
        private const int g_iDayTimeAdvance = 20;               // no of mins until Notore is shown
        private const int g_iDayLeftOffset = 50;               // offset for day start line
        private const double g_dMinPerDay = 24 * 60;                  // dito for mins -> due percent
        List<MemberEventAndWhat> m_MemberEventAndWhat = new List<MemberEventAndWhat>();
        /// <summary>
        /// Supplies the week numbers on Mondays and the per-month day counts, which set both the
        /// number of day columns and their width.
        /// </summary>
        public CalendarOwn m_calendar = new CalendarOwn();


        /// <summary>
        /// Every brush and pen starts as null and gets its value in CreateGdiObjects.
        /// </summary>
        private SolidColorBrush m_brBlack = null;
        private SolidColorBrush m_brSunday = null;
        private SolidColorBrush m_brSaturday = null;
        private SolidColorBrush m_brWeekend = null;
        private SolidColorBrush m_brWhite = null;
        private SolidColorBrush m_brGray = null;
        private SolidColorBrush m_brLightGray = null;
        private SolidColorBrush m_brWeek = null;
        private SolidColorBrush m_brNow = null;
        private SolidColorBrush m_brSelected = null;
        private SolidColorBrush m_brActual = null;
        private SolidColorBrush m_brBackground = null;
        private SolidColorBrush m_brPink = null;

        private Pen m_penBlue = null;
        private Pen m_penBlueThick = null;
        private Pen m_penGrey = null;
        private Pen m_penYellow = null;
        #endregion

        public MyFramRenderer()
        {
            // The brushes and pens are created before the SizeChanged handler is attached, so they
            // exist before any resize can trigger a render.
            CreateGdiObjects();
            SizeChanged += new SizeChangedEventHandler((o, e) =>
            {
                // Clearing the list before adding keeps it at exactly four rows, however many
                // times the element is resized.
                m_alMember.Clear();
                m_alMember.Add("Jonas");
                m_alMember.Add("Petra");
                m_alMember.Add("Lena");
                m_alMember.Add("Markus");
                _size = e.NewSize;
                // The size has to be stored before InvalidateVisual, because the next render takes
                // all of its geometry from _size.
                this.InvalidateVisual();
            });
        }
        protected override void OnRender(DrawingContext drawingContext)
        {
            // Shows exactly one month, starting on the first of the current month.
            DrawMonth(drawingContext,1, DateTime.Now);
        }
        private void DrawMonth(DrawingContext drawingContext, int iMonthToDisplay, DateTime dtDateSelected)
        {
            base.OnRender(drawingContext);

            Rect rcToDraw = new Rect(new Point(0, 0), _size);
            // Before the first SizeChanged the width is 0, so nothing is drawn.
            if (rcToDraw.Width == 0)
                return;
            
            DateTime dtThisMonth = new DateTime(dtDateSelected.Year, dtDateSelected.Month, 1, 0, 0, 0);

            // Only sets the length of the horizontal row lines further down; the day columns use
            // GetDayWidth instead.
            double dBlockWidth = (rcToDraw.Width - g_rcUserInfo.Width) / 7;

            // backgrounds for name entry
            int iToDraw = (m_alMember.Count + 1) * (int)g_rcUserInfo.Height;
            // With four members and a row height of 17, iToDraw is 85 (the member rows plus the
            // header), iUsersToDc is 68 (the member rows only) and iBackgroundSizeY is 102 (the
            // bottom y of the grid).
            int iUsersToDc = (m_alMember.Count) * (int)g_rcUserInfo.Height;
            int iBackgroundSizeY = (m_alMember.Count + 2) * (int)g_rcUserInfo.Height;
            // For 6 or 12 months this flag suppresses the vertical day lines, day numbers and week
            // numbers. OnRender passes 1, so the flag is false in that case.
            bool bQuater = iMonthToDisplay == 6 || iMonthToDisplay == 12;

            // background for names
            int iUserMonth = dtThisMonth.Month;

            // Background of the name column, from y = 17 down to 102 when there are four members.
            drawingContext.DrawRectangle(m_brLightGray, null, new Rect(rcToDraw.X, g_rcUserInfo.Height + rcToDraw.Y,
                                                                        g_rcUserInfo.Width, iToDraw));
            
            // A header band one row high across the full width, from y = 17 to 34, behind the day
            // numbers.
            drawingContext.DrawRectangle(m_brLightGray, null, new Rect(rcToDraw.X, g_rcUserInfo.Height + rcToDraw.Y,
                                                                        rcToDraw.Width, g_rcUserInfo.Height));    //header Fläche darüber

            // The strip covers iMonthToDisplay months from the first of the selected month, e.g.
            // January and February 2024 give 31 + 29 = 60 columns, the same count the column width
            // is divided by.
            int iNoOfDays = GetNoOfDaysInMonth(dtDateSelected, iMonthToDisplay);
            DateTime dtDay = dtThisMonth;

            // The first day column starts at x = 130 on the top row. For example, a 1000-wide
            // element showing 31 days gives columns (1000 - 130 - 5) / 31 ≈ 27.9 wide.
            Rect rcUser = new Rect(new Point(g_rcUserInfo.Right + rcToDraw.X, g_rcUserInfo.Top + rcToDraw.Y),
                                    new Size(GetDayWidth(dtDateSelected, iMonthToDisplay, rcToDraw), g_rcUserInfo.Height));
            
            for (int iDay=1;iDay<=iNoOfDays;iDay++)
            {  DayOfWeek dayOfWeek = dtDay.DayOfWeek;
                if (dayOfWeek == DayOfWeek.Saturday)
                {
                    // Day bodies start two rows down, at y = 34, and cover the member rows. Taking
                    // 1 off the width leaves a 1-pixel gap between columns, and Math.Max stops the
                    // width from going negative, which Rect would reject.
                    drawingContext.DrawRectangle(m_brLightGray, null, new Rect(rcUser.Left, 2*g_rcUserInfo.Height + rcToDraw.Y, Math.Max(rcUser.Width-1, 0), iUsersToDc));
                }
                else if (dayOfWeek == DayOfWeek.Sunday)
                {
                    drawingContext.DrawRectangle(m_brSunday, null, new Rect(rcUser.Left, 2 * g_rcUserInfo.Height + rcToDraw.Y, Math.Max(rcUser.Width - 1, 0), iUsersToDc));
                }
                else
                {
                    drawingContext.DrawRectangle(m_brWhite, null,new Rect(rcUser.Left, 2 * g_rcUserInfo.Height + rcToDraw.Y, Math.Max(rcUser.Width - 1, 0), iUsersToDc));
                }
                // draw vertical grey lines between days
                if (!bQuater)
                {
                    // The end point uses the absolute y iBackgroundSizeY, which is the bottom of
                    // the member rows.
                    drawingContext.DrawLine(m_penGrey, new Point(rcUser.Left, g_rcUserInfo.Height + rcToDraw.Y),
                                       new Point(rcUser.Left, iBackgroundSizeY));
                }
                                
                // A Monday shows its week number on the top row instead of its day number, next to
                // a radius-12 circle centred at y = 7. Every other day prints its day of the month
                // in the header band at y = 20.
                if (dtDay.DayOfWeek == DayOfWeek.Monday)
                {
                    if (!bQuater)
                    {
                        int iWeek = m_calendar.WhichWeekIsIt(dtDay);
                        drawingContext.DrawEllipse(m_brLightGray, null, new Point(rcUser.Left + 12, g_rcUserInfo.Height + rcToDraw.Y - 10), 12, 12);
                        FormattedText eText = new FormattedText(iWeek.ToString(), System.Globalization.CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                                                                                       new Typeface("Verdana"), 10, Brushes.Blue);
                        drawingContext.DrawText(eText, new Point(rcUser.Left + rcUser.Width / 2 + 1, 0));
                    }
                }
                else if (!bQuater)
                {
                    FormattedText eText = new FormattedText(dtDay.Day.ToString(), System.Globalization.CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                                                 new Typeface("Verdana"), 10, Brushes.Blue);
                    drawingContext.DrawText(eText, new Point(rcUser.Left + rcUser.Width / 2 + 1, g_rcUserInfo.Height +3 +rcToDraw.Y));
                }
                // iUserMonth starts as the first month shown, so this branch runs only when the
                // loop crosses into a following month. A thick line then marks the left edge of
                // that month's first day.
                if (dtDay.Month != iUserMonth)              // draw month line
                {
                    drawingContext.DrawLine(m_penBlueThick, new Point(rcUser.Left, g_rcUserInfo.Height + rcToDraw.Y),
                                 new Point(rcUser.Left, iBackgroundSizeY));
                    iUserMonth = dtDay.Month;
                }
                // mark today
                if (dtDay.Year == DateTime.Now.Year)
                {
                    // Checking both Year and DayOfYear matches only today's date; the dot is
                    // centred in the top row at y = 8.5 with a radius of 5.
                    if (dtDay.DayOfYear == DateTime.Now.DayOfYear)
                    {
                        // markierung zeichnen
                        drawingContext.DrawEllipse(m_brPink, null, new Point(rcUser.X+rcUser.Width/2, rcUser.Height / 2 + rcToDraw.Y), 5,5);
                    }
                }

                // The rectangle and the date move forward together, so column n always shows day n
                // of the strip.
                rcUser.Offset(rcUser.Width, 0);
                dtDay += new TimeSpan(1, 0, 0, 0);
                
            }
            
            // Row lines start at y = 30 and step by one row height. dBlockWidth * 7 + 130 equals
            // the full width, e.g. (870 / 7) * 7 + 130 = 1000.
            for (int i= (int)rcToDraw.Y +30;i< rcToDraw.Height +(int)( 2*g_rcUserInfo.Height);i+= g_iUserRowHeight)
                drawingContext.DrawLine(m_penGrey, new Point(rcToDraw.X, i),
                   new Point(rcToDraw.X + dBlockWidth * 7 + g_rcUserInfo.Width, i));
            // draw user names
            m_MemberEventAndWhat.Clear();
            Rect rcUserInTable = g_rcUserInfo;
            // Starts one pixel above the header row, at y = 16. Each name first steps down one
            // row, so the first name is drawn at y = 33 and the second at y = 50.
            rcUserInTable.Offset(0, g_rcUserInfo.Height-1);
           
            foreach (string sUserName in m_alMember)
            {
                // An empty name is skipped without stepping down, so the next name takes its row.
                if (sUserName.Length > 0)
                {
                    rcUserInTable.Offset(rcToDraw.X, g_rcUserInfo.Height);
                    FormattedText eText = new FormattedText(sUserName, System.Globalization.CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                                                             new Typeface("Verdana"), 10, Brushes.Blue);
                    drawingContext.DrawText(eText, rcUserInTable.TopLeft);
                }
            }
        }
        /// <summary>
        /// Draws fixed sample output scaled to the current size: text near the top right, a
        /// rectangle over the top-left quarter, a centred ellipse spanning half the width and
        /// height, centred text, and colour bars across the bottom 50 pixels.
        /// </summary>
        private void Test(DrawingContext drawingContext) {
            base.OnRender(drawingContext);


            
            FormattedText eText = new FormattedText("Hello Jonas", System.Globalization.CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                                                                                    new Typeface("Verdana"), 24, Brushes.Blue);
            drawingContext.DrawText(eText, new Point(_size.Width - 150, 3));


           
            drawingContext.DrawRectangle(Brushes.Blue, new Pen(Brushes.Red, 2),
                               new Rect(1, 1, _size.Width / 2, _size.Height / 2));

            drawingContext.DrawEllipse(Brushes.Green, new Pen(Brushes.Yellow, 2),
                                       new Point(_size.Width / 2, _size.Height / 2),
                                             _size.Width / 4, _size.Height / 4);

            FormattedText formattedText = new FormattedText(
                "Foobar",
                System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface("Courier new"),
                21,
                Brushes.Red);

            drawingContext.DrawText(formattedText,
                new Point(_size.Width / 2, _size.Height / 2));
            
            Color[] cColors = { Colors.Red, Colors.Orange, Colors.Yellow, Colors.Green,
               Colors.Blue, Colors.Indigo, Colors.Violet};

            // Each of the seven bars is one seventh of the render width, and the loop moves the
            // rectangle right by that amount after each colour.
            Rect rectangle = new Rect(0, (this.RenderSize.Height - 50), (this.RenderSize.Width / cColors.Length), 50);

            foreach (Color c in cColors)
            {
                System.Windows.Media.SolidColorBrush myBrush = new System.Windows.Media.SolidColorBrush();

                myBrush.Color = c;


                drawingContext.DrawRectangle(myBrush, null, rectangle);

                rectangle.X = rectangle.X + (this.RenderSize.Width / cColors.Length);
            }

        }
        // Day info
        private double GetDayWidth(DateTime dtDateSelected, int iMonthToDisplay, Rect rcToDraw)
        {
            // Leaves 5 pixels free at the right edge. An element narrower than 135 gives a
            // negative width, and the Size built from it in DrawMonth throws an ArgumentException.
            return (rcToDraw.Width - g_rcUserInfo.Width - 5) / GetNoOfDaysInMonth(dtDateSelected, iMonthToDisplay);
        }

        public int GetNoOfDaysInMonth(DateTime dtDateSelected, int iMonthToDisplay)
        {
            int iNoOfDays = 0;
            DateTime dtThisMonth = new DateTime(dtDateSelected.Year, dtDateSelected.Month, 1, 0, 0, 0);
            // Walks forward month by month from the first of the selected month. Each step adds
            // that month's day count and moves the date forward by that many days, so it lands on
            // the next first. For example, December 2023 over 2 months gives 31 + 31 = 62. A month
            // count of 0 or less returns 0.
            for (int iMonth = 0; iMonth < iMonthToDisplay; iMonth++)
            {
                int iUserDays = m_calendar.GetDaysinMonth(dtThisMonth.Year, dtThisMonth.Month);
                dtThisMonth += new TimeSpan(iUserDays, 0, 0, 0);
                iNoOfDays += iUserDays;
            }
            return iNoOfDays;
        }
        /// <summary>
        /// The null checks mean a repeated call keeps the existing objects. m_brActual is the same
        /// instance as m_brBlack, and the pens reuse brushes created above, so each brush must be
        /// set before the pen that takes it.
        /// </summary>
        private void CreateGdiObjects()
        {
            if (m_brBlack == null)
                m_brBlack = new SolidColorBrush(System.Windows.Media.Colors.DarkBlue);
            if (m_brSaturday == null)
                m_brSaturday = new SolidColorBrush(System.Windows.Media.Colors.LightSteelBlue);
            if (m_brSunday == null)
                m_brSunday = new SolidColorBrush(System.Windows.Media.Colors.LightBlue);
            if (m_brWeekend == null)
                m_brWeekend = new SolidColorBrush(System.Windows.Media.Colors.DarkGoldenrod);
            if (m_brPink == null)
                m_brPink = new SolidColorBrush(System.Windows.Media.Colors.DarkOrange);
            if (m_brWhite == null)
                m_brWhite = new SolidColorBrush(System.Windows.Media.Colors.White);
            if (m_brLightGray == null)
                m_brLightGray = new SolidColorBrush(System.Windows.Media.Colors.Wheat);
            if (m_brGray == null)
                m_brGray = new SolidColorBrush(System.Windows.Media.Colors.Gray);
            if (m_brWeek == null)
                m_brWeek = new SolidColorBrush(System.Windows.Media.Colors.Tomato);
            if (m_brBackground == null)
                m_brBackground = new SolidColorBrush(System.Windows.Media.Colors.Wheat);
            if (m_brNow == null)
                m_brNow = new SolidColorBrush(System.Windows.Media.Colors.LightGreen);
            if (m_brSelected == null)
                m_brSelected = new SolidColorBrush(System.Windows.Media.Colors.Blue);
            if (m_brActual == null)
                m_brActual = m_brBlack;
            if (m_penBlue == null)
                m_penBlue = new Pen(m_brSunday, 1);
            if (m_penBlueThick == null)
                m_penBlueThick = new Pen(m_brSunday, 2);
            if (m_penYellow == null)
                m_penYellow = new Pen(m_brWeek, 2);
            if (m_penGrey == null)
                m_penGrey = new Pen(m_brNow, 1);

        }

    }
}
