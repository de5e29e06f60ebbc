using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace ASM970.Lib.ClsWindows
{
    public class VersionDisplay : Window
    {
        public VersionDisplay()
        {
            Title = "Version";
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // GetEntryAssembly is null when called from unmanaged code, so the executing assembly
            // stands in.
            AssemblyName name = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName();
            // IsDefault lets Enter close the window.
            Button ok = new Button { Content = "OK", Width = 80, IsDefault = true, HorizontalAlignment = HorizontalAlignment.Right };
            ok.Click += new RoutedEventHandler(OK_Click);
            StackPanel root = new StackPanel { Margin = new Thickness(15) };
            root.Children.Add(new TextBlock { Text = name.Name + "  Version " + name.Version, Margin = new Thickness(0, 0, 0, 10) });
            root.Children.Add(ok);
            Content = root;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
