/*
 * Shows a small centred window with a message and runs the settings Load on a thread-pool task
 * once the window has loaded. It then stores the status code in isEnd and closes itself; msg1 and
 * loginXML must be set before the window is shown.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ASM970.Lib.XML;

namespace ASM970.Lib.ClsWindows
{
    // Progress window of the sign-in: loads the server settings on a worker, then closes.
    public class LoginSequence : Window
    {
        public string msg1;
        public XMLServerInfo loginXML;
        public int isEnd = -10;

        public LoginSequence()
        {
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStyle = WindowStyle.ToolWindow;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Loaded += new RoutedEventHandler(OnLoaded);
        }

        private async void OnLoaded(object sender, RoutedEventArgs e)
        {
            TextBlock text = new TextBlock();
            text.Text = msg1;
            text.Margin = new Thickness(20);
            Content = text;
            try
            {
                // Any exception, including one from a null loginXML, leaves isEnd at -10.
                isEnd = await Task.Run(() => loginXML.Load());
            }
            catch
            {
                isEnd = -10;
            }
            Close();
        }
    }
}
