/*
 * Draws one day as a timeline grid on a WPF Canvas and lets the user create, edit and drag
 * bookings with the mouse. Each render reloads data through m_db_connectDB and draws a left name
 * column with one row per room (Mode_1), per member of group "0" (Mode_2) or per member of group
 * g_sAll filtered by first letter (Mode_3). It then places each booking of the day as a rounded
 * bar on the matching row, with x taken from the hour range m_iHourFrom to m_iHourTo. Hit testing
 * (GetNameFromYPoint, GetTimeOutOfPos, DoPositionMouse) reads the row lists and widths stored by
 * the last render, so the mouse handlers depend on a render having happened at the current size. A
 * left press on a bar starts a drag with a ghost rectangle, and the release writes the new time
 * and row through ModifyOutdate after an overlap check. A press on empty space, or a right click
 * while the tooltip is open, opens a context menu that leads to the AddEvent dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

using System.Data.SqlClient;

namespace Raumplaner2
{
    /// <summary>
    /// Nothing is drawn until m_db_connectDB is set and Show has given a date and an hour range.
    /// </summary>
    public class MyFramRendererDay : Canvas
    {
        /// <summary>
        /// Chooses the row source. Mode_1 uses rooms, Mode_2 uses group "0" and Mode_3 uses group
        /// g_sAll. With any other value DrawDay draws no rows or bars, and GetNameFromYPoint falls
        /// back to the member list.
        /// </summary>
        public DB_Connect.ToDisplay m_ToDisplay;
        /// <summary>
        /// Passed on to every day query in DrawDataRooms, DrawDataBehandler and DrawData.
        /// </summary>
        public DB_Connect.BehandlerKunde m_BehandlerKunde; // only Klienten, only Behandler or everbody/all (klienten-behandler)
        /// <summary>
        /// VerifyScrollData asks this viewer to refresh its scroll bars when it is set.
        /// </summary>
        private ScrollViewer _ScrollOwner = null;
        public ScrollViewer ScrollOwner
        {
            get { return _ScrollOwner; }
            set { _ScrollOwner = value; }
        }

        /// <summary>
        /// Passed as the sort flag to each GetMembersInGroup call, so it changes the order of rows
        /// and the row count queries alike.
        /// </summary>
        public bool m_bShowAsc = true;

        /// <summary>
        /// Written by VerifyScrollData, which replaces an infinite viewport side with the extent.
        /// </summary>
        private Size _Extent;
        private Size _Viewport;



        /// <summary>
        /// Id of the booking grabbed by the last left press, or -1 when that press hit no booking.
        /// </summary>
        private int m_id = -1;

        public MainWindow m_MainWindow;
        public DB_Connect m_db_connectDB;

        /// <summary>
        /// Booking found under the mouse at the last left press. The constructor seeds it with an
        /// id -1 placeholder, so DoAddDelegate treats it as new. The release handler reads its
        /// From, To and id for the move.
        /// </summary>
        private HolidaysAndEventsEx m_HolidaysAndEventsEx;
		/// <summary>
		/// Set together with m_HolidaysAndEventsEx on each left press. The release handler acts
		/// only when this is not null.
		/// </summary>
		private HolidaysAndEventsEx m_HolidaysAndEventsExStart;
        public HolidaysAndEventsEx GetHolidaysAndEventsEx()
		{
			return m_HolidaysAndEventsEx;
		}

		/// <summary>
		/// Returns the static booking that OnMouseMove and ContextMenuOpen refresh from the mouse
		/// position. It is null when no booking lies under the mouse.
		/// </summary>
		public HolidaysAndEventsEx GetHolidaysAndEventsContextMenu()
		{
			return m_HolidaysAndEventsContextMenu;
		}

        /// <summary>
        /// DrawNames compares only the first character of each bound with the first character of a
        /// member name, inclusively and by char code. An empty bound throws there, and OnRender
        /// then shows the error text.
        /// </summary>
        private string m_sAlphaLow = "A";
        private string m_sAlphaHigh = "Z";

        /// <summary>
        /// Replaced on every OnRender by the members of group g_sAll, and read by DrawNames and
        /// DrawDay.
        /// </summary>
        private ArrayList m_alMember = new ArrayList();
        /// <summary>
        /// Rebuilt by DrawNames on each render. Index k in this list is the k-th shown row, which
        /// is drawn at y = (k+2) * row height. GetNameFromYPoint and SearchReplaceBinarySearch rely
        /// on that mapping.
        /// </summary>
        private List<MemberEventAndWhat> m_MemberEventAndWhat = new List<MemberEventAndWhat>();

        /// <summary>
        /// Rebuilt by DrawRooms and DrawBehandler with the same index-to-row rule as the member
        /// list.
        /// </summary>
        private List<RoomEventAndWhat> m_RoomEventAndWhat = new List<RoomEventAndWhat>();
        private List<BehandlerEventAndWhat> m_BehandlerEventAndWhat = new List<BehandlerEventAndWhat>();

        /// <summary>
        /// Row height and name column width. Change them through SetUserRowHeight and
        /// SetUserInfoWidth so g_rcUserInfo stays equal. OnMouseMove and GetTimeOutOfPos read these
        /// fields directly, while drawing reads g_rcUserInfo.
        /// </summary>
        public int g_iUserRowHeight = 17;
        public int g_iUserWidth = 130;
        /// <summary>
        /// Group passed to GetMembersInGroup in OnRender, and used as the member filter when
        /// loading the day's bookings.
        /// </summary>
        private string g_sAll = "1";

        private const int c_iMaxDaysInMonth = 31;


        /// <summary>
        /// Ghost bar shown while dragging. DoMouseTransform moves it by setting RenderTransform
        /// before each Add. After the first Add it is already a child, so later Adds throw inside
        /// that method's catch, while the new transform still takes effect. The release handler
        /// removes it by clearing Children.
        /// </summary>
        private Rectangle g_rc = new Rectangle();
        /// <summary>
        /// True from a left press until the left release. OnMouseMove moves the ghost only while it
        /// is set.
        /// </summary>
        private bool bMouseLeftButton;
        /// <summary>
        /// X of the ghost's left edge during a drag, or -1 when no drag is active.
        /// </summary>
        private double moveRectLeft = -1;
        /// <summary>
        /// Distance from the bar's left edge to the mouse at the press, so the bar keeps its grab
        /// point. Example: a bar at x=430 grabbed at x=450 gives 20, and moving the mouse to 500
        /// puts the left edge at 480.
        /// </summary>
        private double moveRectLeftStart = -1;
        /// <summary>
        /// Y of the ghost's top edge, kept between moves and read again at release to find the drop
        /// row.
        /// </summary>
        private double dYOffset = 5;

        private const int g_iDayStartPos = 24;    // at this time we start
        private const int g_iDayTimeAdvance = 20; // show this amount of hours
        private const int g_iDayLeftOffset = 50;
        private const double g_dMinPerDay = 1440;

        /// <summary>
        /// Set to the render width by DrawDay. GetTimeOutOfPos divides with it, so time conversion
        /// follows the last rendered size.
        /// </summary>
        private double g_fWidthOneDay = 0;

        /// <summary>
        /// Every brush and pen is created once in CreateGdiObjects, which fixes the actual colours.
        /// </summary>
        private SolidColorBrush m_brBlack;
        private SolidColorBrush m_brSunday;
        private SolidColorBrush m_brSaturday;
        private SolidColorBrush m_brWeekend;
        private SolidColorBrush m_brWhite;
        private SolidColorBrush m_brGray;
        private SolidColorBrush m_brLightGray;
        private SolidColorBrush m_brWeek;
        private SolidColorBrush m_brNow;
        private SolidColorBrush m_brSelected;

        private SolidColorBrush m_brActual;
        private SolidColorBrush m_brBackground;
        private SolidColorBrush m_brPink;
        private SolidColorBrush m_brLightGrey;

        /// <summary>
        /// Built from the brushes above in CreateGdiObjects.
        /// </summary>
        private Pen m_penBlue;
        private Pen m_penBlueThick;
        private Pen m_penGrey;
        private Pen m_penYellow;
        private Pen m_penLightGrey;

        public Calendar m_calendar = new System.Windows.Controls.Calendar();

        /// <summary>
        /// Opacity of bars whose converted end time is before now. All other bars are drawn fully
        /// opaque.
        /// </summary>
        double dOpacityInPast = 0.2;

        /// <summary>
        /// Set as this canvas's ToolTip. DoPositionMouse rewrites its content and opens or closes
        /// it, and OnMouseRightButtonDown reads IsOpen.
        /// </summary>
        private ToolTip m_toolTip = new ToolTip();
        /// <summary>
        /// Day being shown, set by Show. It drives the now marker, the timer redraw and the date
        /// part of every time computed from a position.
        /// </summary>
        DateTime m_dtFrom;

        /// <summary>
        /// Hour range of the scale, set only by Show when both arguments are non-negative. Both
        /// start at 0.
        /// </summary>
        private int m_iHourFrom;
        private int m_iHourTo;

        /// <summary>
        /// Static, so every instance of this class shares these two references.
        /// </summary>
        public static HolidaysAndEventsEx m_HolidaysAndEventsDuringMouseOver = null;
        public static HolidaysAndEventsEx m_HolidaysAndEventsContextMenu = null;

		/// <summary>
		/// Geometry unit for the grid: width is the name column and height is one row. The same
		/// height also sizes the top band and the hour scale band.
		/// </summary>
		Rect g_rcUserInfo =  new Rect(0, 0, 1, 1);

        /// <summary>
        /// Scroll offset that ArrangeOverride applies as a negative VisualOffset.
        /// </summary>
        Point offset = new Point(0, 0);
        /// <summary>
        /// Bookings of the shown day from the last data pass of DrawDay.
        /// </summary>
        private List<HolidaysAndEventsEx> m_holidaysAndEvents = null;

        /// <summary>
        /// Opens the tooltip at once with no show delay, seeds the placeholder booking and starts a
        /// one-minute timer. A failure while creating brushes or hooking SizeChanged is caught and
        /// the constructor still completes.
        /// </summary>
        public MyFramRendererDay()
        {
            ToolTip = m_toolTip;
            m_toolTip.IsOpen = true;
            ToolTipService.SetInitialShowDelay(m_toolTip, 0);

			g_rcUserInfo = new Rect(
				0, 0,
				g_iUserWidth, g_iUserRowHeight);

            m_holidaysAndEvents = new List<HolidaysAndEventsEx>();

            // An id of -1 marks this placeholder as not stored, which sends DoAddDelegate down the
            // new-booking branch.
            m_HolidaysAndEventsEx = new HolidaysAndEventsEx(
				"", 
				System.DateTime.Now, 
				System.DateTime.Now, 
				"",
				HolidaysAndEventsEx.eWhat.full,
				System.Windows.Media.Color.FromRgb((Byte)0, (Byte)0, (Byte)0),
				 "",   // clip  
				-1,
                "",
                "",
                ""
                );

            // Ticks every minute so the now marker can move.
            System.Windows.Threading.DispatcherTimer dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Interval = new TimeSpan(0, 1, 0);
            dispatcherTimer.Start();

			try
			{
                CreateGdiObjects();
                // DrawDay draws into _size, which stays 0 by 0 until the first SizeChanged. Until
                // then nothing is drawn.
                SizeChanged += (o, e) =>
                {
                    _size = e.NewSize;
                    InvalidateVisual();
                };
          }
			catch (Exception ex)
			{
			}
		}

        private void spLineUp(object sender, RoutedEventArgs e)
        {
        }

        private void spLineDown(object sender, RoutedEventArgs e)
        {
        }
	

        /// <summary>
        /// Redraws only when the shown day is today, comparing day of year and year, because only
        /// then is the now marker visible.
        /// </summary>
        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            if (m_dtFrom.DayOfYear == DateTime.Now.DayOfYear)
			{
	            if (m_dtFrom.Year == DateTime.Now.Year)
		        {
			        this.InvalidateVisual();
				}
			}
        }
   
		/// <summary>
		/// The assignment inside the Rect arguments updates g_iUserWidth and g_rcUserInfo in one
		/// step before the redraw.
		/// </summary>
		public void SetUserInfoWidth(int iW)
		{
            g_rcUserInfo = new Rect(
                0, 0,
                g_iUserWidth = iW, g_iUserRowHeight);
            InvalidateVisual();
		}

		/// <summary>
		/// Same pattern as SetUserInfoWidth, for the row height.
		/// </summary>
		public void SetUserRowHeight(int iH)
		{
            g_rcUserInfo = new Rect(
                0, 0,
                g_iUserWidth, g_iUserRowHeight = iH);
            InvalidateVisual();
		}

        /// <summary>
        /// Calls that omit the letter range reset it to A to Z. The hour range is kept unless both
        /// hours are given and non-negative.
        /// </summary>
        public void Show(DateTime dtFrom, int iHourFrom = -1, int iHourTo = -1, string sAlphaLow = "A", string sAlphaHigh = "Z")
        {
            m_sAlphaLow = sAlphaLow;
            m_sAlphaHigh = sAlphaHigh;

            m_dtFrom = dtFrom;
            // A call with only one hour given, or with -1, leaves both hours unchanged.
            if (iHourFrom >= 0 && iHourTo >= 0) {
                m_iHourFrom = iHourFrom;
                m_iHourTo = iHourTo;
            }
            InvalidateVisual();
        }

        /// <summary>
        /// Draws nothing until a database connection is set. Members are reloaded before DrawDay,
        /// so row names follow the database on every render.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            if (m_db_connectDB == null)
                return;

            try
            {
                // Members are reloaded on every render. Any exception ends the draw, and its
                // message is written at the top left over the partial picture.
                m_alMember = m_db_connectDB.GetMembersInGroup(g_sAll, true, m_bShowAsc);

                DrawDay(drawingContext, m_dtFrom);
            }
            catch (Exception ex)
            {
                drawingContext.DrawText(new FormattedText("Fehler: " + ex.Message, System.Globalization.CultureInfo.CurrentUICulture,
                    FlowDirection.LeftToRight, new Typeface("Verdana"), 10, System.Windows.Media.Brushes.Red), new Point(5, 0));
            }
        }

		/// <summary>
		/// Builds and opens a one-item menu. Clicking the item runs DoAddDelegate.
		/// </summary>
		private void DoContextMenu()
		{
			ContextMenu contextMenu = new ContextMenu();
			contextMenu.IsOpen = true;

			MenuItem item = new MenuItem();
			item.Header = "Termin hinzufügen...";
			contextMenu.Items.Add(item);

			item.Click += (e, f) => { this.DoAddDelegate(contextMenu, item); };
		}

		/// <summary>
		/// Builds and opens a one-item menu. Clicking the item runs DoAddDelegateChange.
		/// </summary>
		private void DoContextMenuChange()
		{
			ContextMenu contextMenu = new ContextMenu();
			contextMenu.IsOpen = true;

			MenuItem item = new MenuItem();
			item.Header = "Daten ändern/löschen/kopieren";
			contextMenu.Items.Add(item);

            item.Click += (e, f) => { this.DoAddDelegateChange(contextMenu, item); };
        }

		/// <summary>
		/// Opens AddEvent for the booking grabbed by the last left press. If there is none, or its
		/// id is -1, a new booking is built at the mouse position read when the menu item is
		/// clicked.
		/// </summary>
		private void DoAddDelegate(ContextMenu contextMenu, MenuItem item)
		{
			HolidaysAndEventsEx he = GetHolidaysAndEventsEx();
            try
            {
               // he is null after a press on empty space, because OnMouseLeftButtonDown stores the
               // lookup result directly.
               if (he == null ||
                    he.id() == -1)
                {
					string sToUse = string.Empty;
					string sRaum = string.Empty;
					string sBehandler = string.Empty;
					string sTodo = string.Empty;

					System.DateTime dt = DateTime.MinValue;
					// This first call always fills sToUse with the row name. The mode branch then
					// also writes the same name into sBehandler (Mode_1) or sRaum (Mode_2), and
					// recomputes the same dt.
					dt = GetTimeFromPosition( ref sToUse);

						if (this.m_ToDisplay == DB_Connect.ToDisplay.Mode_1) { 
						dt = GetTimeFromPosition(ref sBehandler);
						} else if (this.m_ToDisplay == DB_Connect.ToDisplay.Mode_2) {
						dt = GetTimeFromPosition(ref sRaum);
						} else {
						dt = GetTimeFromPosition(ref sToUse);
					}

					// New bookings start and end at the clicked time, in black, with id -1.
					he = new HolidaysAndEventsEx(
										sToUse,
                                        dt,
										dt,
                                        "",
                                        HolidaysAndEventsEx.eWhat.full,
                                        Color.FromRgb((Byte)0, (Byte)0, (Byte)0),
                                        "",
										-1,
                                        sRaum,
                                        sBehandler,
                                        sTodo
										);
                }
                
                // SelectedDate.Value throws when no date is selected, and the catch below ends the
                // action with the error's message instead of the dialog.
                AddEvent addEvent = new AddEvent(m_MainWindow, m_db_connectDB, m_MainWindow.dateToShow.SelectedDate.Value, he);
                addEvent.ShowDialog();
                // A dialog closed with a true result redraws for the date picker's day through
                // Show. This also resets the letter range to A to Z.
                if (addEvent.DialogResult.HasValue)
                {
                    if (addEvent.DialogResult.Value)
                    {
                        Show(m_MainWindow.dateToShow.SelectedDate.Value);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Fehler: " + ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
            }

		}

        /// <summary>
        /// Looks up the booking at the mouse row and time as read when the menu item is clicked. If
        /// none is found, it falls back to the last hovered booking, and then to an empty new
        /// record. The chosen record is passed to AddEvent.
        /// </summary>
        private void DoAddDelegateChange(ContextMenu contextMenu, MenuItem item)
        {
            HolidaysAndEventsEx he = null;
            try
            {
                // he is null at this point on every call, so the lookup below runs each time.
                if (he == null || he.id() == -1)
                {
                    string sToUse = "";
                    System.DateTime dt = GetTimeFromPosition(ref sToUse);
                    // Row name and time come from the mouse position at the moment the menu item
                    // is clicked.
                    he = m_db_connectDB.HolidaysAndEventsGet(sToUse, dt, m_ToDisplay);
                    if (he == null)
                    {
                        // The static hover booking is set by DoPositionMouse while the mouse is
                        // over a bar.
                        if (m_HolidaysAndEventsDuringMouseOver != null)
                        {
                            he = m_HolidaysAndEventsDuringMouseOver;
                        }
                        else
                        {
                            string sRaum = string.Empty;
                            string sBehandler = string.Empty;
                            string sTodo = string.Empty;

                            he = new HolidaysAndEventsEx(
                                                sToUse,
                                                dt,
                                                dt,
                                                "",
                                                HolidaysAndEventsEx.eWhat.full,
                                                Color.FromRgb((Byte)0, (Byte)0, (Byte)0),
                                                "",
                                                -1,
                                                sRaum,
                                                sBehandler,
                                                sTodo
                                                );
                        }
                    }
                }
                AddEvent addEvent = new AddEvent(m_MainWindow, m_db_connectDB, m_MainWindow.dateToShow.SelectedDate.Value, he);
                addEvent.ShowDialog();
                if (addEvent.DialogResult.HasValue)
                {
                    if (addEvent.DialogResult.Value)
                    {
                        Show(m_MainWindow.dateToShow.SelectedDate.Value);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Fehler: " + ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        /// <summary>
        /// Last row index seen during a drag. It is static, so it is shared by every instance and
        /// persists across drags. dYOffset is recomputed only when the row changes.
        /// </summary>
        static int iRowKeep = -1;

        /// <summary>
        /// Refreshes the shared context-menu booking from the current mouse position.
        /// </summary>
        public void ContextMenuOpen()
        {
            Point ptMouse = System.Windows.Input.Mouse.GetPosition(this);
            m_HolidaysAndEventsContextMenu = DoPositionMouse(m_ToDisplay);
            HolidaysAndEventsEx he = m_HolidaysAndEventsContextMenu;
        }
        public void ContextMenuClose()
        {
        }
		protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
		{

			base.OnPreviewMouseLeftButtonDown(e);
		}
		/// <summary>
		/// The change menu opens only while the tooltip is open. DoPositionMouse opens it over a
		/// bar and closes it on a name row without one.
		/// </summary>
		protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
		{
            // The constructor also opens the tooltip, so this holds before the first mouse move
            // too.
            if (m_toolTip.IsOpen)
            {
                DoContextMenuChange();
            }
			base.OnMouseRightButtonDown(e);
		}
		protected override void OnMouseDown(MouseButtonEventArgs e)
		{
			base.OnMouseDown(e);
		}
        /// <summary>
        /// A press on a bar starts a drag. It stores the booking, finds its row in the current
        /// mode's list, sizes the ghost to the bar and shows it. A press elsewhere clears the drag
        /// state and opens the add menu.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            bMouseLeftButton = true;

            int iLine = -1;
            // Default ghost size. For a hit bar, the width is replaced below by the bar's span.
            g_rc.Width = 100; g_rc.Height = 12;
            // we look after a Appointment
            m_HolidaysAndEventsExStart = m_HolidaysAndEventsEx = DoPositionMouse(m_ToDisplay);

            if (m_HolidaysAndEventsEx != null && m_HolidaysAndEventsEx.id() != -1)
            {
                m_id = m_HolidaysAndEventsEx.id();
                if (m_ToDisplay == DB_Connect.ToDisplay.Mode_1)
                {
                    iLine = SearchReplaceBinarySearchRooms(m_RoomEventAndWhat, m_HolidaysAndEventsEx.Raum());
                }
                else if (m_ToDisplay == DB_Connect.ToDisplay.Mode_2)
                {
                    iLine = SearchReplaceBinarySearchBehandler(m_BehandlerEventAndWhat, m_HolidaysAndEventsEx.Behandler());
                }
                else
                {
                    iLine = SearchReplaceBinarySearch(m_MemberEventAndWhat, m_HolidaysAndEventsEx.Member());
                }

                if (iLine >= 0)
                {
                    // Places the ghost 3 px below the bar's top. Example, H=17 and iLine=2:
                    // 34+34+3=71, while the bar is drawn at (2+2)*17=68. A row not found (-1)
                    // keeps the previous dYOffset.
                    dYOffset = iLine * g_rcUserInfo.Height + (2 * g_rcUserInfo.Height) + 3;
                }
                // The override lasts until OnMouseLeftButtonUp clears it.
                System.Windows.Input.Mouse.OverrideCursor = Cursors.ScrollWE;
                // Unlike the bar drawing, this takes From() without ConvertToUniversalTime.
                moveRectLeft = GetPosOutOfTime(m_HolidaysAndEventsEx.From());
                moveRectLeftStart = System.Windows.Input.Mouse.GetPosition(this).X - moveRectLeft;

                // Ghost width is the bar's span from From to To, without the 2 px gap used when
                // drawing.
                g_rc.Width = (GetPosOutOfTime(m_HolidaysAndEventsEx.To()) - moveRectLeft);

                DoMouseTransform(moveRectLeft, dYOffset);
            }
            else
            {
                // moveRectLeft = -1 keeps OnMouseMove from moving a ghost while the button is
                // held.
                m_id = -1;
                moveRectLeft = -1;
                DoContextMenu();
            }
            base.OnMouseLeftButtonDown(e);
        }

        /// <summary>
        /// Every move refreshes the hover booking and tooltip through a database lookup, and moves
        /// the ghost while a drag is active.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // This runs on every move, so the shared context-menu booking always reflects the last
            // mouse position.
            m_HolidaysAndEventsContextMenu = DoPositionMouse(m_ToDisplay);

            if (bMouseLeftButton)
            {
               if (moveRectLeft != -1)
                {
                    // Keeps the grab offset taken at the press, so the bar does not jump under the
                    // mouse.
                    moveRectLeft = System.Windows.Input.Mouse.GetPosition(this).X - moveRectLeftStart;

                    // Row index from y. Example, H=17 and y=75: 75/17 = 4.4, so row 4.
                    int iRowNew = (int)(System.Windows.Input.Mouse.GetPosition(this).Y / g_iUserRowHeight);
                    if (iRowNew != iRowKeep)
                    {
                        iRowKeep = iRowNew;
                        // Rows 0 and 1 are the top band and the hour scale, so only rows 2 to
                        // count+1 of the shown rows of this mode are accepted. Outside that range
                        // the ghost keeps its last row.
                        if (iRowKeep > 1 && iRowKeep <= (m_ToDisplay == DB_Connect.ToDisplay.Mode_1 ? m_RoomEventAndWhat.Count :
                                                         m_ToDisplay == DB_Connect.ToDisplay.Mode_2 ? m_BehandlerEventAndWhat.Count : m_MemberEventAndWhat.Count) + 1)
                        {
                            // Example, H=17 and row 4 gives 69. This is 1 px below the bar top at
                            // 68 for that row, not the 3 px used at the press.
                            dYOffset = (g_iUserRowHeight * iRowKeep) + 1;
                        }
                    }
                    DoMouseTransform(moveRectLeft, dYOffset);
                }
            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Ends the drag. When a booking was grabbed, it converts the ghost's left edge back to a
        /// start time, keeps the duration and compares the drop row with the booking's row. It then
        /// writes through ModifyOutdate unless an overlap is found, and a row change needs
        /// confirmation first.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            bMouseLeftButton = false;
            System.Windows.Input.Mouse.OverrideCursor = null;

			// Nothing is written when the press hit no booking.
			if (m_HolidaysAndEventsExStart != null)
			{
				// Mouse x minus the grab offset is the ghost's left edge. GetTimeOutOfPos reads
				// only x, so the y given here does not change the time.
				System.DateTime dtThis = GetTimeOutOfPos(new Point(
					System.Windows.Input.Mouse.GetPosition(this).X - moveRectLeftStart,
					dYOffset));

                // Minutes pass through Util.RoundDownToFiveMinutes, and seconds become zero.
                dtThis = new DateTime(dtThis.Year, dtThis.Month, dtThis.Day, dtThis.Hour, Util.RoundDownToFiveMinutes(dtThis.Minute), 0);

				// The duration is kept. Example: a booking from 10:00 to 10:45 dropped at 11:20
				// becomes 11:20 to 12:05.
				System.DateTime dtBefore = m_HolidaysAndEventsEx.To();
				System.DateTime dtAfter = m_HolidaysAndEventsEx.From();

                System.TimeSpan ts = dtBefore - dtAfter;

                System.DateTime dtNew = dtThis + ts;

                string sMember = "";
                string sTest = "";

                // Row name the booking had before the move, for the current mode. With any other
                // mode it stays empty.
                if (m_ToDisplay == DB_Connect.ToDisplay.Mode_1)
                {
                    sMember =  m_HolidaysAndEventsEx.Raum();
                }
                else if (m_ToDisplay == DB_Connect.ToDisplay.Mode_2)
                {
                    sMember = m_HolidaysAndEventsEx.Behandler();
                }
                else if (m_ToDisplay == DB_Connect.ToDisplay.Mode_3)
                {
                    sMember = m_HolidaysAndEventsEx.Member();
                }

                // Adding one row height cancels the extra minus-one from bRowAbove and yields the
                // row of the dropped bar. Example, H=17 and iRowKeep=4: dYOffset=69, 69+17=86,
                // index (86-17)/17-1-1 = 2, which is the row whose bars are drawn at 4*17=68.
                sTest = GetNameFromYPoint((int)dYOffset + g_iUserRowHeight, true);
                // Only a Yes answer moves the booking to another row. No and Cancel (the default)
                // change nothing and skip the redraw.
                if (sTest != sMember)
                {
					MessageBoxResult yesno = System.Windows.MessageBox.Show("Achtung: wollen Sie wirklich die Zeile ändern von:\n"  + sMember + " auf: " + sTest, "", MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Cancel);
                    if (yesno == MessageBoxResult.Yes)
                    {
                        System.DateTime dtFoundStart = DateTime.MinValue;
                        System.DateTime dtFoundEnd = DateTime.MinValue;

                        // Same overlap test as for a move in the same row, for the person the
                        // booking has after the move: in the person mode that is the new row.
                        if (TestAlreadyOcupied(m_HolidaysAndEventsExStart.id(), m_ToDisplay == DB_Connect.ToDisplay.Mode_3 ? sTest : m_HolidaysAndEventsExStart.Member(), dtThis, dtNew, ref dtFoundStart, ref dtFoundEnd))
                        {
                            System.Windows.MessageBox.Show("Achtung: hier wurde ein über-lappender Datensatz gefunden !\nDer Eintrag konnte nicht vorgenommen werden !\nvorgeschlagen: " + dtThis.ToShortTimeString() + " - " + dtNew.ToShortTimeString() + "\nbesetzt: " + dtFoundStart.ToShortTimeString() + " - " + dtFoundEnd.ToShortTimeString(),
                                "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                        else
                        {
                            // This overload also carries the new row name and the mode.
                            m_db_connectDB.ModifyOutdate(m_HolidaysAndEventsEx.id(), sTest, dtThis, dtNew, m_ToDisplay);
                        }
						// Redraws after Yes whether or not the write happened.
						Show(m_dtFrom);
                    }
                }
                else
                { 
	                System.DateTime dtFoundStart = DateTime.MinValue;
	                System.DateTime dtFoundEnd = DateTime.MinValue;

	                // A move within the same row checks overlap against the grabbed booking's
	                // Member() in every mode.
	                if (TestAlreadyOcupied(m_HolidaysAndEventsExStart.id(), m_HolidaysAndEventsExStart.Member(), dtThis, dtNew, ref dtFoundStart, ref dtFoundEnd))
	                {
		                System.Windows.MessageBox.Show("Achtung: hier wurde ein über-lappender Datensatz gefunden !\nDer Eintrag konnte nicht vorgenommen werden !\nvorgeschlagen: " + dtThis.ToShortTimeString() + " - " + dtNew.ToShortTimeString() + "\nbesetzt: " + dtFoundStart.ToShortTimeString() + " - " + dtFoundEnd.ToShortTimeString(),
                            "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
		                Show(m_dtFrom);
	                } else {
						// This overload changes only the times.
						m_db_connectDB.ModifyOutdate(m_HolidaysAndEventsEx.id(), dtThis, dtNew);
						Show(m_dtFrom);
	                }
                }

            }
            // Resets the drag. Clearing Children removes the ghost along with any other child of
            // this canvas.
            moveRectLeft = moveRectLeftStart = -1;
            this.Children.Clear();
            base.OnMouseLeftButtonUp(e);
        }

        // we have veto
        public bool TestAlreadyOcupied(int id, string sMember, System.DateTime dtFromNew, System.DateTime dtToNew, ref DateTime dtFoundStart, ref DateTime dtFoundEnd)
        {
            // Returns true when the database reports another entry for the person that overlaps
            // the new range. dtFoundStart and dtFoundEnd then hold the range that was found.
            string sFirstname = "";
            string sSurname = "";
            string sTitle = "";

            // sMember is read as "title, surname, first name", and each part is trimmed. Example:
            // "A, B, C" gives title A, surname B and first name C. Fewer than three parts leave
            // all three empty for the query.
            string[] words = sMember.Split(',');
            if (words != null && words.Length >= 3)
            {
                sTitle = words[0].Trim();
                sSurname = words[1].Trim();
                sFirstname = words[2].Trim();
            }

            // The id is passed so the booking's own record does not count as an overlap.
            if (m_db_connectDB.HasDoubleEntriesAndNotItself(sFirstname, sSurname, sTitle, dtFromNew, dtToNew, ref dtFoundStart, ref dtFoundEnd, id))
            {
                return
                    true;
            }
            else
            {
                return
                    false;
            }
        }

        /// <summary>
        /// The ghost's x comes from the field moveRectLeft. Both callers pass that same value as x.
        /// </summary>
        protected void DoMouseTransform(double x, double y)
        {
            try
            {
                g_rc.Fill = System.Windows.Media.Brushes.CornflowerBlue;
                // The transform is set before Add, so it takes effect even when the Add below
                // throws.
                g_rc.RenderTransform = new TranslateTransform(moveRectLeft, y);
                this.Children.Add(g_rc);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Row name from the mouse y without the row-above shift, and time from the mouse x on the
        /// shown day.
        /// </summary>
        public System.DateTime GetTimeFromPosition(
            ref string sName
            )
        {
            Point pt = System.Windows.Input.Mouse.GetPosition(this);
            sName = GetNameFromYPoint((int)pt.Y, false);
            return GetTimeOutOfPos(pt);
        }

        /// <summary>
        /// Hit test at the mouse. It finds the row name and time, loads the booking there and fills
        /// the tooltip with time span, names, task and comment. It returns that booking, which may
        /// be null.
        /// </summary>
        private HolidaysAndEventsEx DoPositionMouse(DB_Connect.ToDisplay toDisplay)
        {
			string sMember = string.Empty;
			Point pt = System.Windows.Input.Mouse.GetPosition(this);
			string sName = GetNameFromYPoint((int)pt.Y, false);
			System.DateTime dt = GetTimeOutOfPos(pt);

			// This result supplies the tooltip's times, comment and member text.
			HolidaysAndEventsEx he = m_db_connectDB.HolidaysAndEventsGet(sName, dt, toDisplay);

			string sFrom = "";
			string sTo = "";
			string sComment = "";
			if (he != null)
			{
				sFrom = he.From().ToShortTimeString();
				sTo = he.To().ToShortTimeString();
				sComment = he.Comment();

				sMember = he.Member();
			}

            // Set again below only while the mouse is over a booking.
            m_HolidaysAndEventsDuringMouseOver = null;
            // Outside the name rows the name is empty, and the tooltip keeps its current state and
            // content.
            if (sName.Length > 0)
            {

                // The booking found here decides whether the tooltip opens and becomes the hover
                // booking.
                HolidaysAndEventsEx heFound = m_db_connectDB.HolidaysAndEventsGet(sName, dt, toDisplay);
                if (heFound != null)
                {
	                he = heFound;

	                try
	                {
						m_toolTip.Content = "Termin: " + sFrom + " - " + sTo;
						if (he.Behandler().Length > 0)
							m_toolTip.Content += "\r\nTherapeut: " + he.Behandler();
						if (sMember.Length > 0)
							m_toolTip.Content += "\r\nPatient: " + sMember;
						if (he.Raum().Length > 0)
							m_toolTip.Content += "\r\nRaum: " + he.Raum();
						if (he.Todo().Length > 0)
							m_toolTip.Content += "\r\nwas: " + he.Todo();
						if (sComment.Length > 0)
							m_toolTip.Content += "\r\nKommentar: " + sComment;

                        // Places the tooltip in an 80 by 20 box at the mouse.
                        m_toolTip.PlacementRectangle =
                            new Rect(System.Windows.Input.Mouse.GetPosition(this),
                            		new Size(80, 20));

                        m_toolTip.IsOpen = true;
                        m_HolidaysAndEventsDuringMouseOver = he;
                    }
                    catch (Exception ex)
                    {
                    }
                }
                else
                {
                    m_toolTip.IsOpen = false;
                }

            }
           return he;
        }

        /// <summary>
        /// Stores the offset. The arrange pass it triggers applies it in ArrangeOverride.
        /// </summary>
        public void SetHorizontalOffset(double offset)
        {
            this.offset.X = offset;
            this.InvalidateArrange();
        }
        public void SetVerticalOffset(double offset)
        {
            this.offset.Y = offset;
            this.InvalidateArrange();
        }

        /// <summary>
        /// Plain flags.
        /// </summary>
        public bool CanVerticallyScroll { get; set; }
        public bool CanHorizontallyScroll { get; set; }

        /// <summary>
        /// Shifts all drawing by the negative scroll offset before the normal canvas arrange.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // Example: offset (0, 40) draws the grid 40 px higher.
            this.VisualOffset = new Vector(-offset.X, -offset.Y);
            base.ArrangeOverride(finalSize);


            return base.ArrangeOverride(finalSize);
        }

        /// <summary>
        /// Stores extent and viewport and asks the scroll owner, when one is set, to refresh.
        /// </summary>
        protected void VerifyScrollData(Size viewport, Size extent)
        {
            // An infinite viewport side takes the extent's size.
            if (double.IsInfinity(viewport.Width))
            {
                viewport.Width = extent.Width;
            }

            if (double.IsInfinity(viewport.Height))
            {
                viewport.Height = extent.Height;
            }

            _Extent = extent;
            _Viewport = viewport;

            // Without an owner, the values are stored only.
            if (this.ScrollOwner != null)
            {
                ScrollOwner.InvalidateScrollInfo();
            }
        }

        /// <summary>
        /// Last size reported by SizeChanged.
        /// </summary>
        private Size _size = new Size(0, 0);
        /// <summary>
        /// Draws in a fixed order: background, hour scale, row names, then bars. Bars must come
        /// after rows because the data passes look up the row lists the name passes just rebuilt.
        /// </summary>
        private void DrawDay(DrawingContext drawingContext,
                                     DateTime dtDateSelected)
        {
            Rect rcLocal = new Rect(new Point(0, 0), _size);
			// A zero width means no SizeChanged has arrived yet, so nothing is drawn.
			if (rcLocal.Width == 0) return;	// nichts gerechnet

			g_fWidthOneDay = rcLocal.Width;

            System.DateTime dtDateSelected1Month = new System.DateTime(dtDateSelected.Year, dtDateSelected.Month, 1, 0, 0, 0);
            Rect rcUserInfo = new Rect(
						0, 0,
						g_iUserWidth, g_iUserRowHeight);

            // Height of the name column background. It uses the m_alMember count in every mode.
            int iYMax = (m_alMember.Count + 1) * (int)rcUserInfo.Height;

            int month = dtDateSelected1Month.Month; // go to the 1st of month
            double g_fMonthTextWidth = rcUserInfo.Right;

            double g_fWidthForMonthName = rcLocal.X;
            double g_fWidthCorrection = rcLocal.X;
            double g_fCalendarMonthWidth = rcLocal.Width;

            // The background is drawn first so the lines and bars land on top of it.
            DrawLeftAndTopBackground(
                    drawingContext,
                    rcLocal,
                    iYMax,
                    m_ToDisplay
                    );

            DrawHourLines(
                drawingContext,
                m_ToDisplay
                );

            // Each mode draws its own rows and then its bars.
            if (m_ToDisplay == DB_Connect.ToDisplay.Mode_1)
            {
                DrawRooms(drawingContext,
                          rcLocal,
                          dtDateSelected);

                DrawDataRooms(drawingContext,
                              rcLocal,
                              dtDateSelected);
            }
            else if (m_ToDisplay == DB_Connect.ToDisplay.Mode_2)
            {
                DrawBehandler(drawingContext,
                              rcLocal,
                              dtDateSelected);

                DrawDataBehandler(drawingContext,
                                  rcLocal,
                                  dtDateSelected);
            }
            else if (m_ToDisplay == DB_Connect.ToDisplay.Mode_3)
            {
                DrawNames(drawingContext,
                          rcLocal,
                          dtDateSelected);

                DrawData(drawingContext,
                         rcLocal,
                         dtDateSelected);
            }



            base.OnRender(drawingContext);
        }

        /// <summary>
        /// Draws one vertical line and one two-digit label per hour, both ends included. Example:
        /// hours 8 to 18 give 11 lines. Lines run from the hour band at y=H down to (rows+2)*H, and
        /// the row count is queried again for the mode.
        /// </summary>
        private void DrawHourLines(
               System.Windows.Media.DrawingContext drawingContex,
               DB_Connect.ToDisplay toDisplay)
        {
            int iCountNames = 0;
            if (toDisplay == DB_Connect.ToDisplay.Mode_1)
            {
                iCountNames = m_db_connectDB.GetRoomsAsList().Count;
            }
            else if (toDisplay == DB_Connect.ToDisplay.Mode_2)
            {
                iCountNames = m_db_connectDB.GetMembersInGroup("0", true, m_bShowAsc).Count;
            }
            else if (toDisplay == DB_Connect.ToDisplay.Mode_3)
            {
                iCountNames = m_db_connectDB.GetMembersInGroup("1", true, m_bShowAsc).Count;
            }
            // The date is fixed and only its hour is formatted. m_iHourFrom must be 0 to 23, or
            // this throws and OnRender shows the error text.
            System.DateTime dtTimeStart = new DateTime(2000, 1, 1, m_iHourFrom, 0, 0, 0);
            // Labels roll over through the date. Example: hours 22 to 24 give the labels 22, 23
            // and 00.
            for (double i = 0.0;
                        i <= m_iHourTo - m_iHourFrom;
                        i+=1.0)
			{
                // Example: column 130 and one hour 120 px wide put hour index 3 at x=490.
                double x = (i * GetPanelOneHourWidth()) + g_rcUserInfo.Width;
                drawingContex.DrawLine(m_penBlue, new Point(x, g_rcUserInfo.Height),
                                        new Point(x, iCountNames * g_rcUserInfo.Height + (2 * g_rcUserInfo.Height)));

                // Each label is drawn 5 px left of its line, at y=10.
                FormattedText formatedText = new FormattedText(
                                                dtTimeStart.Hour.ToString("D2"), 
                    System.Globalization.CultureInfo.CurrentUICulture,
                    FlowDirection.LeftToRight,
                    new Typeface("Verdana"),
                    10, System.Windows.Media.Brushes.Blue);
                    drawingContex.DrawText(formatedText, new Point(x - 5, 10));

                MarkNowTime(drawingContex);


                dtTimeStart += new TimeSpan(0, 1, 0, 0);	// one hour
			}
		}

        /// <summary>
        /// Width of one hour on the scale. Example: width 1330, column 130 and hours 8 to 18 give
        /// 1200/10 = 120 px.
        /// </summary>
        double GetPanelOneHourWidth()
        {
                    return (_size.Width - g_rcUserInfo.Width) / (double)(m_iHourTo - m_iHourFrom);
        }

        /// <summary>
        /// Draws a short marker from y=10 to y=35 at the current time, but only when the shown day
        /// is today.
        /// </summary>
        void MarkNowTime(
            System.Windows.Media.DrawingContext drawingContext
                )
        {
			if (m_dtFrom.DayOfYear == System.DateTime.Now.DayOfYear)
			{
	            if (m_dtFrom.Year == System.DateTime.Now.Year)
		        {
			        double dTimePos = g_rcUserInfo.Width;
			        // Example: at 10:30 with the scale starting at 8, x = 130 + 2.5*120 = 430
			        // using the widths above.
			        dTimePos = g_rcUserInfo.Width + 
				        (((System.DateTime.Now.TimeOfDay.Hours - m_iHourFrom) + ((double)System.DateTime.Now.Minute / 60.0)) * GetPanelOneHourWidth());

			        drawingContext.DrawLine(m_penYellow,
					        new Point(dTimePos, 10),
					        new Point(dTimePos, 35));
				}
			}
        }


        /// <summary>
        /// Fills the whole area, then the name column and the hour band, then draws a frame 15 px
        /// outside the rows. The frame height is (rows+1)*H plus both margins.
        /// </summary>
        private void DrawLeftAndTopBackground(
           System.Windows.Media.DrawingContext drawingContex,
           Rect rcToDraw,
           int iYMaxToDraw,
           DB_Connect.ToDisplay toDisplay)
        {
            // background
            drawingContex.DrawRectangle(m_brWhite, null,
                                        rcToDraw);

            // Name column strip, starting below the top band and iYMaxToDraw tall.
            drawingContex.DrawRectangle(m_brLightGray, null,
                                new Rect(rcToDraw.X, g_rcUserInfo.Height +
                                                          rcToDraw.Y, g_rcUserInfo.Width, iYMaxToDraw));
            // Hour band, one row high across the full width.
            drawingContex.DrawRectangle(m_brLightGray, null,
                                        new Rect(rcToDraw.X, g_rcUserInfo.Height +
                                                          rcToDraw.Y, rcToDraw.Width, g_rcUserInfo.Height));

			double dMargin = 15;
            int iCountNames = 0;
            if (toDisplay == DB_Connect.ToDisplay.Mode_1)
            {
                iCountNames = m_db_connectDB.GetRoomsAsList().Count;
            }
            else if (toDisplay == DB_Connect.ToDisplay.Mode_2)
            {
                iCountNames = m_db_connectDB.GetMembersInGroup("0", true, m_bShowAsc).Count;
            }
            else if (toDisplay == DB_Connect.ToDisplay.Mode_3)
            {
                iCountNames = m_db_connectDB.GetMembersInGroup("1", true, m_bShowAsc).Count;
            }

            // Example, 10 rows and H=17: the frame is 10*17+17+30 = 217 px tall and starts at y=2.
            drawingContex.DrawRectangle(null, m_penLightGrey,
                    new Rect(rcToDraw.X - dMargin,
                             g_rcUserInfo.Height + rcToDraw.Y - dMargin,
                             rcToDraw.Width + (2 * dMargin),
                             ((iCountNames * g_rcUserInfo.Height) + g_rcUserInfo.Height) + (2 * dMargin)));
        }

        /// <summary>
        /// Writes each non-empty room name and a line at its row's top edge, records the row's y,
        /// and ends with a line below the last row.
        /// </summary>
        private void DrawRooms(
            System.Windows.Media.DrawingContext drawingContext,
            Rect rcToDraw,
            DateTime dtDateSelected
            )
        {
            // i is raised before each use, so the first row's recorded y is 2*H.
            int i = 1;
            Rect rcUserInfo = g_rcUserInfo;
            // The text box starts at H-1 and moves down one row per name, so row k's text sits at
            // (k+2)*H-1.
            rcUserInfo.Offset(0, g_rcUserInfo.Height - 1);
            int iXOff = 5;
            string sName = string.Empty;

            // Empty names get no row, so list indexes count only the rows that are shown.
            ArrayList al = m_db_connectDB.GetRoomsAsList();
            m_RoomEventAndWhat.Clear();
            foreach (string s in al)
            {
                // The skipped names do not advance the row position.
                if (s.Length > 0)
                {
                    i += 1;
                    sName = s;
                    m_RoomEventAndWhat.Add(new RoomEventAndWhat(sName, (int)(i * g_rcUserInfo.Height), null));

                    rcUserInfo.Offset(rcToDraw.X, g_rcUserInfo.Height);

                    // write the name
                    FormattedText formattedText = new FormattedText(s, 
                        System.Globalization.CultureInfo.CurrentUICulture,
                        FlowDirection.LeftToRight,
                        new Typeface("Verdana"),
                        10, System.Windows.Media.Brushes.Blue);
                    drawingContext.DrawText(formattedText, new Point(rcUserInfo.TopLeft.X + iXOff, rcUserInfo.TopLeft.Y));
                    // draw a horizontal line
                    drawingContext.DrawLine(m_penGrey,
                                            new Point(g_iUserWidth, rcUserInfo.Y),
                                            new Point(_size.Width, rcUserInfo.Y));
                }

            }
            drawingContext.DrawLine(m_penGrey,
                   new Point(g_iUserWidth, rcUserInfo.Y + g_rcUserInfo.Height),
                   new Point(_size.Width, rcUserInfo.Y + g_rcUserInfo.Height));
        }

        /// <summary>
        /// Same layout as DrawRooms, with the rows taken from group "0".
        /// </summary>
        private void DrawBehandler(
                System.Windows.Media.DrawingContext drawingContext,
                Rect rcToDraw,
                DateTime dtDateSelected
                )
        {
            int i = 1;
            Rect rcUserInfo = g_rcUserInfo;
            rcUserInfo.Offset(0, g_rcUserInfo.Height - 1);
            int iXOff = 5;
            string sName = string.Empty;

            // This query uses the same sort flag as the other row and count queries.
            ArrayList al = m_db_connectDB.GetMembersInGroup(
                "0", true, m_bShowAsc);
            m_BehandlerEventAndWhat.Clear();
            foreach (string s in al)
            {
                if (s.Length > 0)
                {
                    i += 1;
                    sName = s;
                    m_BehandlerEventAndWhat.Add(new BehandlerEventAndWhat(sName, (int)(i * g_rcUserInfo.Height), null));

                    rcUserInfo.Offset(rcToDraw.X, g_rcUserInfo.Height);

                    // write the name
                    FormattedText formattedText = new FormattedText(s,
                        System.Globalization.CultureInfo.CurrentUICulture,
                        FlowDirection.LeftToRight,
                        new Typeface("Verdana"),
                        10, System.Windows.Media.Brushes.Blue);

                    drawingContext.DrawText(formattedText, new Point(rcUserInfo.TopLeft.X + iXOff, rcUserInfo.TopLeft.Y));
                    // draw a horizontal line
                    drawingContext.DrawLine(m_penGrey,
                                            new Point(g_iUserWidth, rcUserInfo.Y),
                                            new Point(_size.Width, rcUserInfo.Y));
                }
            }
            drawingContext.DrawLine(m_penGrey,
                                    new Point(g_iUserWidth, rcUserInfo.Y + g_rcUserInfo.Height),
                                    new Point(_size.Width,  rcUserInfo.Y + g_rcUserInfo.Height));
        }

        /// <summary>
        /// Same layout as DrawRooms, with the rows taken from m_alMember where the first character
        /// lies in the letter range.
        /// </summary>
        private void DrawNames(
                System.Windows.Media.DrawingContext drawingContext,
                Rect rcToDraw,
                DateTime dtDateSelected
                )
        {
            int i = 1;
            Rect rcUserInfo = g_rcUserInfo;
            rcUserInfo.Offset(0, g_rcUserInfo.Height - 1);
            int iXOff = 5;
            string sName = string.Empty;

            m_MemberEventAndWhat.Clear();
            foreach (string s in m_alMember)
            {
                // The comparison is by char code. Example: with A to Z, a name starting with "a"
                // is skipped.
                if (s.Length > 0)
                    if (s[0] >= m_sAlphaLow[0] &&
                        s[0] <= m_sAlphaHigh[0])
                {
                    i += 1;
                    sName = s;
                    m_MemberEventAndWhat.Add(new MemberEventAndWhat(sName, (int)(i * g_rcUserInfo.Height), null));

                    rcUserInfo.Offset(rcToDraw.X, g_rcUserInfo.Height);

                    // write the name
                    FormattedText formattedText = new FormattedText(s,
                        System.Globalization.CultureInfo.CurrentUICulture,
                        FlowDirection.LeftToRight,
                        new Typeface("Verdana"),
                        10, System.Windows.Media.Brushes.Blue);

                    drawingContext.DrawText(formattedText, new Point(rcUserInfo.TopLeft.X + iXOff, rcUserInfo.TopLeft.Y));
                    // draw a horizontal line
                    drawingContext.DrawLine(m_penGrey,
                                            new Point(g_iUserWidth, rcUserInfo.Y),
                                            new Point(_size.Width, rcUserInfo.Y));
                }
            }
            drawingContext.DrawLine(m_penGrey,
                                    new Point(g_iUserWidth, rcUserInfo.Y + g_rcUserInfo.Height),
                                    new Point(_size.Width, rcUserInfo.Y + g_rcUserInfo.Height));
        }

        /// <summary>
        /// Loads the bookings of the whole day, from 00:00:00 to 23:59:59, and draws each one whose
        /// Behandler name has a row. Bookings without a matching row are not drawn.
        /// </summary>
        private void DrawDataBehandler(
            System.Windows.Media.DrawingContext drawingContext,
           Rect rcToDraw,
           DateTime dtDateSelected
           )            
        {
            // Only the calendar day of dtDateSelected is used, and its time part is dropped.
            DateTime dtFrom = new DateTime(dtDateSelected.Year, dtDateSelected.Month, dtDateSelected.Day,
                                            0, 0, 0);
            DateTime dtTo = new DateTime(dtDateSelected.Year, dtDateSelected.Month, dtDateSelected.Day,
                                            23, 59, 59);

                // Replaces the stored booking list with this day's bookings.
                m_holidaysAndEvents = m_db_connectDB.HolidaysAndEventsGet(
                                            g_sAll, /*sMember all*/ 
                                            dtFrom,
                                            dtTo,
                                             /* bInsideOnly */ true, m_BehandlerKunde);
            foreach (HolidaysAndEventsEx he in m_holidaysAndEvents)
            {
                // Returns the first row with an exactly equal name, or -1.
                int iNr = SearchReplaceBinarySearchBehandler(m_BehandlerEventAndWhat, he.Behandler());
                if (iNr != -1)
                {
                    // Example, H=17 and row 0: y=34, which lies just below the hour band.
                    double dY = (iNr * g_rcUserInfo.Height) + (2 * g_rcUserInfo.Height);
                    double dXFrom = GetPosOutOfTime(m_db_connectDB.ConvertToUniversalTime(he.From()));
                    double dXTo = GetPosOutOfTime(m_db_connectDB.ConvertToUniversalTime(he.To()));


                    // dXTo - dXFrom - 2 leaves a 2 px gap between neighbouring bars. A booking shorter
                    // than 2 px of scale gets width 0, since Rect throws on a negative width.
                    Rect rcUserInfo = new Rect(
                            dXFrom,
                            dY,
                            Math.Max(dXTo - dXFrom - 2, 0),
                            g_rcUserInfo.Height - 1);

                    System.Windows.Media.Brush brush = null;
                    // A new brush for each bar keeps the opacity change off any shared brush.
                    brush = new SolidColorBrush(he.color());
                    ((SolidColorBrush)brush).Opacity = (m_db_connectDB.ConvertToUniversalTime(he.To()) < System.DateTime.Now) ? dOpacityInPast : 1;
                    drawingContext.DrawRoundedRectangle(brush,
                            m_penBlueThick,
                            rcUserInfo, 
                            10, 5);
                }
            }
        }

        /// <summary>
        /// Same as DrawDataBehandler, matching each booking's Raum() against the room rows.
        /// </summary>
        private void DrawDataRooms(
           System.Windows.Media.DrawingContext drawingContext,
           Rect rcToDraw,
           DateTime dtDateSelected
           )
        {
            DateTime dtFrom = new DateTime(dtDateSelected.Year, dtDateSelected.Month, dtDateSelected.Day,
                                            0, 0, 0);
            DateTime dtTo = new DateTime(dtDateSelected.Year, dtDateSelected.Month, dtDateSelected.Day,
                                            23, 59, 59);

            m_holidaysAndEvents = m_db_connectDB.HolidaysAndEventsGet(
                                                g_sAll, /*sMember all*/ 
                                                dtFrom,
                                                dtTo,
													 /* bInsideOnly */ true, m_BehandlerKunde);
            foreach (HolidaysAndEventsEx he in m_holidaysAndEvents)
            {
                // Returns the first room row with an exactly equal name, or -1.
                int iNr = SearchReplaceBinarySearchRooms(m_RoomEventAndWhat, he.Raum());
                if (iNr != -1)
                {
                    double dY = (iNr * g_rcUserInfo.Height) + (2 * g_rcUserInfo.Height);
                    double dXFrom = GetPosOutOfTime(m_db_connectDB.ConvertToUniversalTime(he.From()));
                    double dXTo = GetPosOutOfTime(m_db_connectDB.ConvertToUniversalTime(he.To()));


                    Rect rcUserInfo = new Rect(
                            dXFrom,
                            dY,
                            Math.Max(dXTo - dXFrom - 2, 0),
                            g_rcUserInfo.Height - 1);

                    System.Windows.Media.Brush brush = null;
                        brush = new SolidColorBrush(he.color());
                    ((SolidColorBrush)brush).Opacity = (m_db_connectDB.ConvertToUniversalTime(he.To()) < System.DateTime.Now) ? dOpacityInPast : 1;
                    drawingContext.DrawRoundedRectangle(
                            brush,
                            m_penBlueThick,
                            rcUserInfo,
                            10, 5);
                }
            }
        }

        /// <summary>
        /// Same as DrawDataBehandler, matching each booking's Member() against the shown member
        /// rows, which follow the letter range.
        /// </summary>
        private void DrawData(
            System.Windows.Media.DrawingContext drawingContext,
           Rect rcToDraw,
           DateTime dtDateSelected
           )
        {
            DateTime dtFrom = new DateTime(dtDateSelected.Year, dtDateSelected.Month, dtDateSelected.Day,
                                            0, 0, 0);
            DateTime dtTo = new DateTime(dtDateSelected.Year, dtDateSelected.Month, dtDateSelected.Day,
                                            23, 59, 59);

            m_holidaysAndEvents = m_db_connectDB.HolidaysAndEventsGet(
                                                g_sAll, /*sMember all*/ 
                                                dtFrom,
                                                dtTo,
                                                /* bInsideOnly */ true, m_BehandlerKunde);
            foreach (HolidaysAndEventsEx he in m_holidaysAndEvents)
            {
                // Returns the first member row with an exactly equal name, or -1.
                int iNr = SearchReplaceBinarySearch(m_MemberEventAndWhat, he.Member());
                if (iNr != -1)
                {
                    double dY = (iNr * g_rcUserInfo.Height) + (2 * g_rcUserInfo.Height);
                    double dXFrom = GetPosOutOfTime(m_db_connectDB.ConvertToUniversalTime(he.From()));
                    double dXTo = GetPosOutOfTime(m_db_connectDB.ConvertToUniversalTime(he.To()));


                    Rect rcUserInfo = new Rect(
                            dXFrom,
                            dY,
                            Math.Max(dXTo - dXFrom - 2, 0),
                            g_rcUserInfo.Height - 1);

                    System.Windows.Media.Brush brush = null;
                        brush = new SolidColorBrush(he.color());
                    ((SolidColorBrush)brush).Opacity = (m_db_connectDB.ConvertToUniversalTime(he.To()) < System.DateTime.Now) ? dOpacityInPast : 1;
                    drawingContext.DrawRoundedRectangle(
                            brush,
                            m_penBlueThick,
                            rcUserInfo,
                            10, 5);
                }
            }

        }

        /// <summary>
        /// Converts a time to x using only its hour and minute, ignoring the date and seconds.
        /// Example: 10:30 with the scale from 8 and 120 px per hour gives 130 + 2.5*120 = 430.
        /// Times before m_iHourFrom fall left of the scale start.
        /// </summary>
        private double GetPosOutOfTime(System.DateTime dt)
        {
            return g_rcUserInfo.Width +
                (((dt.Hour - m_iHourFrom) + ((double)dt.Minute / 60.0)) * GetPanelOneHourWidth());
        }

        DateTime GetTimeOutOfPos(Point pt)
        {
            // Results always fall on the shown day, counted from m_iHourFrom.
            System.DateTime dtFrom = new DateTime(m_dtFrom.Year, m_dtFrom.Month, m_dtFrom.Day, m_iHourFrom, 0, 0);
            // dPixelsPerMinute is pixels per minute of the hour scale and dMinutes is minutes after
            // m_iHourFrom. Example: width 1330, name column 130, hours 8 to 18 give dPixelsPerMinute =
            // 1200/600 = 2. x=430 then gives dMinutes=150, which is 10:30 on the shown day. x left of
            // the name column gives a time before m_iHourFrom.
            double dPixelsPerMinute = (g_fWidthOneDay - g_iUserWidth) / ((double)(m_iHourTo - m_iHourFrom) * 60.0);

            double dMinutes = (pt.X - (double)g_iUserWidth) / dPixelsPerMinute;

            // Minutes times 60 gives seconds, and 10^7 ticks make one second. Example: 150 minutes
            // gives 9,000 s or 90,000,000,000 ticks. The cast drops any fraction of a tick.
            return dtFrom +
                new System.TimeSpan((Int64)((dMinutes * 60 /*minutes*/ ) * (1000/*ms*/ * 1000/*us*/ * 10)/*10 Ticks to us*/));
        }

        public string GetNameFromYPoint(
            int Y,
            bool bRowAbove)
        {
            double y = (double)Y;
            try
            {
                int minus = 0;
                if (bRowAbove) minus = 1;
                // Maps a y position to an index into the row list of the current mode. With row
                // height H the k-th shown row covers y from (k+2)*H to (k+3)*H, and the division
                // gives k. bRowAbove then subtracts one more. Example, H=17 and Y=60: (60-17)/17 - 1
                // = 1.53, so the index is 1, or 0 with bRowAbove. Floor keeps the hour scale band
                // above the first row negative. An index outside the list, including a negative
                // one from the header area, throws and comes back as an empty string.
                int iNr = (int)Math.Floor((
						y - g_rcUserInfo.Height) / g_rcUserInfo.Height - 1) - minus;

                // Any mode other than Mode_1 and Mode_2 reads the member list.
                if (m_ToDisplay == DB_Connect.ToDisplay.Mode_1)
                {
                    return m_RoomEventAndWhat[iNr].m_sRoom;
                }
                else if (m_ToDisplay == DB_Connect.ToDisplay.Mode_2)
                {
                    return m_BehandlerEventAndWhat[iNr].m_sBehandler;
                }
                else
                {
                    return m_MemberEventAndWhat[iNr].m_sMember;
                }
            }
            catch (Exception ex)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Linear scan by position that returns the index of the first exactly equal name, or -1
        /// when none matches. Duplicate names map to the first row.
        /// </summary>
        private int SearchReplaceBinarySearch(List<MemberEventAndWhat> al, string sToFind)
        {
            int iFound = -1;
            IEnumerator ie = al.GetEnumerator();
            while (ie.MoveNext())
            {
                iFound++;
                MemberEventAndWhat m = (MemberEventAndWhat)ie.Current;
                // String equality here is ordinal and case-sensitive.
                if (sToFind == m.m_sMember) {
                    return
                        iFound;
                }
            }
            return -1;
        }

        /// <summary>
        /// Same scan as SearchReplaceBinarySearch, over room rows.
        /// </summary>
        private int SearchReplaceBinarySearchRooms(List<RoomEventAndWhat> al, string sToFind)
        {
            int iFound = -1;
            IEnumerator ie = al.GetEnumerator();
            while (ie.MoveNext())
            {
                iFound++;
                RoomEventAndWhat m = (RoomEventAndWhat)ie.Current;
                if (sToFind == m.m_sRoom)
                {
                    return
                        iFound;
                }
            }
            return -1;
        }

        /// <summary>
        /// Same scan as SearchReplaceBinarySearch, over Behandler rows.
        /// </summary>
        private int SearchReplaceBinarySearchBehandler(List<BehandlerEventAndWhat> al, string sToFind)
        {
            int iFound = -1;
            IEnumerator ie = al.GetEnumerator();
            while (ie.MoveNext())
            {
                iFound++;
                BehandlerEventAndWhat m = (BehandlerEventAndWhat)ie.Current;
                if (sToFind == m.m_sBehandler)
                {
                    return
                        iFound;
                }
            }
            return -1;
        }

        /// <summary>
        /// Creates each brush and pen only when it is still null, so later calls keep the existing
        /// objects.
        /// </summary>
        private void CreateGdiObjects()
        {
            if (m_brBlack == null)
            {
                m_brBlack = new SolidColorBrush(Colors.DarkBlue);
            }
            if (m_brSaturday == null)
            {
                m_brSaturday = new SolidColorBrush(Colors.LightSteelBlue);
            }
            if (m_brSunday == null)
            {
                m_brSunday = new SolidColorBrush(Colors.LightBlue);
            }
            if (m_brWeekend == null)
            {
                m_brWeekend = new SolidColorBrush(Colors.DarkGoldenrod);
            }
            if (m_brPink == null)
            {
                m_brPink = new SolidColorBrush(Colors.DarkOrange);
            }
            if (m_brWhite == null)
            {
                m_brWhite = new SolidColorBrush(Colors.White);
            }
            if (m_brLightGray == null)
            {
                m_brLightGray = new SolidColorBrush(Colors.Wheat);
            }
            if (m_brGray == null)
            {
                m_brGray = new SolidColorBrush(Colors.Gray);
            }
            if (m_brWeek == null)
            {
                m_brWeek = new SolidColorBrush(Colors.Tomato);
            }
            if (m_brBackground == null)
            {
                m_brBackground = new SolidColorBrush(Colors.Wheat);
            }
            if (m_brNow == null)
            {
                m_brNow = new SolidColorBrush(Colors.LightGreen);
            }
            if (m_brLightGrey == null)
            {
                m_brLightGrey = new SolidColorBrush(Colors.AntiqueWhite);
            }
            if (m_brSelected == null)
            {
                m_brSelected = new SolidColorBrush(Colors.Blue);
            }

            // This shares the m_brBlack instance rather than making a new brush.
            if (m_brActual == null)
            {
                m_brActual = m_brBlack;
            }


            // Pens reuse brushes: both blue pens draw with m_brSunday, m_penYellow with m_brWeek,
            // m_penGrey with m_brNow and m_penLightGrey with m_brSaturday.
            if (m_penBlue == null)
            {
                m_penBlue = new Pen(m_brSunday, 1.0);
            }
            if (m_penBlueThick == null)
            {
                m_penBlueThick = new Pen(m_brSunday, 2.0);
            }
            if (m_penYellow == null)
            {
                m_penYellow = new Pen(m_brWeek, 2.0);
            }
            if (m_penGrey == null)
            {
                m_penGrey = new Pen(m_brNow, 1.0);
            }
            if (m_penLightGrey == null)
            {
                m_penLightGrey = new Pen(m_brSaturday, 2.0);
            }
        }

    }

}
