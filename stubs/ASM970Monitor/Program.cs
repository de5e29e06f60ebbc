// Stand-in for the monitor program: serves an IExtDisp at ipc://ASM970Monitor{arg}/ExtDisp until ended.
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;
using ASM970.Lib.RemoteTransObject.Server;

namespace ASM970Monitor
{
    public class ExtDisp : MarshalByRefObject, IExtDisp
    {
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            string name = "ASM970Monitor" + (args.Length > 0 ? args[0] : "0");
            try
            {
                ChannelServices.RegisterChannel(new IpcServerChannel(name), false);
            }
            catch (Exception)
            {
                return; // this monitor is served already (the controller signed in again)
            }
            RemotingServices.Marshal(new ExtDisp(), "ExtDisp", typeof(IExtDisp));
            Console.WriteLine("ipc://" + name + "/ExtDisp");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
