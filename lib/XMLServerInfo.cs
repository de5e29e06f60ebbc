/*
 * Fetches one XML settings document over HTTP from the server address. It picks the Operator
 * element matching the numeric user id and password and the Controller element matching the local
 * address, then copies their attributes and some root-level ones into public fields. Load returns
 * a status code and only changes the fields once all three lookups succeed. The raw text and the
 * controller element are kept for CopyDataToPartner and getOpenMode, and HealthCheck reuses the
 * same request without parsing.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml;
using System.Xml.Linq;

namespace ASM970.Lib.XML
{
    /// <summary>The server settings for this operator and controller, from http://{server}/ASM970/ServerInfo.xml.</summary>
    public class XMLServerInfo
    {
        private readonly string m_serverAddress, m_localAddress;
        /// <summary>
        /// Compared with the integer ID and Password attributes; an attribute that is missing or
        /// not a number reads as -1 there.
        /// </summary>
        private readonly int m_userId, m_passWd;
        private string m_text;
        private XElement m_controller;

        // Read by the callers; filled by Load.
        public string AutoLoginID, AutoLoginPass, OperatorID, OperatorName, ControllerName, MainIPA, BackUpIPA;
        public int ControllerID, UnitID, HealthCheckInterval, getMonitorState;
        public bool IsASM970Setup, IsALMArmDis, IsALMArmDisAll, GlobalCamNumbering, IsFireAlarmControl, IsFaceMatchingControl, isGlobal, Download;
        public string[] portNoOnXML;
        public string DBConnection, FaceServerUrl, FireReportUrl;
        public XElement Map, Alarm;
        // Set by the program once signed in: the settings are then re-read every minute (and copied).
        public bool DBChecker, DBCheckerLocal;

        public XMLServerInfo(string serverAddress, string localAddress, int userId, int passWd)
        {
            m_serverAddress = serverAddress;
            m_localAddress = localAddress;
            m_userId = userId;
            m_passWd = passWd;
        }

        /// <summary>0, or -1 not reachable, -2 no such operator, -3 unreadable, -4 no controller here, -5 timed out, -10 other.</summary>
        public int Load()
        {
            string text;
            // Transport failures return Get's code unchanged: -1, -5 or -10.
            int rc = Get(out text);
            if (rc != 0)
            {
                return rc;
            }
            try
            {
                XElement root = XDocument.Parse(text).Root;
                if (root.Name != "ServerInfo")
                {
                    return -3;
                }
                // The first match wins, and later duplicates are ignored.
                XElement ope = root.Elements("Operator").FirstOrDefault(e => Int(e, "ID", -1) == m_userId && Int(e, "Password", -1) == m_passWd);
                if (ope == null)
                {
                    return -2;
                }
                // This is an exact, case-sensitive string comparison; a Controller with no
                // LocalAddress matches only a null local address.
                XElement ctl = root.Elements("Controller").FirstOrDefault(e => (string)e.Attribute("LocalAddress") == m_localAddress);
                if (ctl == null)
                {
                    return -4;
                }
                // An absent or non-numeric HealthCheckInterval gives 10, and flags are true only
                // for the exact text "1".
                HealthCheckInterval = Int(root, "HealthCheckInterval", 10);
                GlobalCamNumbering = Bool(root, "GlobalCamNumbering");
                isGlobal = Bool(root, "isGlobal");
                Download = Bool(root, "Download");
                MainIPA = Str(root, "MainIPA");
                BackUpIPA = Str(root, "BackUpIPA");
                AutoLoginID = Str(root, "AutoLoginID");
                AutoLoginPass = Str(root, "AutoLoginPass");
                OperatorID = Str(ope, "ID");
                OperatorName = Str(ope, "Name");
                IsASM970Setup = Bool(ope, "IsASM970Setup");
                IsALMArmDis = Bool(ope, "IsALMArmDis");
                IsALMArmDisAll = Bool(ope, "IsALMArmDisAll");
                ControllerID = Int(ctl, "ID", 0);
                ControllerName = Str(ctl, "Name");
                UnitID = Int(ctl, "UnitID", 0);
                getMonitorState = Int(ctl, "MonitorState", 0);
                // A list such as "1,,3" gives two entries, "1" and "3", and an absent attribute
                // gives an empty array.
                portNoOnXML = Str(ctl, "MonitorPorts").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                IsFireAlarmControl = Bool(ctl, "IsFireAlarmControl");
                IsFaceMatchingControl = Bool(ctl, "IsFaceMatchingControl");
                // Missing Database, FaceServer or FireReport elements give empty strings through
                // Str's null check.
                DBConnection = Str(root.Element("Database"), "Connection");
                FaceServerUrl = Str(root.Element("FaceServer"), "Url");
                FireReportUrl = Str(root.Element("FireReport"), "Url");
                // An empty element stands in for an absent Map or Alarm, so readers need no null
                // test.
                Map = root.Element("Map") ?? new XElement("Map");
                Alarm = root.Element("Alarm") ?? new XElement("Alarm");
                m_controller = ctl;
                // The text is kept only after a successful parse, so a failed reload leaves the
                // previous copy in place for CopyDataToPartner.
                m_text = text;
                return 0;
            }
            catch (XmlException)
            {
                // This handler must come before the general Exception handler so that malformed
                // XML maps to -3.
                return -3;
            }
            catch (Exception)
            {
                return -10;
            }
        }

        /// <summary>True when the server answers the settings request.</summary>
        public bool HealthCheck()
        {
            string text;
            // Downloads the whole document, so any non-zero Get code means false.
            return Get(out text) == 0;
        }

        /// <summary>Saves the loaded document as ServerInfo.xml in the program folder for the monitor processes.</summary>
        public void CopyDataToPartner()
        {
            if (m_text == null)
            {
                return;
            }
            try
            {
                File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerInfo.xml"), m_text);
            }
            catch (IOException)
            {
                // a monitor process is reading it; the next copy comes with the next load
            }
        }

        /// <summary>The controller's OpenMode{no}, 0 when not given.</summary>
        public int getOpenMode(int no)
        {
            // Before a successful Load the controller is null and Str returns "", so this gives 0.
            return Int(m_controller, "OpenMode" + no, 0);
        }

        private int Get(out string text)
        {
            text = null;
            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create("http://" + m_serverAddress + "/ASM970/ServerInfo.xml");
                req.Timeout = 10000;
                req.ReadWriteTimeout = 10000;
                using (WebResponse res = req.GetResponse())
                using (StreamReader sr = new StreamReader(res.GetResponseStream()))
                {
                    text = sr.ReadToEnd();
                }
                return 0;
            }
            catch (WebException e)
            {
                if (e.Status == WebExceptionStatus.Timeout)
                {
                    return -5;
                }
                // A refused connection or a failed name lookup maps to -1, while HTTP error
                // statuses such as 404 arrive as ProtocolError and map to -10.
                return e.Status == WebExceptionStatus.ConnectFailure || e.Status == WebExceptionStatus.NameResolutionFailure ? -1 : -10;
            }
            catch (Exception)
            {
                return -10;
            }
        }

        private static string Str(XElement e, string name)
        {
            return e == null ? "" : ((string)e.Attribute(name) ?? "");
        }

        private static int Int(XElement e, string name, int def)
        {
            int v;
            return int.TryParse(Str(e, name), out v) ? v : def;
        }

        private static bool Bool(XElement e, string name)
        {
            return Str(e, name) == "1";
        }
    }
}
