/*
 * Lists the members of one group from the SQLite wrapper in an editable grid and writes the whole
 * group back when OK is pressed. The constructor turns the caller's PersonIs into a group key,
 * loads the rows into the people collection and makes that collection the window's DataContext, so
 * grid edits change the Member objects directly. OK_Click saves each row in turn after the group's
 * stored data is cleared. Nothing is written on Cancel or when the window is closed any other way.
 * Printing sends the grid, as drawn, to the printer chosen in the dialog.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Collections;

namespace Raumplaner2
{
    public partial class AddMember : Window
    {
        /// <summary>
        /// One editable grid row. The properties become grid columns. A row the user adds in the
        /// grid starts with every property null.
        /// </summary>
        public class Member
        {
            public enum HerrFrau
            {
                Herr, Frau
            }

            public HerrFrau HrFr { get; set; }
            public string Anrede { get; set; }
            public string Vorname { get; set; }
            public string Name { get; set; }
            public string Tel1 { get; set; }
            public string mobile { get; set; }
            public string PLZ { get; set; }
            public string City { get; set; }
            public string Street { get; set; }
            public string email { get; set; }
            // Fields, not properties, so the generated grid shows no column for them. They carry
            // the stored image name and colour through the clear-and-resave in OK_Click.
            public string Bild;
            public object Color;
        }

        /// <summary>
        /// Data access used both for loading the list and for the clear-and-resave in OK_Click.
        /// </summary>
        SqliteEx m_sqliteEx;
        MainWindow m_pMainWindow;
        /// <summary>
        /// Surnames of the group, as returned by GetMembersInGroup with false as its second
        /// argument. The list is replaced on each load.
        /// </summary>
        ArrayList m_alMember = new ArrayList();
        /// <summary>
        /// Group key passed to every query: "0" for Behandler, "1" for Kunde. For any other
        /// PersonIs it stays "".
        /// </summary>
        string m_sToDo = "";

        ObservableCollection<Record> Records = new ObservableCollection<Record>();
        ObservableCollection<Member> people = new ObservableCollection<Member>();

        public AddMember(MainWindow parent, SqliteEx sqlite, PersonIs personIs)
        {
            m_pMainWindow = parent;
            m_sqliteEx = sqlite;

            InitializeComponent();

            // The title and group key are chosen together, so the loaded list and the later resave
            // always concern the same group.
            if (personIs == PersonIs.Behandler)
            {
                this.Title = "Therapeut-Verwaltung";
                m_sToDo = "0";
            }
            else
                if (personIs == PersonIs.Kunde)
                {
                    this.Title = "Patient-Verwaltung";
                    m_sToDo = "1";
                }

            ShowBehandlerKunde(m_sToDo);

            // The grid binds to people. Rows loaded above show at once, and rows added or deleted
            // in the grid change this collection.
            DataContext = people;
        }

        /// <summary>
        /// Rebuilds the list from the database, one query per member name. Columns 0 to 9 and 11 are
        /// read by position, in the order of the assignments below.
        /// </summary>
        void ShowBehandlerKunde(string sBehandlerKunde)
        {
            people.Clear();

            // Two lists are used. The surnames drive one GetMemberData query each, and the
            // full-name strings, built as "Name, Vorname, Anrede", filter the returned rows. For
            // example, Anrede "Frau", Vorname "Eva" and Name "Beispiel" must appear as "Beispiel,
            // Eva, Frau".
            m_alMember = m_sqliteEx.GetMembersInGroup( sBehandlerKunde, false, true);
            ArrayList alFullNames = m_sqliteEx.GetMembersInGroup(sBehandlerKunde, true, true);
            foreach (string sMemberName in m_alMember)
            {
                DataTable dt = m_sqliteEx.GetMemberData(sMemberName);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    Member me = new Member();
                    // Add is the last step in the try, so an exception while reading any column
                    // drops only that row, and loading goes on with the next one.
                    try
                    {
                        me.Anrede = Convert.ToString(dt.Rows[i].ItemArray[0]);
                        me.Vorname = Convert.ToString(dt.Rows[i].ItemArray[1]);
                        me.Name = Convert.ToString(dt.Rows[i].ItemArray[2]);
                        // GetMemberData matches the surname only: namesakes of other groups are left out.
                        if (!alFullNames.Contains(me.Name + ", " + me.Vorname + ", " + me.Anrede))
                            continue;
                        me.Tel1 = Convert.ToString(dt.Rows[i].ItemArray[3]);
                        me.mobile = Convert.ToString(dt.Rows[i].ItemArray[4]);
                        me.PLZ = Convert.ToString(dt.Rows[i].ItemArray[5]);
                        me.City = Convert.ToString(dt.Rows[i].ItemArray[6]);
                        me.Street = Convert.ToString(dt.Rows[i].ItemArray[7]);
                        me.email = Convert.ToString(dt.Rows[i].ItemArray[8]);
                        // Kept as the raw cell value, which may be DBNull. OK_Click checks for
                        // that before converting it.
                        me.Color = dt.Rows[i].ItemArray[9];
                        // Column 10 is not read here. Column 11 goes into Bild only so it can be
                        // saved again.
                        me.Bild = Convert.ToString(dt.Rows[i].ItemArray[11]);

                        people.Add(me);
                    }
                    catch (Exception)
                    { }
                }
            }
        }

        /// <summary>
        /// Stored data for the whole group is cleared first. The loop then writes every grid row
        /// back, with null fields replaced by "".
        /// </summary>
        void OK_Click(object sender, RoutedEventArgs e)
        {
            m_sqliteEx.ClearAllMemberData(m_sToDo);

            // get data from dataGrid
            foreach (Member aMember in people)
            {
                // Only these four fields are turned from null into "". mobile, Street, City, PLZ,
                // Bild and email are passed on as they are.
                if (aMember.Anrede == null)
                    aMember.Anrede = "";

                if (aMember.Vorname == null)
                    aMember.Vorname = "";

                if (aMember.Name == null)
                    aMember.Name = "";

                if (aMember.Tel1 == null)
                    aMember.Tel1 = "";

                m_sqliteEx.SaveMember(aMember.Anrede, aMember.Vorname, aMember.Name, m_sToDo, aMember.Tel1, aMember.mobile, aMember.Street, aMember.City, aMember.PLZ, aMember.Bild, aMember.email);
                // Only a stored, non-null colour is written back. It is converted to Int32 and
                // then to a colour by Util before ModifyMemberColor finds the member by name,
                // first name and salutation.
                if (aMember.Color != null && aMember.Color != DBNull.Value)
                    m_sqliteEx.ModifyMemberColor(aMember.Name, aMember.Vorname, aMember.Anrede, Util.ConvertIntToColor(Convert.ToInt32(aMember.Color)));
            }

            // No DialogResult is set, so a caller using ShowDialog gets false whether OK or Cancel
            // was pressed.
            Close();
        }

        void Cancel(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void group_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {}

        private void MenuItemPrint_Click(object sender, RoutedEventArgs e)
        {
            // The user may pick a page range in the dialog. PrintVisual then prints the grid as it
            // is rendered on screen, with the text below as the job description.
            PrintDialog printDlg = new PrintDialog();
            printDlg.PageRangeSelection = PageRangeSelection.AllPages;
            printDlg.UserPageRangeEnabled = true;

            if (printDlg.ShowDialog() == true)
            {
                printDlg.PrintVisual(dataGrid, "TorbeTro Software");
            }
        }
    }
}
