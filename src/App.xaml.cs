using System.Windows;
using System.Resources;

namespace Raumplaner2
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The startup window comes from StartupUri in App.xaml, so this constructor does nothing.
        /// </summary>
        public App()
        {
        }
    }
}
