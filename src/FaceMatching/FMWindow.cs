using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Imaging;
using ASM970.Lib.XML;
using ASM970.control.GUI.FMPanel.FaceMatching.Pages;
using ASM970.control.GUI.FMPanel.FaceMatching.UserControls;

namespace ASM970.control.GUI.FMPanel.FaceMatching
{
    // What Window1 calls on the face matching view, embedded or in its own window.
    public interface IFaceMatchingForm : IDisposable
    {
        event VideoControlEventHandler VideoControl;
        event EventHandler<UCFaceMatchingBase.AlarmNoticeEventArgs> FaceMatchingAlarmEvent;
        event EventHandler onMsgDisplay;
        event EventHandler onOpeLogWrite;
        bool ConfirmAlmDel { get; set; }
        bool IsAlarmDeletePerfectry { set; }
        bool AlarmAutoChange { get; set; }
        bool SimilarityVisibled { set; }
        bool ReportPageVisibled { set; }
        int StartPage { set; }
        bool GetLatestAlarm { set; }
        bool IsSearchTheadStarting { get; }
        double MinWidth { get; }
        double MinHeight { get; }
        XMLServerInfo XMLSververInfo { set; }
        void Close();
        void Show(bool isNormal, int mainWidth);
        void ShowByAlarm(bool isNormal, int mainWidth);
        void ShowByAlarmListClick(bool isNormal, int mainWidth);
        void SetCulture(int language);
        void SetDayFormat(int dayFormat, int timeFormat);
        void SetupDataFromXML();
        void SetFaceData(Dictionary<string, int> data);
        bool GetDispData(out int top, out int left, out int width, out int height, out int maximize);
        void SetDispData(int top, int left, int width, int height, int maximize);
        void ThisFaceTo1Click(object sender, TimelineIconContextMenuEventArgs e);
        void ThisFaceTo2Click(object sender, TimelineIconContextMenuEventArgs e);
        void SetKnowWhoImage(BitmapImage image, int opeNo);
    }

    // The face matching view in a window of its own; members go to the hosted control.
    public class FMWindow : Window, IFaceMatchingForm
    {
        private UCFaceMatchingBase m_content;
        private bool m_disposed;

        public FMWindow(UCFaceMatchingBase content)
        {
            m_content = content;
            Content = content;
            Title = "Face matching";
            MinWidth = 640;
            MinHeight = 480;
            Left = 100;
            Top = 100;
            Width = 800;
            Height = 600;
        }

        public event VideoControlEventHandler VideoControl
        {
            add { m_content.VideoControl += value; }
            remove { m_content.VideoControl -= value; }
        }

        public event EventHandler<UCFaceMatchingBase.AlarmNoticeEventArgs> FaceMatchingAlarmEvent
        {
            add { m_content.FaceMatchingAlarmEvent += value; }
            remove { m_content.FaceMatchingAlarmEvent -= value; }
        }

        public event EventHandler onMsgDisplay
        {
            add { m_content.onMsgDisplay += value; }
            remove { m_content.onMsgDisplay -= value; }
        }

        public event EventHandler onOpeLogWrite
        {
            add { m_content.onOpeLogWrite += value; }
            remove { m_content.onOpeLogWrite -= value; }
        }

        public bool ConfirmAlmDel
        {
            get { return m_content.ConfirmAlmDel; }
            set { m_content.ConfirmAlmDel = value; }
        }

        public bool IsAlarmDeletePerfectry
        {
            set { m_content.IsAlarmDeletePerfectry = value; }
        }

        public bool AlarmAutoChange
        {
            get { return m_content.AlarmAutoChange; }
            set { m_content.AlarmAutoChange = value; }
        }

        public bool SimilarityVisibled
        {
            set { m_content.SimilarityVisibled = value; }
        }

        public bool ReportPageVisibled
        {
            set { m_content.ReportPageVisibled = value; }
        }

        public int StartPage
        {
            set { m_content.StartPage = value; }
        }

        public bool GetLatestAlarm
        {
            set { m_content.GetLatestAlarm = value; }
        }

        public bool IsSearchTheadStarting
        {
            get { return m_content.IsSearchTheadStarting; }
        }

        public XMLServerInfo XMLSververInfo
        {
            set { m_content.XMLSververInfo = value; }
        }

        public void Show(bool isNormal, int mainWidth)
        {
            m_content.Show(isNormal, mainWidth);
            Front();
        }

        public void ShowByAlarm(bool isNormal, int mainWidth)
        {
            m_content.ShowByAlarm(isNormal, mainWidth);
            Front();
        }

        public void ShowByAlarmListClick(bool isNormal, int mainWidth)
        {
            m_content.ShowByAlarmListClick(isNormal, mainWidth);
            Front();
        }

        private void Front()
        {
            base.Show();
            Activate();
        }

        public void SetCulture(int language)
        {
            m_content.SetCulture(language);
        }

        public void SetDayFormat(int dayFormat, int timeFormat)
        {
            m_content.SetDayFormat(dayFormat, timeFormat);
        }

        public void SetupDataFromXML()
        {
            m_content.SetupDataFromXML();
        }

        public void SetFaceData(Dictionary<string, int> data)
        {
            m_content.SetFaceData(data);
        }

        public void ThisFaceTo1Click(object sender, TimelineIconContextMenuEventArgs e)
        {
            m_content.ThisFaceTo1Click(sender, e);
        }

        public void ThisFaceTo2Click(object sender, TimelineIconContextMenuEventArgs e)
        {
            m_content.ThisFaceTo2Click(sender, e);
        }

        public void SetKnowWhoImage(BitmapImage image, int opeNo)
        {
            m_content.SetKnowWhoImage(image, opeNo);
        }

        public bool GetDispData(out int top, out int left, out int width, out int height, out int maximize)
        {
            top = (int)Top;
            left = (int)Left;
            width = (int)Width;
            height = (int)Height;
            maximize = (WindowState == WindowState.Maximized) ? 1 : 0;
            return true;
        }

        public void SetDispData(int top, int left, int width, int height, int maximize)
        {
            Top = top;
            Left = left;
            Width = width;
            Height = height;
            WindowState = (maximize == 1) ? WindowState.Maximized : WindowState.Normal;
        }

        // Close only hides the window until Dispose.
        protected override void OnClosing(CancelEventArgs e)
        {
            if (!m_disposed)
            {
                e.Cancel = true;
                Hide();
            }
            base.OnClosing(e);
        }

        public void Dispose()
        {
            m_disposed = true;
            m_content.Dispose();
            Content = null;
        }
    }
}
