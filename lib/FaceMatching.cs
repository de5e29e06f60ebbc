using System;
using System.Collections.Generic;
using System.Linq;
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
            m_url = url;
        }

        /// <summary>POSTs the face image; the faces answered. Throws when the server fails.</summary>
        public List<FaceAlarmData> Search(byte[] face, int mode)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(m_url + "search?mode=" + mode);
            req.Method = "POST";
            req.ContentType = "application/octet-stream";
            req.Timeout = 10000;
            face = face ?? new byte[0];
            using (var s = req.GetRequestStream())
            {
                s.Write(face, 0, face.Length);
            }
            XDocument doc;
            using (WebResponse res = req.GetResponse())
            {
                doc = XDocument.Load(res.GetResponseStream());
            }
            return doc.Root.Elements("Face").Select(e => new FaceAlarmData
            {
                Name = (string)e.Attribute("Name") ?? "",
                Similarity = (int?)e.Attribute("Similarity") ?? 0,
                Time = (DateTime?)e.Attribute("Time") ?? DateTime.MinValue,
                matchingFaceUri = (string)e.Attribute("MatchingFaceUri") ?? "",
                registeredFaceUri = (string)e.Attribute("RegisteredFaceUri") ?? "",
            }).ToList();
        }
    }
}
