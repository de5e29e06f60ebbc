/*
 * Keeps two playback timelines, each with a time range, a camera and the alarm and record rows
 * returned for it, and shows each as a header and a list. A one-second timer slides every timeline
 * that is still live so that it ends at the present. About once a minute the timer also raises
 * onTLGetTime for each timeline, and the data comes back through setAlarmData and setRecordData
 * from another thread. SetPlayTime takes timeline 0 off the clock and centres it on a given time.
 * TLStart, TLEnd and TLCamera expose each range to whoever answers onTLGetTime.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ASM970.Lib.Common;
using ClsPostgreSQLAcc;

namespace ASM970.control.GUI.PBPanel
{
    public delegate void TLGetTimeHandler(int tl);

    // Playback panel: timelines 0 and 1, each a time range of one camera (0 = all) with its alarms and records.
    public class UCPBPanel : UserControl
    {
        public event TLGetTimeHandler onTLGetTime;

        /// <summary>
        /// Range width per timeline: one hour for timeline 0 and one day for timeline 1.
        /// </summary>
        private readonly TimeSpan[] m_span = { TimeSpan.FromHours(1), TimeSpan.FromDays(1) };
        private readonly DateTime[] m_start = new DateTime[2], m_end = new DateTime[2];
        private readonly int[] m_cam = new int[2];
        /// <summary>
        /// True while a timeline follows the clock; only opeTLClock sets it back to true.
        /// </summary>
        private readonly bool[] m_live = { true, true };
        private readonly ArrayList[] m_alm = { new ArrayList(), new ArrayList() }, m_rec = { new ArrayList(), new ArrayList() };
        private readonly TextBlock[] m_head = { new TextBlock(), new TextBlock() };
        private readonly ListBox[] m_list = { new ListBox { Height = 100 }, new ListBox { Height = 100 } };
        private readonly StackPanel m_tl1 = new StackPanel();
        private readonly DispatcherTimer m_clock = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        /// <summary>
        /// Result of the most recent data delivery; it is NG when that delivery's result code was
        /// negative.
        /// </summary>
        private sbyte m_sync = (sbyte)ERR.OK;
        private bool m_compact;
        private int m_tick;

        public UCPBPanel()
        {
            StackPanel p = new StackPanel();
            p.Children.Add(m_head[0]);
            p.Children.Add(m_list[0]);
            m_tl1.Children.Add(m_head[1]);
            m_tl1.Children.Add(m_list[1]);
            p.Children.Add(m_tl1);
            Content = p;
            // Fills the headers with the present range before the timer has ever run; the timer
            // itself starts only through opeTLClock.
            MoveToNow();
            m_clock.Tick += new EventHandler(m_clock_Tick);
        }

        // Each second both timelines follow the clock; each minute their data is asked for.
        private void m_clock_Tick(object sender, EventArgs e)
        {
            MoveToNow();
            // m_tick is compared before it is incremented; since opeTLClock sets it to 1, the
            // first request comes on the sixtieth tick, about a minute after the clock starts.
            if (m_tick++ % 60 == 0)
            {
                GetTime(0);
                GetTime(1);
            }
        }

        public DateTime TLStart(int tl)
        {
            return m_start[tl];
        }

        public DateTime TLEnd(int tl)
        {
            return m_end[tl];
        }

        public int TLCamera(int tl)
        {
            return m_cam[tl];
        }

        public sbyte getSyncStatus
        {
            get { return m_sync; }
        }

        // Compact: only timeline 0 is shown.
        public bool IsCompactStyle
        {
            get { return m_compact; }
            set
            {
                m_compact = value;
                // While hidden, timeline 1 keeps following the clock and asking for data.
                m_tl1.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public void setAlarmData(int result, ArrayList ret, int mode, string host)
        {
            SetData(m_alm, result, ret, mode);
        }

        public void setRecordData(int result, ArrayList ret, int mode, string host)
        {
            SetData(m_rec, result, ret, mode);
        }

        // Starting the clock puts both timelines on the present, all cameras; their data is asked
        // for each minute from then on.
        public void opeTLClock(bool start)
        {
            if (start)
            {
                m_live[0] = true;
                m_live[1] = true;
                m_cam[0] = 0;
                m_cam[1] = 0;
                MoveToNow();
                m_tick = 1;
                m_clock.Start();
            }
            else
            {
                m_clock.Stop();
            }
        }

        // Timeline 0 shows that camera around that time and no longer follows the clock.
        public void SetPlayTime(int camId, DateTime time)
        {
            m_live[0] = false;
            m_cam[0] = camId;
            // Centred on the given time: camera 5 at 10:00 gives 09:30 to 10:30, because timeline
            // 0 spans an hour.
            m_start[0] = time - TimeSpan.FromTicks(m_span[0].Ticks / 2);
            m_end[0] = m_start[0] + m_span[0];
            Head(0);
            GetTime(0);
        }

        private void MoveToNow()
        {
            DateTime now = DateTime.Now;
            for (int tl = 0; tl < 2; tl++)
            {
                if (m_live[tl])
                {
                    m_end[tl] = now;
                    m_start[tl] = now - m_span[tl];
                    Head(tl);
                }
            }
        }

        private void GetTime(int tl)
        {
            if (onTLGetTime != null)
            {
                onTLGetTime(tl);
            }
        }

        // Called from the database worker: the rows are shown on the UI thread.
        private void SetData(ArrayList[] to, int result, ArrayList ret, int mode)
        {
            // Set on the calling thread for every delivery, even one whose mode is then ignored.
            m_sync = (sbyte)(result < 0 ? ERR.NG : ERR.OK);
            // mode names the timeline; any other value is dropped.
            if (mode == 0 || mode == 1)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The array slot is replaced, not copied. The list is then rebuilt from both
                    // the alarms and the records of that timeline, so an alarm delivery also
                    // redraws the records already held.
                    to[mode] = ret;
                    Show(mode);
                }));
            }
        }

        private void Head(int tl)
        {
            m_head[tl].Text = "Timeline " + tl + "  Cam " + m_cam[tl] + "  " + m_start[tl].ToString("yyyy/MM/dd HH:mm:ss") + " - " + m_end[tl].ToString("yyyy/MM/dd HH:mm:ss");
        }

        private void Show(int tl)
        {
            m_list[tl].Items.Clear();
            foreach (AlarmSt a in m_alm[tl])
            {
                m_list[tl].Items.Add("Alarm " + a.AlarmID + "  Cam " + a.CameraID + "  " + a.Time.ToString("yyyy/MM/dd HH:mm:ss"));
            }
            foreach (RecordSt r in m_rec[tl])
            {
                m_list[tl].Items.Add("Record Cam " + r.CameraID + "  " + r.Start.ToString("yyyy/MM/dd HH:mm:ss") + " - " + r.End.ToString("yyyy/MM/dd HH:mm:ss"));
            }
        }
    }
}
