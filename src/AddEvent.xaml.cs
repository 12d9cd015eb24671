/*
 * Loads patients, therapists, rooms and tasks from DB_Connect into combo boxes, preselects the
 * entries of the given booking and sets both time pickers to a 5-minute list for the given day. OK
 * and Copy go through Store, which checks the selection, the time order and overlaps before it
 * writes. Delete asks for confirmation first. Each of the three sets DialogResult to true only
 * after the database was changed. m_dtDay supplies the date that Store joins with the picker
 * times.
 */
using System;
using System.Windows;

namespace Raumplaner2
{
    /// <summary>
    /// The booking dialog: a new booking (id -1) or the change, deletion or copy of a stored one.
    /// </summary>
    public partial class AddEvent : Window
    {
        DB_Connect m_db_connectDB;
        /// <summary>
        /// Midnight of the booking's day. The pickers hold only times of day, and Store adds them
        /// to this date.
        /// </summary>
        DateTime m_dtDay;
        HolidaysAndEventsEx m_he;

        public AddEvent(MainWindow parent, DB_Connect db_connectDB, DateTime dtDay, HolidaysAndEventsEx he)
        {
            InitializeComponent();
            Owner = parent;

            m_db_connectDB = db_connectDB;
            // Date drops the time of day, so a picked 9:00 becomes the day plus 9:00 and not a sum
            // of two times.
            m_dtDay = dtDay.Date;
            m_he = he;

            // Lists in the form the day view, week view and report compare with.
            foreach (string s in m_db_connectDB.GetMembersInGroup("1", true, true))
                cbPatient.Items.Add(s);
            // Group "0" fills the therapist box, as group "1" fills the patient box.
            foreach (string s in m_db_connectDB.GetMembersInGroup("0", true, true))
                cbBehandler.Items.Add(s);
            foreach (string s in m_db_connectDB.GetRoomsAsList())
                cbRaum.Items.Add(s);
            foreach (string s in m_db_connectDB.GetToDos())
                cbTodo.Items.Add(s);

            // An entry that is not in its list stays unselected.
            cbPatient.SelectedItem = he.Member();
            cbBehandler.SelectedItem = he.Behandler();
            cbRaum.SelectedItem = he.Raum();
            cbTodo.SelectedItem = he.Todo();
            tbComment.Text = he.Comment();

            // The list runs from 0:00 to 23:55 in 5-minute steps, which gives 288 entries per
            // picker.
            timepickerStart.StartTime = timepickerEnd.StartTime = new TimeSpan(0, 0, 0);
            timepickerStart.EndTime = timepickerEnd.EndTime = new TimeSpan(23, 55, 0);
            timepickerStart.TimeInterval = timepickerEnd.TimeInterval = new TimeSpan(0, 5, 0);

            // The start goes on the 5-minute raster, as a dragged booking does.
            TimeSpan tsStart = new TimeSpan(he.From().Hour, Util.RoundDownToFiveMinutes(he.From().Minute), 0);
            // The end keeps its exact minutes, so a stored 9:07 to 9:52 shows 9:05 to 9:52.
            TimeSpan tsEnd = he.To().TimeOfDay;
            // From equal to To marks a booking without its own length. Its end becomes the rounded
            // start plus the duration from the local settings in minutes, so 9:05 plus 30 gives
            // 9:35.
            if (he.From() == he.To())
            {
                tsEnd = tsStart + new TimeSpan(0, SettingsLocal.Read().duration, 0);
            }
            // The pickers hold DateTime.MinValue plus a time of day. Store subtracts MinValue
            // again.
            timepickerStart.Value = DateTime.MinValue + tsStart;
            timepickerEnd.Value = DateTime.MinValue + tsEnd;

            // Id -1 is a new booking, which has nothing to delete or copy.
            if (he.id() == -1)
            {
                btnDelete.IsEnabled = false;
                btnCopy.IsEnabled = false;
            }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // OK keeps the booking's id, so a stored booking is replaced and a new one (-1) is
            // only added.
            if (Store(m_he.id()))
                DialogResult = true;
        }

        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            // Copy passes -1, so the original stays and is counted by the overlap check. An
            // unchanged copy of the same patient and times is therefore refused.
            if (Store(-1))
                DialogResult = true;
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Wollen Sie den Termin wirklich löschen ?", "Bestätigung", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Cancel) == MessageBoxResult.Yes)
            {
                // This is reached only for stored bookings, because the constructor disables the
                // button for id -1.
                m_db_connectDB.Delete(m_he.id());
                DialogResult = true;
            }
        }

        /// <summary>
        /// Stores the shown data as a booking of group "1". A stored booking (nIdToReplace not -1) is
        /// replaced, because no call changes patient, therapist, room and task together. Returns
        /// false, with a message, when nothing was stored.
        /// </summary>
        private bool Store(int nIdToReplace)
        {
            if (cbPatient.SelectedIndex < 0)
            {
                MessageBox.Show("Bitte wählen Sie einen Patienten aus !", "", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            DateTime dtStart = m_dtDay + (timepickerStart.Value.Value - DateTime.MinValue);
            DateTime dtEnd = m_dtDay + (timepickerEnd.Value.Value - DateTime.MinValue);
            // Equal times are refused too, so a start and an end both at 9:05 fail.
            if (dtEnd <= dtStart)
            {
                MessageBox.Show("Das Ende des Termins muss nach dem Beginn liegen !", "", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            // "name, vorname, anrede"
            string[] sSplits = ((string)cbPatient.SelectedItem).Split(',');
            // The parts are handed to Add in reverse order: salutation, first name, surname.
            string sName = sSplits[0].Trim();
            string sVorname = sSplits[1].Trim();
            string sAnrede = sSplits[2].Trim();

            DateTime dtFoundStart = DateTime.MinValue;
            DateTime dtFoundEnd = DateTime.MinValue;
            // nIdToReplace keeps a changed booking from colliding with its own stored row. On a
            // hit, the ref arguments bring back the times of the found booking for the message.
            if (m_db_connectDB.HasDoubleEntriesAndNotItself(sAnrede, sVorname, sName, dtStart, dtEnd, ref dtFoundStart, ref dtFoundEnd, nIdToReplace))
            {
                MessageBox.Show("Achtung: hier wurde ein über-lappender Datensatz gefunden !\nDer Eintrag konnte nicht vorgenommen werden !\nvorgeschlagen: " + dtStart.ToShortTimeString() + " - " + dtEnd.ToShortTimeString() + "\nbesetzt: " + dtFoundStart.ToShortTimeString() + " - " + dtFoundEnd.ToShortTimeString(),
                    "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }

            // The old row is deleted only after both checks have passed, so a refused change
            // leaves it untouched.
            if (nIdToReplace != -1)
                m_db_connectDB.Delete(nIdToReplace);

            // The booking always goes into group "1", with zero or empty values for the fields
            // this dialog doesn't edit. An unselected therapist, room or task is passed as null.
            m_db_connectDB.Add(sAnrede, sVorname, sName, "1", dtStart, dtEnd, 0, tbComment.Text, "", "", "", 0, false,
                (string)cbBehandler.SelectedItem, (string)cbRaum.SelectedItem, (string)cbTodo.SelectedItem);
            return true;
        }
    }
}
