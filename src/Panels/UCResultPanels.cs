/*
 * Gives three search result views one list box that shows a line of text per result row, with each
 * subclass deciding how its row type becomes a line.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using ASM970.Lib.Common;
using ClsPostgreSQLAcc;

namespace ASM970.control.GUI.SRPanel
{
    // The list the three search result panels share: one line per row.
    public abstract class UCResultPanel : UserControl
    {
        private readonly ListBox m_list = new ListBox { Height = 200 };

        protected UCResultPanel()
        {
            Content = m_list;
        }

        /// <summary>
        /// Called once per row by SetResult; each override casts the row to the type its search
        /// returns.
        /// </summary>
        protected abstract string Line(object row);

        public void SetResult(ArrayList ret)
        {
            // Earlier results are cleared first, so each call shows only the rows of the latest
            // search.
            m_list.Items.Clear();
            foreach (object row in ret)
            {
                m_list.Items.Add(Line(row));
            }
        }

        public void VisibleChangeResultWindow(bool visible)
        {
            // Collapsed rather than Hidden, so the panel takes no layout space while it is not
            // visible.
            Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }
    }

    // Recordings search result: RecordSt rows.
    public class UCSRPanel : UCResultPanel
    {
        protected override string Line(object row)
        {
            RecordSt r = (RecordSt)row;
            return "Cam " + r.CameraID + "  " + r.Start.ToString("yyyy/MM/dd HH:mm:ss") + " - " + r.End.ToString("yyyy/MM/dd HH:mm:ss");
        }
    }
}

namespace ASM970.control.GUI.ARPanel
{
    // Alarm log search result: AlarmSt rows.
    public class UCARPanel : SRPanel.UCResultPanel
    {
        protected override string Line(object row)
        {
            AlarmSt a = (AlarmSt)row;
            return a.Time.ToString("yyyy/MM/dd HH:mm:ss") + "  Cam " + a.CameraID + "  Alarm " + a.AlarmID + "  Source " + a.AlarmSrcID;
        }
    }
}

namespace ASM970.control.GUI.ORPanel
{
    // Operation log search result: the CSV lines of the op-log files.
    public class UCORPanel : SRPanel.UCResultPanel
    {
        protected override string Line(object row)
        {
            // Each comma becomes two spaces, so a,b,c shows as a  b  c.
            return ((string)row).Replace(",", "  ");
        }
    }
}
