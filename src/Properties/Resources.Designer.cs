using System.Resources;
using System.Runtime.CompilerServices;

namespace ASM970.control.GUI.MainWindow.Properties
{
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager =>
            resourceMan ?? (resourceMan = new ResourceManager("ASM970.control.GUI.MainWindow.Properties.Resources", typeof(Resources).Assembly));

        // Each property reads the resource of its own name.
        private static string Get([CallerMemberName] string name = null) => ResourceManager.GetString(name);

        internal static string msg5053 => Get();
        internal static string msg5061 => Get();
        internal static string msg5062 => Get();
        internal static string msg5063 => Get();
        internal static string msg5077 => Get();
        internal static string msg5077_buttonName1 => Get();
        internal static string msg5080 => Get();
        internal static string msg5102 => Get();
        internal static string msg5104 => Get();
        internal static string msg5110 => Get();
        internal static string msg5113 => Get();
        internal static string msg5118 => Get();
        internal static string msg5120 => Get();
        internal static string msg5122 => Get();
        internal static string msg5123 => Get();
        internal static string msg5150 => Get();
        internal static string msg5206 => Get();
        internal static string msg_5108 => Get();
        internal static string msgFaceImageError => Get();
        internal static string msgFaceRegisterError => Get();
        internal static string msgFaceSearch => Get();
        internal static string msgFaceSearchError => Get();
        internal static string msgFaceSelect => Get();
    }
}
