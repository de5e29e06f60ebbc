/*
 * Five small display controls built in code: the operator and controller text, an alarm list, the
 * video area, a status line and the present camera number. Each control holds only its own state
 * and refers to none of the others. The alarm list keeps each AlarmSt in its item's Tag, so
 * selection and search read the alarms back from the list itself.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ASM970.Lib.Common;

namespace ASM970.control.GUI.LPanel
{
    // Left panel: the signed-in operator and this controller.
    public class UCLPanel : UserControl
    {
        private readonly TextBlock m_text = new TextBlock { Margin = new Thickness(4), Width = 160, TextWrapping = TextWrapping.Wrap };

        public UCLPanel()
        {
            Content = m_text;
        }

        public void SetInfo(string operatorName, string controllerName)
        {
            m_text.Text = "Operator: " + operatorName + "\nController: " + controllerName;
        }
    }
}

namespace ASM970.control.GUI.RPanel
{
    // Right panel: the alarm list, newest first.
    public class UCRPanel : UserControl
    {
        private readonly ListBox m_list = new ListBox { Width = 220 };

        public UCRPanel()
        {
            Content = m_list;
        }

        public void Clear()
        {
            m_list.Items.Clear();
        }

        public void AddAlarm(AlarmSt alarm)
        {
            // Inserting at index 0 keeps the newest alarm on top; the Tag carries the AlarmSt that
            // selectedAlmID and searchAlm cast back.
            m_list.Items.Insert(0, new ListBoxItem { Tag = alarm, Content = alarm.Time.ToString("yyyy/MM/dd HH:mm:ss") + "  Cam " + alarm.CameraID + "  Alarm " + alarm.AlarmID });
        }

        public int selectedAlmID()
        {
            ListBoxItem item = m_list.SelectedItem as ListBoxItem;
            // Gives 0 when nothing is selected.
            return item == null ? 0 : ((AlarmSt)item.Tag).AlarmID;
        }

        public List<AlarmSt> searchAlm()
        {
            List<AlarmSt> ret = new List<AlarmSt>();
            foreach (ListBoxItem item in m_list.Items)
            {
                ret.Add((AlarmSt)item.Tag);
            }
            return ret;
        }

        // The camera id is matched whole or as the camera part below five digits. Callable from any thread.
        public bool opeAlarmCamCheck(int camId)
        {
            // Dispatcher.Invoke runs the check on the UI thread and blocks the caller until it
            // ends. Example: a listed camera 300012 matches a camId of 300012 whole, and also a
            // camId of 12, since 300012 % 100000 = 12.
            return Dispatcher.Invoke(() => searchAlm().Exists(a => a.CameraID == camId || a.CameraID % 100000 == camId));
        }
    }
}

namespace ASM970.control.GUI.CPanel
{
    // The live video area; its content (the video host) comes from Window1.xaml.
    public class UCCPanel : UserControl
    {
        private bool m_compact;

        public bool IsCompactStyle
        {
            get { return m_compact; }
            set
            {
                m_compact = value;
                // Invalidating the measure brings a new measure and arrange pass, so the change
                // shows at once.
                InvalidateMeasure();
            }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // In compact style the content is offered half the height: a 600-high constraint
            // becomes 300.
            return base.MeasureOverride(m_compact ? new Size(constraint.Width, constraint.Height / 2) : constraint);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // Control.ArrangeOverride places the content at the top left within the given size, so
            // in compact style the content fills the upper half.
            return base.ArrangeOverride(m_compact ? new Size(arrangeBounds.Width, arrangeBounds.Height / 2) : arrangeBounds);
        }
    }
}

namespace ASM970.control.GUI.MSGPanel
{
    // Status line: the last message with its time.
    public class UCMsgPanel : UserControl
    {
        private readonly TextBlock m_text = new TextBlock { Margin = new Thickness(4) };

        public UCMsgPanel()
        {
            Content = m_text;
        }

        public void MessageDisplay(string msg)
        {
            // The time is taken when the message is posted, not when it is shown; BeginInvoke lets
            // any thread call this without waiting.
            string line = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + "  " + msg;
            Dispatcher.BeginInvoke(new Action(() => m_text.Text = line));
        }
    }
}

namespace ASM970.control.GUI.PSPanel
{
    // The present camera: 7 digits with global numbering, else UU-CCCCC.
    public class UCPSPanel : UserControl
    {
        private readonly TextBlock m_text = new TextBlock { Margin = new Thickness(4) };
        private bool m_global;

        public UCPSPanel()
        {
            Content = m_text;
        }

        public bool GlobalCamNumbering
        {
            // Only stored; the text changes at the next SetCamera call.
            set { m_global = value; }
        }

        public void SetCamera(short unitId, int cameraId)
        {
            // Example: unit 3 and camera 12 give "Camera 03-00012" normally and "Camera 0000012"
            // with global numbering; D5 and D7 pad but never cut, so longer ids show in full.
            m_text.Text = "Camera " + (m_global ? cameraId.ToString("D7") : unitId.ToString("D2") + "-" + cameraId.ToString("D5"));
        }
    }
}
