/*
 * Options window that loads the locally stored settings into its controls, lets the user edit them
 * and writes them back when OK is pressed. It also works directly on the database through
 * DB_Connect: it lists the members of the chosen group with their colours, saves a new colour at
 * once, creates or opens a database file, and sets or removes its password. MySQL is offered only
 * under the Professional licence, and btnConnect only tests a connection. When the database type
 * changes, OK_Click saves the settings and restarts the application instead of closing the dialog.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Raumplaner2 {
    public partial class OptionDialog : Window {
        /// <summary>
        /// Group code of the list in the grid: "0" for the first combo entry and "1" for the
        /// second. It is kept so that a colour change reloads the same group.
        /// </summary>
        private String m_sToDo = "0"; // "1"; //  0 = Behandler;  1 = Kunden
        /// <summary>
        /// Database type from the settings when the dialog opened. It is true only under the
        /// Professional licence with MySql_activ set. OK_Click compares the radio button with it to
        /// detect a change.
        /// </summary>
        private bool m_bMySql;
        private DB_Connect m_db_connectDB;
        /// <summary>
        /// Database path chosen in this dialog; it reaches the settings only in OK_Click, and only
        /// when it is not empty.
        /// </summary>
        string m_sDB;
        ObservableCollection<Behandler> people = new ObservableCollection<Behandler>();
        ArrayList m_alMember = new ArrayList();
        /// <summary>
        /// Member picked in the grid, null until the first selection;
        /// colorPicker_SelectedColorChanged writes colours only for this member.
        /// </summary>
        Behandler m_BehandlerSelected;
        public OptionDialog(DB_Connect db_connectDB) {
            m_db_connectDB = db_connectDB;
            InitializeComponent();
            // The dialog is owned by the main window, so it stays in front of it.
            base.Owner = System.Windows.Application.Current.MainWindow;

            SettingsToSave settings = SettingsLocal.Read();

            dudUserInfoWidth.Value = settings.UserInfoWidth;
            // Height of User Row
            dudUserRowHeight.Value = settings.UserRowHeight;
            // DB
            m_sDB = settings.DB;
            pathDB.Text = m_sDB;
            // Up or Down
            rbDown.IsChecked = settings.SortUpDown;
            rbUp.IsChecked = !settings.SortUpDown;


            // MySql
            tbMySqlServer.Text = settings.MySqlServer;
            tbMySqlUser.Text = settings.MySqlUser;
            
            tbMySqlDabase.Text = settings.MySqlDB;
            if (License.s_ProgramLicenceModel == ProgramLicenceModel.Professional) {
                btnConnect.IsEnabled = true;
                radioButton_DB_MySql.IsEnabled = true;
                // MySQL is preselected only when the licence allows it; otherwise m_bMySql stays
                // false whatever the settings say.
                if (settings.MySql_activ == true) {
                    radioButton_DB_MySql.IsChecked = true;
                    m_bMySql = true;
                }
            }




            // The picker starts disabled; colorPicker_SelectedColorChanged enables it once a
            // member has been selected.
            colorPicker.IsEnabled = false;

            cbBehandlerKunde.Items.Clear();
            cbBehandlerKunde.Items.Add("Therapeut");
            cbBehandlerKunde.Items.Add("Patient");

            cbBehandlerKunde.SelectedIndex = 0;
            ShowBehandlerKunde(m_sToDo = "0");


            // Time Output----------------------------------------------------------------------
            timepickerStart.AllowSpin = false;
            timepickerStart.StartTime = new TimeSpan(0, 0, 0);
            timepickerStart.EndTime = new TimeSpan(24, 0, 0);
            // Hours are stored as offsets from DateTime.MinValue, e.g. From = 8 gives MinValue
            // plus 8 hours; OK_Click subtracts MinValue again to read them back.
            timepickerStart.Value = DateTime.MinValue + new TimeSpan(settings.From, 0,0);

            timepickerEnd.AllowSpin = false;
            timepickerEnd.StartTime = new TimeSpan(0, 0, 0);
            timepickerEnd.EndTime = new TimeSpan(24, 0, 0);
            timepickerEnd.Value = DateTime.MinValue + new TimeSpan(settings.To,0,0);

            timepickerDuration.AllowSpin = false;
            timepickerDuration.StartTime = new System.TimeSpan(0, 5, 0);
            timepickerDuration.EndTime = new TimeSpan(8, 0, 0);
            // Duration is stored in minutes and edited in 5 minute steps between 5 minutes and 8
            // hours, e.g. 45 gives MinValue plus 0:45.
            timepickerDuration.Value = DateTime.MinValue + new TimeSpan(0, settings.duration, 0);
            timepickerDuration.TimeInterval = new TimeSpan(0, 5, 0);
        } // OptionDialog   

        /// <summary>
        /// ===========================================
        /// </summary>
        /// <param name="sBehandlerKunde"></param>
        private void ShowBehandlerKunde(String sBehandlerKunde) {
            // The grid is rebuilt from the database on each call, so a reload shows the colours as
            // they are now stored.
            dataGridMembers.Items.Clear();
            // group membership: 0 = Behandler 1 = Kunden
            m_alMember = m_db_connectDB.GetMembersInGroup(sBehandlerKunde, false, true);
            // Entries of this list are compared with the "Name, Vorname, Anrede" string built from
            // each data row below.
            ArrayList alFullNames = m_db_connectDB.GetMembersInGroup(sBehandlerKunde, true, true);

            foreach (string sKey in m_alMember) {
                DataTable dtMembersData = m_db_connectDB.GetMemberData(sKey);
                for (int i = 0; i < dtMembersData.Rows.Count; i++) {
                    // Columns are read by position: 0 Anrede, 1 Vorname, 2 Name and 9 the colour.
                    Behandler behandler = new Behandler();
                    // Anrede
                    behandler.Anrede = Convert.ToString(dtMembersData.Rows[i].ItemArray[0]);
                    // Vorname
                    behandler.Vorname = Convert.ToString(dtMembersData.Rows[i].ItemArray[1]);
                    // Nachname
                    behandler.Name = Convert.ToString(dtMembersData.Rows[i].ItemArray[2]);
                    // GetMemberData matches the surname only: namesakes of other groups are left out.
                    if (!alFullNames.Contains(behandler.Name + ", " + behandler.Vorname + ", " + behandler.Anrede))
                        continue;


                    // Color
                    object ocColor = dtMembersData.Rows[i].ItemArray[9];
                    // A NULL colour column falls back to Wheat; otherwise Util.ConvertIntToColor
                    // turns the stored integer into a Color.
                    if (!DBNull.Value.Equals(ocColor)) {
                        behandler.Color = Util.ConvertIntToColor(Convert.ToInt32(ocColor));
                    }
                    else {
                        behandler.Color = Colors.Wheat;
                    }
                    // Zeile erzeugen
                    DataGridRow zeile = new DataGridRow();
                    // Each entry is a DataGridRow that carries the Behandler as Item and has its
                    // own background brush; dataGridMembers_SelectionChanged depends on this shape
                    // when it casts CurrentItem.
                    zeile.Item = behandler;
                    zeile.Background = new SolidColorBrush(behandler.Color);

                    try {
                        this.dataGridMembers.Items.Add(zeile);
                    }
                    catch (Exception) {
                        // A row that cannot be added is skipped silently and the loop goes on.
                        ;
                    }
                }//for()
            }//foreach()
        } // ShowBehandlerKunde()

        /// <summary>
        /// ================================================
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OK_Click(object sender, RoutedEventArgs e) {
            // Settings are read again from disk, so values this dialog does not edit keep what is
            // stored.
            SettingsToSave settings = SettingsLocal.Read();

            // Duration is read as total minutes, e.g. 1:30 gives 90.
            settings.duration = (int)(timepickerDuration.Value.Value - DateTime.MinValue).TotalMinutes;
            settings.UserInfoWidth = (int)dudUserInfoWidth.Value;
            settings.UserRowHeight = (int)dudUserRowHeight.Value;
            // Only the hour component is kept, so 8:30 gives 8, and a span of 24:00 gives 0
            // because its Hours part is 0 once it counts as one day.
            settings.From = (timepickerStart.Value.Value - DateTime.MinValue).Hours;
            settings.To = (timepickerEnd.Value.Value - DateTime.MinValue).Hours;
            // An empty MySQL text box leaves the stored value in place instead of clearing it.
            if (tbMySqlDabase.Text.Length > 0) {
                settings.MySqlDB = tbMySqlDabase.Text;
            }
            if (tbMySqlServer.Text.Length > 0) {
                settings.MySqlServer = tbMySqlServer.Text;
            }
            if (tbMySqlUser.Text.Length > 0) {
                settings.MySqlUser = tbMySqlUser.Text;
            }


            try {
                // Das Grundgerüst (CUser11) sofort mitkopieren ! (ist eine Art Muster)
                string sForSaveTemp = System.IO.Path.GetDirectoryName(m_sDB) + MainWindow.c_sLicenceFile;
                // Copies the database file currently named in the settings (settings.DB is
                // replaced only further down) to a file named by MainWindow.c_sLicenceFile in the
                // folder of m_sDB. Overwrite is false, so an existing target throws; that
                // exception and any other copy failure are ignored.
                System.IO.File.Copy(settings.DB, sForSaveTemp,false);
            }
            catch (Exception ) {
                ;
            }

            if (m_sDB != "") {
                settings.DB = m_sDB;
            }


            // schreibe den gewünschten DB_Mode in 
            // settings.MySql_activ
            if (m_bMySql != radioButton_DB_MySql.IsChecked) {
                // Runs only when the radio button differs from the type the dialog opened with.
                MessageBoxResult rs = MessageBox.Show("Wollen Sie den Datenbank-Typ beim nächsten Start wirklich ändern ?\r\n\r\ndies erfordert einen Restart", "Bestätigung",
                   MessageBoxButton.YesNo,
                   MessageBoxImage.Question, MessageBoxResult.Cancel);
                if (rs == MessageBoxResult.Yes) {
                    // On Yes the settings are saved at once, then the application shuts down and
                    // relaunches through the Windows Forms restart.
                    settings.MySql_activ = radioButton_DB_MySql.IsChecked == true;
                    SettingsLocal.Save(settings); // damit bekommt Mainwindow das richtige mit ....
                    Application.Current.Shutdown();
                    System.Windows.Forms.Application.Restart();
                    // No dialog result, else MainWindow starts a second instance for the same change.
                    return;
                }
                // Answered no: the buttons below then keep the stored database type.
                radioButton_DB_MySql.IsChecked = m_bMySql;
            }
            // With no change, or after No, the radio buttons decide; if neither is checked,
            // MySql_activ keeps its stored value.
            if (radioButtonDB_Sqlite.IsChecked == true) {
                settings.MySql_activ = false;
            }
            else if (radioButton_DB_MySql.IsChecked == true) {
                settings.MySql_activ = true;
            }

            settings.SortUpDown = (bool)rbDown.IsChecked;

            SettingsLocal.Save(settings);


            // Setting DialogResult tells the ShowDialog caller that the options were accepted.
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// === Create Database
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonCreateDB_Click(object sender, RoutedEventArgs e) {
            // Without a defined licence model only one database may be used, so creating another
            // is refused.
            if (License.s_ProgramLicenceModel == ProgramLicenceModel.Undefined) {
                MessageBoxResult result = MessageBox.Show("Sie können in Ihrer Version nur eine Datenbank verwenden !" +
                    "\r\nSie können jederzeit ein Upgrade durchführen !",
                    "",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
                return;
            }
            using (System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog()) {
                sfd.Filter = "Raumplaner Datenbank |*.db3";
                sfd.FileName = "TorbeTro_Raum";
                // The dialog opens in the settings folder under the user's application data
                // directory.
                sfd.InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + SettingsLocal.sFileSettingsLocalDir;
                if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                    // m_sDB is set before Fill runs. The password passed in is whatever is in
                    // password_new, which can only be typed after the old password matched.
                    m_db_connectDB.Fill(m_sDB = sfd.FileName, password_new.Password);
                    // The new path is only shown here; it is saved to the settings when OK is
                    // pressed.
                    pathDB.Text = m_sDB;
                    MessageBox.Show("Datenbank neu angelegt: " + m_sDB, "",
                       MessageBoxButton.OK,                       
                       MessageBoxImage.Information);
                }
            }
        } // buttonCreateDB_Click

        /// <summary>
        /// ====== Select DB
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonSelDB_Click(object sender, RoutedEventArgs e) {
            if (License.s_ProgramLicenceModel == ProgramLicenceModel.Undefined) {
                MessageBoxResult result = MessageBox.Show("Sie können in Ihrer Version nur eine Datenbank verwenden !" +
                    "\r\nSie können jederzeit ein Upgrade durchführen !",
                    "",
                    MessageBoxButton.OK, 
                    MessageBoxImage.Information);
                return;
            }

            using (System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog()) {
                ofd.Filter = "Raumplaner Datenbank Dateien|*.db3";
                ofd.InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + SettingsLocal.sFileSettingsLocalDir;
                if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                    // m_sDB changes even when Fill fails, because SQLite errors are caught and
                    // ignored, so the confirmation below appears either way.
                    m_sDB = ofd.FileName;
                    try {
                        m_db_connectDB.Fill(m_sDB, password_new.Password);
                    } catch (System.Data.SQLite.SQLiteException) {
                        ;
                    }
                    MessageBox.Show("Datenbank: " + m_sDB + " ausgewählt" +
                    "\r\nInfo: bei OK im Optionen Dialog wird das gespeichert", "",
                    MessageBoxButton.OK,                    
                    MessageBoxImage.Information);
                }
            }
        } // buttonSelDB_Click()

        /// <summary>
        /// === wenn im DataGridView eine Zeile ausgewählt wurde
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridMembers_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // If nothing is current, the cast or the Item access throws; the exception is ignored
            // and the previous selection stays.
            try {
                // The grid holds DataGridRow objects, each carrying its Behandler as Item.
                m_BehandlerSelected = (Behandler)((DataGridRow)dataGridMembers.CurrentItem).Item;
                // Setting SelectedColor can raise colorPicker_SelectedColorChanged, which then
                // writes that colour back for this member.
                colorPicker.SelectedColor = m_BehandlerSelected.Color;
            } catch (Exception) {
                ;
            }
        } // dataGridMembers_SelectionChanged

        /// <summary>
        /// === wenn semi Color ausgewählt wird
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void colorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e) {
            try {
                // Nothing happens until a member is selected. After that, each colour change is
                // stored at once, matched by Name, Vorname and Anrede.
                if (m_BehandlerSelected != null) {
                    colorPicker.IsEnabled = true;
                    m_BehandlerSelected.Color = e.NewValue;
                    m_db_connectDB.ModifyMemberColor(m_BehandlerSelected.Name, m_BehandlerSelected.Vorname, m_BehandlerSelected.Anrede, e.NewValue);
                    // The grid is rebuilt so the row backgrounds show the new colour;
                    // m_BehandlerSelected keeps the object from before the reload.
                    ShowBehandlerKunde(m_sToDo);
                }
            } catch (Exception) {
                ;
            }
        } // colorPicker_SelectedColorChanged

        /// <summary>
        /// === wechseln zwischen Behandler und Kunde
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbBehandlerKunde_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Index 0 is Therapeut and maps to group "0", and any other index maps to "1"; the
            // assignment also records the group in m_sToDo.
            if (((ComboBox)sender).SelectedIndex == 0) {
                ShowBehandlerKunde(m_sToDo = "0");
            }
            else {
                ShowBehandlerKunde(m_sToDo = "1");
            }
        } // cbBehandlerKunde_SelectionChanged

        private void Button_Click(object sender, RoutedEventArgs e) {
        }

        /// <summary>
        /// ==========  PASSWORD =====================
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
            private void password_old_KeyUp(object sender, KeyEventArgs e) {
            // Checked on each key release, so the controls unlock as soon as the typed text equals
            // the stored password and lock again on any difference.
            if (password_old.Password == m_db_connectDB.GetPassword()) {
                password_new.IsEnabled = true;
                btnNoPassword.IsEnabled = true;
            } 
            else {

                password_new.IsEnabled = false;
                btnNoPassword.IsEnabled = false;
            }

        } //password_old_KeyUp
        private void password_new_KeyUp(object sender, KeyEventArgs e) {
            // Emptying the new password also clears and locks the repeat box and the set button,
            // so an old confirmation cannot be reused.
            if (password_new.Password == string.Empty) {
                password_repeat.IsEnabled = false;
                password_repeat.Password = string.Empty;
                btnPasswordSet.IsEnabled = false;
            } else {
                password_repeat.IsEnabled = true;
            }
        } // password_new_KeyUp

        private void password_repeat_KeyUp(object sender, KeyEventArgs e) {
            // Set is enabled only while both entries are equal and not empty.
            if ((password_repeat.Password == password_new.Password) && (password_new.Password != string.Empty)) {
                btnPasswordSet.IsEnabled = true;
            } else {
                btnPasswordSet.IsEnabled = false;
            }
        } // password_repeat_KeyUp

        private void btnPasswordSet_Click(object sender, RoutedEventArgs e) {
            m_db_connectDB.SetPassword(password_new.Password);
            MessageBox.Show("Passwort gesetzt", "", MessageBoxButton.OK, MessageBoxImage.Information);
            // After saving, the new-password controls are locked and all three boxes cleared, so
            // another change starts again with the old password.
            password_new.IsEnabled = password_repeat.IsEnabled = btnPasswordSet.IsEnabled = false;
            password_new.Password = password_repeat.Password = password_old.Password = string.Empty;
        } // btnPasswordSet_Click

        private void btnNoPassword_Click(object sender, RoutedEventArgs e) {
            // Removal is done by storing an empty string as the password.
            m_db_connectDB.SetPassword(string.Empty);
            MessageBox.Show("das Passwort wurde entfernt; diese Datenbank kann jetzt ohne Passwort benutzt werden", "", MessageBoxButton.OK, MessageBoxImage.Information);
            password_new.IsEnabled = password_repeat.IsEnabled = btnPasswordSet.IsEnabled = false;
            password_new.Password = password_repeat.Password = password_old.Password = string.Empty;
        } // btnNoPassword_Click

        private void btnConnect_Click(object sender, RoutedEventArgs e) {
            // A new DB_MySql is built from the current text boxes on each click, only to test the
            // connection; OK_Click does not write the password typed here to the settings.
            DB_MySql db_mysql = new DB_MySql();
            db_mysql.Init(tbMySqlServer.Text, tbMySqlDabase.Text, tbMySqlUser.Text, tbMySqlPassword.Password);
            if (db_mysql.IsConnected()) {
                // The result icon comes from an embedded resource: Internet.ico for a connection,
                // Error.ico otherwise.
                var d = new IconBitmapDecoder(
                    Assembly.GetExecutingAssembly().GetManifestResourceStream("Raumplaner2.images.Internet.ico"),
                        BitmapCreateOptions.PreservePixelFormat,
                        BitmapCacheOption.None);
                imgMySqlConnected.Source = d.Frames[0];
            }
            else {
                var d = new IconBitmapDecoder(
                    Assembly.GetExecutingAssembly().GetManifestResourceStream("Raumplaner2.images.Error.ico"),
                        BitmapCreateOptions.PreservePixelFormat,
                        BitmapCacheOption.None);
                imgMySqlConnected.Source = d.Frames[0];
            }
        } // btnConnect_Click
    } // OptionDialog


    /// <summary>
    /// Plain data holder for one member shown in the grid; ShowBehandlerKunde sets each of its
    /// properties, Color included.
    /// </summary>
    public class Behandler {
        public Behandler() { }
        public String Anrede { get; set; }
        public String Vorname { get; set; }
        public String Name { get; set; }
        public Color Color { get; set; }
    } // class Behandler
} // namespace Raumplaner2
