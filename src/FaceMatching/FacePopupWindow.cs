using System;
using System.ComponentModel;
using System.IO;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using ASM970.Lib.AlarmSetting;
using ASM970.Lib.Common;
using ASM970.control.GUI.FMPanel.FaceMatching.Pages;

namespace ASM970.control.GUI.FMPanel.FaceMatching
{
    // The popup of the latest face alarm, bottom-right on TargetScreen.
    public class FacePopupWindow : Window
    {
        public event VideoControlEventHandler VideoControl;
        public event EventHandler<EventArgs> AlarmListButtonClick;

        private readonly Image m_match = Ui.Face(), m_reg = Ui.Face();
        private readonly TextBlock m_text = new TextBlock();
        private readonly Button m_live, m_play;
        private UCFaceMatchingBase.AlarmNoticeEventArgs m_alarm;
        private AlarmSettingData m_sound;
        private System.Drawing.Rectangle m_targetScreen;
        private string m_pattern = ASM970SysData.DatePattern(0, 0);
        private bool m_end;

        public FacePopupWindow()
        {
            Title = "Face alarm";
            Width = 280;
            Height = 260;
            Topmost = true;
            ShowActivated = false;
            ShowInTaskbar = false;
            WindowStyle = WindowStyle.ToolWindow;
            m_text.Margin = new Thickness(4);
            m_live = Ui.Btn("Live", new RoutedEventHandler(Live_Click));
            m_play = Ui.Btn("Play", new RoutedEventHandler(Play_Click));
            StackPanel root = new StackPanel();
            root.Children.Add(Ui.Row(m_match, m_reg));
            root.Children.Add(m_text);
            root.Children.Add(Ui.Row(m_live, m_play, Ui.Btn("Alarm list", new RoutedEventHandler(AlarmList_Click))));
            Content = root;
        }

        public System.Drawing.Rectangle TargetScreen
        {
            get { return m_targetScreen; }
            set { m_targetScreen = value; }
        }

        private void Live_Click(object sender, RoutedEventArgs e)
        {
            Video(clsVideoControlEventArgs.ControlTypes.LIVE);
        }

        private void Play_Click(object sender, RoutedEventArgs e)
        {
            Video(clsVideoControlEventArgs.ControlTypes.Playback);
        }

        private void AlarmList_Click(object sender, RoutedEventArgs e)
        {
            EventHandler<EventArgs> h = AlarmListButtonClick;
            if (h != null)
            {
                h(this, EventArgs.Empty);
            }
        }

        private void Video(clsVideoControlEventArgs.ControlTypes type)
        {
            VideoControlEventHandler h = VideoControl;
            if ((m_alarm != null) && (h != null))
            {
                clsVideoControlEventArgs e = new clsVideoControlEventArgs();
                e.ControlType = type;
                e.CamId = m_alarm.CameraData.CamListId.ToString();
                e.PlayTime = m_alarm.AlarmData.Time;
                h(this, e);
            }
        }

        public void UpdateAlarmSoundSetting(AlarmSettingData setting)
        {
            m_sound = setting;
        }

        public void SetCulture(int language)
        {
            Language = Ui.Lang(language);
        }

        public void SetDayFormat(int dayFormat, int timeFormat)
        {
            m_pattern = ASM970SysData.DatePattern(dayFormat, timeFormat);
        }

        public void AllPopupClose()
        {
            Hide();
        }

        public void Update(UCFaceMatchingBase.AlarmNoticeEventArgs e)
        {
            m_alarm = e;
            m_match.Source = Img(e.AlarmData.matchingFaceUri);
            m_reg.Source = Img(e.AlarmData.registeredFaceUri);
            m_text.Text = e.AlarmData.Name + "\nCamera " + e.CameraData.CamListId + "\n" + e.AlarmData.Time.ToString(m_pattern);
            m_live.Visibility = Ui.Vis((e.PopupInfo != null) && e.PopupInfo.IsLive);
            m_play.Visibility = Ui.Vis((e.PopupInfo != null) && e.PopupInfo.IsPlay);
            // TargetScreen is in device pixels; Left and Top are in WPF units.
            Point br = new Point(m_targetScreen.Right, m_targetScreen.Bottom);
            PresentationSource src = PresentationSource.FromVisual(Application.Current.MainWindow);
            if (src != null)
            {
                br = src.CompositionTarget.TransformFromDevice.Transform(br);
            }
            Left = br.X - Width;
            Top = br.Y - Height;
            Show();
            try
            {
                if ((m_sound != null) && m_sound.IsSound)
                {
                    new SoundPlayer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, m_sound.SoundFile)).Play();
                }
            }
            catch (Exception)
            {
                // no sound file: the popup is shown without sound
            }
        }

        private static BitmapImage Img(string uri)
        {
            try
            {
                return new BitmapImage(new Uri(uri));
            }
            catch (Exception)
            {
                return null;
            }
        }

        // Only Close ends the window; closing it on screen hides it.
        public new void Close()
        {
            m_end = true;
            base.Close();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (!m_end)
            {
                e.Cancel = true;
                Hide();
            }
            base.OnClosing(e);
        }
    }
}
