/*
 * A small window that puts the keyboard focus in the password box on load and, on the button
 * click, copies the entered password into m_sPassword and closes. The caller reads the field after
 * closing; it stays empty if the window was closed another way.
 */
namespace Raumplaner2 {
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Markup;
	using System.Windows.Input;
	
	
	/// <summary>
	/// DbLogin
	/// </summary>
	public partial class DbLogin : System.Windows.Window, System.Windows.Markup.IComponentConnector {
		
		public string m_sPassword = string.Empty;
		
		public DbLogin() {
			this.InitializeComponent();
		}
		
		private void Window_Loaded(object sender, RoutedEventArgs e) {
			Keyboard.Focus(passwort);
		}
		
		private void Button_Click(object sender, RoutedEventArgs e) {
			m_sPassword = passwort.Password;
			this.Close();
		}
	}
}
