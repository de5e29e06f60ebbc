using System.Collections;
using System.Windows;
using System.Windows.Controls;
using ASM970.Lib.Common;
using ClsPostgreSQLAcc;

namespace ASM970.control.GUI.ARPanel
{
    // Alarm log search result: AlarmSt rows.
    public class UCARPanel : UserControl
    {
        private readonly ListBox m_list = new ListBox { Height = 200 };

        public UCARPanel()
        {
            Content = m_list;
        }

        public void SetResult(ArrayList ret)
        {
            m_list.Items.Clear();
            foreach (AlarmSt a in ret)
            {
                m_list.Items.Add(a.Time.ToString("yyyy/MM/dd HH:mm:ss") + "  Cam " + a.CameraID + "  Alarm " + a.AlarmID + "  Source " + a.AlarmSrcID);
            }
        }

        public void VisibleChangeResultWindow(bool visible)
        {
            Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}

namespace ASM970.control.GUI.ORPanel
{
    // Operation log search result: the CSV lines of the op-log files.
    public class UCORPanel : UserControl
    {
        private readonly ListBox m_list = new ListBox { Height = 200 };

        public UCORPanel()
        {
            Content = m_list;
        }

        public void SetResult(ArrayList ret)
        {
            m_list.Items.Clear();
            foreach (string line in ret)
            {
                m_list.Items.Add(line.Replace(",", "  "));
            }
        }

        public void VisibleChangeResultWindow(bool visible)
        {
            Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}

namespace ASM970.control.GUI.SRPanel
{
    // Recordings search result: RecordSt rows.
    public class UCSRPanel : UserControl
    {
        private readonly ListBox m_list = new ListBox { Height = 200 };

        public UCSRPanel()
        {
            Content = m_list;
        }

        public void SetResult(ArrayList ret)
        {
            m_list.Items.Clear();
            foreach (RecordSt r in ret)
            {
                m_list.Items.Add("Cam " + r.CameraID + "  " + r.Start.ToString("yyyy/MM/dd HH:mm:ss") + " - " + r.End.ToString("yyyy/MM/dd HH:mm:ss"));
            }
        }

        public void VisibleChangeResultWindow(bool visible)
        {
            Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
