using System;
using System.Globalization;
using System.IO;
using ASM970.Lib.RegistryAccess;
using ASM970.Lib.WriteLog;

namespace ASM970.control.GUI.WriteLog
{
    /// <summary>The program's trace log: Log\ASM970_yyyyMMdd.log under the program folder.</summary>
    public class ClsOutputLog
    {
        private static readonly object s_lock = new object();

        // 0 ERROR, 1 DEBUG, 2 VERBOSE: lines above the set level are left out.
        private readonly int m_level = new ClsRegAccess().getRegData("SOFTWARE\\Lorvolin\\ASM970\\System", "LogLevel", 0, 0, 2);

        public void OutputLog(string msg, LogLevel level)
        {
            if ((int)level > m_level)
            {
                return;
            }
            DateTime now = DateTime.Now;
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
            string line = now.ToString("yyyy/MM/dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + " [" + level + "] " + msg + Environment.NewLine;
            lock (s_lock)
            {
                try
                {
                    Directory.CreateDirectory(dir);
                    File.AppendAllText(Path.Combine(dir, "ASM970_" + now.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + ".log"), line);
                }
                catch (IOException)
                {
                    // a log that cannot be written never stops the program
                }
            }
        }
    }
}
