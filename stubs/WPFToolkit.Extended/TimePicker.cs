// Stands in for the TimePicker of WPFToolkit.Extended: a small working replacement written
// for this project.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Microsoft.Windows.Controls {
    /// <summary>
    /// Lets the user pick a time from StartTime to EndTime in steps of TimeInterval. A time is
    /// kept in Value as DateTime.MinValue plus that time, so 24:00 is DateTime.MinValue plus one
    /// day.
    /// </summary>
    public class TimePicker : UserControl {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(DateTime?), typeof(TimePicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((TimePicker)d).ShowValue()));

        private readonly ComboBox m_comboBox = new ComboBox();
        // m_times[i] is the time shown by the list entry i.
        private readonly List<TimeSpan> m_times = new List<TimeSpan>();
        private TimeSpan m_startTime = TimeSpan.Zero;
        private TimeSpan m_endTime = new TimeSpan(23, 59, 59);
        private TimeSpan m_timeInterval = TimeSpan.FromHours(1);
        // Set while the list is changed from code, so that its selection does not set Value.
        private bool m_bUpdating;

        public TimePicker() {
            AllowSpin = true;
            // Editable but read-only, so that a Value that is not in the list is still shown.
            m_comboBox.IsEditable = true;
            m_comboBox.IsReadOnly = true;
            m_comboBox.SelectionChanged += ComboBox_SelectionChanged;
            m_comboBox.PreviewKeyDown += ComboBox_PreviewKeyDown;
            Content = m_comboBox;
            FillList();
        }

        public DateTime? Value {
            get { return (DateTime?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>First time in the list.</summary>
        public TimeSpan StartTime {
            get { return m_startTime; }
            set { m_startTime = value; FillList(); }
        }

        /// <summary>Last time in the list.</summary>
        public TimeSpan EndTime {
            get { return m_endTime; }
            set { m_endTime = value; FillList(); }
        }

        /// <summary>Step between two times in the list.</summary>
        public TimeSpan TimeInterval {
            get { return m_timeInterval; }
            set { m_timeInterval = value; FillList(); }
        }

        /// <summary>When false, the Up and Down keys do not step through the closed list.</summary>
        public bool AllowSpin { get; set; }

        private void FillList() {
            m_bUpdating = true;
            m_comboBox.Items.Clear();
            m_times.Clear();
            if (m_timeInterval > TimeSpan.Zero) {
                for (TimeSpan time = m_startTime; time <= m_endTime; time += m_timeInterval) {
                    m_times.Add(time);
                    m_comboBox.Items.Add(FormatTime(time));
                }
            }
            m_bUpdating = false;
            ShowValue();
        }

        /// <summary>
        /// Selects the list entry of Value, or shows Value as text when the list lacks it.
        /// </summary>
        private void ShowValue() {
            m_bUpdating = true;
            if (Value.HasValue) {
                TimeSpan time = Value.Value - DateTime.MinValue;
                m_comboBox.SelectedIndex = m_times.IndexOf(time);
                m_comboBox.Text = FormatTime(time);
            }
            else {
                m_comboBox.SelectedIndex = -1;
                m_comboBox.Text = "";
            }
            m_bUpdating = false;
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (!m_bUpdating && m_comboBox.SelectedIndex >= 0) {
                Value = DateTime.MinValue + m_times[m_comboBox.SelectedIndex];
            }
        }

        private void ComboBox_PreviewKeyDown(object sender, KeyEventArgs e) {
            if (!AllowSpin && !m_comboBox.IsDropDownOpen && (e.Key == Key.Up || e.Key == Key.Down)) {
                e.Handled = true;
            }
        }

        /// <summary>Hours and minutes, e.g. "08:30"; a whole day is shown as "24:00".</summary>
        private static string FormatTime(TimeSpan time) {
            return ((int)time.TotalHours).ToString("00") + ":" + time.Minutes.ToString("00");
        }
    }
}
