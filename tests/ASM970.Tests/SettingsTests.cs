/*
 * xUnit tests of settings readers that keep their values in the current user's registry or on a
 * server: ClsRegAccess, the server list, the log-level filter of ClsOutputLog, and XMLServerInfo
 * together with the AlarmAssist that reads from it. Tests that change shared keys save the old
 * values first and restore them in a finally block, deleting a value that did not exist before.
 * XMLServerInfo loads from a StubServer, and one test serves its own temporary folder so that the
 * file can be broken and then removed.
 */
using System;
using System.IO;
using System.Linq;
using ASC970ServerInfo;
using ASM970.Lib.Alarm;
using ASM970.Lib.RegistryAccess;
using ASM970.Lib.WriteLog;
using ASM970.Lib.XML;
using ASM970.control.GUI.WriteLog;
using Microsoft.Win32;
using Xunit;

namespace ASM970.Tests
{
    public class ClsRegAccessTests : IDisposable
    {
        private const string Key = "SOFTWARE\\Lorvolin\\ASM970Test\\Settings";
        private readonly ClsRegAccess m_reg = new ClsRegAccess();

        /// <summary>
        /// xUnit builds a new instance for each test and disposes it afterwards, so the test tree
        /// is removed after every test; false means a missing tree raises no error.
        /// </summary>
        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree("SOFTWARE\\Lorvolin\\ASM970Test", false);
        }

        [Fact]
        public void DefaultWhenMissingOrOutOfRange()
        {
            // 40 is stored once and read with four ranges: the inclusive range 0..40 gives 40, the
            // ranges 0..30 and 41..100 give the default 5, and a missing value gives its default
            // 7.
            m_reg.setRegData(Key, "Value", 40);
            Assert.Equal(40, m_reg.getRegData(Key, "Value", 5, 0, 40));
            Assert.Equal(5, m_reg.getRegData(Key, "Value", 5, 0, 30));
            Assert.Equal(5, m_reg.getRegData(Key, "Value", 5, 41, 100));
            Assert.Equal(7, m_reg.getRegData(Key, "Missing", 7, 0, 10));
        }

        [Fact]
        public void LogonDataComesBackAndIsNotStoredPlain()
        {
            // The stored form must differ from the plain text, yet GetRegLogonData gives the
            // original back; a missing value reads as an empty string.
            m_reg.SetRegLogonData(Key, "UserPW", "1234");
            Assert.Equal("1234", m_reg.GetRegLogonData(Key, "UserPW"));
            Assert.DoesNotContain("1234", m_reg.getRegString(Key, "UserPW", "1234"));
            Assert.Equal("", m_reg.GetRegLogonData(Key, "Missing"));
        }

        [Fact]
        public void ServerListAddsTheLastUsedServerOnce()
        {
            const string key = "SOFTWARE\\Lorvolin\\ASM970\\Server";
            // Both values are saved before the test overwrites them; null means the value was
            // absent.
            string list = m_reg.getRegString(key, "ServerList", null), last = m_reg.getRegString(key, "Login Server", null);
            try
            {
                // The stored list has a leading space, an empty entry and a duplicate; the reader
                // is expected to trim, drop the empty entry, keep one "a:1", and append the
                // last-used server if it is not already listed.
                m_reg.setRegData(key, "ServerList", " a:1,b:2,,a:1");
                m_reg.setRegData(key, "Login Server", "c:3");
                ClsAsc970ServerList servers = new ClsAsc970ServerList();
                Assert.Equal(new[] { "a:1", "b:2", "c:3" }, servers.Servers);
                Assert.Equal("c:3", servers.LastServer);
                // When the last server is already in the list, it is not added a second time.
                m_reg.setRegData(key, "Login Server", "b:2");
                Assert.Equal(new[] { "a:1", "b:2" }, new ClsAsc970ServerList().Servers);
            }
            finally
            {
                using (RegistryKey k = Registry.CurrentUser.CreateSubKey(key))
                {
                    if (list == null) k.DeleteValue("ServerList", false); else k.SetValue("ServerList", list);
                    if (last == null) k.DeleteValue("Login Server", false); else k.SetValue("Login Server", last);
                }
            }
        }
    }

    public class ClsOutputLogTests
    {
        [Fact]
        public void WritesAtOrUnderTheSetLevelOnly()
        {
            const string key = "SOFTWARE\\Lorvolin\\ASM970\\System";
            object old;
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(key))
            {
                old = k.GetValue("LogLevel");
                // Level 1 is stored as a DWord; at this level DEBUG is expected to be written and
                // VERBOSE left out.
                k.SetValue("LogLevel", 1, RegistryValueKind.DWord);
            }
            try
            {
                // Random GUIDs make each message unique, so older lines in the day's log cannot
                // match.
                string debug = Guid.NewGuid().ToString(), verbose = Guid.NewGuid().ToString();
                new ClsOutputLog().OutputLog(debug, LogLevel.DEBUG);
                new ClsOutputLog().OutputLog(verbose, LogLevel.VERBOSE);
                // The log is read from the Log folder under the program's base directory, in the
                // file named by today's date.
                string text = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", "ASM970_" + DateTime.Now.ToString("yyyyMMdd") + ".log"));
                Assert.Contains(" [DEBUG] " + debug, text);
                Assert.DoesNotContain(verbose, text);
            }
            finally
            {
                using (RegistryKey k = Registry.CurrentUser.CreateSubKey(key))
                {
                    if (old == null) k.DeleteValue("LogLevel", false); else k.SetValue("LogLevel", old);
                }
            }
        }
    }

    public class XMLServerInfoTests : IClassFixture<StubServer>
    {
        private readonly string m_addr;
        /// <summary>
        /// IClassFixture gives every test of this class one shared StubServer, built once and
        /// disposed after the last test.
        /// </summary>
        public XMLServerInfoTests(StubServer server) { m_addr = server.Address; }

        [Fact]
        public void LoadsTheSampleForOperatorAndController()
        {
            XMLServerInfo x = new XMLServerInfo(m_addr, "127.0.0.1", 1, 1234);
            // 0 means the load succeeded; the values checked below come from the server's sample
            // file.
            Assert.Equal(0, x.Load());
            Assert.Equal("Operator 1/Controller 1", x.OperatorName + "/" + x.ControllerName);
            Assert.True(x.IsASM970Setup && x.IsFireAlarmControl && !x.IsALMArmDisAll && !x.isGlobal);
            Assert.Equal(new[] { "9001", "9002", "9003", "9004" }, x.portNoOnXML);
            Assert.Equal(3, x.Map.Elements("Icon").Count());
            Assert.StartsWith("Host=127.0.0.1", x.DBConnection);
            Assert.True(x.HealthCheck());
            // AlarmAssist reads its sound settings from the loaded info when setXML is called.
            AlarmAssist alm = new AlarmAssist { info = x };
            alm.setXML();
            Assert.True(alm.SettingData.IsSound);
            Assert.Equal("alarm.wav", alm.SettingData.SoundFile);
        }

        [Fact]
        public void LoadRefusesWrongOperatorOrController()
        {
            // A wrong last argument gives -2, and an unknown controller address gives -4.
            Assert.Equal(-2, new XMLServerInfo(m_addr, "127.0.0.1", 1, 9999).Load());
            Assert.Equal(-4, new XMLServerInfo(m_addr, "127.0.0.9", 1, 1234).Load());
        }

        [Fact]
        public void LoadTellsUnreadableFromMissingAndKeepsTheLastGoodSettings()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()), file = Path.Combine(dir, "ASM970", "ServerInfo.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "<ServerInfo><Operator ID=\"1\" Password=\"1234\" Name=\"A\"/><Controller LocalAddress=\"127.0.0.1\"/></ServerInfo>");
            using (StubServer server = new StubServer(dir))
            {
                XMLServerInfo x = new XMLServerInfo(server.Address, "127.0.0.1", 1, 1234);
                Assert.Equal(0, x.Load());
                File.WriteAllText(file, "<ServerInfo");
                // A malformed file gives -3 and a missing one gives -10; after both, the name from
                // the last good load is still there.
                Assert.Equal(-3, x.Load());
                File.Delete(file);
                Assert.Equal(-10, x.Load());
                Assert.Equal("A", x.OperatorName);
            }
            Directory.Delete(dir, true);
        }

        [Fact]
        public void LoadGivesMinusOneWhenNoServerListens()
        {
            XMLServerInfo x = new XMLServerInfo("127.0.0.1:1", "127.0.0.1", 1, 1234);
            // Gives -1 when nothing listens, and HealthCheck is then false as well.
            Assert.Equal(-1, x.Load());
            Assert.False(x.HealthCheck());
        }
    }
}
