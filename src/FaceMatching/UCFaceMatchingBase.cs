using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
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
        private readonly FaceAlarmData m_data;
        private readonly long m_camId;
        private readonly string m_time;

        public FaceRow(FaceAlarmData d, long camId, string pattern)
        {
            m_data = d;
            m_camId = camId;
            m_time = d.Time.ToString(pattern);
        }

        public FaceAlarmData Data
        {
            get { return m_data; }
        }

        public long CamId
        {
            get { return m_camId; }
        }

        public string Time
        {
            get { return m_time; }
        }

        public string Camera
        {
            get { return (m_camId == 0) ? "" : m_camId.ToString(); }
        }

        public string Name
        {
            get { return m_data.Name; }
        }

        public int Similarity
        {
            get { return m_data.Similarity; }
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

        private readonly TabControl m_tabs = new TabControl();  // pages 0 alarms, 1 search, 2 report, 3 KnowWho
        private readonly ListView m_alarmList = Ui.List("Time", "Camera", "Name", "Similarity");
        private readonly ListView m_searchList = Ui.List("Time", "Camera", "Name", "Similarity");
        private readonly ListView m_kwList = Ui.List("Time", "Camera", "Name", "Similarity");
        private readonly ListView[] m_faceLists;
        private readonly ListBox m_report = new ListBox();
        private readonly Image m_face1 = Ui.Face(), m_face2 = Ui.Face(), m_kwImage = Ui.Face();
        private Dictionary<string, int> m_faceData = new Dictionary<string, int>();
        private ClsLiveEventClient m_client;
        private ClsFaceServer m_server;
        private XMLServerInfo m_xml;
        private volatile bool m_searching;
        private DateTime m_since;
        private string m_pattern = ASM970SysData.DatePattern(0, 0);
        private string m_opeLogStartUpParameter;
        private bool m_confirmAlmDel;
        private bool m_isAlarmDeletePerfectry;
        private bool m_alarmAutoChange;
        private bool m_getLatestAlarm = true;

        public UCFaceMatchingBase()
        {
            Page("Alarms", m_alarmList, Ui.Btn("Live", new RoutedEventHandler(Live_Click)), Ui.Btn("Playback", new RoutedEventHandler(Playback_Click)));
            Page("Search", m_searchList, m_face1, m_face2, Ui.Btn("Search", new RoutedEventHandler(Search_Click)));
            Page("Report", m_report);
            Page("KnowWho", m_kwList, m_kwImage);
            m_faceLists = new ListView[] { m_alarmList, m_searchList, m_kwList };
            foreach (ListView l in m_faceLists)
            {
                l.ContextMenu = FaceMenu();
            }
            Content = m_tabs;
        }

        private void Page(string header, UIElement main, params UIElement[] bar)
        {
            TabItem page = new TabItem();
            page.Header = header;
            page.Content = Ui.Fill(Ui.Row(bar), main);
            m_tabs.Items.Add(page);
        }

        public bool ConfirmAlmDel
        {
            get { return m_confirmAlmDel; }
            set { m_confirmAlmDel = value; }
        }

        public bool IsAlarmDeletePerfectry
        {
            set { m_isAlarmDeletePerfectry = value; }
        }

        public bool AlarmAutoChange
        {
            get { return m_alarmAutoChange; }
            set { m_alarmAutoChange = value; }
        }

        public bool GetLatestAlarm
        {
            set { m_getLatestAlarm = value; }
        }

        public XMLServerInfo XMLSververInfo
        {
            set { m_xml = value; }
        }

        public string OpeLogStartUpParameter
        {
            get { return m_opeLogStartUpParameter; }
            set { m_opeLogStartUpParameter = value; }
        }

        public bool IsSearchTheadStarting
        {
            get { return m_searching; }
        }

        // The face server set up from the server settings (null while face matching is off).
        internal ClsFaceServer FaceServer
        {
            get { return m_server; }
        }

        public bool SimilarityVisibled
        {
            set
            {
                foreach (ListView l in m_faceLists)
                {
                    ((GridView)l.View).Columns[3].Width = value ? double.NaN : 0;
                }
            }
        }

        public bool ReportPageVisibled
        {
            set { ((TabItem)m_tabs.Items[2]).Visibility = Ui.Vis(value); }
        }

        public int StartPage
        {
            set
            {
                if ((value >= 0) && (value < 4))
                {
                    m_tabs.SelectedIndex = value;
                }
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

        public void SetFaceData(Dictionary<string, int> data)
        {
            m_faceData = new Dictionary<string, int>(data);
        }

        public void SetupDataFromXML()
        {
            StopClient();
            m_alarmList.Items.Clear();
            m_report.Items.Clear();
            if (!m_xml.IsFaceMatchingControl)
            {
                return;
            }
            m_server = new ClsFaceServer(m_xml.FaceServerUrl);
            m_since = DateTime.Now;
            m_client = new ClsLiveEventClient(m_xml.FaceServerUrl + "alarms.xml", 5);
            m_client.onEvent += new Action<XElement>(m_client_onEvent);
            m_client.Start();
        }

        private void StopClient()
        {
            if (m_client != null)
            {
                m_client.Stop();
                m_client = null;
            }
        }

        // Worker thread: one <FaceAlarm/>. Whether it is listed is decided on the UI thread, after
        // the settings (GetLatestAlarm) are applied.
        private void m_client_onEvent(XElement x)
        {
            FaceAlarmData a = new FaceAlarmData();
            FaceCameraData c = new FaceCameraData();
            try
            {
                a.Name = (string)x.Attribute("Name");
                a.Similarity = (int?)x.Attribute("Similarity") ?? 0;
                a.Time = (DateTime)x.Attribute("Time");
                a.matchingFaceUri = (string)x.Attribute("MatchingFaceUri");
                a.registeredFaceUri = (string)x.Attribute("RegisteredFaceUri");
                c.CamListId = (long?)x.Attribute("CamListId") ?? 0;
            }
            catch (Exception)
            {
                // an unreadable alarm is left out
                return;
            }
            Dispatcher.BeginInvoke(new Action(() => AddAlarm(a, c)));
        }

        private void AddAlarm(FaceAlarmData a, FaceCameraData c)
        {
            // without GetLatestAlarm the alarms from before the start are skipped
            if (!m_getLatestAlarm && (a.Time < m_since))
            {
                return;
            }
            m_alarmList.Items.Insert(0, new FaceRow(a, c.CamListId, m_pattern));
            int max;
            if (!m_faceData.TryGetValue("DisplayFaceMaxNum", out max))
            {
                max = 100;
            }
            while (m_alarmList.Items.Count > max)
            {
                m_alarmList.Items.RemoveAt(max);
            }
            // the report: listed alarms per registered name
            m_report.Items.Clear();
            foreach (IGrouping<string, FaceRow> g in m_alarmList.Items.Cast<FaceRow>().GroupBy(r => r.Name))
            {
                m_report.Items.Add(g.Key + " : " + g.Count());
            }
            EventHandler<AlarmNoticeEventArgs> h = FaceMatchingAlarmEvent;
            if (h != null)
            {
                AlarmNoticeEventArgs e = new AlarmNoticeEventArgs();
                e.AlarmData = a;
                e.CameraData = c;
                h(this, e);
            }
        }

        private void Live_Click(object sender, RoutedEventArgs e)
        {
            Video(clsVideoControlEventArgs.ControlTypes.LIVE);
        }

        private void Playback_Click(object sender, RoutedEventArgs e)
        {
            Video(clsVideoControlEventArgs.ControlTypes.Playback);
        }

        private void Video(clsVideoControlEventArgs.ControlTypes type)
        {
            FaceRow r = m_alarmList.SelectedItem as FaceRow;
            VideoControlEventHandler h = VideoControl;
            if ((r != null) && (h != null))
            {
                clsVideoControlEventArgs e = new clsVideoControlEventArgs();
                e.ControlType = type;
                e.CamId = r.CamId.ToString();
                e.PlayTime = r.Data.Time;
                h(this, e);
            }
        }

        // The face rows' menu; each item's Tag is the opeNo of Window1.UCRegistFaceImageCall.
        private ContextMenu FaceMenu()
        {
            ContextMenu menu = new ContextMenu();
            string[] texts = { "Register", "This face to 1", "This face to 2", "Register from list", "Know who" };
            for (int i = 0; i < texts.Length; i++)
            {
                MenuItem item = new MenuItem();
                item.Header = texts[i];
                item.Tag = i + 1;
                item.Click += new RoutedEventHandler(FaceMenu_Click);
                menu.Items.Add(item);
            }
            return menu;
        }

        // Fetches the row's face image on a worker and hands it to the main window.
        private void FaceMenu_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = (MenuItem)sender;
            FaceRow row = ((ListView)((ContextMenu)item.Parent).PlacementTarget).SelectedItem as FaceRow;
            if (row == null)
            {
                return;
            }
            int opeNo = (int)item.Tag;
            string uri = row.Data.matchingFaceUri;
            Task.Run(() =>
            {
                byte[] image = null;
                try
                {
                    using (WebClient client = new WebClient())
                    {
                        image = client.DownloadData(uri);
                    }
                }
                catch (Exception)
                {
                    // no image: HandOver reports it
                }
                Dispatcher.BeginInvoke(new Action(() => HandOver(image, opeNo, uri)));
            });
        }

        private void HandOver(byte[] image, int opeNo, string uri)
        {
            try
            {
                ((MainWindow.Window1)Application.Current.MainWindow).UCRegistFaceImageCall(image, opeNo);
            }
            catch (Exception)
            {
                MsgDisplay(string.Format(MainWindow.Properties.Resources.msgFaceImageError, uri));
            }
        }

        public void ThisFaceTo1Click(object sender, TimelineIconContextMenuEventArgs e)
        {
            ToSearch(m_face1, e);
        }

        public void ThisFaceTo2Click(object sender, TimelineIconContextMenuEventArgs e)
        {
            ToSearch(m_face2, e);
        }

        private void ToSearch(Image face, TimelineIconContextMenuEventArgs e)
        {
            face.Source = e.Image;
            m_tabs.SelectedIndex = 1;
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            RunSearch(m_searchList, 1, Ui.Bytes(m_face1.Source), Ui.Bytes(m_face2.Source));
        }

        public void SetKnowWhoImage(BitmapImage image, int opeNo)
        {
            m_kwImage.Source = image;
            m_tabs.SelectedIndex = 3;
            RunSearch(m_kwList, opeNo, Ui.Bytes(image));
        }

        // Searches each face given on a worker and lists the matches.
        private void RunSearch(ListView list, int mode, params byte[][] faces)
        {
            if (m_searching || (m_server == null))
            {
                return;
            }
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
                    {
                        if (f != null)
                        {
                            res.AddRange(server.Search(f, mode));
                        }
                    }
                    msg = string.Format(MainWindow.Properties.Resources.msgFaceSearch, res.Count);
                }
                catch (Exception ex)
                {
                    msg = string.Format(MainWindow.Properties.Resources.msgFaceSearchError, ex.Message);
                }
                Dispatcher.BeginInvoke(new Action(() => SearchEnd(list, res, msg)));
            });
        }

        private void SearchEnd(ListView list, List<FaceAlarmData> res, string msg)
        {
            foreach (FaceAlarmData d in res)
            {
                list.Items.Add(new FaceRow(d, 0, m_pattern));
            }
            m_searching = false;
            EventHandler h = onOpeLogWrite;
            if (h != null)
            {
                h(new object[] { clsCtrlOpeLog.Face.FaceMon.OpeType.FACE_SEARCH, msg }, EventArgs.Empty);
            }
            MsgDisplay(msg);
        }

        private void MsgDisplay(string msg)
        {
            EventHandler h = onMsgDisplay;
            if (h != null)
            {
                h(msg, EventArgs.Empty);
            }
        }

        public void Show(bool isNormal, int mainWidth)
        {
            Visibility = Visibility.Visible;
        }

        public void Close()
        {
            Visibility = Visibility.Collapsed;
        }

        public void ShowByAlarm(bool isNormal, int mainWidth)
        {
            ShowByAlarmListClick(isNormal, mainWidth);
            if (m_alarmList.Items.Count > 0)
            {
                m_alarmList.SelectedIndex = 0;
            }
        }

        public void ShowByAlarmListClick(bool isNormal, int mainWidth)
        {
            Visibility = Visibility.Visible;
            m_tabs.SelectedIndex = 0;
        }

        public bool GetDispData(out int top, out int left, out int width, out int height, out int maximize)
        {
            top = 0;
            left = 0;
            width = 0;
            height = 0;
            maximize = 0;
            return false;
        }

        public void SetDispData(int top, int left, int width, int height, int maximize)
        {
        }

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
