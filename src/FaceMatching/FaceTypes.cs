using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media.Imaging;

namespace ASM970.control.GUI.FMPanel
{
    // Small builders shared by the face matching and fire alarm views.
    internal static class Ui
    {
        public static Button Btn(string text, Action click)
        {
            Button b = new Button { Content = text, Margin = new Thickness(2), Padding = new Thickness(8, 2, 8, 2), VerticalAlignment = VerticalAlignment.Top };
            b.Click += (s, e) => click();
            return b;
        }

        public static StackPanel Row(params UIElement[] items)
        {
            StackPanel p = new StackPanel { Orientation = Orientation.Horizontal };
            foreach (UIElement e in items) p.Children.Add(e);
            return p;
        }

        public static DockPanel Fill(UIElement side, UIElement main, Dock at = Dock.Top)
        {
            DockPanel.SetDock(side, at);
            DockPanel dp = new DockPanel();
            dp.Children.Add(side);
            dp.Children.Add(main);
            return dp;
        }

        // a column per property, headed by its name
        public static ListView List(params string[] props)
        {
            GridView g = new GridView();
            foreach (string p in props) g.Columns.Add(new GridViewColumn { Header = p, DisplayMemberBinding = new Binding(p) });
            return new ListView { View = g };
        }

        public static Image Face() => new Image { Width = 120, Height = 120, Margin = new Thickness(2) };

        public static Visibility Vis(bool visible) => visible ? Visibility.Visible : Visibility.Collapsed;

        public static XmlLanguage Lang(int language) => XmlLanguage.GetLanguage(language == 1 ? "en-US" : "ja-JP");
    }
}

namespace ASM970.control.GUI.FMPanel.FaceMatching.Pages
{
    public delegate void VideoControlEventHandler(object sender, clsVideoControlEventArgs e);

    public class clsVideoControlEventArgs : EventArgs
    {
        public enum ControlTypes { Playback, LIVE }
        public ControlTypes ControlType;
        public string CamId;
        public DateTime? PlayTime;
    }
}

namespace ASM970.control.GUI.FMPanel.FaceMatching.UserControls
{
    public class TimelineIconContextMenuEventArgs : EventArgs
    {
        public readonly BitmapImage Image;

        public TimelineIconContextMenuEventArgs(object item, BitmapImage image, string text)
        {
            Image = image;
        }
    }

    // Shows a face image, with bFaceSelectList in a list to pick it from.
    public class UCRegistFaceImage : Window
    {
        public int screenClass;
        public BitmapImage imgSrc;
        public bool bFaceSelectList;

        public void initializeWindow()
        {
            Title = screenClass == 3 ? "Select face" : "Face image";
            Width = 480;
            Height = 400;
            Image img = new Image { Source = imgSrc };
            Content = bFaceSelectList ? (object)new ListBox { Items = { img } } : img;
        }
    }
}
