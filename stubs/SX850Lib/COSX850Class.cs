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
        private string m_localAddress, m_remoteAddress;
        public event CameraChangeHandler CameraChange;
        public event AlarmOccurHandler AlarmOccur;

        public string IPLocalAddress
        {
            get { return m_localAddress; }
            set { m_localAddress = value; }
        }

        public string IPRemoteAddress
        {
            get { return m_remoteAddress; }
            set { m_remoteAddress = value; }
        }

        private static void T(string cmd, params object[] args)
        {
            Trace.WriteLine("[SX850] " + cmd + " " + string.Join(" ", args));
        }

        public void LogOn(int userId, int password)
        {
            T("LogOn", userId);
        }

        public void MonitorSelect(short mode, short monitorId)
        {
            T("MonitorSelect", mode, monitorId);
        }

        public void DVRSelect(short mode, short unitId, int dvrId)
        {
            T("DVRSelect", mode, unitId, dvrId);
        }

        public void CU950Setup(short port)
        {
            T("CU950Setup", port);
        }

        public void PlayGotoDate(short mode, int cameraId, DateTime time)
        {
            T("PlayGotoDate", mode, cameraId, time.ToString("s"));
        }

        public void AlarmControl(short control)
        {
            T("AlarmControl", control);
        }

        public void CameraSelect(short mode, short unitId, int cameraId)
        {
            T("CameraSelect", mode, unitId, cameraId);
            CameraChangeHandler h = CameraChange;
            if (h != null)
            {
                h(unitId, cameraId);
            }
        }

        // The active alarms are those of the file named by SX850_ALARMS (none when unset).
        public void AlarmStatusRequest(ref Array status)
        {
            T("AlarmStatusRequest");
            string file = Environment.GetEnvironmentVariable("SX850_ALARMS");
            XElement[] alarms = (string.IsNullOrEmpty(file) || !File.Exists(file))
                ? new XElement[0] : XDocument.Load(file).Root.Elements("Alarm").ToArray();
            status = new int[] { alarms.Length };
            AlarmOccurHandler h = AlarmOccur;
            foreach (XElement e in alarms)
            {
                if (h != null)
                {
                    h(Int(e, "AlarmID"), Int(e, "AlarmSrcID"), Int(e, "SrcType"), Int(e, "SrcDevType"), Int(e, "CameraID"));
                }
            }
        }

        private static int Int(XElement e, string name)
        {
            return (int?)e.Attribute(name) ?? 0;
        }
    }
}
