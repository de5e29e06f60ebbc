using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ASM970.Lib.Logic.FaceMatching;

namespace ASM970.control.GUI.FMPanel
{
    // Small builders shared by the face matching and fire alarm views.
    internal static class Ui
    {
        public static Button Btn(string text, RoutedEventHandler click)
        {
            Button b = new Button();
            b.Content = text;
            b.Margin = new Thickness(2);
            b.Padding = new Thickness(8, 2, 8, 2);
            b.VerticalAlignment = VerticalAlignment.Top;
            b.Click += click;
            return b;
        }

        public static StackPanel Row(params UIElement[] items)
        {
            StackPanel p = new StackPanel();
            p.Orientation = Orientation.Horizontal;
            foreach (UIElement e in items)
            {
                p.Children.Add(e);
            }
            return p;
        }

        public static DockPanel Fill(UIElement side, UIElement main)
        {
            DockPanel.SetDock(side, Dock.Top);
            DockPanel dp = new DockPanel();
            dp.Children.Add(side);
            dp.Children.Add(main);
            return dp;
        }

        // a column per property, headed by its name
        public static ListView List(params string[] props)
        {
            GridView g = new GridView();
            foreach (string p in props)
            {
                GridViewColumn c = new GridViewColumn();
                c.Header = p;
                c.DisplayMemberBinding = new Binding(p);
                g.Columns.Add(c);
            }
            ListView l = new ListView();
            l.View = g;
            return l;
        }

        public static Image Face()
        {
            Image i = new Image();
            i.Width = 120;
            i.Height = 120;
            i.Margin = new Thickness(2);
            return i;
        }

        public static Visibility Vis(bool visible)
        {
            return visible ? Visibility.Visible : Visibility.Collapsed;
        }

        public static XmlLanguage Lang(int language)
        {
            return XmlLanguage.GetLanguage(language == 1 ? "en-US" : "ja-JP");
        }

        // the bytes of an image read from a MemoryStream (null for any other)
        public static byte[] Bytes(ImageSource src)
        {
            BitmapImage image = src as BitmapImage;
            MemoryStream stream = (image == null) ? null : image.StreamSource as MemoryStream;
            return (stream == null) ? null : stream.ToArray();
        }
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

    // Registers a face image with a name on the face view's server; with bFaceSelectList the
    // image is picked from a list first.
    public class UCRegistFaceImage : Window
    {
        public int screenClass;
        public BitmapImage imgSrc;
        public bool bFaceSelectList;

        private ListBox m_list;
        private readonly TextBox m_name = new TextBox();
        private readonly TextBlock m_result = new TextBlock();

        public void initializeWindow()
        {
            Title = (screenClass == 3) ? "Select face" : "Face image";
            Width = 480;
            Height = 400;
            Image img = new Image();
            img.Source = imgSrc;
            UIElement main = img;
            if (bFaceSelectList)
            {
                m_list = new ListBox();
                m_list.Items.Add(img);
                main = m_list;
            }
            m_name.Width = 200;
            Label name = new Label();
            name.Content = "Name";
            StackPanel bar = new StackPanel();
            bar.Children.Add(Ui.Row(name, m_name, Ui.Btn("Register", new RoutedEventHandler(Register_Click))));
            bar.Children.Add(m_result);
            Content = Ui.Fill(bar, main);
        }

        // The face server is the one the owner's face view set up; a failure leaves the window open.
        private void Register_Click(object sender, RoutedEventArgs e)
        {
            if ((m_list != null) && (m_list.SelectedItem == null))
            {
                m_result.Text = MainWindow.Properties.Resources.msgFaceSelect;
                return;
            }
            try
            {
                ClsFaceServer server = ((MainWindow.Window1)Owner).uc_Face.FaceServer;
                server.Register(Ui.Bytes(imgSrc), m_name.Text);
                Close();
            }
            catch (Exception ex)
            {
                m_result.Text = string.Format(MainWindow.Properties.Resources.msgFaceRegisterError, ex.Message);
            }
        }
    }
}
