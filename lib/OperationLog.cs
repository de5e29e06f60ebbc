/*
 * Appends one CSV line per operator action to a per-day file in an OpeLog folder under the program
 * directory. Once an interval is set, it also uploads changed log files by anonymous FTP to a main
 * host, or else a backup. Until Init runs, the operator and controller fields in every line and in
 * GetNDConvProcParam are empty strings. The nested static classes choose the category and
 * operation name and call the shared Write.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using ASM970.Lib.FileTransport;

namespace ASM970.Lib.OperationLog
{
    /// <summary>Operation log: one CSV line per operation in OpeLog\OPE_yyyyMMdd.csv, sent by FTP on a timer.</summary>
    public static class clsCtrlOpeLog
    {
        private static string m_opeId = "", m_opeName = "", m_ctrlId = "", m_ctrlName = "", m_unitId = "";
        private static string m_ftpMain = "", m_ftpBackup = "";
        private static Timer m_ftpTimer;
        private static readonly Dictionary<string, DateTime> m_sent = new Dictionary<string, DateTime>();
        private static readonly object m_lock = new object();
        private const string FilePrefix = "OPE_", FileDay = "yyyyMMdd";

        public static void Init(string operatorId, string operatorName, string controllerId, string controllerName, string unitId)
        {
            m_opeId = operatorId ?? "";
            m_opeName = operatorName ?? "";
            m_ctrlId = controllerId ?? "";
            m_ctrlName = controllerName ?? "";
            m_unitId = unitId ?? "";
        }

        public static string GetOpeLogFolderPath()
        {
            // Ends with a separator, so callers can append a file name directly.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OpeLog") + Path.DirectorySeparatorChar;
        }

        public static string GetOpeLogFilePath(DateTime day)
        {
            return Path.Combine(GetOpeLogFolderPath(), FilePrefix + day.ToString(FileDay) + ".csv");
        }

        /// <summary>The op-log files there are of the days from..to (any range, up to 9999/12/31), oldest first.</summary>
        public static List<string> GetOpeLogFiles(DateTime from, DateTime to)
        {
            List<string> ret = new List<string>();
            string folder = GetOpeLogFolderPath();
            if (Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder, FilePrefix + "*.csv"))
                {
                    DateTime day;
                    // The date is parsed from the name after the OPE_ prefix. Files whose rest is
                    // not exactly yyyyMMdd are skipped, and the range compares whole days, so the
                    // times on from and to are ignored.
                    if (DateTime.TryParseExact(Path.GetFileNameWithoutExtension(file).Substring(FilePrefix.Length), FileDay, CultureInfo.InvariantCulture, DateTimeStyles.None, out day)
                        && (day >= from.Date) && (day <= to.Date))
                    {
                        ret.Add(file);
                    }
                }
            }
            // An ordinal sort of full paths in one folder orders them by the yyyyMMdd part, which
            // is chronological.
            ret.Sort(StringComparer.Ordinal);
            return ret;
        }

        public static string GetNDConvProcParam()
        {
            // Example: Init("7", "op", "2", "ctl", "5") gives "7:::op:::2:::ctl:::5" wrapped in
            // double quotes; these fields are not passed through Field.
            return "\"" + string.Join(":::", m_opeId, m_opeName, m_ctrlId, m_ctrlName, m_unitId) + "\"";
        }

        public static void SetFtpTransmissionRemoteSetting(string main, string backup)
        {
            m_ftpMain = main ?? "";
            m_ftpBackup = backup ?? "";
        }

        public static void SetFtpTransmissionIntervalSetting(int minutes)
        {
            // Any running timer is disposed first, so repeated calls replace the schedule instead
            // of stacking; zero or negative minutes leave uploading off.
            if (m_ftpTimer != null)
            {
                m_ftpTimer.Dispose();
                m_ftpTimer = null;
            }
            if (minutes > 0)
            {
                // The first upload comes one full interval after this call and then repeats every
                // interval, on a thread-pool thread.
                m_ftpTimer = new Timer(FtpSend, null, minutes * 60000, minutes * 60000);
            }
        }

        // Uploads the files that changed since their last upload: main address, else backup.
        private static void FtpSend(object state)
        {
            string folder = GetOpeLogFolderPath();
            if (m_ftpMain == "" || !Directory.Exists(folder))
            {
                return;
            }
            ClsFtpTransport ftp = new ClsFtpTransport();
            foreach (string file in Directory.GetFiles(folder, FilePrefix + "*.csv"))
            {
                // A file is skipped when its last-write time equals the stamp recorded at its last
                // successful upload. A file that failed on both hosts gets no entry and is tried
                // again on the next tick.
                DateTime stamp = File.GetLastWriteTimeUtc(file);
                DateTime sent;
                lock (m_sent)
                {
                    if (m_sent.TryGetValue(file, out sent) && sent == stamp)
                    {
                        continue;
                    }
                }
                // The backup host is tried only when the main upload fails and a backup is set.
                if (ftp.Upload(m_ftpMain, file) || (m_ftpBackup != "" && ftp.Upload(m_ftpBackup, file)))
                {
                    lock (m_sent)
                    {
                        m_sent[file] = stamp;
                    }
                }
            }
        }

        private static string Field(string s)
        {
            // Commas and line breaks become spaces, so a value cannot add columns or lines.
            return (s ?? "").Replace(',', ' ').Replace('\r', ' ').Replace('\n', ' ');
        }

        private static void Write(string category, string opeType, bool flag, string detail)
        {
            DateTime now = DateTime.Now;
            // Columns are date, time, operator id and name, controller id and name, unit id,
            // category, operation type, flag as 1 or 0, and detail. The invariant culture keeps
            // slashes in the date whatever the user's locale.
            string line = string.Join(",", now.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture), now.ToString("HH:mm:ss", CultureInfo.InvariantCulture),
                Field(m_opeId), Field(m_opeName), Field(m_ctrlId), Field(m_ctrlName), Field(m_unitId),
                category, opeType, flag ? "1" : "0", Field(detail)) + Environment.NewLine;
            string folder = GetOpeLogFolderPath();
            // The lock serialises appends within this process. The file name comes from the same
            // now as the line, so a line stamped just after midnight goes to the new day's file.
            lock (m_lock)
            {
                Directory.CreateDirectory(folder);
                File.AppendAllText(GetOpeLogFilePath(now), line, Encoding.UTF8);
            }
        }

        public static class MonSep
        {
            public static class MonPanel
            {
                public enum OpeType { OutMonitorSelect }

                public static void Write(OpeType type, bool flag, int monitorId)
                {
                    clsCtrlOpeLog.Write("MonPanel", type.ToString(), flag, monitorId.ToString());
                }
            }
        }

        public static class Other
        {
            public static class OtherCont
            {
                public enum OpeType { TVSClickLogout }

                public static void Write(OpeType type, bool flag)
                {
                    clsCtrlOpeLog.Write("OtherCont", type.ToString(), flag, "");
                }
            }
        }

        public static class Face
        {
            public static class FaceMon
            {
                public enum OpeType { RELAY_TO_PLAY, FACE_SEARCH }

                public static void Write(OpeType type)
                {
                    Write(type, "");
                }

                public static void Write(OpeType type, string message)
                {
                    clsCtrlOpeLog.Write("FaceMon", type.ToString(), false, message);
                }
            }
        }
    }
}

namespace ASM970.Lib.FileTransport
{
    public class ClsFtpTransport
    {
        /// <summary>Anonymous FTP upload of the file to the root of host; false on any failure.</summary>
        public bool Upload(string host, string file)
        {
            try
            {
                FtpWebRequest req = (FtpWebRequest)WebRequest.Create("ftp://" + host + "/" + Path.GetFileName(file));
                req.Method = WebRequestMethods.Ftp.UploadFile;
                req.Credentials = new NetworkCredential("anonymous", "");
                req.Timeout = 10000;
                // ReadWrite sharing lets the upload read a log that Write may still be appending
                // to.
                using (FileStream src = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (Stream dst = req.GetRequestStream())
                {
                    src.CopyTo(dst);
                }
                // The transfer is only confirmed by the response, and any exception, including an
                // FTP error reply, yields false.
                using (req.GetResponse())
                {
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
