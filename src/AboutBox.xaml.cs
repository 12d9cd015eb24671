/*
 * Fills the about window from the running assembly's title attribute and version, and OK closes
 * it.
 */
using System.Reflection;
using System.Windows;

namespace Raumplaner2
{
    /// <summary>
    /// Shows the program's title and its assembly version.
    /// </summary>
    public partial class AboutBox : Window
    {
        public AboutBox()
        {
            InitializeComponent();

            Assembly assembly = Assembly.GetExecutingAssembly();
            textTitle.Text = assembly.GetCustomAttribute<AssemblyTitleAttribute>().Title;
            textVersion.Text = "Version " + assembly.GetName().Version;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
