/*
 * Edits the list of to-do names. The constructor fills a list box from GetToDos, and a text box
 * with add, rename and remove buttons changes that list in memory only. OK clears the stored
 * to-dos, writes every entry back in list order and closes with DialogResult true. Add and rename
 * compare the text against every entry with exact, case-sensitive equality, so "Massage" and
 * "massage" can both exist.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Raumplaner2;

namespace Raumplaner2
{
public partial class AddToDos : Window
{
    DB_Connect m_db_connectDB;

    public AddToDos(DB_Connect db_connectDB)
    {
        m_db_connectDB = db_connectDB;

        InitializeComponent();

        foreach (String sToDos in m_db_connectDB.GetToDos())
        {
            todoList.Items.Add(sToDos);         
        }

        // Remove and rename wait for a selection. Add waits for text to be typed.
        btnRemove.IsEnabled = false;
        buttonAddTodo.IsEnabled = false;
        btnRename.IsEnabled = false;
    }
    void Button_OK_Click(object sender, RoutedEventArgs e)
    {
        m_db_connectDB.ClearAlToDos();

        for (int i = 0; i < todoList.Items.Count; i++)
        {
            // Every entry was added as a string, so the cast holds. Order in the list becomes the
            // stored order.
            m_db_connectDB.AddToDos((string)todoList.Items[i]);
        }

        DialogResult = true;

        Close();
    }
    /// <summary>
    /// Scans all entries for an exact match. Only new text is added, and the text box is then
    /// emptied for the next entry.
    /// </summary>
    private void buttonAddTodo_Click(object sender, RoutedEventArgs e)
    {
        Boolean bAlreadyExists = false;
        string sTest = "";
        for (int i = 0; i < todoList.Items.Count; i++)
        {
            sTest = (string)todoList.Items[i];
            if (textTodo.Text == sTest)
                bAlreadyExists = true;
        }

        if (bAlreadyExists == false)
        {
            todoList.Items.Add(textTodo.Text);
            textTodo.Text = string.Empty;
            buttonAddTodo.IsEnabled = false;
        }
        else
        {
            MessageBox.Show("der Eintrag ist bereits vorhanden !", "", MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }

    private void buttonRemove_Click(object sender, RoutedEventArgs e)
    {
        // With nothing selected the index is -1 and nothing is removed.
        int iPos = todoList.SelectedIndex;
        if (iPos != -1)
        {
            todoList.Items.RemoveAt(iPos);
        }
    }


    /// <summary>
    /// Selecting an entry copies it into the text box. That fires textTodo_TextChanged, which turns
    /// Add back on, so the last line turns it off again and the unchanged entry cannot be added
    /// twice.
    /// </summary>
    private void todoList_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        btnRename.IsEnabled = true;
        btnRemove.IsEnabled = true;

        if (todoList.SelectedIndex != -1)
            textTodo.Text = (string)todoList.Items[todoList.SelectedIndex];
        else
            textTodo.Text = string.Empty;

        buttonAddTodo.IsEnabled = false;
    }

    private void textTodo_TextChanged(object sender, TextChangedEventArgs e)
    {
        // Add is allowed only while the text box holds at least one character.
        if (textTodo.Text.Length > 0)
            buttonAddTodo.IsEnabled = true;
        else
            buttonAddTodo.IsEnabled = false;
    }

    /// <summary>
    /// Needs non-empty text that matches no entry and a selected entry. The new text is inserted at
    /// the selected position and the old entry is removed, so the list keeps its length and order.
    /// </summary>
    private void btnRename_Click(object sender, RoutedEventArgs e)
    {
        if (textTodo.Text.Length == 0)
        {
            MessageBox.Show("Sie müssen einen Namen eingeben !", "", MessageBoxButton.OK, MessageBoxImage.Information);
            return;
        }

        Boolean bAlreadyExists = false;
        string sTest = "";
        for (int i = 0; i < todoList.Items.Count; i++)
        {
            sTest = (string)todoList.Items[i];
            if (textTodo.Text == sTest)
                bAlreadyExists = true;
        }
        
        if ((bAlreadyExists == false) && (sTest.Length > 0) && (todoList.SelectedIndex != -1))
        {
            todoList.Items.Insert(todoList.SelectedIndex, textTodo.Text);
            todoList.Items.RemoveAt(todoList.SelectedIndex);

            textTodo.Text = string.Empty;
            buttonAddTodo.IsEnabled = false;

        }
        else
        {
            MessageBox.Show("der Eintrag ist bereits vorhanden !", "", MessageBoxButton.OK, MessageBoxImage.Information);
        }

    }
}
}
