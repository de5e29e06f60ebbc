/*
 * Builds a wrapping top bar of buttons, number boxes, an operator check box and a status line, and
 * turns user input into the panel's events. Each button's Tag holds a lambda that reads its event
 * field when clicked, so one shared Click handler raises whichever event that button stands for,
 * with this panel as sender. Each number box's Tag holds a select method. Enter with an unsigned
 * number in the box calls it, and camera and recorder numbers are split into unit and camera parts
 * unless global numbering is set.
 */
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
        private readonly CheckBox m_operator = new CheckBox { Content = "Operator enable", IsChecked = true, Margin = new Thickness(8, 4, 8, 4) };
        private readonly TextBox m_camera;
        private readonly Button m_fire, m_face;
        /// <summary>
        /// Set through GlobalCamNumbering; decides how Split divides a typed camera or recorder
        /// number.
        /// </summary>
        private bool m_global;

        public UCIPanel()
        {
            // Children appear in the order they are added: all buttons, then the three labelled
            // boxes, the operator check box and the status line.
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
            // Runs after m_fire and m_face are assigned above; both buttons start collapsed until
            // they are shown.
            DispFireAlarmButton(false);
            DispFaceMatchingButton(false);
            Box("Monitor", new Action<int>(MonitorSelect));
            m_camera = Box("Camera", new Action<int>(CameraSelect));
            Box("Recorder", new Action<int>(RecorderSelect));
            m_operator.Click += new RoutedEventHandler(m_operator_Click);
            m_bar.Children.Add(m_operator);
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
            // Seven digits with leading zeros, so 34 becomes 0000034; larger numbers keep all
            // their digits.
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

        // A button raising the event that ev gives.
        private Button Btn(string text, Func<RoutedEventHandler> ev)
        {
            // The lambda in Tag is evaluated at click time rather than here, so handlers attached
            // after construction are still raised.
            Button b = new Button { Content = text, Margin = new Thickness(2), Padding = new Thickness(6, 2, 6, 2), Tag = ev };
            b.Click += new RoutedEventHandler(Button_Click);
            m_bar.Children.Add(b);
            return b;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            RoutedEventHandler h = ((Func<RoutedEventHandler>)((Button)sender).Tag)();
            if (h != null)
            {
                h(this, e);
            }
        }

        private void m_operator_Click(object sender, RoutedEventArgs e)
        {
            if (onOperatorEnableChange != null)
            {
                // IsChecked is a nullable bool; comparing it with true turns it into a plain
                // enable flag.
                onOperatorEnableChange(this, m_operator.IsChecked == true);
            }
        }

        // A number box: Enter with a plain number in it calls select (its Tag); other text is ignored.
        private TextBox Box(string label, Action<int> select)
        {
            TextBox t = new TextBox { Width = 70, Margin = new Thickness(2), Tag = select };
            t.KeyDown += new KeyEventHandler(Box_KeyDown);
            m_bar.Children.Add(new Label { Content = label });
            m_bar.Children.Add(t);
            return t;
        }

        private void Box_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox t = (TextBox)sender;
            int n;
            // NumberStyles.None accepts digits only, so signs, spaces and separators make the
            // parse fail and the key is ignored; a parsed value is never negative.
            if ((e.Key == Key.Enter) && int.TryParse(t.Text, NumberStyles.None, CultureInfo.InvariantCulture, out n))
            {
                ((Action<int>)t.Tag)(n);
            }
        }

        private void MonitorSelect(int n)
        {
            // Numbers above short.MaxValue, 32767, cannot become a monitor id and are dropped.
            if ((n <= short.MaxValue) && (onMoniSelect != null))
            {
                onMoniSelect(this, 0, (short)n);
            }
        }

        private void CameraSelect(int n)
        {
            Split(onCameraSelect, n);
        }

        private void RecorderSelect(int n)
        {
            Split(onRecSelect, n);
        }

        // Global numbering: unit 0, camera n; else unit n / 100000, camera n % 100000.
        private void Split(CameraSelectHandler h, int n)
        {
            if (h != null)
            {
                // For example, 1200034 gives unit 12 and camera 34 with global numbering off, and
                // unit 0 and camera 1200034 with it on; the largest int gives unit 21474, which
                // still fits a short.
                h(this, 0, (short)(m_global ? 0 : n / 100000), m_global ? n : n % 100000);
            }
        }
    }
}
