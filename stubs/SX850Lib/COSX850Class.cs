// Stand-in for the MPU device's COM class: traces every command and raises the device's events.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace SX850Lib
{
    public class COSX850Class : ICOSX850Disp3
    {
        public string IPLocalAddress { get; set; }
        public string IPRemoteAddress { get; set; }
        public event CameraChangeHandler CameraChange;
        public event AlarmOccurHandler AlarmOccur;

        private static void T(string cmd, params object[] args)
        {
            Trace.WriteLine("[SX850] " + cmd + " " + string.Join(" ", args));
        }

        public void LogOn(int userId, int password) { T("LogOn", userId); }
        public void MonitorSelect(short mode, short monitorId) { T("MonitorSelect", mode, monitorId); }
        public void DVRSelect(short mode, short unitId, int dvrId) { T("DVRSelect", mode, unitId, dvrId); }
        public void CU950Setup(short port) { T("CU950Setup", port); }
        public void PlayGotoDate(short mode, int cameraId, DateTime time) { T("PlayGotoDate", mode, cameraId, time.ToString("s")); }
        public void AlarmControl(short control) { T("AlarmControl", control); }

        public void CameraSelect(short mode, short unitId, int cameraId)
        {
            T("CameraSelect", mode, unitId, cameraId);
            CameraChange?.Invoke(unitId, cameraId);
        }

        // The active alarms are those of the file named by SX850_ALARMS (none when unset).
        public void AlarmStatusRequest(ref Array status)
        {
            T("AlarmStatusRequest");
            string file = Environment.GetEnvironmentVariable("SX850_ALARMS");
            XElement[] alarms = string.IsNullOrEmpty(file) || !File.Exists(file)
                ? new XElement[0] : XDocument.Load(file).Root.Elements("Alarm").ToArray();
            status = new int[] { alarms.Length };
            Func<XElement, string, int> a = (e, n) => (int?)e.Attribute(n) ?? 0;
            foreach (XElement e in alarms)
            {
                AlarmOccur?.Invoke(a(e, "AlarmID"), a(e, "AlarmSrcID"), a(e, "SrcType"), a(e, "SrcDevType"), a(e, "CameraID"));
            }
        }
    }
}
