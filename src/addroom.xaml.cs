/*
 * Loads all rooms into an editable grid. On OK it clears the stored rooms and adds every grid row
 * back in grid order. GetRooms columns 0, 1 and 2 are read by position as name, city and street.
 * OK also sets DialogResult to true. Closing the window any other way writes nothing.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Collections;
using Raumplaner2;

namespace Raumplaner2
{
public partial class AddRoom : Window
{
    DB_Connect m_db_connectDB;
    MainWindow m_pMainWindow;
    ArrayList m_alRooms = new ArrayList();

    /// <summary>
    /// Bound to the grid through DataContext. Rows added or deleted in the grid change this
    /// collection, and OK_Click saves from it.
    /// </summary>
    ObservableCollection<RoomLocation> rooms = new ObservableCollection<RoomLocation>();

    public AddRoom(MainWindow parent, DB_Connect db_connectDB)
    {
        m_pMainWindow = parent;
        m_db_connectDB = db_connectDB;

        InitializeComponent();

        ShowRooms();

         // Bind the ObservableCollection() to the DataGrid
        DataContext = rooms;    
    }
    /// <summary>
    /// Convert.ToString turns DBNull cells into "", so loaded rooms never hold null. Only rows
    /// added in the grid can.
    /// </summary>
    void ShowRooms()
    {
        rooms.Clear();

        DataTable dt = m_db_connectDB.GetRooms();

        for (int i = 0; i < dt.Rows.Count; i++)
        {
            RoomLocation rl = new RoomLocation();
            rl.Name = Convert.ToString(dt.Rows[i].ItemArray[0]);
            rl.City = Convert.ToString(dt.Rows[i].ItemArray[1]);
            rl.Street = Convert.ToString(dt.Rows[i].ItemArray[2]);
            rooms.Add(rl);
        }

    }

    void Button_OK_Click(object sender, RoutedEventArgs e)
    {
        // The stored rooms are removed first, so the grid becomes the complete room list. A room
        // deleted in the grid is not added back.
        m_db_connectDB.ClearAllRoomData();

        // get data from dataGrid
        foreach (RoomLocation aRoom in rooms)
        {
            // Rows added in the grid start with null properties, which are stored as "".
            if (aRoom.City == null)
                aRoom.City = "";

            if (aRoom.Name == null)
                aRoom.Name = "";

            if (aRoom.Street == null)
                aRoom.Street = "";

            m_db_connectDB.RoomAdd(aRoom.Name, aRoom.City, aRoom.Street);
        }

        // Setting DialogResult requires the window to have been opened with ShowDialog. It closes
        // the window and gives the caller true.
        DialogResult = true;
        
        Close();
    }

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
            printDlg.PrintVisual(datagridRoom, "TorbeTro Software");
        }
    }

}
}
