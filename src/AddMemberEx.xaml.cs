/*
 * Runs the same clear-and-resave member editor as AddMember, on DB_Connect, adding a picture for
 * each row and checks tied to the licence model. Loading fills each row's picture from its blob
 * column, or from a file in an Images folder beside the database when the row has a stored file
 * name and the database path is set. The picture buttons start disabled, and any grid selection
 * enables them. They copy a file in or clear the stored file name of the selected row, then reload
 * the whole list from the store. The licence model is checked while loading and saving group "0",
 * and printing is refused in the Basis model.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Collections;
using System.IO;
using Microsoft.Win32;

namespace Raumplaner2
{
    public partial class AddMemberEx : Window
    {
        /// <summary>
        /// Same row shape as in AddMember, plus Bild (the stored image file name), Image (the
        /// bytes shown in the grid) and Color (the stored colour, kept through the resave).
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
            public string Bild { get; set; }
            public byte[] Image { get; set; }
            public object Color { get; set; }
        }

        /// <summary>
        /// Appended to the directory of the database file to form the picture folder. For example,
        /// a database at C:\Data\plan.db gives C:\Data\Images.
        /// </summary>
        const string c_sImages = "\\Images";

        DB_Connect m_db_connectDB;
        MainWindow m_pMainWindow;
        ArrayList m_alMember = new ArrayList();
        /// <summary>
        /// Group key for every query: "0" for Behandler, "1" for Kunde. For any other PersonIs it
        /// stays "".
        /// </summary>
        string m_sToDo = "";

        ObservableCollection<Record> Records = new ObservableCollection<Record>();
        ObservableCollection<Member> people = new ObservableCollection<Member>();

        /// <summary>
        /// The controls are created first here, unlike in AddMember. The body below then sets the
        /// group, loads the rows and disables the picture buttons.
        /// </summary>
        public AddMemberEx(MainWindow parent, DB_Connect db_connectDB, PersonIs personIs)
        {
            InitializeComponent();

            m_pMainWindow = parent;
            m_db_connectDB = db_connectDB;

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
            DataContext = people;

            // Both picture buttons act on the selected row, so they stay off until
            // dataGrid_SelectionChanged runs.
            btnImageAdd.IsEnabled = false;
            btnImageRemove.IsEnabled = false;
        }

        /// <summary>
        /// Rebuilds people from the store, one GetMemberData query per surname. Rows whose full
        /// name is not in the group's full-name list are dropped. Columns 0 to 9 are read by
        /// position, column 10 as picture bytes and column 11 as the picture file name.
        /// </summary>
        void ShowBehandlerKunde(string sBehandlerKunde)
        {
            people.Clear();

            m_alMember = m_db_connectDB.GetMembersInGroup(sBehandlerKunde, false, true);
            ArrayList alFullNames = m_db_connectDB.GetMembersInGroup(sBehandlerKunde, true, true);
            foreach (string sMemberName in m_alMember)
            {
                DataTable dt = m_db_connectDB.GetMemberData(sMemberName);

                string sFolder = "";
                // The local settings are read again for each surname. If the database path is
                // empty, sFolder stays "" and pictures come only from the blob column.
                SettingsToSave settings = SettingsLocal.Read();
                    if (settings.DB.Length > 0)
                        sFolder = Path.GetDirectoryName(settings.DB);


                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    Member me = new Member();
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
                        me.Color = dt.Rows[i].ItemArray[9];

                        // A DBNull or non-byte cell makes the cast throw. The inner catch then
                        // leaves Image null and the row still loads.
                        object oImage = dt.Rows[i].ItemArray[10];
                        try
                        {
                            if (oImage != null)
                                me.Image = (byte[]) oImage;
                            else
                                me.Image = null;
                        }
                        catch (Exception)
                        { }

                        // A stored file name, when the folder is known, replaces the bytes read
                        // from column 10. An empty name keeps them.
                        object oImagePath = dt.Rows[i].ItemArray[11];
                        try
                        {
                            if (oImagePath != null)
                            {
                                string sFilename = Convert.ToString(oImagePath);
                                if (sFilename.Length > 0)
                                {
                                    // Any directory in the stored name is dropped, so
                                    // "C:\Pics\a.jpg" is looked up as Images\a.jpg beside the
                                    // database.
                                    string sFile = Path.GetFileName(sFilename);

                                    if (sFolder.Length > 0)
                                    { 
                                        // If reading the file throws, the inner catch keeps
                                        // whatever Image already held.
                                        me.Image = SqliteEx.GetImage(sFolder + c_sImages + "\\" + sFile);
                                    }
                                   
                                }
                            }
                            else
                                me.Image = null;
                        }
                        catch (Exception)
                        { }



                        // The raw file name is kept in Bild so OK_Click can save it again.
                        me.Bild = Convert.ToString(dt.Rows[i].ItemArray[11]);

                        // The count is checked before each Add, and only for group "0". In Basis,
                        // rows are added while people holds 0 to 5 entries. The next row sees 6
                        // and ends the load. Plus and Premium stop at 11 and 21 rows in the same
                        // way.
                        if (License.s_ProgramLicenceModel == ProgramLicenceModel.Basis)
                        {
                            if ((m_sToDo == "0") && (people.Count > 5))
                            {
                                MessageBox.Show("Das wird in Ihrer Version nicht unterstützt !\r\nSie können jederzeit eine andere wählen !", "", MessageBoxButton.OK, MessageBoxImage.Information);
                                // The return ends the whole load, including the remaining
                                // surnames. Rows already added stay in the grid.
                                return;
                            }
                        }
                        else
                            if (License.s_ProgramLicenceModel == ProgramLicenceModel.Plus)
                            {
                                if ((m_sToDo == "0") && (people.Count > 10))
                                {
                                    MessageBox.Show("Das wird in Ihrer Version nicht unterstützt !\r\nSie können jederzeit eine andere wählen !", "", MessageBoxButton.OK, MessageBoxImage.Information);
                                    return;
                                }
                            }
                            else
                                if (License.s_ProgramLicenceModel == ProgramLicenceModel.Premium)
                                {
                                    if ((m_sToDo == "0") && (people.Count > 20))
                                    {
                                        MessageBox.Show("Das wird in Ihrer Version nicht unterstützt !\r\nSie können jederzeit eine andere wählen !", "", MessageBoxButton.OK, MessageBoxImage.Information);
                                        return;
                                    }
                                }

                        people.Add(me);
                    }
                    catch (Exception)
                    { }
                }
            }
        }

        /// <summary>
        /// Returns false, after a message, only when the group is "0", iCounter has reached the
        /// model's limit (5, 10 or 20) and iCounter is also greater than iMemberCnt. In every other
        /// case, including models other than these three, it returns true.
        /// </summary>
        bool TestForLicenceContinue(int iCounter, int  iMemberCnt)
        {
            if (License.s_ProgramLicenceModel == ProgramLicenceModel.Basis)
            {
                if ((m_sToDo == "0") && (iCounter >= 5) && (iCounter > iMemberCnt))
                {
                    MessageBox.Show("Das speichern von mehr als 5 Personen wird in der kostenlosen Basis-Version nicht unterstützt !\r\nSie können jederzeit eine andere wählen !", "", MessageBoxButton.OK, MessageBoxImage.Information);
                    return false;
                }
            }
            else
                if (License.s_ProgramLicenceModel == ProgramLicenceModel.Plus)
                {
                    if ((m_sToDo == "0") && (iCounter >= 10) && (iCounter > iMemberCnt))
                    {
                        MessageBox.Show("Das speichern von mehr als 10 Personen wird in der Plus-Version nicht unterstützt !\r\nSie können jederzeit eine andere wählen !", "", MessageBoxButton.OK, MessageBoxImage.Information);
                        return false;
                    }
                }
                else
                    if (License.s_ProgramLicenceModel == ProgramLicenceModel.Premium)
                    {
                        if ((m_sToDo == "0") && (iCounter >= 20) && (iCounter > iMemberCnt))
                        {
                            MessageBox.Show("Das speichern von mehr als 20 Personen wird in der Premium-Version nicht unterstützt !\r\nSie können jederzeit eine andere wählen !", "", MessageBoxButton.OK, MessageBoxImage.Information);
                            return false;
                        }
                    }

            return true;
        }

        void OK_Click(object sender, RoutedEventArgs e)
        {
            // Everything stored for the group is removed before the loop, so the grid's contents
            // become the group's full contents.
            m_db_connectDB.ClearAllMemberData(m_sToDo);

            // Total number of rows, passed with the running counter to the licence check on each
            // pass.
            int iMemberCnt = people.Count();
            int iCounter = 0;

            // get data from dataGrid
            foreach (Member aMember in people)
            {
                if (TestForLicenceContinue(iCounter, iMemberCnt) == false)
                    Close();

                // Only these four fields are turned from null into "". The remaining fields are
                // passed on as they are.
                if (aMember.Anrede == null)
                    aMember.Anrede = "";

                if (aMember.Vorname == null)
                    aMember.Vorname = "";

                if (aMember.Name == null)
                    aMember.Name = "";

                if (aMember.Tel1 == null)
                    aMember.Tel1 = "";


                // The message appears only when salutation, first name and surname are all empty.
                if ((aMember.Anrede.Length == 0) && (aMember.Vorname.Length == 0) && (aMember.Name.Length == 0))
                {
                    MessageBox.Show("Sorry, Sie müssen mindestens Anrede, Vorname und Name eingeben !\r\nSie können das noch korrigieren !", "", MessageBoxButton.OK, MessageBoxImage.Information);
                }

                // Bild, email and Color are passed so they survive the clear-and-resave.
                m_db_connectDB.SaveMember(aMember.Anrede, aMember.Vorname, aMember.Name, m_sToDo, aMember.Tel1, aMember.mobile, aMember.Street, aMember.City, aMember.PLZ, aMember.Bild, aMember.email);
                // Only a stored, non-null colour is written back, through Int32 and
                // Util.ConvertIntToColor, for the member found by name, first name and salutation.
                if (aMember.Color != null && aMember.Color != DBNull.Value)
                    m_db_connectDB.ModifyMemberColor(aMember.Name, aMember.Vorname, aMember.Anrede, Util.ConvertIntToColor(Convert.ToInt32(aMember.Color)));

                // Counts the rows handled so far, for the next licence check.
                iCounter++;
            }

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
            // The Basis model gets only the message, with no print dialog.
            if (License.s_ProgramLicenceModel == ProgramLicenceModel.Basis)
            {
                MessageBox.Show("Das wird in Ihrer Version nicht unterstützt !\r\nSie können jederzeit eine andere wählen !", "", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            PrintDialog printDlg = new PrintDialog();
            printDlg.PageRangeSelection = PageRangeSelection.AllPages;
            printDlg.UserPageRangeEnabled = true;

            if (printDlg.ShowDialog() == true)
            {
                printDlg.PrintVisual(dataGrid, "TorbeTro Software");
            }
        }

        /// <summary>
        /// Forwards to OK_Click, so both handlers share the same clear-and-resave.
        /// </summary>
        private void OK_Click_1(object sender, RoutedEventArgs e)
        {
            OK_Click(sender, e);
        }

        private void btnImageAdd_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            // Only .jpg, .jpeg and .png files can be chosen.
            openFileDialog.Filter = "JPG (*.jpg,*.jpeg)|*.jpg;*.jpeg|PNG (*.png)|*.png;";
            if (openFileDialog.ShowDialog().Value == true)
            {
                SettingsToSave settings = SettingsLocal.Read();

                string sFile = "";
                // On a copy error nothing is stored and no success is reported.
                try
                {
                    // Same folder rule the loader uses: the database file's directory plus Images.
                    // The folder is created if missing.
                    string sPath = Path.GetDirectoryName(settings.DB) + c_sImages;
                    if (!Directory.Exists(sPath))
                        Directory.CreateDirectory(sPath);

                     sFile = Path.GetFileName(openFileDialog.FileName);

                    // Overwriting is allowed, so a picture with the same file name replaces the
                    // one already in the folder. Any failure here returns before the store is
                    // touched.
                    File.Copy(openFileDialog.FileName, sPath + "\\" + sFile, true);



                }
                catch (Exception)
                {
                    return;
                }

                // The selection is checked after the copy. Without a valid selection, the file
                // stays copied but no row changes.
                if ((dataGrid.SelectedIndex < 0) || (dataGrid.SelectedIndex >= people.Count))
                    return;

                Member me = people[dataGrid.SelectedIndex];
                // For MySQL, the copied file stays in the folder but no name is stored.
                if (m_db_connectDB.IsMySql())
                {
                    MessageBox.Show("Sorry, das speichern von Bildern wird derzeit nicht in dieser Version untetstützt !", "", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                else
                { 
                    // Only the bare file name is stored. The member is found by salutation, first
                    // name and surname.
                    m_db_connectDB.ModifyMemberImageName(me.Anrede, me.Vorname, me.Name, sFile);
                }
                // Reloading clears people and rebuilds it from the store. The new picture then
                // comes from the copied file, and any grid edits not yet saved with OK are
                // replaced by the stored data.
                ShowBehandlerKunde(m_sToDo);
                MessageBox.Show("das Bild wurde in das interne Bilder-Verzeichnis kopiert ! (Sie können das Original entfernen)", "", MessageBoxButton.OK, MessageBoxImage.Information);

            }
        }

        private void dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any selection change turns both picture buttons on. The click handlers check the
            // index themselves.
            btnImageAdd.IsEnabled = true;
            btnImageRemove.IsEnabled = true;
        }

        private void btnImageRemove_Click(object sender, RoutedEventArgs e)
        {
            // Only an explicit Yes goes on. The default button is given as Cancel.
            if (MessageBox.Show("Wollen Sie das Bild wirklich aus der Liste entfernen ?", "Bestätigung", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Cancel) ==
                        MessageBoxResult.Yes)
            {
                if ((dataGrid.SelectedIndex < 0) || (dataGrid.SelectedIndex >= people.Count))
                    return;

                Member me = people[dataGrid.SelectedIndex];
                // Clearing the name means the next load skips the file step and shows only the
                // blob column, if any. The file itself stays in the Images folder.
                m_db_connectDB.ModifyMemberImageName(me.Anrede, me.Vorname, me.Name, string.Empty);
                ShowBehandlerKunde(m_sToDo);
                MessageBox.Show("das Bild wurde aus der Liste entfernt ! (aber nicht aus dem Bild-Datenverzeichnis)", "", MessageBoxButton.OK, MessageBoxImage.Information);

            }
        }
    }

    /// <summary>
    /// Element type of the Records collection of AddMember and AddMemberEx, which holds nothing.
    /// </summary>
    public class Record
    {
    }
}
