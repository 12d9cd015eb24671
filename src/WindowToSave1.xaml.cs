/*
 * A window that only loads its XAML layout; its code adds no behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Raumplaner2
{
    /// <summary>
    /// Interaction logic for WindowToSave1.xaml
    /// </summary>
    public partial class WindowToSave1 : Window
    {
        public WindowToSave1()
        {
            InitializeComponent();
        }
    }
}
