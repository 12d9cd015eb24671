/*
 * Shows a window that lists one selected member's contact data and their events within a chosen
 * date range in a rich text box, and can print it. Activation fills the combo box from group 1 and
 * builds the text. After that, every change of calendar dates or combo selection, and every button
 * or radio click, rebuilds the whole document through SetText. SetStartEnd turns the calendar
 * selection into a day-aligned start and end, which SetText uses both to query events and to
 * filter them. The MainWindow and DB_Connect fields must be assigned before activation, and
 * closing clears the main window's shown flag.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Raumplaner2
{
    public partial class ReportWindow : Window
    {
        public MainWindow       m_MainWindow;
        public DB_Connect       m_db_connectDB;
        private DB_Connect.BehandlerKunde    m_BehandlerKunde;

        private System.DateTime m_dtStart;
        // Unbounded until a date is picked, as after SetStartEnd falls back.
        private System.DateTime m_dtEnd = DateTime.MaxValue;

        public ReportWindow()
        {
            InitializeComponent();
        }

        ArrayList m_alMember = new ArrayList();

        private void Window_Activated(object sender, EventArgs e)
        {
            // Cleared first because Activated fires each time the window becomes active again,
            // which would otherwise add the members a second time.
            combobox.Items.Clear();

            ArrayList alMember = m_db_connectDB.GetMembersInGroup("1", true, true);
            for (int i = 0; i < alMember.Count; i++)
            {
                // Each member goes in as its ToString text, which SetText later splits and
                // compares against event members.
                combobox.Items.Add(alMember[i].ToString());
            }
            SetText();
        }

        private void SetText()
        {
            var fd = new FlowDocument();
            var paragraph = new Paragraph();

            // Stays MinValue until a date is picked, and again after SetStartEnd falls back, so no
            // date line is written then; the end is MaxValue in both cases.
            if (m_dtStart != DateTime.MinValue)
            {
                // A single day, for example that day at 00:00:00 to the same day at 23:59:59,
                // prints one date; otherwise the range is printed.
                if ((m_dtStart.Year == m_dtEnd.Year) && (m_dtStart.Month == m_dtEnd.Month) && (m_dtStart.Day == m_dtEnd.Day))
                {
                    fd.Blocks.Add(new Paragraph(new Run("Datum: " + m_dtStart.ToShortDateString())));
                }
                else
                {
                    fd.Blocks.Add(new Paragraph(new Run("Datum: " + m_dtStart.ToShortDateString() + " - " + m_dtEnd.ToShortDateString())));
                }
            }

            if (combobox.SelectedValue == null)
            {
                fd.Blocks.Add(new Paragraph(new Run("bitte einen Mitarbeiter auswählen !")));
                richTextbox.Document = fd;
                return;
            }

            // The entry is split at commas as name, vorname, anrede. The whole string is also
            // what events are matched against below.
            string sMember = combobox.SelectedValue.ToString();

            string[] sSplitted = sMember.Split(',');

            string sAnrede  = string.Empty;
            string sVorname = string.Empty;
            string sName    = string.Empty;

            // With no comma all three parts stay empty and the lookup gets empty strings; a
            // two-part entry leaves only sAnrede empty.
            if (sSplitted.Count() > 1)
            {
                sAnrede  = sSplitted.Count() > 2 ? sSplitted[2].Trim() : string.Empty;
                sVorname = sSplitted[1].Trim();
                sName    = sSplitted[0].Trim();
            }

            DataTable dt = m_db_connectDB.GetMemberData(sAnrede, sVorname, sName);

            // The first row's first nine columns are read by position, so GetMemberData must
            // return them in exactly this order.
            string sRowAnrede = Convert.ToString(dt.Rows[0].ItemArray[0]);
            string sRowVorname = Convert.ToString(dt.Rows[0].ItemArray[1]);
            string sRowName = Convert.ToString(dt.Rows[0].ItemArray[2]);
            string sRowTel1 = Convert.ToString(dt.Rows[0].ItemArray[3]);
            string sRowMobile = Convert.ToString(dt.Rows[0].ItemArray[4]);

            string sRowPLZ = Convert.ToString(dt.Rows[0].ItemArray[5]);
            string sRowCity = Convert.ToString(dt.Rows[0].ItemArray[6]);
            string sRowStreet = Convert.ToString(dt.Rows[0].ItemArray[7]);
            string sRowEmail = Convert.ToString(dt.Rows[0].ItemArray[8]);


            paragraph.Inlines.Add(new Run(string.Format("{0} {1} {2}\n{3}, {4}\n{5} {6}\n{7}\n{8}", sRowAnrede, sRowVorname, sRowName, sRowTel1, sRowMobile, sRowPLZ, sRowCity, sRowStreet, sRowEmail)));

            // Events are fetched for group 1 over the whole selected range, then filtered by
            // member in the loop below.
            IEnumerator ie = m_db_connectDB.HolidaysAndEventsGet("1", m_dtStart, m_dtEnd, true, m_BehandlerKunde).GetEnumerator();

            paragraph.Inlines.Add(new Bold(new Run("\n")));

            // bFirst makes the red member heading appear once, before that member's first event,
            // even if none of its events then passes the date check.
            bool bFirst = true;

            int nNumber = 1;

            while (ie.MoveNext())
            {
                HolidaysAndEventsEx hef = (HolidaysAndEventsEx)ie.Current;

                //hier filtern wir
                if (hef.Member() == sMember)
                {
                    if (bFirst)
                    {
                        paragraph.Inlines.Add(new Bold(new Run("\n" + hef.Member() + ":\n")) { Foreground = Brushes.Red });
                        bFirst = false;
                    }

                    // Keeps only events that lie wholly inside the range, so an event that starts
                    // before the start or ends after the end is left out even if it overlaps.
                    if ((hef.From() >= m_dtStart) && (hef.To() <= m_dtEnd))
                    {
                        // Numbering counts only listed events, giving 1:, 2:, 3: and so on. The
                        // date is From's long date, and both times are passed through
                        // ConvertToUniversalTime first.
                        paragraph.Inlines.Add(new Run(nNumber.ToString() + ": " + hef.From().ToLongDateString() + ": " + m_db_connectDB.ConvertToUniversalTime(hef.From()).ToShortTimeString() + " - " + m_db_connectDB.ConvertToUniversalTime(hef.To()).ToShortTimeString() + "\n"));
                        nNumber++;
                    }
                }
            }
            richTextbox.Document = fd;

            fd.Blocks.Add(paragraph);
        }

        private void calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            SetStartEnd();
            SetText();
        }

        private void combobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetText();
        }

        private void btnGo_Click(object sender, RoutedEventArgs e)
        {
            SetText();
        }

        private void rbBehandler_Click(object sender, RoutedEventArgs e)
        {
            SetText();
        }

        private void rbPatient_Click(object sender, RoutedEventArgs e)
        {
            SetText();
        }

        private void rbRoom_Click(object sender, RoutedEventArgs e)
        {
            SetText();
        }

        private void rbTodo_Click(object sender, RoutedEventArgs e)
        {
            SetText();
        }

        private void SetStartEnd()
        {
            try
            {
                SelectedDatesCollection sdc = calendar.SelectedDates;
                int nCount = sdc.Count();
                // With nothing selected, sdc[0] throws and the catch below sets the unbounded
                // range.
                if (nCount == 0)
                {
                    m_dtEnd = m_dtStart = sdc[0];
                }
                else if (nCount >= 1)
                {
                    m_dtStart = sdc[0];
                    m_dtEnd = sdc[nCount - 1];
                }

                // Start moves to 00:00:00 and end to 23:59:59, so the range covers the whole of
                // each selected day.
                m_dtStart = new DateTime(m_dtStart.Year, m_dtStart.Month, m_dtStart.Day, 0, 0, 0);
                m_dtEnd   = new DateTime(m_dtEnd.Year, m_dtEnd.Month, m_dtEnd.Day, 23, 59, 59);
            }
            catch (Exception e)
            {
                m_dtStart = DateTime.MinValue;
                m_dtEnd = DateTime.MaxValue;
            }
        }

        private void MenuItem_PrintClick(object sender, RoutedEventArgs e)
        {
            PrintDialog printDialog = new PrintDialog();
            printDialog.PageRangeSelection = PageRangeSelection.AllPages;
            printDialog.UserPageRangeEnabled = true;
            bool? show = printDialog.ShowDialog();

            if (show == true)
            {
                // Prints the rich text box as a visual, so the output is the control as it appears
                // on screen rather than a paginated document.
                printDialog.PrintVisual(richTextbox, "TorbeTro Software");
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            m_MainWindow.m_wndReportIsShown = false;
        }
    }
}
