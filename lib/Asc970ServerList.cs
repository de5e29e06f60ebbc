using System.Collections.Generic;
using ASM970.Lib.RegistryAccess;

namespace ASC970ServerInfo
{
    /// <summary>The ASC970 servers offered at sign-in (registry Server\ServerList and Server\Login Server).</summary>
    public class ClsAsc970ServerList
    {
        private const string Key = "SOFTWARE\\Lorvolin\\ASM970\\Server";

        /// <summary>ServerList in its order, then the last used server when it is not listed.</summary>
        public readonly List<string> Servers = new List<string>();
        /// <summary>The server of the last sign-in, "" when none.</summary>
        public readonly string LastServer;

        public ClsAsc970ServerList()
        {
            ClsRegAccess reg = new ClsRegAccess();
            foreach (string s in reg.getRegString(Key, "ServerList", "").Split(','))
            {
                if (s.Trim().Length > 0 && !Servers.Contains(s.Trim()))
                {
                    Servers.Add(s.Trim());
                }
            }
            LastServer = reg.getRegString(Key, "Login Server", "").Trim();
            if (LastServer.Length > 0 && !Servers.Contains(LastServer))
            {
                Servers.Add(LastServer);
            }
        }
    }
}
