using System.Windows;

namespace ASM970.control.GUI.MainWindow
{
    public partial class App : Application
    {
    }
}
