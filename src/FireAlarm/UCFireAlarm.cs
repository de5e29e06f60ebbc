/*
 * Shows alarms pushed by a live event client as rows in a list, and turns the selected row into a
 * VideoControl event that asks for live or playback video of its camera. XML_INFO must be set
 * before SetupDataFromXML, which stops any earlier client, clears the list and creates a new
 * client; StartClient or Show then starts it, and StopClient halts it. Each alarm arrives on the
 * client's worker thread and is parsed into a FireRow there with the current date pattern. The row
 * is then inserted at the top of the list on the UI thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using ASM970.Lib.Common;
using ASM970.Lib.EventAPI.Client.Live;
using ASM970.Lib.XML;
using ASM970.control.GUI.FMPanel;
using ASM970.control.GUI.FRPanel;

namespace ASM970.control.GUI.FRPanel
{
    /// <summary>
    /// Which kind of video a VideoControl event asks for.
    /// </summary>
    public enum eVideoControls { LIVE, PLAYBACK }

    /// <summary>
    /// Carries the selected alarm's camera and time to VideoControl handlers; startDate is the
    /// alarm time itself.
    /// </summary>
    public class VideoControlEventArgs : EventArgs
    {
        public eVideoControls control;
        public string cameraId;
        public DateTime startDate;
    }
}

namespace ASM970.control.GUI.MWFRPanel
{
    // The fire alarms of the fire report server; Live and Playback for the selected one.
    public class UCFireAlarm : UserControl
    {
        public event EventHandler<VideoControlEventArgs> VideoControl;

        /// <summary>
        /// Holds FireRow items, whose read-only Time, Camera and Text properties have the same
        /// names as the three column titles given here.
        /// </summary>
        private readonly ListView m_list = Ui.List("Time", "Camera", "Text");
        private XMLServerInfo m_xml;
        private ClsLiveEventClient m_client;
        /// <summary>
        /// Pattern used to format each alarm time as its row is built; until SetDayFormat is called
        /// it is the pattern for day and time format 0.
        /// </summary>
        private string m_pattern = ASM970SysData.DatePattern(0, 0);
        private int m_divTime;
        private bool m_download, m_forceLogout;

        /// <summary>
        /// One listed alarm: the formatted time is kept for display and the raw DateTime for the
        /// video request.
        /// </summary>
        private class FireRow
        {
            private readonly string m_time, m_camera, m_text;
            private readonly DateTime m_at;

            public FireRow(DateTime at, string pattern, string camera, string text)
            {
                m_at = at;
                // Formatted once here, so a later SetDayFormat affects only alarms received after
                // it is called.
                m_time = at.ToString(pattern);
                m_camera = camera;
                m_text = text;
            }

            public string Time
            {
                get { return m_time; }
            }

            public string Camera
            {
                get { return m_camera; }
            }

            public string Text
            {
                get { return m_text; }
            }

            public DateTime At
            {
                get { return m_at; }
            }
        }

        public UCFireAlarm()
        {
            Content = Ui.Fill(Ui.Row(Ui.Btn("Live", new RoutedEventHandler(Live_Click)), Ui.Btn("Playback", new RoutedEventHandler(Playback_Click))), m_list);
        }

        public XMLServerInfo XML_INFO
        {
            set { m_xml = value; }
        }

        private void Live_Click(object sender, RoutedEventArgs e)
        {
            Video(eVideoControls.LIVE);
        }

        private void Playback_Click(object sender, RoutedEventArgs e)
        {
            Video(eVideoControls.PLAYBACK);
        }

        private void Video(eVideoControls ctl)
        {
            // Nothing is raised when no row is selected or no handler is attached. The event is
            // copied to h first, so a handler removed between the check and the call cannot leave
            // it null.
            FireRow r = m_list.SelectedItem as FireRow;
            EventHandler<VideoControlEventArgs> h = VideoControl;
            if ((r != null) && (h != null))
            {
                VideoControlEventArgs e = new VideoControlEventArgs();
                e.control = ctl;
                e.cameraId = r.Camera;
                e.startDate = r.At;
                h(this, e);
            }
        }

        public void SetCulture(int language)
        {
            Language = Ui.Lang(language);
        }

        public void SetDayFormat(int dayFormat, int timeFormat)
        {
            m_pattern = ASM970SysData.DatePattern(dayFormat, timeFormat);
        }

        public void SetupDataFromXML()
        {
            // The earlier client, if any, is stopped before it is replaced; the new client is not
            // started here.
            StopClient();
            m_list.Items.Clear();
            m_client = new ClsLiveEventClient(m_xml.FireReportUrl, 5);
            m_client.onEvent += new Action<XElement>(m_client_onEvent);
        }

        public void StartClient()
        {
            if (m_client != null)
            {
                m_client.Start();
            }
        }

        public void StopClient()
        {
            if (m_client != null)
            {
                m_client.Stop();
            }
        }

        // Worker thread: <FireAlarm Id Time CameraId Text/>; newest first.
        private void m_client_onEvent(XElement x)
        {
            FireRow row;
            try
            {
                // A missing or unparseable Time attribute throws here, while a missing CameraId or
                // Text attribute gives a null string instead.
                row = new FireRow((DateTime)x.Attribute("Time"), m_pattern, (string)x.Attribute("CameraId"), (string)x.Attribute("Text"));
            }
            catch (Exception)
            {
                // an alarm without a readable time is left out
                return;
            }
            // The row is built on the worker thread, but the list may only change on the UI
            // thread, hence BeginInvoke.
            Dispatcher.BeginInvoke(new Action(() => m_list.Items.Insert(0, row)));
        }

        // The face view stops the client while it has the area, so showing starts it again.
        public void Show(bool isNormal, int mainWidth)
        {
            StartClient();
            DisplayWindow(true);
        }

        public void Close()
        {
            DisplayWindow(false);
        }

        public void DisplayWindow(bool show)
        {
            Visibility = Ui.Vis(show);
        }

        // stored only
        public void setDivTime(int divTime)
        {
            m_divTime = divTime;
        }

        public void setDownload(bool download)
        {
            m_download = download;
        }

        public void setForceLogout(bool forceLogout)
        {
            m_forceLogout = forceLogout;
        }
    }
}
