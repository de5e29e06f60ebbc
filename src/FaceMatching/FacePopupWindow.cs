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
        public System.Drawing.Rectangle TargetScreen { get; set; }

        private readonly Image m_match = Ui.Face(), m_reg = Ui.Face();
        private readonly TextBlock m_text = new TextBlock { Margin = new Thickness(4) };
        private readonly Button m_live, m_play;
        private UCFaceMatchingBase.AlarmNoticeEventArgs m_alarm;
        private AlarmSettingData m_sound;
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
            m_live = Ui.Btn("Live", () => Video(clsVideoControlEventArgs.ControlTypes.LIVE));
            m_play = Ui.Btn("Play", () => Video(clsVideoControlEventArgs.ControlTypes.Playback));
            StackPanel root = new StackPanel();
            root.Children.Add(Ui.Row(m_match, m_reg));
            root.Children.Add(m_text);
            root.Children.Add(Ui.Row(m_live, m_play, Ui.Btn("Alarm list", () => AlarmListButtonClick?.Invoke(this, EventArgs.Empty))));
            Content = root;
        }

        private void Video(clsVideoControlEventArgs.ControlTypes type)
        {
            if (m_alarm == null) return;
            VideoControl?.Invoke(this, new clsVideoControlEventArgs { ControlType = type, CamId = m_alarm.CameraData.CamListId.ToString(), PlayTime = m_alarm.AlarmData.Time });
        }

        public void UpdateAlarmSoundSetting(AlarmSettingData setting) => m_sound = setting;
        public void SetCulture(int language) => Language = Ui.Lang(language);
        public void SetDayFormat(int dayFormat, int timeFormat) => m_pattern = ASM970SysData.DatePattern(dayFormat, timeFormat);
        public void AllPopupClose() => Hide();

        public void Update(UCFaceMatchingBase.AlarmNoticeEventArgs e)
        {
            m_alarm = e;
            m_match.Source = Img(e.AlarmData.matchingFaceUri);
            m_reg.Source = Img(e.AlarmData.registeredFaceUri);
            m_text.Text = e.AlarmData.Name + "\nCamera " + e.CameraData.CamListId + "\n" + e.AlarmData.Time.ToString(m_pattern);
            m_live.Visibility = Ui.Vis(e.PopupInfo?.IsLive == true);
            m_play.Visibility = Ui.Vis(e.PopupInfo?.IsPlay == true);
            // TargetScreen is in device pixels; Left and Top are in WPF units.
            Point br = new Point(TargetScreen.Right, TargetScreen.Bottom);
            PresentationSource src = PresentationSource.FromVisual(Application.Current.MainWindow);
            if (src != null) br = src.CompositionTarget.TransformFromDevice.Transform(br);
            Left = br.X - Width;
            Top = br.Y - Height;
            Show();
            try
            {
                if (m_sound != null && m_sound.IsSound) new SoundPlayer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, m_sound.SoundFile)).Play();
            }
            catch (Exception) { }
        }

        private static BitmapImage Img(string uri)
        {
            try { return new BitmapImage(new Uri(uri)); }
            catch (Exception) { return null; }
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
