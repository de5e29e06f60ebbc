using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ASM970.Lib.Common;

namespace ASM970.control.GUI.IPanel
{
    public delegate void MoniSelectHandler(object sender, short sMMode, short sMID);
    public delegate void CameraSelectHandler(object sender, short mode, short unitId, int id);
    public delegate void OperatorEnableChangeHandler(object sender, bool enable);

    // Top bar: view buttons, monitor/camera/recorder number boxes (Enter selects), operator switch, server status.
    public class UCIPanel : UserControl
    {
        public event RoutedEventHandler onCameraClick, onPlaybackClick, onSearchClick, onSetupClick, onLogoutClick,
            onHelpClick, onVersionClick, onOperatorFullClick, onNdImageConverterClick,
            onFireAlarmButtonClick, onFaceMatchingButtonClick, onExternalAppButtonClick;
        public event MoniSelectHandler onMoniSelect;
        public event CameraSelectHandler onCameraSelect, onRecSelect;
        public event OperatorEnableChangeHandler onOperatorEnableChange;

        private readonly WrapPanel m_bar = new WrapPanel();
        private readonly TextBlock m_status = new TextBlock { Margin = new Thickness(8, 4, 8, 4) };
        private readonly TextBox m_camera;
        private readonly Button m_fire, m_face;
        private bool m_global;

        public UCIPanel()
        {
            Content = m_bar;
            Btn("Camera", () => onCameraClick);
            Btn("Playback", () => onPlaybackClick);
            Btn("Search", () => onSearchClick);
            Btn("Setup", () => onSetupClick);
            Btn("Full screen", () => onOperatorFullClick);
            Btn("Image converter", () => onNdImageConverterClick);
            m_fire = Btn("Fire alarm", () => onFireAlarmButtonClick);
            m_face = Btn("Face matching", () => onFaceMatchingButtonClick);
            Btn("External app", () => onExternalAppButtonClick);
            Btn("Help", () => onHelpClick);
            Btn("Version", () => onVersionClick);
            Btn("Logout", () => onLogoutClick);
            DispFireAlarmButton(false);
            DispFaceMatchingButton(false);
            Box("Monitor", n =>
            {
                if (n <= short.MaxValue && onMoniSelect != null)
                {
                    onMoniSelect(this, 0, (short)n);
                }
            });
            m_camera = Box("Camera", n => Split(onCameraSelect, n));
            Box("Recorder", n => Split(onRecSelect, n));
            CheckBox op = new CheckBox { Content = "Operator enable", IsChecked = true, Margin = new Thickness(8, 4, 8, 4) };
            op.Click += (s, e) =>
            {
                if (onOperatorEnableChange != null)
                {
                    onOperatorEnableChange(this, op.IsChecked == true);
                }
            };
            m_bar.Children.Add(op);
            m_bar.Children.Add(m_status);
        }

        public ServerSts ServerStatus
        {
            set { m_status.Text = "Server: " + (value == ServerSts.NoFm ? "OK" : "Error"); }
        }

        public bool GlobalCamNumbering
        {
            set { m_global = value; }
        }

        public string getCameraNumberText
        {
            get { return m_camera.Text; }
        }

        public void SetCameraNumber(int camId)
        {
            m_camera.Text = camId.ToString("D7");
        }

        public void DispFireAlarmButton(bool show)
        {
            m_fire.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        public void DispFaceMatchingButton(bool show)
        {
            m_face.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        private Button Btn(string text, Func<RoutedEventHandler> ev)
        {
            Button b = new Button { Content = text, Margin = new Thickness(2), Padding = new Thickness(6, 2, 6, 2) };
            b.Click += (s, e) =>
            {
                RoutedEventHandler h = ev();
                if (h != null)
                {
                    h(this, e);
                }
            };
            m_bar.Children.Add(b);
            return b;
        }

        // A number box: Enter with a plain number in it calls select; other text is ignored.
        private TextBox Box(string label, Action<int> select)
        {
            TextBox t = new TextBox { Width = 70, Margin = new Thickness(2) };
            t.KeyDown += (s, e) =>
            {
                int n;
                if (e.Key == Key.Enter && int.TryParse(t.Text, NumberStyles.None, CultureInfo.InvariantCulture, out n))
                {
                    select(n);
                }
            };
            m_bar.Children.Add(new Label { Content = label });
            m_bar.Children.Add(t);
            return t;
        }

        // Global numbering: unit 0, camera n; else unit n / 100000, camera n % 100000.
        private void Split(CameraSelectHandler h, int n)
        {
            if (h != null)
            {
                h(this, 0, (short)(m_global ? 0 : n / 100000), m_global ? n : n % 100000);
            }
        }
    }
}
