/*
 * Places one button per Icon element of a map description on a canvas inside a scroll viewer, and
 * keeps a list of those icons for lookup. SetupMap rebuilds the list and the canvas from scratch.
 * The other public methods search that list by camera, alarm or alarm source id, to scroll to an
 * icon or change its highlight.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;

namespace ASM970.control.GUI.MPanel
{
    // Map: one icon per <Icon Camera AlarmID AlarmSrcID X Y/> on a scrolling canvas.
    public class UCMPanel : UserControl
    {
        /// <summary>
        /// Ids read from the map, kept next to the button that shows them.
        /// </summary>
        private class Icon
        {
            public int Camera, AlarmID, AlarmSrcID;
            public Button View;
        }

        private readonly List<Icon> m_icons = new List<Icon>();
        private readonly Canvas m_canvas = new Canvas();
        private readonly CheckBox m_link = new CheckBox { Content = "Camera link", Margin = new Thickness(4) };

        public UCMPanel()
        {
            DockPanel p = new DockPanel();
            DockPanel.SetDock(m_link, Dock.Top);
            p.Children.Add(m_link);
            p.Children.Add(new ScrollViewer { Content = m_canvas, Height = 300, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto });
            Content = p;
        }

        public bool IsCamMapLink
        {
            get { return m_link.IsChecked == true; }
        }

        public void SetupMap(XElement map)
        {
            m_canvas.Children.Clear();
            m_icons.Clear();
            // The canvas size is grown per icon below, so it starts at zero and stays zero for a
            // null or empty map.
            m_canvas.Width = m_canvas.Height = 0;
            if (map == null)
            {
                return;
            }
            foreach (XElement e in map.Elements("Icon"))
            {
                Icon ic = new Icon { Camera = Int(e, "Camera"), AlarmID = Int(e, "AlarmID"), AlarmSrcID = Int(e, "AlarmSrcID") };
                ic.View = new Button { Content = ic.Camera.ToString("D7"), Padding = new Thickness(4, 1, 4, 1) };
                double x = Int(e, "X"), y = Int(e, "Y");
                Canvas.SetLeft(ic.View, x);
                Canvas.SetTop(ic.View, y);
                m_canvas.Children.Add(ic.View);
                // Room is left past each icon so that it can be scrolled into view: an icon at X
                // 500, Y 120 makes the canvas at least 580 by 150.
                m_canvas.Width = Math.Max(m_canvas.Width, x + 80);
                m_canvas.Height = Math.Max(m_canvas.Height, y + 30);
                m_icons.Add(ic);
            }
        }

        // The camera id is matched whole or as the camera part below five digits.
        public void MapViewChgFromCamID(int camId)
        {
            // Find returns only the first match, so camId 34 matches an icon for 34 or for
            // 1200034, whichever comes first in the map.
            Icon ic = m_icons.Find(i => i.Camera == camId || i.Camera % 100000 == camId);
            if (ic != null)
            {
                ic.View.BringIntoView();
            }
        }

        public void opeIconStaChgIO(int alarmId, int sta)
        {
            // Every icon with that alarm id changes; if none has it, nothing happens.
            foreach (Icon ic in m_icons.FindAll(i => i.AlarmID == alarmId))
            {
                Mark(ic, sta);
            }
        }

        public void opeIconStChg(int alarmSrcId, int sta)
        {
            foreach (Icon ic in m_icons.FindAll(i => i.AlarmSrcID == alarmSrcId))
            {
                Mark(ic, sta);
            }
        }

        // 1 = selected (highlighted), anything else = normal.
        private static void Mark(Icon ic, int sta)
        {
            if (sta == 1)
            {
                ic.View.Background = Brushes.Orange;
            }
            else
            {
                // Clearing the local value lets the button's default background show again.
                ic.View.ClearValue(Control.BackgroundProperty);
            }
        }

        private static int Int(XElement e, string name)
        {
            int v;
            // A missing or non-numeric attribute reads as 0.
            return int.TryParse((string)e.Attribute(name), out v) ? v : 0;
        }
    }
}
