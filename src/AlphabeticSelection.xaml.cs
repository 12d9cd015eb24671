/*
 * A window with two sliders that pick a start and an end letter, and on each valid move redraws
 * the main window's day view for the selected date with only that letter range. Each slider value
 * is an offset from 'A', and both handlers keep the two offsets in the fields so either handler
 * can rebuild the full range. The caller must assign m_MainWindow and have a date selected before
 * a slider moves. A static flag records whether the window is open.
 */
namespace Raumplaner2 {
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Markup;
	
	
	/// <summary>
	/// AlphabeticSelection
	/// </summary>
	public partial class AlphabeticSelection : System.Windows.Window, System.Windows.Markup.IComponentConnector {

		/// <summary>
		/// Set true by the constructor and false by Window_Closed, so other code can test whether
		/// the window is open.
		/// </summary>
		public static bool s_bAlphabeticSelection;

		public MainWindow m_MainWindow;

		/// <summary>
		/// Slider offsets from 'A'; both start at 0, so the first range is A - A until a slider
		/// moves.
		/// </summary>
		private int iA;
		private int iZ;
		private string sA = "A";
		private string sZ = "Z";
		
		public AlphabeticSelection() {
			this.InitializeComponent();
			s_bAlphabeticSelection = true;
		}
		
		private void Window_Activated(object sender, EventArgs e) {
		}
		
		private void slider_A_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			iA = (int)e.NewValue;
			if (iZ >= iA)
			{
				// Example: slider value 2 gives 2 + 'A' = 67, which is 'C'.
				sA = Convert.ToChar(iA + 'A').ToString();
				// The end letter may be stale if it was moved while the range was invalid.
				sZ = Convert.ToChar(iZ + 'A').ToString();
				this.labelOutput.Content = sA + " - " + sZ;
				m_MainWindow.myFrameRendererDay.Show(m_MainWindow.dateToShow.SelectedDate.Value, -1, -1, sA, sZ);
			}
			else
			{
				// With the end before the start, only the label changes and the day view keeps its
				// last range.
				this.labelOutput.Content = "bitte andere Auswahl";
			}
		}
		
		private void slider_Z_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			// Any exception in this handler is swallowed, including one from reading a missing
			// selected date.
			try
			{
				iZ = (int)e.NewValue;
				if (iZ >= iA)
				{
					sZ = Convert.ToChar(iZ + 'A').ToString();
					// The start letter may be stale if it was moved while the range was invalid.
					sA = Convert.ToChar(iA + 'A').ToString();
					this.labelOutput.Content = sA + " - " + sZ;
					m_MainWindow.myFrameRendererDay.Show(m_MainWindow.dateToShow.SelectedDate.Value, -1, -1, sA, sZ);
				}
				else
				{
					this.labelOutput.Content = "bitte andere Auswahl";
				}
			}
			catch (Exception)
			{
			}
		}
		
		private void Window_Closed(object sender, EventArgs e) {
			s_bAlphabeticSelection = false;
		}
	}
}
