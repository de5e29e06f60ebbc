/*
 * Talks to a face-matching HTTP server. Search and Register both POST raw image bytes through the
 * shared Post helper to a path under the base URL. Search then turns the Face elements of the XML
 * reply into FaceAlarmData records, while FaceCameraData only carries a camera list id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml.Linq;

namespace ASM970.Lib.Logic.FaceMatching
{
    public class FaceAlarmData
    {
        public string matchingFaceUri, registeredFaceUri, Name;
        public int Similarity;
        public DateTime Time;
    }

    public class FaceCameraData
    {
        public long CamListId;
    }

    public class ClsFaceServer
    {
        private readonly string m_url;

        public ClsFaceServer(string url)
        {
            // Paths are joined to this URL by plain concatenation, so the URL must end with a
            // separator such as a slash for "search?..." to land under it.
            m_url = url;
        }

        /// <summary>POSTs the face image; the faces answered. Throws when the server fails.</summary>
        public List<FaceAlarmData> Search(byte[] face, int mode)
        {
            XDocument doc;
            using (WebResponse res = Post("search?mode=" + mode, face))
            {
                doc = XDocument.Load(res.GetResponseStream());
            }
            List<FaceAlarmData> ret = new List<FaceAlarmData>();
            foreach (XElement e in doc.Root.Elements("Face"))
            {
                FaceAlarmData d = new FaceAlarmData();
                d.Name = (string)e.Attribute("Name") ?? "";
                // Missing attributes fall back to "", 0 or DateTime.MinValue, but an attribute
                // that is present and cannot be parsed throws a FormatException out of Search.
                d.Similarity = (int?)e.Attribute("Similarity") ?? 0;
                d.Time = (DateTime?)e.Attribute("Time") ?? DateTime.MinValue;
                d.matchingFaceUri = (string)e.Attribute("MatchingFaceUri") ?? "";
                d.registeredFaceUri = (string)e.Attribute("RegisteredFaceUri") ?? "";
                ret.Add(d);
            }
            return ret;
        }

        /// <summary>POSTs the face image to be registered under the name. Throws when the server fails.</summary>
        public void Register(byte[] face, string name)
        {
            // The response is disposed at once because only success matters; a non-success HTTP
            // status surfaces as a WebException from GetResponse.
            using (Post("register?name=" + Uri.EscapeDataString(name ?? ""), face))
            {
            }
        }

        private WebResponse Post(string path, byte[] body)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(m_url + path);
            req.Method = "POST";
            req.ContentType = "application/octet-stream";
            req.Timeout = 10000;
            body = body ?? new byte[0];
            using (Stream s = req.GetRequestStream())
            {
                s.Write(body, 0, body.Length);
            }
            return req.GetResponse();
        }
    }
}
