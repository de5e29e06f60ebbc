using System;
using System.Windows.Controls;
using System.Xml.Linq;
using ASM970.Lib.Common;
using ASM970.Lib.EventAPI.Client.Live;
using ASM970.Lib.XML;
using ASM970.control.GUI.FMPanel;
using ASM970.control.GUI.FRPanel;

namespace ASM970.control.GUI.FRPanel
{
    public enum eVideoControls { LIVE, PLAYBACK }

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
        public XMLServerInfo XML_INFO { private get; set; }

        private readonly ListView m_list = Ui.List("Time", "Camera", "Text");
        private ClsLiveEventClient m_client;
        private string m_pattern = ASM970SysData.DatePattern(0, 0);
        private int m_divTime;
        private bool m_download, m_forceLogout;

        private class FireRow
        {
            public string Time { get; set; }
            public string Camera { get; set; }
            public string Text { get; set; }
            public DateTime At;
        }

        public UCFireAlarm()
        {
            Content = Ui.Fill(Ui.Row(Ui.Btn("Live", () => Video(eVideoControls.LIVE)), Ui.Btn("Playback", () => Video(eVideoControls.PLAYBACK))), m_list);
        }

        private void Video(eVideoControls ctl)
        {
            FireRow r = m_list.SelectedItem as FireRow;
            if (r != null) VideoControl?.Invoke(this, new VideoControlEventArgs { control = ctl, cameraId = r.Camera, startDate = r.At });
        }

        public void SetCulture(int language) => Language = Ui.Lang(language);
        public void SetDayFormat(int dayFormat, int timeFormat) => m_pattern = ASM970SysData.DatePattern(dayFormat, timeFormat);

        public void SetupDataFromXML()
        {
            StopClient();
            m_list.Items.Clear();
            m_client = new ClsLiveEventClient(XML_INFO.FireReportUrl, 5);
            m_client.onEvent += OnFireAlarm;
        }

        public void StartClient() => m_client?.Start();
        public void StopClient() => m_client?.Stop();

        // Worker thread: <FireAlarm Id Time CameraId Text/>; newest first.
        private void OnFireAlarm(XElement x)
        {
            try
            {
                DateTime t = (DateTime)x.Attribute("Time");
                FireRow row = new FireRow { Time = t.ToString(m_pattern), Camera = (string)x.Attribute("CameraId"), Text = (string)x.Attribute("Text"), At = t };
                Dispatcher.BeginInvoke(new Action(() => m_list.Items.Insert(0, row)));
            }
            catch (Exception)
            {
                // an alarm without a readable time is left out
            }
        }

        // The face view stops the client while it has the area, so showing starts it again.
        public void Show(bool isNormal, int mainWidth)
        {
            StartClient();
            DisplayWindow(true);
        }
        public void Close() => DisplayWindow(false);
        public void DisplayWindow(bool show) => Visibility = Ui.Vis(show);

        // stored only
        public void setDivTime(int divTime) => m_divTime = divTime;
        public void setDownload(bool download) => m_download = download;
        public void setForceLogout(bool forceLogout) => m_forceLogout = forceLogout;
    }
}
