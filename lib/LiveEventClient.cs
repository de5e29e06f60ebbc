/*
 * Runs a background thread that fetches an XML document from a URL every interval. It calls
 * onEvent, on that thread, for each child element whose numeric Id attribute is above the highest
 * Id seen so far. Start and Stop toggle a shared run flag, and Stop also signals the wait handle
 * so a sleeping thread wakes at once instead of after the full interval.
 */
using System;
using System.Net;
using System.Threading;
using System.Xml.Linq;

namespace ASM970.Lib.EventAPI.Client.Live
{
    /// <summary>Polls an XML list of events and raises each event whose Id is above the last seen.</summary>
    public class ClsLiveEventClient
    {
        private readonly string m_url;
        private readonly int m_interval;
        private readonly AutoResetEvent m_wake = new AutoResetEvent(false);
        private volatile bool m_run;
        private Thread m_thread;
        private long m_lastId;

        public event Action<XElement> onEvent;

        public ClsLiveEventClient(string url, int intervalSeconds)
        {
            m_url = url;
            // Clamped to at least one second, so 0 or a negative value still gives a 1000 ms wait
            // between polls.
            m_interval = Math.Max(1, intervalSeconds);
        }

        public void Start()
        {
            if (m_run)
            {
                return;
            }
            m_run = true;
            m_thread = new Thread(new ThreadStart(Run));
            m_thread.IsBackground = true;
            m_thread.Start();
        }

        public void Stop()
        {
            m_run = false;
            m_wake.Set();
        }

        private void Run()
        {
            // A thread that a Stop and a new Start have replaced ends.
            Thread me = Thread.CurrentThread;
            while (m_run && me == m_thread)
            {
                try
                {
                    Poll();
                }
                catch (Exception)
                {
                    // server not reachable or document unreadable: try again next time
                }
                // Waits for the interval or until Stop sets the event; an AutoResetEvent resets
                // itself after releasing one waiter.
                m_wake.WaitOne(m_interval * 1000);
            }
        }

        private void Poll()
        {
            WebRequest req = WebRequest.Create(m_url);
            req.Timeout = 10000;
            XDocument doc;
            using (WebResponse res = req.GetResponse())
            {
                doc = XDocument.Load(res.GetResponseStream());
            }
            // last stays fixed for the whole pass, so an unordered list still reports each new Id,
            // and max only moves forward. Example: with lastId 5, Ids 7, 6, 9 and 4 raise the
            // first three and store 9.
            long last = m_lastId, max = m_lastId;
            foreach (XElement e in doc.Root.Elements())
            {
                long id;
                if (!m_run || !long.TryParse((string)e.Attribute("Id"), out id) || id <= last)
                {
                    continue;
                }
                max = Math.Max(max, id);
                Action<XElement> h = onEvent;
                if (h != null)
                {
                    h(e);
                }
            }
            m_lastId = max;
        }
    }
}
