/*
 * Shows the current licence state in a window and lets the user enter a code in five text boxes of
 * four characters each. Focus moves from box to box as each one fills, and then to the OK button.
 * OK checks fixed characters at fixed positions and, on a match, stores a licence model and a
 * version number through the SqliteLicence object. DispInfo reads the stored version and model
 * back and paints the status text. It runs on construction and again after every attempt. The
 * model sits in a public static field, so it is shared by every instance and readable from other
 * classes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Reflection;

namespace Raumplaner2
{
    /// <summary>
    /// Interaction logic for License.xaml
    /// </summary>
    public partial class License : Window
    {
        /// <summary>
        /// Starts as Free and is replaced by DispInfo with the stored model, or by ShowDecoded with
        /// a newly entered one.
        /// </summary>
        public static ProgramLicenceModel s_ProgramLicenceModel = ProgramLicenceModel.Free;
        public static string g_sWeb = @"http://www.planner-vendor.example";

        private MainWindow m_MainWindow;
        private SqliteLicence m_SqliteLicence;

        /// <summary>
        /// Highest program main version the licence covers; 1 until the stored value or a decoded
        /// code replaces it.
        /// </summary>
        private int m_ProgramMainVersion = 1;

        public License(MainWindow mainWindow, SqliteLicence sqliteLicence)
        {
            m_MainWindow = mainWindow;
            m_SqliteLicence = sqliteLicence;
            // InitializeComponent must run first, because DispInfo writes to the textDecoded
            // element it creates.
            this.InitializeComponent();
            DispInfo();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(tb1);
        }

        private void btnWeb_Click(object sender, RoutedEventArgs e)
        {
            Util.StartWebPage(g_sWeb);
        }

        /// <summary>
        /// A box counts as full at exactly four characters; pasting a longer text into a box does
        /// not move focus.
        /// </summary>
        private void GotoNext(TextBox tb, TextBox tbNext)
        {
            if (tb.Text.Length == 4)
            {
                Keyboard.Focus(tbNext);
            }
        }
        private void tb1_TextChanged(object sender, TextChangedEventArgs e)
        {
            GotoNext((TextBox)sender, tb2);
        }
        private void tb2_TextChanged(object sender, TextChangedEventArgs e)
        {
            GotoNext((TextBox)sender, tb3);
        }
        private void tb3_TextChanged(object sender, TextChangedEventArgs e)
        {
            GotoNext((TextBox)sender, tb4);
        }
        private void tb4_TextChanged(object sender, TextChangedEventArgs e)
        {
            GotoNext((TextBox)sender, tb5);
        }
        private void tb5_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The last box has no following text box, so focus goes to the OK button instead.
            if (((TextBox)sender).Text.Length == 4) Keyboard.Focus(OK); 
        }
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // ShowDecoded already ends with DispInfo, so the display is refreshed twice per click.
            ShowDecoded();
            DispInfo();
        }
        private void ShowDecoded()
        {
            try
            {
                // Every index used here must exist; a box with too few characters throws
                // IndexOutOfRangeException, the empty catch swallows it and the licence is left
                // unchanged.
                if (tb1.Text[0] == 'Z' && tb1.Text[3] == 'f' && tb2.Text[0] == 'X' && tb2.Text[1] == 'k' && tb3.Text[1] == 'b' && tb3.Text[3] == 'f' && tb4.Text[0] == 'a' && tb4.Text[1] == '3' && tb5.Text[0] == 'g' && tb5.Text[2] == '4')
                {
                    // Plus is the base result of a match; the two checks below can only raise it.
                    // They cannot both hold, since the same character of tb4 is tested against two
                    // different values.
                    s_ProgramLicenceModel = ProgramLicenceModel.Plus;

                    if (tb4.Text[3] == 'x')
                    {
                        s_ProgramLicenceModel = ProgramLicenceModel.Premium;
                    }
                    if (tb4.Text[3] == 'z' && tb5.Text[1] == '7')
                    {
                        s_ProgramLicenceModel = ProgramLicenceModel.Professional;
                    }
                    // Turns one character into a number by subtracting the code of '0' (48): '3'
                    // (51) gives 3. A non-digit gives another value, for example 'A' (65) gives
                    // 17.
                    m_ProgramMainVersion = Convert.ToInt16(tb3.Text[2] - 48); 
                    // Stores the version, the current time and the model together; DispInfo then
                    // reads them back.
                    m_SqliteLicence.SetLicence(m_ProgramMainVersion, DateTime.Now, s_ProgramLicenceModel);
                }
            }
            catch (Exception)
            {
            }
            DispInfo();
        }

        private void DispInfo()
        {
            // Major part of the running assembly's version, compared with the version the licence
            // covers.
            int iMainVersion = Assembly.GetExecutingAssembly().GetName().Version.Major;

            string sAlert = string.Empty;

            // Both fields are passed by ref, so the stored values can replace what is in memory,
            // including a model just set by ShowDecoded.
            m_SqliteLicence.GetInfo(ref m_ProgramMainVersion, ref s_ProgramLicenceModel);

            // Example: assembly major 3 with a licence for version 2 returns here. textDecoded
            // keeps whatever it showed before and the alert text is not displayed.
            if (iMainVersion > m_ProgramMainVersion)
            {
                sAlert = System.Environment.NewLine + "Der Kode ist nur für eine ältere Version gültig !";
                return;
            }

            if (s_ProgramLicenceModel == ProgramLicenceModel.Plus)
            {
                textDecoded.Text = "Plus-Version" + Environment.NewLine + "gültig bis Programm Version: " + m_ProgramMainVersion.ToString() + ".xx";
                textDecoded.Background = new SolidColorBrush(Colors.Wheat);
                textDecoded.Foreground = new SolidColorBrush(Colors.Blue);
                s_ProgramLicenceModel = ProgramLicenceModel.Plus;
            }
            else if (s_ProgramLicenceModel == ProgramLicenceModel.Premium)
            {
                textDecoded.Text = "Premium-Version" + Environment.NewLine + "gültig bis Programm Version: " + m_ProgramMainVersion.ToString() + ".xx";
                textDecoded.Background = new SolidColorBrush(Colors.Bisque);
                textDecoded.Foreground = new SolidColorBrush(Colors.Blue);
                s_ProgramLicenceModel = ProgramLicenceModel.Premium;
            }
            else if (s_ProgramLicenceModel == ProgramLicenceModel.Professional)
            {
                textDecoded.Text = "Professional-Version" + Environment.NewLine + "gültig bis Programm Version: " + m_ProgramMainVersion.ToString() + ".xx";
                textDecoded.Background = new SolidColorBrush(Colors.BlanchedAlmond);
                textDecoded.Foreground = new SolidColorBrush(Colors.Blue);
                s_ProgramLicenceModel = ProgramLicenceModel.Professional;
            }
            else if (s_ProgramLicenceModel == ProgramLicenceModel.Free)
            {
                textDecoded.Text = "Basis-Version";
                textDecoded.Background = new SolidColorBrush(Colors.Beige);
                textDecoded.Foreground = new SolidColorBrush(Colors.Blue);
            }
            else
            {
                // Reached only for a model value outside the four handled ones; it also resets the
                // shared model to Free.
                textDecoded.Text = "*** ungültiger Kode *** ";
                textDecoded.Background = new SolidColorBrush(Colors.Cyan);
                textDecoded.Foreground = new SolidColorBrush(Colors.Red);
                s_ProgramLicenceModel = ProgramLicenceModel.Free;
            }
        }
    }
}
