/*
 * Draws a week calendar directly in OnRender: a header and a coloured column for each day from
 * Monday to Sunday, an hour scale on the left, and appointment blocks read from the database. The
 * week is the one holding m_dtFromDate. The hour range comes from the local settings, and all
 * positions are derived from the size stored on each SizeChanged. Show sets the date and the
 * therapist and room filters and then forces a redraw. A click picks a day, redraws it
 * highlighted, and enables a button on m_weekWindow. A one-minute timer repaints the control so
 * the today marker and the dimming of past appointments stay current. m_db_connectDB and
 * m_weekWindow are public fields that must be set before the control renders or is clicked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Globalization;

namespace Raumplaner2
{
    public partial class MyFramRendererWeek : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Filter value meaning no restriction; it must match the string the caller passes to Show
        /// exactly.
        /// </summary>
        private string g_sAll = "*** Alle ***";

        public int g_iUserRowHeight = 17;
        /// <summary>
        /// Width of the user area left of the time column; all day columns are shifted right by it.
        /// </summary>
        public int g_iUserWidth = 130;
        private int m_iFromHour = 8;
        private int m_iToHour = 18;
        private DateTime m_dtFromDate = DateTime.MinValue;
        /// <summary>
        /// Only the hour of these two values is used; the date part lets the hour loop in
        /// DrawWeekBG step in whole hours.
        /// </summary>
        private DateTime m_dtFrom = new DateTime(2010, 1, 1, 8, 0, 0);
        private DateTime m_dtTo = new DateTime(2010, 1, 1, 18, 0, 0);
        /// <summary>
        /// Set by a click; compared for exact DateTime equality with each drawn day, which works
        /// because both come from the same PrevMonday result plus whole days.
        /// </summary>
        public DateTime m_dtSelectedDay = DateTime.MinValue;

        /// <summary>
        /// Built once in the constructor from g_iUserWidth and g_iUserRowHeight, so later changes
        /// to those public fields do not move the columns.
        /// </summary>
        private Rect g_rcUserInfo;
        private int m_iLeftSide = 40; //for column 
        /// <summary>
        /// Opacity given to appointment blocks whose end lies before the current time.
        /// </summary>
        private double dOpacityInPast = 0.2; // wie dunkler gemacht werden soll, wenn der Termin bereits in der Vergangenheit liegt

        public DB_Connect m_db_connectDB;
        /// <summary>
        /// Stays at 0×0 until the first SizeChanged, so a render before layout draws everything
        /// with zero size.
        /// </summary>
        private Size _size;
        private string m_sTherapeut = string.Empty;
        private string m_sRaum = string.Empty;

        public bool m_bShowAsc = true;
        public WeekWindow m_weekWindow;

        public MyFramRendererWeek()
        {
            InitializeComponent();

            var settings = SettingsLocal.Read();
            // The assignment inside the constructor call stores the settings hour in m_iFromHour
            // and also uses it. With From=8 and To=18, the scale runs 8:00 to 18:00 and DrawData
            // works with 10 hours.
            m_dtFrom = new DateTime(2010, 1, 1, m_iFromHour = settings.From, 0, 0);
            m_dtTo = new DateTime(2010, 1, 1, m_iToHour = settings.To, 0, 0);
            g_rcUserInfo = new Rect(0, 0, g_iUserWidth, g_iUserRowHeight);
            

            DispatcherTimer dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick += dispatcherTimer_Tick;
            // Controls the granularity of the alarm. 
            dispatcherTimer.Interval = new TimeSpan(0, 1, 0);
            dispatcherTimer.Start();
            // Stopped while the control is out of the tree, so a closed window is not kept alive.
            Unloaded += (o, e) => dispatcherTimer.Stop();
            Loaded += (o, e) => dispatcherTimer.Start();

            try
            {
                this.SizeChanged += (o, e) =>
                {
                    _size = e.NewSize;
                    // All geometry depends on _size, so a resize must trigger a full redraw.
                    this.InvalidateVisual();
                };
            }
            catch (Exception)
            {
            }
        }
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // A repaint is enough: drawing compares against DateTime.Now each time it runs.
            this.InvalidateVisual();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            System.Windows.Point point = Mouse.GetPosition(this);

            CalendarOwn cn = new CalendarOwn();

            DateTime dtMonday = cn.PrevMonday(m_dtFromDate);

            // Same columns as DrawWeekBG: they start right of the user area and the time column.
            double dPanelOneDayWidth = GetPanelOneDayWidth();

            
            // Columns start at m_iLeftSide plus the user width (40 + 130 = 170). With a width of
            // 1180, each column is (1180 − 130) / 7 = 150 wide, so x = 400 gives 1.53, which is
            // truncated to 1 (Tuesday). A click just left of 170 gives a small negative value that
            // truncates to 0 (Monday).
            double dDayOfWeek = (point.X - m_iLeftSide - g_rcUserInfo.Width) / dPanelOneDayWidth;
            m_dtSelectedDay = dtMonday + new TimeSpan((int)dDayOfWeek, 0, 0, 0);

            // Calls Show with the current filters and date only to store the new selection and
            // repaint.
            this.Show(m_dtFromDate, m_sTherapeut, m_sRaum);

            // m_weekWindow must be assigned, or this throws NullReferenceException.
            m_weekWindow.btnGoto.IsEnabled = true;
            base.OnMouseLeftButtonDown(e);
        }
        protected override void OnRender(DrawingContext drawingContext)
        {
            try
            {
                this.DrawWeek(drawingContext);
            }
            catch (Exception ex)
            {
                // Any exception while drawing, such as a failed database query or a missing
                // connection, is drawn as red text at the top instead of escaping from OnRender.
                drawingContext.DrawText(new FormattedText("Fehler: " + ex.Message, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, new Typeface("Verdana"), 10, Brushes.Red), new Point(5, 0));
            }
            base.OnRender(drawingContext);
        }

        private void DrawWeek(DrawingContext drawingContext)
        {
            DrawWeekBG(drawingContext);
        }

        private void DrawWeekBG(DrawingContext drawingContex)
        {
            CalendarOwn cn = new CalendarOwn();
            // The first render with no date set fixes the displayed week to the current one; later
            // renders keep that date.
            if (m_dtFromDate == DateTime.MinValue) m_dtFromDate = DateTime.Now;

            DateTime dtWeekStart, dtWeekEnd;

            DateTime dt = cn.PrevMonday(m_dtFromDate);

            dtWeekStart = dt;
            // The week runs from Monday at the time PrevMonday returns to 23:59:59 six days later;
            // this range limits the database query.
            dtWeekEnd = dtWeekStart + new TimeSpan(6, 23, 59, 59);

            double dPanelOneDayWidth = GetPanelOneDayWidth();
            SolidColorBrush solidcolorbrushWhiteSmoke = new SolidColorBrush(Colors.WhiteSmoke);
            SolidColorBrush solidcolorbrushLightGray = new SolidColorBrush(Colors.LightGray);

            SolidColorBrush solidcolorbrushWheat = new SolidColorBrush(Colors.Wheat);
            SolidColorBrush solidcolorbrushLightSliate = new SolidColorBrush(Colors.LightSteelBlue);

            Pen penColor1 = new Pen(new SolidColorBrush(Colors.DarkBlue), 1);

            CultureInfo ci = new CultureInfo("de-DE");

            Pen penLine = new Pen(new SolidColorBrush(Colors.LightSlateGray), 1);

            // calender next monday to sunday
            for (double dPanel = 0; dPanel < 7; dPanel++)
            {
                // Day n starts at 170 + n × column width; the header text goes at y = 0 and the
                // column body below y = 20.
                double dPanelGap = dPanel * dPanelOneDayWidth + g_rcUserInfo.Width;
                Rect rc = new Rect(new Point(m_iLeftSide + dPanelGap, 20), new Size(dPanelOneDayWidth, _size.Height - 20));

                string sDay = ci.DateTimeFormat.GetDayName(dt.DayOfWeek);
                string sDate = dt.ToShortDateString() + " " + sDay; 
                
                FormattedText text;
                // Today's header is drawn in orange-red; day and year are both compared, so the
                // same day of another year is not marked.
                if (dt.DayOfYear == DateTime.Now.DayOfYear && dt.Year == DateTime.Now.Year)
                {
                    text = new FormattedText(sDate, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, new Typeface("Verdana"), 10, Brushes.OrangeRed);
                }
                else
                {
                    text = new FormattedText(sDate, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, new Typeface("Verdana"), 10, Brushes.Blue);
                }
                drawingContex.DrawText(text, new Point(m_iLeftSide + dPanelGap, 0));

                // A selected day is coloured as selected even when it falls on a weekend, because
                // this test comes first.
                if (dt == m_dtSelectedDay)
                   drawingContex.DrawRectangle(solidcolorbrushLightSliate, penColor1, rc);
                else if (dt.DayOfWeek == DayOfWeek.Saturday)
                    drawingContex.DrawRectangle(solidcolorbrushLightGray, penColor1, rc);
                else if (dt.DayOfWeek == DayOfWeek.Sunday)
                    drawingContex.DrawRectangle(solidcolorbrushWheat, penColor1, rc);
                else
                    drawingContex.DrawRectangle(solidcolorbrushWhiteSmoke, penColor1, rc);

                dt = dt + new TimeSpan(1, 0, 0, 0);
            }

            //Left Block

            Rect rcLeftTime = new Rect(new Point(g_iUserWidth, 20), new Size(m_iLeftSide, _size.Height - 20));
            drawingContex.DrawRectangle(solidcolorbrushWhiteSmoke, penColor1, rcLeftTime);

            int heightAccumulate = 20;
            // Both ends are counted: 8 to 18 gives 11 rows, each one eleventh of the control's
            // height.
            int iHoursToDisplay = m_dtTo.Hour - m_dtFrom.Hour + 1;
            double dHeightPanelOne = _size.Height / iHoursToDisplay;

            for (DateTime dtHour = m_dtFrom; dtHour <= m_dtTo; dtHour = dtHour + new TimeSpan(1, 0, 0))
            {
                FormattedText text = new FormattedText(dtHour.ToShortTimeString(), CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, new Typeface("Verdana"), 10, Brushes.Blue);
                drawingContex.DrawText(text, new Point(g_rcUserInfo.Width + 3, heightAccumulate));

                drawingContex.DrawLine(penLine, new Point(g_iUserWidth, heightAccumulate), new Point(_size.Width + m_iLeftSide, heightAccumulate));
                // Each step is truncated to whole pixels, so with a height of 560 the rows are 50
                // pixels apart, not 50.9.
                heightAccumulate = heightAccumulate + (int)dHeightPanelOne;
            }
            DrawData(drawingContex, dtWeekStart, dtWeekEnd);

            // unten rechts Infos anzeigen
            FormattedText textTherapeut = new FormattedText(m_sTherapeut, CultureInfo.CurrentUICulture, FlowDirection.RightToLeft, new Typeface("Verdana"), 12, Brushes.DarkBlue);
            double dHeightTherapeut = textTherapeut.Height;
            double dWidthTherapeut = textTherapeut.Width;
            FormattedText textResource = new FormattedText(m_sRaum, CultureInfo.CurrentUICulture, FlowDirection.RightToLeft, new Typeface("Verdana"), 12, Brushes.DarkBlue);
            double dHeightResource = textResource.Height;
            double dWidthResource = textResource.Width;

            double dHeghtWindow = 2 * System.Math.Max(dHeightTherapeut, dHeightResource);
            double dWidthWindow = 50 + System.Math.Max(dWidthTherapeut, dWidthResource);

            // The box is sized from the measured width and height of both texts, plus padding, and
            // is anchored to the bottom-right corner.
            Rect rcInfoBackground = new Rect(new Point(_size.Width - (dWidthWindow + 0), _size.Height - (dHeghtWindow + 30)), new Size(dWidthWindow + 10, dHeghtWindow + 30));
            drawingContex.DrawRectangle(solidcolorbrushWhiteSmoke, penColor1, rcInfoBackground);
            // 2 Zeilen unten rechts
            drawingContex.DrawText(textTherapeut, new Point(_size.Width - 10, _size.Height - 50));
            drawingContex.DrawText(textResource, new Point(_size.Width - 10, _size.Height - 30));
        }

        private void DrawData(DrawingContext drawingContex, DateTime dtFrom, DateTime dtTo)
        {
            // Counts hour intervals without the final row (18 − 8 = 10); DoData adds 1 back so its
            // scale matches the 11 rows of DrawWeekBG.
            int iHoursToDisplay = m_iToHour - m_iFromHour;

            Pen penBlue = new Pen(new SolidColorBrush(Colors.DarkBlue), 1);

            // Select query 
            System.Collections.IEnumerator iColHE = m_db_connectDB.HolidaysAndEventsGet("1", dtFrom, dtTo, true, DB_Connect.BehandlerKunde.Behandler).GetEnumerator();
            while (iColHE.MoveNext())
            {
                HolidaysAndEventsEx he = (HolidaysAndEventsEx)(iColHE.Current);

                // The therapist filter wins: when a therapist is chosen, the room is ignored. The
                // room filter applies only when the therapist is the all value. Both checks use
                // substring matching.
                if (m_sTherapeut != g_sAll)
                {
                    if (he.Behandler().Contains(m_sTherapeut))
                        DoData(drawingContex, he, dtFrom, iHoursToDisplay, penBlue);
                }
                else if (m_sRaum != g_sAll)
                {
                    if (he.Raum().Contains(m_sRaum))
                        DoData(drawingContex, he, dtFrom, iHoursToDisplay, penBlue);
                }
                else if (m_sRaum == g_sAll && m_sTherapeut == g_sAll)
                {
                    DoData(drawingContex, he, dtFrom, iHoursToDisplay, penBlue);
                }
            }
        }

        private void DoData(DrawingContext drawingContex, HolidaysAndEventsEx he, DateTime dtFrom, int iHoursToDisplay, Pen penBlue)
        {
            // Days since the week start select the column, and 170 is the same 40 + 130 offset
            // used for the day columns.
            TimeSpan ts = m_db_connectDB.ConvertToUniversalTime(he.From()) - dtFrom;
            double dWidth = GetPanelOneDayWidth();
            double dLeft = dWidth * ts.Days + 170;
            // Example: an appointment starting at 9:30 with a scale starting at 8 gives an offset
            // of 1.5 hours. At a height of 550, the block starts at 20 + 550 × 1.5 / 11 = 95.
            double dHourOffset = m_db_connectDB.ConvertToUniversalTime(he.From()).Hour + 
                ((double)he.From().Minute) / 60 - m_iFromHour +
                0;
            double dTop = 20 + _size.Height * dHourOffset / (iHoursToDisplay + 1);
            // The duration uses the unconverted times, while the start and end used for
            // positioning and dimming are converted first.
            TimeSpan tsDuration = he.To() - he.From(); 

            // A 90-minute appointment over an 11-hour scale gives 90 / 660 = 0.136; at a height of
            // 550 that is 75 − 1 = 74 pixels, and the rectangle takes 71 of them.
            double dHeightFactor = tsDuration.TotalMinutes / ((iHoursToDisplay + 1) * 60);
            double dHeightRectangle = dHeightFactor * _size.Height -1;
            
            // Small insets keep neighbouring blocks and column borders visible; the height is
            // clamped at 0 so very short appointments do not produce a negative rectangle height.
            Rect rc = new Rect(dLeft + 2, dTop + 1, dWidth - 4, Math.Max(dHeightRectangle - 3, 0));
            
            SolidColorBrush solidcolorbrush = new SolidColorBrush(he.color());
            solidcolorbrush.Opacity = (m_db_connectDB.ConvertToUniversalTime(he.To()) < System.DateTime.Now) ? dOpacityInPast : ((double)1.0f); 

            drawingContex.DrawRoundedRectangle(solidcolorbrush, penBlue, rc, 10, 5);
        }

        /// <summary>
        /// Only stores the values and requests a redraw; the database is queried during the next
        /// render, not here.
        /// </summary>
        public void Show(DateTime dtFrom, string sTherapeut, string sRaum)
        {
            m_sTherapeut = sTherapeut;
            m_sRaum = sRaum;
            m_dtFromDate = dtFrom;
            this.InvalidateVisual();
        }

        private double GetPanelOneDayWidth()
        {
            // Seven equal columns share the width left after the user area.
            return (_size.Width - g_rcUserInfo.Width) / 7;
        }
    }
}
