using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using ASM970.Lib.Common;
using ASM970.Lib.EventAPI.Client.Live;
using ASM970.Lib.Logic.FaceMatching;
using ASM970.Lib.OperationLog;
using ASM970.Lib.XML;
using ASM970.control.GUI.FMPanel.FaceMatching.Pages;
using ASM970.control.GUI.FMPanel.FaceMatching.UserControls;

namespace ASM970.control.GUI.FMPanel.FaceMatching
{
    // One listed face: an alarm or a search match.
    internal class FaceRow
    {
        public readonly FaceAlarmData Data;
        public readonly long CamId;
        public string Time { get; }
        public string Camera { get; }
        public string Name => Data.Name;
        public int Similarity => Data.Similarity;

        public FaceRow(FaceAlarmData d, long camId, string pattern)
        {
            Data = d;
            CamId = camId;
            Time = d.Time.ToString(pattern);
            Camera = camId == 0 ? "" : camId.ToString();
        }
    }

    // The face matching view: pages alarms, search, report and KnowWho.
    public class UCFaceMatchingBase : UserControl, IFaceMatchingForm
    {
        public class AlarmNoticeEventArgs : EventArgs
        {
            public FaceAlarmData AlarmData;
            public FaceCameraData CameraData;
            public PopupInfo PopupInfo;
        }

        public class PopupInfo
        {
            public bool IsPlay, IsLive;
        }

        public event VideoControlEventHandler VideoControl;
        public event EventHandler<AlarmNoticeEventArgs> FaceMatchingAlarmEvent;
        public event EventHandler onMsgDisplay;   // sender: the message
        public event EventHandler onOpeLogWrite;  // sender: object[] { FaceMon.OpeType, string }

        public bool ConfirmAlmDel { get; set; }
        public bool IsAlarmDeletePerfectry { get; set; }
        public bool AlarmAutoChange { get; set; }
        public bool GetLatestAlarm { get; set; } = true;
        public XMLServerInfo XMLSververInfo { private get; set; }
        public string OpeLogStartUpParameter { get; set; }
        public bool IsSearchTheadStarting => m_searching;

        private readonly TabControl m_tabs = new TabControl();  // pages 0 alarms, 1 search, 2 report, 3 KnowWho
        private readonly ListView m_alarmList = Faces(), m_searchList = Faces(), m_kwList = Faces();
        private readonly ListBox m_report = new ListBox();
        private readonly Image m_face1 = Ui.Face(), m_face2 = Ui.Face(), m_kwImage = Ui.Face();
        private Dictionary<string, int> m_faceData = new Dictionary<string, int>();
        private ClsLiveEventClient m_client;
        private ClsFaceServer m_server;
        private volatile bool m_searching;
        private DateTime m_since;
        private string m_pattern = ASM970SysData.DatePattern(0, 0);

        public UCFaceMatchingBase()
        {
            Page("Alarms", m_alarmList, Ui.Btn("Live", () => Video(true)), Ui.Btn("Playback", () => Video(false)));
            Page("Search", m_searchList, m_face1, m_face2, Ui.Btn("Search", Search));
            Page("Report", m_report);
            Page("KnowWho", m_kwList, m_kwImage);
            Content = m_tabs;
        }

        private static ListView Faces() => Ui.List("Time", "Camera", "Name", "Similarity");

        private void Page(string header, UIElement main, params UIElement[] bar)
        {
            m_tabs.Items.Add(new TabItem { Header = header, Content = Ui.Fill(Ui.Row(bar), main) });
        }

        public bool SimilarityVisibled
        {
            set { foreach (ListView l in new[] { m_alarmList, m_searchList, m_kwList }) ((GridView)l.View).Columns[3].Width = value ? double.NaN : 0; }
        }

        public bool ReportPageVisibled { set => ((TabItem)m_tabs.Items[2]).Visibility = Ui.Vis(value); }

        public int StartPage
        {
            set { if (value >= 0 && value < 4) m_tabs.SelectedIndex = value; }
        }

        public void SetCulture(int language) => Language = Ui.Lang(language);
        public void SetDayFormat(int dayFormat, int timeFormat) => m_pattern = ASM970SysData.DatePattern(dayFormat, timeFormat);
        public void SetFaceData(Dictionary<string, int> data) => m_faceData = new Dictionary<string, int>(data);

        public void SetupDataFromXML()
        {
            StopClient();
            m_alarmList.Items.Clear();
            m_report.Items.Clear();
            if (!XMLSververInfo.IsFaceMatchingControl) return;
            m_server = new ClsFaceServer(XMLSververInfo.FaceServerUrl);
            m_since = DateTime.Now;
            m_client = new ClsLiveEventClient(XMLSververInfo.FaceServerUrl + "alarms.xml", 5);
            m_client.onEvent += OnAlarm;
            m_client.Start();
        }

        private void StopClient()
        {
            m_client?.Stop();
            m_client = null;
        }

        // Worker thread: one <FaceAlarm/>.
        private void OnAlarm(XElement x)
        {
            try
            {
                FaceAlarmData a = new FaceAlarmData
                {
                    Name = (string)x.Attribute("Name"),
                    Similarity = (int?)x.Attribute("Similarity") ?? 0,
                    Time = (DateTime)x.Attribute("Time"),
                    matchingFaceUri = (string)x.Attribute("MatchingFaceUri"),
                    registeredFaceUri = (string)x.Attribute("RegisteredFaceUri"),
                };
                // without GetLatestAlarm the alarms from before the start are skipped
                if (!GetLatestAlarm && a.Time < m_since) return;
                FaceCameraData c = new FaceCameraData { CamListId = (long?)x.Attribute("CamListId") ?? 0 };
                Dispatcher.BeginInvoke(new Action(() => AddAlarm(a, c)));
                FaceMatchingAlarmEvent?.Invoke(this, new AlarmNoticeEventArgs { AlarmData = a, CameraData = c });
            }
            catch (Exception)
            {
                // an unreadable alarm is left out
            }
        }

        private void AddAlarm(FaceAlarmData a, FaceCameraData c)
        {
            m_alarmList.Items.Insert(0, new FaceRow(a, c.CamListId, m_pattern));
            int max;
            if (!m_faceData.TryGetValue("DisplayFaceMaxNum", out max)) max = 100;
            while (m_alarmList.Items.Count > max) m_alarmList.Items.RemoveAt(max);
            // the report: listed alarms per registered name
            m_report.Items.Clear();
            foreach (var g in m_alarmList.Items.Cast<FaceRow>().GroupBy(r => r.Name))
                m_report.Items.Add(g.Key + " : " + g.Count());
        }

        private void Video(bool live)
        {
            FaceRow r = m_alarmList.SelectedItem as FaceRow;
            if (r == null) return;
            VideoControl?.Invoke(this, new clsVideoControlEventArgs
            {
                ControlType = live ? clsVideoControlEventArgs.ControlTypes.LIVE : clsVideoControlEventArgs.ControlTypes.Playback,
                CamId = r.CamId.ToString(),
                PlayTime = r.Data.Time,
            });
        }

        public void ThisFaceTo1Click(object sender, TimelineIconContextMenuEventArgs e) => ToSearch(m_face1, e);
        public void ThisFaceTo2Click(object sender, TimelineIconContextMenuEventArgs e) => ToSearch(m_face2, e);

        private void ToSearch(Image face, TimelineIconContextMenuEventArgs e)
        {
            face.Source = e.Image;
            m_tabs.SelectedIndex = 1;
        }

        private void Search() => RunSearch(m_searchList, 1, Bytes(m_face1.Source), Bytes(m_face2.Source));

        public void SetKnowWhoImage(BitmapImage image, int opeNo)
        {
            m_kwImage.Source = image;
            m_tabs.SelectedIndex = 3;
            RunSearch(m_kwList, opeNo, Bytes(image));
        }

        // Searches each face given on a worker and lists the matches.
        private void RunSearch(ListView list, int mode, params byte[][] faces)
        {
            if (m_searching || m_server == null) return;
            m_searching = true;
            list.Items.Clear();
            ClsFaceServer server = m_server;
            Task.Run(() =>
            {
                List<FaceAlarmData> res = new List<FaceAlarmData>();
                string msg;
                try
                {
                    foreach (byte[] f in faces)
                        if (f != null) res.AddRange(server.Search(f, mode));
                    msg = "Face search: " + res.Count + " match(es)";
                }
                catch (Exception ex)
                {
                    msg = "Face search failed: " + ex.Message;
                }
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    foreach (FaceAlarmData d in res) list.Items.Add(new FaceRow(d, 0, m_pattern));
                    m_searching = false;
                    onOpeLogWrite?.Invoke(new object[] { clsCtrlOpeLog.Face.FaceMon.OpeType.FACE_SEARCH, msg }, EventArgs.Empty);
                    onMsgDisplay?.Invoke(msg, EventArgs.Empty);
                }));
            });
        }

        // the bytes of an image read from a MemoryStream
        private static byte[] Bytes(object src) => ((src as BitmapImage)?.StreamSource as MemoryStream)?.ToArray();

        public void Show(bool isNormal, int mainWidth) => Visibility = Visibility.Visible;
        public void Close() => Visibility = Visibility.Collapsed;

        public void ShowByAlarm(bool isNormal, int mainWidth)
        {
            ShowByAlarmListClick(isNormal, mainWidth);
            if (m_alarmList.Items.Count > 0) m_alarmList.SelectedIndex = 0;
        }

        public void ShowByAlarmListClick(bool isNormal, int mainWidth)
        {
            Visibility = Visibility.Visible;
            m_tabs.SelectedIndex = 0;
        }

        public bool GetDispData(out int top, out int left, out int width, out int height, out int maximize)
        {
            top = left = width = height = maximize = 0;
            return false;
        }

        public void SetDispData(int top, int left, int width, int height, int maximize) { }

        // Stops the client and drops the subscribers (the next setup attaches them again).
        public void Dispose()
        {
            StopClient();
            VideoControl = null;
            FaceMatchingAlarmEvent = null;
            onMsgDisplay = null;
            onOpeLogWrite = null;
        }
    }
}
