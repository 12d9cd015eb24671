/*
 * Implements the main window of a day-based room planner. The constructor restores the window
 * size, sort order, display mode and person view from the local settings. It then connects to a
 * SQLite or MySQL database, asking for a password when one is needed, loads the licence store and
 * passes the connection to the day renderer myFrameRendererDay. Menu and button handlers redraw
 * the day by calling myFrameRendererDay.Show with the date picker's value, open child windows for
 * reports, weeks, members, rooms, to-dos and appointments, or export and print the rendered day.
 * bLoginCorrect, set during construction, decides whether the editing dialogs may open.
 * Window_Closing writes the current state back through SaveSetting.
 */
using Microsoft.Win32;
using Raumplaner2;
using System;
using System.ComponentModel;
using System.IO;
using System.IO.Packaging;
using System.Printing;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;

namespace Raumplaner2
{
    public partial class MainWindow : Window
    {
        public static RoutedCommand MyCommand = new RoutedCommand();
        /// <summary>
        /// Small holder that pairs a name with a day renderer instance.
        /// </summary>
        public class MyData
        {
            public string name { set; get; }
            public MyFrameRendererDayEx myFrameRenderer { set; get; }

        }
        /// <summary>
        /// Password passed to m_sqliteLicence.Fill together with the licence file path. It is not
        /// used for the planner database.
        /// </summary>
        private const string c_sPassword = "<LICENCE_DB_PASSWORD>";
        /// <summary>
        /// File name of the licence store. The constructor joins it with a backslash onto the
        /// folder of the configured database, or onto the executable's folder when no database is
        /// configured.
        /// </summary>
        public static string c_sLicenceFile = "8aef vaa 1q34";


        /// <summary>
        /// Holds the From setting. It is assigned inside the argument list of the first Show call;
        /// every later Show call passes -1 instead.
        /// </summary>
        int m_iFrom;
        int m_iTo;
        /// <summary>
        /// Opened by the help menu item through Util.StartWebPage.
        /// </summary>
        public static string g_sInfoFile = "http://planning-app.example/help/Raumplaner.pdf";
        /// <summary>
        /// Base address used by the web menu item. MenuItem_Updates appends Updates.g_sVersion to
        /// it to build the version query.
        /// </summary>
        public static string g_sWeb = "http://planning-app.example";
        /// <summary>
        /// Both connection objects are static, so every MainWindow instance shares them.
        /// m_db_connectDB only chooses which one is active.
        /// </summary>
        static DB_Connect m_db_connectSQLite = new DB_SQLite();
        static DB_Connect m_db_connectMySql = new DB_MySql();
        /// <summary>
        /// Starts on SQLite. The constructor switches it to the MySQL instance when the MySql_activ
        /// setting is true.
        /// </summary>
        public DB_Connect m_db_connectDB = m_db_connectSQLite;
        /// <summary>
        /// Filled from the licence file in the constructor. ShowLicense reads it, and btnBuy_Click
        /// passes it to the License dialog.
        /// </summary>
        public SqliteLicence m_sqliteLicence = new SqliteLicence();


        static bool s_bOnce = false;
        /// <summary>
        /// Password for the active database: the stored SQLite password, or whatever the user typed
        /// into DbLogin.
        /// </summary>
        string m_sPassword = string.Empty;
        /// <summary>
        /// Set to true after a MySQL connection succeeds, and always on the SQLite path. While
        /// false, DoMember, DoRoom, DoToDo, AddTermin and the options dialog refuse to open, and
        /// the renderer receives no connection.
        /// </summary>
        bool bLoginCorrect = false;

        /// <summary>
        /// Set when the report window is opened. While true, MenuItem_Click_Report will not open a
        /// second report window.
        /// </summary>
        public bool m_wndReportIsShown = false;
        /// <summary>
        /// Same guard as m_wndReportIsShown, applied to the week window.
        /// </summary>
        public bool m_wndWeekIsShown = false;
        public MainWindow()
        {
            InitializeComponent();



            // Shows the splash screen topmost without auto-close, then fades it out over two
            // seconds.
            SplashScreen splashScreen = new SplashScreen("images\\bp4.jpg");
            splashScreen.Show(false, true);
            splashScreen.Close(TimeSpan.FromSeconds(2));

            try
            {

                // Every exception thrown in the constructor that no inner handler catches ends in
                // the catch at the bottom, which shows its message and lets the window open
                // anyway.
                SettingsToSave settingsToSave = SettingsLocal.Read();
                this.Width = settingsToSave.WindowWidth;
                this.Height = settingsToSave.WindowHeight;
                myFrameRendererDay.m_BehandlerKunde = settingsToSave.behandlerKunde;


                myFrameRendererDay.m_bShowAsc = settingsToSave.SortUpDown;

                // Maps the stored RaumState to a display mode and checks the matching toggle
                // button: 0 gives Mode_1, 1 gives Mode_2, and any other value gives Mode_3.
                // SaveSetting writes the same numbers back.
                if (settingsToSave.RaumState == 0)
                {
                    myFrameRendererDay.m_ToDisplay = DB_Connect.ToDisplay.Mode_1;
                    btnRaum_Mitarbeiter.IsChecked = true;
                }
                else if (settingsToSave.RaumState == 1)
                {
                    myFrameRendererDay.m_ToDisplay = DB_Connect.ToDisplay.Mode_2;
                    btnMitarbeiter_Raum.IsChecked = true;
                }
                else
                {
                    myFrameRendererDay.m_ToDisplay = DB_Connect.ToDisplay.Mode_3;
                    btnKunde_Mitarbeiter.IsChecked = true;
                }

                string db = settingsToSave.DB;
                string sDir = "";

                try
                {
                    // The AppData path and SettingsLocal.sFileSettingsLocalDir are joined by plain
                    // concatenation, and the default file name is appended the same way.
                    // sFileSettingsLocalDir must therefore supply its own leading and trailing
                    // separators.
                    sDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + SettingsLocal.sFileSettingsLocalDir;
                    if (settingsToSave.DB.Length == 0)
                    {
                        db = sDir + "TorbeTro_DB.db3";
                    }

                    // Creates the settings folder if it does not exist and does nothing if it
                    // does, so the default database file can be created in it.
                    Directory.CreateDirectory(sDir);

                    // MySQL path: the password always comes from the DbLogin dialog, while server,
                    // database and user come from the settings. If the connection fails, the
                    // warning is shown, bLoginCorrect stays false and startup continues.
                    if (settingsToSave.MySql_activ == true)
                    {
                        m_db_connectDB = m_db_connectMySql;
                        DbLogin dbLogin = new DbLogin();
                        dbLogin.ShowDialog();

                        m_db_connectDB.Init(settingsToSave.MySqlServer, settingsToSave.MySqlDB,
                            settingsToSave.MySqlUser, dbLogin.m_sPassword);

                        if (!m_db_connectDB.IsConnected())
                        {
                            MessageBox.Show("Das Passwort ist leider falsch ! Starten Sie die App neu", "", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        else
                        {
                            m_sPassword = dbLogin.m_sPassword;
                            bLoginCorrect = true;
                        }
                    }
                    else
                    {
                        // SQLite path: opening is first tried with the stored password. The dialog
                        // appears only when that attempt fails with an error code other than 1 or
                        // 14.
                        m_db_connectDB = m_db_connectSQLite;
                        try
                        {
                            m_sPassword = m_db_connectDB.GetPassword();
                            m_db_connectDB.Fill(db, m_sPassword);
                        }
                        // 1: tables exist, 14: cannot open; any other code: the file is password protected.
                        catch (System.Data.SQLite.SQLiteException ex) when (ex.ErrorCode != 1 && ex.ErrorCode != 14)
                        {
                            // The password typed here is not checked at this point. It is used by
                            // the second Fill call below, whose failure is handled by the outer
                            // SQLite catch.
                            DbLogin dbLogin_SQLite = new DbLogin();
                            dbLogin_SQLite.ShowDialog();
                            m_sPassword = dbLogin_SQLite.m_sPassword;
                        }
                        catch (System.Data.SQLite.SQLiteException)
                        {

                        }
                        // Reached after either branch and after a swallowed code 1 or 14, so the
                        // SQLite path counts as logged in even before the second Fill call
                        // succeeds.
                        bLoginCorrect = true;
                    }

                    // Opens the database with the final password. On the SQLite success path this
                    // repeats the earlier Fill with the same values; after the dialog it uses the
                    // typed password.
                    m_db_connectDB.Fill(db, m_sPassword);

                }
                catch (System.Data.SQLite.SQLiteException ex)
                {
                    // Error code 14 means the file could not be opened or created. Any other code
                    // except 1 is reported as a wrong password, and code 1 is ignored.
                    int nErrCode = ex.ErrorCode;

                    if (nErrCode == 14)// Unable to open database file.
                    {
                        MessageBox.Show("Achtung: die Datenbank kann nicht angelegt werden! Versuchen Sie es nochmal !", "", MessageBoxButton.OK, MessageBoxImage.Stop);

                        this.Close();
                    }
                    else if (nErrCode != 1)
                    {
                        MessageBox.Show("Achtung: die Datenbank ist Passwort geschützt und Sie haben das falsche Passwort eingegeben! ", "", MessageBoxButton.OK, MessageBoxImage.Stop);

                        this.Close();

                    }
                }

                // When no database is configured, the licence file is looked up next to the
                // executable, not in the AppData folder that holds the default database. Any
                // failure is swallowed and leaves the licence store unfilled.
                try
                {
                    string sFile02 = "";
                    if (settingsToSave.DB.Length == 0)
                        sFile02 = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    else
                        sFile02 = Path.GetDirectoryName(settingsToSave.DB);

                    m_sqliteLicence.Fill(sFile02 + "\\" + c_sLicenceFile, c_sPassword);
                }
                catch (System.Exception)
                {
                }

                // ShowLicense runs before SaveSetting. SaveSetting stores the connection's actual
                // file path, so the next start opens the same database even when the default path
                // was used.
                ShowLicense();

                SaveSetting();



                // Strips the last four characters of the file name, so "Praxis.db3" becomes
                // "Praxis". An empty name, as with a MySQL connection, selects the MySQL title
                // instead.
                string sFile = Path.GetFileName(m_db_connectDB.getFilePath());
                if (sFile.Length > 0)
                {
                    sFile = sFile.Substring(0, sFile.Length - 4);
                    this.Title = "Raum-Planer von TorbeTro Software: " + sFile;
                }
                else
                    this.Title = "Raum-Planer von TorbeTro Software (MySql Datenbank)";


                DateTime dt = DateTime.Today;

                // Handlers later read dateToShow.SelectedDate.Value, so the picker must hold a
                // date before any of them run.
                dateToShow.SelectedDate = dt;
                // Brings the radio buttons in line with the person mode restored from the
                // settings.
                ToogleMenuItemBehandlerPatient();

                if (bLoginCorrect == true)
                {
                    // Without a successful login the renderer is not given this connection.
                    myFrameRendererDay.m_db_connectDB = m_db_connectDB;
                }
                myFrameRendererDay.m_MainWindow = this;


                // Column width and row height are applied before the first Show call, so the first
                // drawing uses the stored sizes.
                myFrameRendererDay.SetUserInfoWidth(settingsToSave.UserInfoWidth);
                myFrameRendererDay.SetUserRowHeight(settingsToSave.UserRowHeight);

                // The assignments inside the argument list store the configured From and To values
                // in m_iFrom and m_iTo while passing them to Show.
                myFrameRendererDay.Show(dt, m_iFrom = settingsToSave.From, m_iTo = settingsToSave.To, "A", "Z");
                GetConnectionStrings();



                ShowImg();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("Achtung: Fehler beim Start: " + ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Stop);
            }
        }
        /// <summary>
        /// Reads the licensed program revision and licence model, storing the model in the static
        /// License.s_ProgramLicenceModel, and restyles btnBuy to match. For example, running major
        /// version 3 with a registration for version 2 shows the red warning text. Running version
        /// 2 with a registration for 3 falls through to the model checks. A model that matches none
        /// of the three branches leaves the button unchanged. Only SQLite exceptions are swallowed
        /// here; any other exception reaches the caller.
        /// </summary>
        private void ShowLicense()
        {
            try
            {
                int nProgramRev = 0;
                m_sqliteLicence.GetInfo(ref nProgramRev, ref License.s_ProgramLicenceModel);


                // Only the major part of the assembly version is compared with the licensed
                // revision.
                int nVersion = Assembly.GetExecutingAssembly().GetName().Version.Major; ;
                string sVersion = string.Empty;

                if (nVersion > nProgramRev)
                {
                    sVersion = "Der Kode ist ungültig ! Sie benutzen Version: " + nVersion + " und haben sich registriert für Version: " + nProgramRev;
                    btnBuy.Content = sVersion;
                    btnBuy.Background = new SolidColorBrush(Colors.Red);
                    btnBuy.Foreground = new SolidColorBrush(Colors.Yellow);

                }
                else
                  if (License.s_ProgramLicenceModel == ProgramLicenceModel.Plus)
                {
                    btnBuy.Content = "Plus-Version";
                    btnBuy.Background = new SolidColorBrush(Colors.Wheat);
                    btnBuy.Foreground = new SolidColorBrush(Colors.Blue);
                    btnBuy.ToolTip = "Vielen Dank für die Bestellung der Plus-Version";
                }
                else if (License.s_ProgramLicenceModel == ProgramLicenceModel.Premium)
                {
                    btnBuy.Content = "Premium-Version";
                    btnBuy.Background = new SolidColorBrush(Colors.Cornsilk);
                    btnBuy.Foreground = new SolidColorBrush(Colors.BlueViolet);
                    btnBuy.ToolTip = "Vielen Dank für die Bestellung der Premium-Version";
                }
                else if (License.s_ProgramLicenceModel == ProgramLicenceModel.Professional)
                {
                    btnBuy.Content = "Professional-Version";
                    btnBuy.Background = new SolidColorBrush(Colors.LightCoral);
                    btnBuy.Foreground = new SolidColorBrush(Colors.Yellow);
                    btnBuy.ToolTip = "Vielen Dank für die Bestellung der Professional-Version";
                }

            }
            catch (System.Data.SQLite.SQLiteException)
            {

            }
        }

        static private void GetConnectionStrings()
        {
        }

        /// <summary>
        /// Redraws only when a date was actually picked. Passing -1 for From and To differs from
        /// the constructor, which passes the configured values.
        /// </summary>
        private void dateToShow_CalendarClosed(object sender, RoutedEventArgs e)
        {
            DatePicker datePicker = (DatePicker)sender;

            if (datePicker.SelectedDate != null)
                myFrameRendererDay.Show(datePicker.SelectedDate.Value, -1, -1, "A", "Z");
        }

        /// <summary>
        /// Owner keeps the report window above the main window. The connection is handed over so
        /// the report reads the same database.
        /// </summary>
        private void MenuItem_Click_Report(object sender, RoutedEventArgs e)
        {
            if (m_wndReportIsShown == false)
            {
                ReportWindow reportWindow = new ReportWindow();
                reportWindow.Owner = this;
                reportWindow.m_MainWindow = this;
                reportWindow.m_db_connectDB = m_db_connectDB;
                reportWindow.Show();
                m_wndReportIsShown = true;
            }
        }

        private void MenuItem_Click_Week(object sender, RoutedEventArgs e)
        {
            if (m_wndWeekIsShown == false)
            {
                // The week window's own renderer also receives the connection, because it queries
                // the database separately from the window.
                WeekWindow weekWindow = new WeekWindow();
                weekWindow.Owner = this;
                weekWindow.m_MainWindow = this;
                weekWindow.myFramRendererWeek.m_db_connectDB = m_db_connectDB;
                weekWindow.m_db_connectDB = m_db_connectDB;
                weekWindow.Show();
                m_wndWeekIsShown = true;
            }
        }
        private void MenuItem_Click_AlphabeticSelection(object sender, RoutedEventArgs e)
        {
            // Only reads the static AlphabeticSelection.s_bAlphabeticSelection flag; this method
            // does not set it.
            if (AlphabeticSelection.s_bAlphabeticSelection == false)
            {
                AlphabeticSelection alphabeticSelection = new AlphabeticSelection();
                alphabeticSelection.Owner = this;
                alphabeticSelection.m_MainWindow = this;
                alphabeticSelection.Show();
            }
        }
        private void MenuItem_Click_Member(object sender, RoutedEventArgs e)
        {
            DoMember(PersonIs.Behandler);
        }
        private void MenuItem_Click_Member2(object sender, RoutedEventArgs e)
        {
            DoMember(PersonIs.Kunde);
        }
        /// <summary>
        /// Shared by both member menu items; personIs chooses whether staff or clients are edited.
        /// After the modal dialog closes, the day is redrawn. A missing date makes
        /// SelectedDate.Value throw, which is swallowed, so the redraw is skipped.
        /// </summary>
        public void DoMember(PersonIs personIs)
        {
            if (bLoginCorrect == false)
            {
                MessageBox.Show("Achtung: Sie haben sich nicht korrekt angemeldet !", "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            AddMemberEx addMemberEx = new AddMemberEx(this, m_db_connectDB, personIs);
            addMemberEx.ShowDialog();

            try
            {
                myFrameRendererDay.Show(dateToShow.SelectedDate.Value, -1, -1, "A", "Z");
            }
            catch (System.Exception)
            {
            }
        }

        private void MenuItem_Click_Reload(object sender, RoutedEventArgs e)
        {
            try
            {
                myFrameRendererDay.Show(dateToShow.SelectedDate.Value, -1, -1, "A", "Z");
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Draws the given day and then moves the picker to it, so later handlers that read
        /// SelectedDate work on the same day.
        /// </summary>
        public void ShowFromWeekWindow(DateTime dt)
        {
            myFrameRendererDay.Show(dt, -1, -1, "A", "Z");
            dateToShow.SelectedDate = dt;
        }
        private void MenuItem_Click_Options(object sender, RoutedEventArgs e)
        {
            if (bLoginCorrect == false)
            {
                MessageBox.Show("Achtung: Sie haben sich nicht korrekt angemeldet !\r\nSie können die Optionen nicht ändern !", "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            // Captures MySql_activ before the dialog runs, so a change of database backend can be
            // detected afterwards.
            SettingsToSave settingsToSave = SettingsLocal.Read();
            bool bMySql_activ = settingsToSave.MySql_activ;

            OptionDialog optionDialog = new OptionDialog(m_db_connectDB);

            optionDialog.ShowDialog();
            // A null DialogResult means the dialog closed without a result. Only an explicit OK
            // reloads the settings.
            if (optionDialog.DialogResult != null)
            {
                if (optionDialog.DialogResult.Value == true)
                {

                    try
                    {
                        settingsToSave = SettingsLocal.Read();
                        myFrameRendererDay.m_bShowAsc = settingsToSave.SortUpDown;
                        myFrameRendererDay.SetUserInfoWidth(settingsToSave.UserInfoWidth);
                        myFrameRendererDay.SetUserRowHeight(settingsToSave.UserRowHeight);
                        myFrameRendererDay.Show(dateToShow.SelectedDate.Value, -1, -1, "A", "Z");
                        // Switching between SQLite and MySQL takes effect only through the
                        // constructor, so the application shuts down and restarts through the
                        // Windows Forms Application.Restart.
                        if (settingsToSave.MySql_activ != bMySql_activ)
                        {
                            MessageBox.Show("Achtung: die Änderung an der Datenbank-Struktur erfordert einen Neustart", "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            Application.Current.Shutdown();
                            System.Windows.Forms.Application.Restart();
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }


        }
        private void MenuItem_Click_About(object sender, RoutedEventArgs e)
        {
            AboutBox aboutBox = new AboutBox();
            aboutBox.ShowDialog();
        }
        /// <summary>
        /// Opens the appointment dialog for the slot under the mouse. Because the variable starts
        /// as null, the position lookup runs on every call. If the database has no entry there, the
        /// event the renderer recorded during mouse-over is used. Failing that, a new unsaved event
        /// with id -1 is created whose start and end both equal the clicked time. The day is
        /// redrawn only when the dialog returns OK, and every exception is swallowed.
        /// </summary>
        private void AddTermin()
        {
            if (bLoginCorrect == false)
            {
                MessageBox.Show("Achtung: Sie haben sich nicht korrekt angemeldet !", "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            HolidaysAndEventsEx holidaysAndEventsEx = null;
            try
            {

                if (holidaysAndEventsEx == null || holidaysAndEventsEx.id() == -1)
                {
                    string sID = "";
                    // Fills sID with the row identifier under the mouse and returns the time at
                    // that position.
                    DateTime dt = myFrameRendererDay.GetTimeFromPosition(ref sID);
                    holidaysAndEventsEx = m_db_connectDB.HolidaysAndEventsGet(sID, dt, myFrameRendererDay.m_ToDisplay);
                    if (holidaysAndEventsEx == null)
                    {
                        if (MyFramRendererDay.m_HolidaysAndEventsDuringMouseOver != null)
                            holidaysAndEventsEx = MyFramRendererDay.m_HolidaysAndEventsDuringMouseOver;
                        else
                        {
                            string sBeh = String.Empty, sMem = String.Empty, sRoom = String.Empty;
                            holidaysAndEventsEx = new HolidaysAndEventsEx(sID, dt, dt, "", HolidaysAndEventsEx.eWhat.full,
                                Color.FromRgb(0, 0, 0), "", -1, sBeh, sMem, sRoom);
                        }
                    }
                }
                AddEvent addEventWindow = new AddEvent(this, m_db_connectDB, dateToShow.SelectedDate.Value, holidaysAndEventsEx);

                addEventWindow.ShowDialog();
                if (addEventWindow.DialogResult != null)
                {
                    if (addEventWindow.DialogResult.Value == true)
                    {
                        myFrameRendererDay.Show(dateToShow.SelectedDate.Value, -1, -1, "A", "Z");
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        private void MenuItem_Click_Termin(object sender, RoutedEventArgs e)
        {
            AddTermin();
        }

        private void MenuItem_Click_Room(object sender, RoutedEventArgs e)
        {
            DoRoom();
        }
        /// <summary>
        /// Both person menu items only re-sync the radio buttons with the current mode. The radio
        /// button handlers are what change the mode.
        /// </summary>
        private void MenuItem_Click_Behandler(object sender, RoutedEventArgs e)
        {
            ToogleMenuItemBehandlerPatient();
        }
        private void MenuItem_Click_Patient(object sender, RoutedEventArgs e)
        {
            ToogleMenuItemBehandlerPatient();
        }
        /// <summary>
        /// Checks the radio button that matches myFrameRendererDay.m_BehandlerKunde: Behandler
        /// checks rbBehandler, and any other value checks rbPatient.
        /// </summary>
        private void ToogleMenuItemBehandlerPatient()
        {
            if (myFrameRendererDay.m_BehandlerKunde == DB_Connect.BehandlerKunde.Behandler)
                rbBehandler.IsChecked = true;
            else
                rbPatient.IsChecked = true;
        }
        /// <summary>
        /// Opens the room dialog modally. Unlike DoMember, it does not redraw afterwards.
        /// </summary>
        public void DoRoom()
        {
            if (bLoginCorrect == false)
            {
                MessageBox.Show("Achtung: Sie haben sich nicht korrekt angemeldet !", "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            AddRoom addRoom = new AddRoom(this, m_db_connectDB);
            addRoom.ShowDialog();
        }
        private void MenuItem_Click_ToDo(object sender, RoutedEventArgs e)
        {
            DoToDo();
        }
        public void DoToDo()
        {
            if (bLoginCorrect == false)
            {
                MessageBox.Show("Achtung: Sie haben sich nicht korrekt angemeldet !", "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            AddToDos addToDos = new AddToDos(m_db_connectDB);
            addToDos.ShowDialog();
        }
        /// <summary>
        /// The renderer is told when the context menu opens and closes, so it can track which entry
        /// the menu refers to.
        /// </summary>
        private void Window_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            myFrameRendererDay.ContextMenuOpen();
        }
        private void Window_ContextMenuClosing(object sender, ContextMenuEventArgs e)
        {
            myFrameRendererDay.ContextMenuClose();
        }

        /// <summary>
        /// The settings are saved on every close, including a close triggered by the restart in the
        /// options handler.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {

            SaveSetting();

        }
        /// <summary>
        /// Reads the stored settings first, so fields not touched here, such as From, To, MySQL
        /// data and sizes, are written back unchanged. Width and height are truncated to int. DB
        /// and CommonDataPath both receive the connection's file path. If no toggle button is
        /// checked, RaumState keeps its previous value.
        /// </summary>
        void SaveSetting()
        {

            SettingsToSave settingsToSave = SettingsLocal.Read();

            settingsToSave.WindowWidth = (int)this.Width;
            settingsToSave.WindowHeight = (int)this.Height;
            settingsToSave.behandlerKunde = myFrameRendererDay.m_BehandlerKunde;
            settingsToSave.CommonDataPath = settingsToSave.DB = m_db_connectDB.getFilePath();


            if (btnRaum_Mitarbeiter.IsChecked == true)
                settingsToSave.RaumState = 0;
            else if (btnMitarbeiter_Raum.IsChecked == true)
                settingsToSave.RaumState = 1;
            else if (btnKunde_Mitarbeiter.IsChecked == true)
                settingsToSave.RaumState = 2;

            SettingsLocal.Save(settingsToSave);

        }

        private void btnForward_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Adds one day to the selected date and redraws. A null SelectedDate throws, and
                // the exception is swallowed.
                dateToShow.SelectedDate = dateToShow.SelectedDate.Value + new TimeSpan(1, 0, 0, 0);
                myFrameRendererDay.Show(dateToShow.SelectedDate.Value, -1, -1, "A", "Z");
            }
            catch (System.Exception)
            {
            }
        }
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                dateToShow.SelectedDate = dateToShow.SelectedDate.Value - new TimeSpan(1, 0, 0, 0);
                myFrameRendererDay.Show(dateToShow.SelectedDate.Value, -1, -1, "A", "Z");
            }
            catch (System.Exception)
            {
            }
        }
        private void btnToday_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // DateTime.Now also carries the current time of day, unlike DateTime.Today used at
                // startup.
                dateToShow.SelectedDate = DateTime.Now;
                myFrameRendererDay.Show(dateToShow.SelectedDate.Value, -1, -1, "A", "Z");
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Prefers the event under the context menu. It falls back to a database lookup at the
        /// mouse position when there is none or its id is -1, meaning it is not stored. It asks for
        /// confirmation showing date, time, staff, client, room and task, then deletes by id and
        /// redraws. There is no try block, so database errors reach the caller.
        /// </summary>
        public void DeleteDS()
        {
            HolidaysAndEventsEx holidaysAndEventsEx = myFrameRendererDay.GetHolidaysAndEventsContextMenu();
            if (holidaysAndEventsEx == null || holidaysAndEventsEx.id() == -1)
            {
                string sID = "";
                DateTime dt = myFrameRendererDay.GetTimeFromPosition(ref sID);
                holidaysAndEventsEx = this.m_db_connectDB.HolidaysAndEventsGet(sID, dt, myFrameRendererDay.m_ToDisplay);
                if (holidaysAndEventsEx == null || holidaysAndEventsEx.id() == -1)
                {
                    MessageBox.Show("Bitte wählen Sie einen Datensatz aus !", "Planer", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }

            // Only an explicit Yes deletes; any other result leaves the record untouched.
            if (MessageBox.Show("Wollen Sie den Datensatz:" +
                    "\r\n\r\nTermin: " + holidaysAndEventsEx.From().ToShortDateString() + ": " + holidaysAndEventsEx.From().ToShortTimeString() + " - " + holidaysAndEventsEx.To().ToShortTimeString() +
                    "\r\nTherapeut : " + holidaysAndEventsEx.Behandler() +
                    "\r\nPatient: " + holidaysAndEventsEx.Member() +
                    "\r\nRaum: " + holidaysAndEventsEx.Raum() +
                    "\r\nwas: " + holidaysAndEventsEx.Todo() +
                    "\r\n\r\nwirklich löschen ?", "Bestätigung", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Cancel) == MessageBoxResult.Yes)
            {

                this.m_db_connectDB.Delete(holidaysAndEventsEx.id());
                myFrameRendererDay.Show(dateToShow.SelectedDate.Value, -1, -1, "A", "Z");
            }
        }
        private void MenuItem_Click_Delete(object sender, RoutedEventArgs e)
        {
            DeleteDS();
        }
        /// <summary>
        /// Resolves the selected event in the same way as DeleteDS and warns when no stored event
        /// is found.
        /// </summary>
        private void MenuItem_Click_Copy(object sender, RoutedEventArgs e)
        {
            HolidaysAndEventsEx holidaysAndEventsEx = myFrameRendererDay.GetHolidaysAndEventsContextMenu();
            try
            {
                if (holidaysAndEventsEx == null || holidaysAndEventsEx.id() == -1)
                {
                    string sID = "";
                    DateTime dt = myFrameRendererDay.GetTimeFromPosition(ref sID);
                    holidaysAndEventsEx = this.m_db_connectDB.HolidaysAndEventsGet(sID, dt, myFrameRendererDay.m_ToDisplay);
                    if (holidaysAndEventsEx == null || holidaysAndEventsEx.id() == -1)
                    {
                        MessageBox.Show("Bitte wählen Sie zuerst einen Datensatz aus !", "Planer", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                }


            }
            catch (System.Exception)
            {
            }
        }
        private void MenuItem_Click_Insert(object sender, RoutedEventArgs e)
        {

        }


        /// <summary>
        /// Each mode button checks itself and unchecks the other two, so at most one toggle is
        /// checked when SaveSetting maps them to RaumState.
        /// </summary>
        private void btnRaum_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                btnRaum_Mitarbeiter.IsChecked = true;
                btnKunde_Mitarbeiter.IsChecked = false;
                btnMitarbeiter_Raum.IsChecked = false;
                myFrameRendererDay.m_ToDisplay = DB_Connect.ToDisplay.Mode_1;
                myFrameRendererDay.Show(dateToShow.SelectedDate.Value, -1, -1, "A", "Z");
            }
            catch (System.Exception)
            {
            }
        }

        private void btnMitarbeiter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                btnRaum_Mitarbeiter.IsChecked = false;
                btnKunde_Mitarbeiter.IsChecked = false;
                btnMitarbeiter_Raum.IsChecked = true;
                myFrameRendererDay.m_ToDisplay = DB_Connect.ToDisplay.Mode_2;
                myFrameRendererDay.Show(dateToShow.SelectedDate.Value, -1, -1, "A", "Z");
            }
            catch (System.Exception)
            {
            }
        }

        private void btnKunde_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                btnRaum_Mitarbeiter.IsChecked = false;
                btnKunde_Mitarbeiter.IsChecked = true;
                btnMitarbeiter_Raum.IsChecked = false;
                myFrameRendererDay.m_ToDisplay = DB_Connect.ToDisplay.Mode_3;
                myFrameRendererDay.Show(dateToShow.SelectedDate.Value, -1, -1, "A", "Z");
            }
            catch (System.Exception)
            {
            }
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            AddTermin();
        }

        private void MenuItem_Help(object sender, RoutedEventArgs e)
        {
            Util.StartWebPage(g_sInfoFile);
        }
        private void MenuItem_TorbeTro_Software(object sender, RoutedEventArgs e)
        {
            Util.StartWebPage(g_sWeb);
        }

        /// <summary>
        /// Compares the full local assembly version string with the string returned from the web
        /// query. It only reports both; nothing is downloaded.
        /// </summary>
        private void MenuItem_Updates(object sender, RoutedEventArgs e)
        {
            Updates updates = new Updates();

            string sVer = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            string sVerNew = updates.GetVersionInfo(g_sWeb + Updates.g_sVersion);

            MessageBox.Show("Sie arbeiten mit Version:\t " + sVer + "\r\naktuell ist:\t\t\t" + sVerNew + "\r\nUpdates sind in einer Versionsnummer (z.B. von 1.5.0.0 auf 1.9.9.0) kostenlos", "Versionsvergleich", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Renders the day view to a JPEG at 96 dpi. A null path returns before the layout is
        /// touched. The margin is zeroed so the bitmap starts at the control's corner, and the
        /// saved margin is restored afterwards. The size comes from the explicit Width and Height
        /// properties, not the ActualWidth used by the PNG export.
        /// </summary>
        public void ExportToJPEG(string path)
        {
            double dLeft = myFrameRendererDay.Margin.Left;
            double dTop = myFrameRendererDay.Margin.Top;
            double dRight = myFrameRendererDay.Margin.Right;
            double dBottom = myFrameRendererDay.Margin.Bottom;
            if (path == null)
                return;
            myFrameRendererDay.Margin = new Thickness(0, 0, 0, 0);
            Size size = new Size(myFrameRendererDay.Width, myFrameRendererDay.Height);
            myFrameRendererDay.Measure(size);

            myFrameRendererDay.Arrange(new Rect(size));

            RenderTargetBitmap renderBitmap = new RenderTargetBitmap((int)size.Width, (int)size.Height, 96, 96, PixelFormats.Default);
            renderBitmap.Render(myFrameRendererDay);

            using (FileStream outStream = File.Open(path, FileMode.Create))
            {
                JpegBitmapEncoder encoder = new JpegBitmapEncoder();

                encoder.Frames.Add(BitmapFrame.Create(renderBitmap));
                encoder.Save(outStream);
            }
            myFrameRendererDay.Margin = new Thickness(dLeft, dTop, dRight, dBottom);
        }

        private void MenuItem_PNG_Export(object sender, RoutedEventArgs e)
        {
            // Configure save file dialog box
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Filter = "(*.png)|*.png";
            dlg.Title = "PNG Export";

            // Show save file dialog box
            Nullable<bool> result = dlg.ShowDialog();

            // Process save file dialog box results
            if (result == true)
            {
                ExportToPNG(dlg.FileName);
            }
        }
        /// <summary>
        /// Removes the layout transform so the bitmap is drawn in unscaled coordinates, then
        /// restores it afterwards. The width gets 50 extra pixels, so an 800 by 600 view becomes an
        /// 850 by 600 image. Pbgra32 keeps an alpha channel in the PNG.
        /// </summary>
        private void ExportToPNG(string sPath)
        {
            Transform originalTransform = this.myFrameRendererDay.LayoutTransform;

            //reset layout transform
            this.myFrameRendererDay.LayoutTransform = null;

            Size size = new Size(myFrameRendererDay.ActualWidth + 50, myFrameRendererDay.ActualHeight);
            myFrameRendererDay.Measure(size);
            myFrameRendererDay.Arrange(new Rect(size));

            RenderTargetBitmap renderBitmap = new RenderTargetBitmap((int)size.Width, (int)size.Height, 96, 96, PixelFormats.Pbgra32);
            renderBitmap.Render(myFrameRendererDay);

            using (FileStream outStream = new FileStream(sPath, FileMode.Create))
            {
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(renderBitmap));
                encoder.Save(outStream);
            }
            //restore previously saved layout
            myFrameRendererDay.LayoutTransform = originalTransform;
        }
        /// <summary>
        /// Writes the day view into an XPS file. It uses the same layout reset and 50-pixel extra
        /// width as the PNG export.
        /// </summary>
        private void MenuItemPrint_Export(object sender, RoutedEventArgs e)
        {
            // Configure save file dialog box
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Filter = "(*.xps)|*.xps";
            dlg.Title = "XPS Export";


            // Show save file dialog box
            Nullable<bool> result = dlg.ShowDialog();

            // Process save file dialog box results
            if (result == true)
            {
                Transform originalTransform = this.myFrameRendererDay.LayoutTransform;

                //reset layout transform
                this.myFrameRendererDay.LayoutTransform = null;

                Size size = new Size(myFrameRendererDay.ActualWidth + 50, myFrameRendererDay.ActualHeight);
                myFrameRendererDay.Measure(size);
                myFrameRendererDay.Arrange(new Rect(size));

                Package package = Package.Open(dlg.FileName, FileMode.Create);
                XpsDocument doc = new XpsDocument(package);
                // The finally block closes the document and package and restores the transform
                // even when Write throws, so the file handle is released.
                try
                {
                    XpsDocumentWriter writer = XpsDocument.CreateXpsDocumentWriter(doc);
                    writer.Write(myFrameRendererDay);
                }
                finally
                {
                    doc.Close();
                    package.Close();

                    //restore previously saved layout
                    myFrameRendererDay.LayoutTransform = originalTransform;
                }
            }

        }
        /// <summary>
        /// Printing is refused for the Plus licence model and allowed for every other model. The
        /// view is measured to the printable area and arranged with a 50-unit offset from the
        /// top-left corner before PrintVisual sends it in landscape orientation.
        /// </summary>
        private void MenuItemPrint_Click(object sender, RoutedEventArgs e)
        {
            if (License.s_ProgramLicenceModel == ProgramLicenceModel.Plus)
            {
                MessageBox.Show("Das wird in Ihrer Version nicht unterstützt !\r\nSie können jederzeit eine andere wählen !", "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            System.Windows.Controls.PrintDialog printDialog = new System.Windows.Controls.PrintDialog();
            printDialog.PrintTicket.PageOrientation = PageOrientation.Landscape;
            printDialog.PageRangeSelection = System.Windows.Controls.PageRangeSelection.AllPages;
            printDialog.UserPageRangeEnabled = true;

            // Display the dialog. This returns true if the user presses the Print button.
            Nullable<Boolean> print = printDialog.ShowDialog();
            if (print == true)
            {
                Size size = new Size(printDialog.PrintableAreaWidth, printDialog.PrintableAreaHeight);
                myFrameRendererDay.Measure(new Size(printDialog.PrintableAreaWidth, printDialog.PrintableAreaHeight));
                myFrameRendererDay.Arrange(new Rect(new Point(50, 50), size));
                printDialog.PrintVisual(myFrameRendererDay, "TorbeTro Software");
            }
        }

        private void imgCopy_Drop(object sender, DragEventArgs e)
        {

        }

        private void imgCopy_DragOver(object sender, DragEventArgs e)
        {

        }

        private void ShowImg()
        {
            DrawingVisual drawingVisual = new DrawingVisual();
            DrawingContext drawingContext = drawingVisual.RenderOpen();
            Rect rect = new Rect(new Point(0, 0), new Size(50, 50));
            drawingContext.DrawRectangle(Brushes.Red, null, rect);
            drawingContext.Close();
        }

        private void imgCopy_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ShowImg();
        }

        /// <summary>
        /// Switches the renderer to staff mode and redraws, but only when a date is selected, since
        /// this can fire before the picker is set.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            myFrameRendererDay.m_BehandlerKunde = DB_Connect.BehandlerKunde.Behandler;
            if (dateToShow.SelectedDate != null)
            {
                myFrameRendererDay.Show(dateToShow.SelectedDate.Value, -1, -1, "A", "Z");
            }
        }

        /// <summary>
        /// Same as RadioButton_Checked but selects client mode.
        /// </summary>
        private void RadioButton_Checked_1(object sender, RoutedEventArgs e)
        {
            myFrameRendererDay.m_BehandlerKunde = DB_Connect.BehandlerKunde.Kunde;
            if (dateToShow.SelectedDate != null)
            {
                myFrameRendererDay.Show(dateToShow.SelectedDate.Value, -1, -1, "A", "Z");
            }
        }
        /// <summary>
        /// The licence dialog runs modally. ShowLicense then re-reads m_sqliteLicence so the button
        /// reflects any newly entered licence.
        /// </summary>
        private void btnBuy_Click(object sender, RoutedEventArgs e)
        {
            License login = new License(this, m_sqliteLicence);

            login.ShowDialog();
            ShowLicense();

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
