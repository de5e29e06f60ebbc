/*
 * Lets the operator pick one of three log kinds, a time range and a camera, then fetches the
 * matching rows and hands them to the result panel of that kind. Setup must run first, because it
 * stores the three result panels and opens the database access whose two completion events lead to
 * Done. Alarm and recording searches are started on that access, and operation-log searches read
 * CSV files on a pool thread. Each result handler ends in Done, which clears m_searching on the UI
 * thread, so the flag refuses a second search until the rows of the first one arrive.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using ASM970.Lib.OperationLog;
using ClsPostgreSQLAcc;
using ASM970.control.GUI.ARPanel;
using ASM970.control.GUI.ORPanel;
using ASM970.control.GUI.SRPanel;

namespace ASM970.control.GUI.SPanel
{
    // Search conditions; the search runs on a worker and its rows go to the matching result panel.
    public class UCSPanel : UserControl
    {
        /// <summary>
        /// Used both to fill the range boxes and to parse op-log lines with the invariant culture;
        /// in the boxes its slashes become the current culture's date separator, which
        /// DateTime.TryParse in Search_Click reads back.
        /// </summary>
        private const string Pattern = "yyyy/MM/dd HH:mm:ss";
        private readonly RadioButton m_alarm = new RadioButton { Content = "Alarm log", IsChecked = true };
        private readonly RadioButton m_ope = new RadioButton { Content = "Operation log" };
        private readonly RadioButton m_rec = new RadioButton { Content = "Recordings" };
        private readonly TextBox m_from = new TextBox();
        private readonly TextBox m_to = new TextBox();
        private readonly TextBox m_cam = new TextBox { Text = "0" };
        private PostgreSQLAcc m_db;
        private UCARPanel m_ar;
        private UCORPanel m_or;
        private UCSRPanel m_sr;
        /// <summary>
        /// Written only on the UI thread, in Search_Click and in the action Done posts; volatile so
        /// IsNowSearching gives a current value on any thread.
        /// </summary>
        private volatile bool m_searching;

        public UCSPanel()
        {
            Button search = new Button { Content = "Search", Margin = new Thickness(0, 4, 0, 0) };
            search.Click += new RoutedEventHandler(Search_Click);
            StackPanel p = new StackPanel { Width = 200, Margin = new Thickness(4) };
            foreach (UIElement el in new UIElement[] { m_alarm, m_ope, m_rec, new Label { Content = "From" }, m_from,
                new Label { Content = "To" }, m_to, new Label { Content = "Camera (0 = all)" }, m_cam, search })
            {
                p.Children.Add(el);
            }
            Content = p;
            IsVisibleChanged += new DependencyPropertyChangedEventHandler(UCSPanel_IsVisibleChanged);
        }

        public bool IsNowSearching
        {
            get { return m_searching; }
        }

        public bool isAlarmlog
        {
            get { return m_alarm.IsChecked == true; }
        }

        public bool isOpelog
        {
            get { return m_ope.IsChecked == true; }
        }

        /// <summary>
        /// Until this runs m_db is null, and Search_Click returns without doing anything.
        /// </summary>
        public void Setup(string dbConnection, UCARPanel ar, UCORPanel or, UCSRPanel sr)
        {
            m_ar = ar;
            m_or = or;
            m_sr = sr;
            m_db = new PostgreSQLAcc(dbConnection);
            m_db.onAlmDataReturn += new DataReturnHandler(m_db_onAlmDataReturn);
            m_db.onRecordDataReturn += new DataReturnHandler(m_db_onRecordDataReturn);
        }

        // Each time the view is shown and no search runs, the range is the last day up to now.
        private void UCSPanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible && !m_searching)
            {
                DateTime now = DateTime.Now;
                m_from.Text = now.AddDays(-1).ToString(Pattern);
                m_to.Text = now.ToString(Pattern);
            }
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            DateTime from, to;
            int cam;
            // Any failed check ends the click silently and shows the operator nothing: a search
            // already running, no Setup yet, or a from, to or camera box that does not parse
            // (camera text "2a", for example).
            if (m_searching || (m_db == null) || !DateTime.TryParse(m_from.Text, out from) || !DateTime.TryParse(m_to.Text, out to)
                || !int.TryParse(m_cam.Text, out cam))
            {
                return;
            }
            // Set before the search starts so that a second click during it is refused; Done
            // clears it.
            m_searching = true;
            // The result panel of the chosen kind is the one shown.
            m_ar.VisibleChangeResultWindow(isAlarmlog);
            m_or.VisibleChangeResultWindow(isOpelog);
            // The three radio buttons share a parent and have no GroupName, so WPF keeps only one
            // checked; when neither alarm nor op-log is checked, the search is for recordings.
            m_sr.VisibleChangeResultWindow(!isAlarmlog && !isOpelog);
            if (isAlarmlog)
            {
                m_db.GetAlarmData(cam, from, to, 0);
            }
            else if (isOpelog)
            {
                // The range travels as a two-element array that OpeLogSearch reads by index: [0]
                // is from and [1] is to.
                ThreadPool.QueueUserWorkItem(new WaitCallback(OpeLogSearch), new DateTime[] { from, to });
            }
            else
            {
                m_db.GetRecordData(cam, from, to, 0);
            }
        }

        /// <summary>
        /// The result code, mode and host are not used here; the rows go to the alarm panel as they
        /// are.
        /// </summary>
        private void m_db_onAlmDataReturn(int result, ArrayList ret, int mode, string host)
        {
            Done(m_ar, ret);
        }

        private void m_db_onRecordDataReturn(int result, ArrayList ret, int mode, string host)
        {
            Done(m_sr, ret);
        }

        // Worker: the op-log search ends, with no rows, whatever the reading throws.
        private void OpeLogSearch(object range)
        {
            // Starts empty, so an exception thrown before ReadOpeLog returns still hands an empty
            // list to Done, which ends the search.
            ArrayList ret = new ArrayList();
            try
            {
                ret = ReadOpeLog(((DateTime[])range)[0], ((DateTime[])range)[1]);
            }
            catch (Exception)
            {
                // unreadable: no rows
            }
            Done(m_or, ret);
        }

        // Lines of the op-log files OPE_yyyyMMdd.csv whose date and time fall within from..to.
        private static ArrayList ReadOpeLog(DateTime from, DateTime to)
        {
            ArrayList ret = new ArrayList();
            // A day's file can hold lines from outside the range at either end, so each line is
            // checked again below.
            foreach (string file in clsCtrlOpeLog.GetOpeLogFiles(from, to))
            {
                // Only an IOException is caught per file, and it skips just that file; any other
                // exception leaves the loop and reaches OpeLogSearch, which then gives no rows at
                // all.
                try
                {
                    // FileShare.ReadWrite lets the file be read while another writer still holds
                    // it open.
                    using (StreamReader r = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.UTF8))
                    {
                        string line;
                        while ((line = r.ReadLine()) != null)
                        {
                            string[] f = line.Split(',');
                            DateTime t;
                            // A line counts only if its first two fields, "yyyy/MM/dd" and
                            // "HH:mm:ss", join into Pattern exactly; both bounds are inclusive,
                            // and a line with one field or with another format is skipped.
                            if ((f.Length > 1) && DateTime.TryParseExact(f[0] + " " + f[1], Pattern, CultureInfo.InvariantCulture, DateTimeStyles.None, out t)
                                && (t >= from) && (t <= to))
                            {
                                ret.Add(line);
                            }
                        }
                    }
                }
                catch (IOException)
                {
                    // in use or unreadable: skipped
                }
            }
            return ret;
        }

        private void Done(UCResultPanel panel, ArrayList ret)
        {
            // Posted to the dispatcher so that the flag and the panel change on the UI thread
            // whichever thread raised the result; BeginInvoke does not wait for the action to run.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                m_searching = false;
                panel.SetResult(ret);
            }));
        }
    }
}
