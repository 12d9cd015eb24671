/*
 * Shows a week of bookings beside a calendar, with combo boxes to filter by therapist and by room.
 * Window_Loaded fills the boxes from m_db_connectDB. Each change of date or filter goes through
 * ShowFramRendererWeek, which takes the calendar's date (or today), marks that week in the
 * calendar and passes the date and both filters to myFramRendererWeek. The owner must set
 * m_MainWindow and m_db_connectDB before the window loads, because the load and close handlers use
 * them without a null check.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Resources;

namespace Raumplaner2
{
    /// <summary>
    /// Interaction logic for WeekWindow.xaml
    /// </summary>
    public partial class WeekWindow : Window
    {
        /// <summary>
        /// Owner window. The close handlers clear its m_wndWeekIsShown flag, and btnGoto_Click asks
        /// it to show the selected day.
        /// </summary>
        public MainWindow m_MainWindow;
        /// <summary>
        /// Supplies the therapist, patient and room lists that Window_Loaded reads.
        /// </summary>
        public DB_Connect m_db_connectDB;

        /// <summary>
        /// Placeholder put at index 0 of both filter combo boxes. As a filter it stands for no
        /// filter.
        /// </summary>
        String sAll =  "*** Alle ***";
        /// <summary>
        /// Therapist names from group "0". They follow sAll in cbTherapeut.
        /// </summary>
        ArrayList m_alTherapeut = new ArrayList();
        ArrayList m_alPatient = new ArrayList();
        ArrayList m_alRooms = new ArrayList();



        public WeekWindow()
        {
            InitializeComponent();
           
            btnGoto.IsEnabled = false;
        }

        /// <summary>
        /// A date change keeps the filters the combo boxes show.
        /// </summary>
        private void calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            ShowFramRendererWeek((string)cbTherapeut.SelectedItem ?? sAll, (string)cbRaum.SelectedItem ?? sAll);
        }

        private void CalendarMarkWeek(DateTime dt)
        {
            // MultipleRange lets the calendar hold all seven days at once; a single-date mode
            // would keep only one of them.
            calendar.SelectionMode = CalendarSelectionMode.MultipleRange;

            CalendarOwn calendClass = new CalendarOwn();
            // The day PrevMonday returns and the six days after it are selected. For example, if
            // it returns the 10th, the 10th to the 16th are marked.
            DateTime dtDay = calendClass.PrevMonday(dt);

            calendar.SelectedDates.Add(dtDay);
            dtDay = dtDay + new TimeSpan(1, 0, 0, 0);

            calendar.SelectedDates.Add(dtDay);
            dtDay = dtDay + new TimeSpan(1, 0, 0, 0);

            calendar.SelectedDates.Add(dtDay);
            dtDay = dtDay + new TimeSpan(1, 0, 0, 0);

            calendar.SelectedDates.Add(dtDay);
            dtDay = dtDay + new TimeSpan(1, 0, 0, 0);

            calendar.SelectedDates.Add(dtDay);
            dtDay = dtDay + new TimeSpan(1, 0, 0, 0);

            calendar.SelectedDates.Add(dtDay);
            dtDay = dtDay + new TimeSpan(1, 0, 0, 0);

            calendar.SelectedDates.Add(dtDay);
            dtDay = dtDay + new TimeSpan(1, 0, 0, 0);
        }

        private void cb_Therapeut_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // While the boxes are being filled, cbRaum can still have SelectedIndex -1, so
                // Items[-1] throws; the catch ignores that case.
                ShowFramRendererWeek((string)(cbTherapeut.Items[cbTherapeut.SelectedIndex]), ((string)cbRaum.Items[cbRaum.SelectedIndex]));
            }
            catch (Exception ex)
            {
                // dieses Exception tritt bei der Initialisierung auf.
                // Routine quick and dirty abfangen
            }

        }

        private void cbRaum_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string str = (string)((System.Windows.Controls.ComboBox)sender).SelectedValue;
            try
            {
                ShowFramRendererWeek((string)(cbTherapeut.Items[cbTherapeut.SelectedIndex]), ((string)cbRaum.Items[cbRaum.SelectedIndex]));
            }
            catch (Exception ex)
            {
                // dieses Exception tritt bei der Initialisierung auf.
                // Routine quick and dirty abfangen
            }
        }

        private void cb_Patient_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores both combo boxes and shows the week with no therapist or room filter.
            ShowFramRendererWeek(sAll, sAll);
        }

        void ShowFramRendererWeek(string sTherapeut, string sRaum)
        {
            try
            {
                // Gives the renderer a back-reference to this window before it draws.
                this.myFramRendererWeek.m_weekWindow = this;
                DateTime dt = DateTime.Now;
                // Drops the time of day, so the default date is today at midnight.
                dt = new DateTime(dt.Year, dt.Month, dt.Day);
                if (this.calendar.SelectedDate != null)
                    dt = this.calendar.SelectedDate.Value;

                CalendarMarkWeek(dt);

                this.myFramRendererWeek.Show(dt, sTherapeut, sRaum);
            }
            catch (Exception ex)
            {
                // Any error from marking the week or drawing it ends in a message box instead of
                // leaving the handler.
                MessageBox.Show("Fehler: " + ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        private void MenuItemPrint_Click(object sender, RoutedEventArgs e)
        {
            // The Free licence model stops printing here with a notice.
            if (License.s_ProgramLicenceModel == ProgramLicenceModel.Free)
            {
                MessageBox.Show("Das wird in Ihrer Version nicht unterstützt !" + "\r\nSie können jederzeit eine andere wählen !", "", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            System.Windows.Controls.PrintDialog printDialog = new System.Windows.Controls.PrintDialog();
            printDialog.PageRangeSelection = System.Windows.Controls.PageRangeSelection.AllPages;
            printDialog.PrintTicket.PageOrientation = System.Printing.PageOrientation.Landscape;
            printDialog.UserPageRangeEnabled = true;

            Nullable<bool> print = printDialog.ShowDialog();
            if (print == true)
            {
                // Prints the week renderer control itself, so the output matches what is on
                // screen.
                printDialog.PrintVisual(myFramRendererWeek, "SeltaLix");
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Tells MainWindow that the week window is no longer open.
            m_MainWindow.m_wndWeekIsShown = false;
        }

        private void Window_Closed_1(object sender, EventArgs e)
        {
            this.m_MainWindow.m_wndWeekIsShown = false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.m_alTherapeut = this.m_db_connectDB.GetMembersInGroup("0", false, true);
            this.m_alPatient = this.m_db_connectDB.GetMembersInGroup("1", false, true);
            this.m_alRooms = this.m_db_connectDB.GetRoomsAsList();

            // Filling sAll at index 0 first means index 0 always means no filter.
            ArrayList alRoomTimes = this.m_db_connectDB.GetRoomsAsList();
            cbTherapeut.Items.Add(sAll);
            foreach (string s in m_alTherapeut)
                cbTherapeut.Items.Add(s);
            // This fires cb_Therapeut_SelectionChanged while cbRaum is still empty, so that call
            // fails quietly. Only the cbRaum selection below draws the first unfiltered week.
            cbTherapeut.SelectedIndex = 0;

            cbRaum.Items.Add(sAll);
            foreach (string str in m_alRooms)
                cbRaum.Items.Add(str);
            cbRaum.SelectedIndex = 0;
        }

        private void myFramRendererWeek_Loaded(object sender, RoutedEventArgs e)
        {
            // Setting the date fires calendar_SelectedDatesChanged, which draws the week with the
            // current filters.
            this.calendar.SelectedDate = DateTime.Now;
        }

        private void btnGoto_Click(object sender, RoutedEventArgs e)
        {
            // the current item is shown in weekwindow. Go to this day in mainwindow
            this.m_MainWindow.ShowFromWeekWindow(this.myFramRendererWeek.m_dtSelectedDay);
        }
    }
}
