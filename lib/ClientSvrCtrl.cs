using System;
using ASM970.Lib.RemoteTransObject.Server;

namespace ASM970.Lib.RemoteTransObject.Server
{
    /// <summary>The object each monitor process serves.</summary>
    public interface IExtDisp
    {
    }
}

namespace ASM970.Lib.ClientSvrCtrl
{
    public class ClsClient
    {
        public IExtDisp m_ExtDisp;

        /// <summary>Proxy of monitor process no (the IPC client channel is registered by the caller).</summary>
        public void make_client_channel(string no)
        {
            m_ExtDisp = (IExtDisp)Activator.GetObject(typeof(IExtDisp), "ipc://ASM970Monitor" + no + "/ExtDisp");
        }
    }
}
