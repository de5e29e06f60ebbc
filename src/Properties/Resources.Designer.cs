using System.Resources;
using System.Runtime.CompilerServices;

namespace ASM970.control.GUI.MainWindow.Properties
{
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("ASM970.control.GUI.MainWindow.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        // Each property reads the resource of its own name.
        private static string Get([CallerMemberName] string name = null)
        {
            return ResourceManager.GetString(name);
        }

        internal static string msg5053 { get { return Get(); } }
        internal static string msg5061 { get { return Get(); } }
        internal static string msg5062 { get { return Get(); } }
        internal static string msg5063 { get { return Get(); } }
        internal static string msg5077 { get { return Get(); } }
        internal static string msg5077_buttonName1 { get { return Get(); } }
        internal static string msg5080 { get { return Get(); } }
        internal static string msg5102 { get { return Get(); } }
        internal static string msg5104 { get { return Get(); } }
        internal static string msg5110 { get { return Get(); } }
        internal static string msg5113 { get { return Get(); } }
        internal static string msg5118 { get { return Get(); } }
        internal static string msg5120 { get { return Get(); } }
        internal static string msg5122 { get { return Get(); } }
        internal static string msg5123 { get { return Get(); } }
        internal static string msg5150 { get { return Get(); } }
        internal static string msg5206 { get { return Get(); } }
        internal static string msg_5108 { get { return Get(); } }
        internal static string msgFaceImageError { get { return Get(); } }
        internal static string msgFaceRegisterError { get { return Get(); } }
        internal static string msgFaceSearch { get { return Get(); } }
        internal static string msgFaceSearchError { get { return Get(); } }
        internal static string msgFaceSelect { get { return Get(); } }
        internal static string msgFileNotFound { get { return Get(); } }
        internal static string msgLoginNumber { get { return Get(); } }
    }
}
