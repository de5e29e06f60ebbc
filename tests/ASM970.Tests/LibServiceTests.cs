/*
 * xUnit tests that run library classes against real resources: the operation-log folder, a local
 * XML file polled by the live event client, a PostgreSQL database named by ASM970_DB or by a local
 * default, and a StubServer standing in for the face service. The database test expects its rows
 * to be in the database already, and the face test registers an image and searches for it again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ASM970.Lib.Common;
using ASM970.Lib.EventAPI.Client.Live;
using ASM970.Lib.Logic.FaceMatching;
using ASM970.Lib.OperationLog;
using ClsPostgreSQLAcc;
using Xunit;

namespace ASM970.Tests
{
    public class clsCtrlOpeLogTests
    {
        [Fact]
        public void MonitorSelectWritesOneCsvLineAndNdParameterQuotesTheLogin()
        {
            // Init's five values come back in the written line and in the quoted parameter, in the
            // order given.
            clsCtrlOpeLog.Init("7", "Operator 7", "2", "Controller 2", "3");
            clsCtrlOpeLog.MonSep.MonPanel.Write(clsCtrlOpeLog.MonSep.MonPanel.OpeType.OutMonitorSelect, false, 4);

            // The last line of today's file is taken as the one just written, so nothing else may
            // write to that file in between.
            string file = Path.Combine(clsCtrlOpeLog.GetOpeLogFolderPath(), "OPE_" + DateTime.Now.ToString("yyyyMMdd") + ".csv");
            string[] f = File.ReadAllLines(file).Last().Split(',');
            // The quoted slashes keep the date independent of culture, which matches the invariant
            // parse of op-log lines in UCSPanel.ReadOpeLog.
            Assert.Equal(DateTime.Now.ToString("yyyy'/'MM'/'dd"), f[0]);
            // After the date and time come the five Init values, the panel and operation names,
            // false written as 0, and finally the argument 4.
            Assert.Equal(new[] { "7", "Operator 7", "2", "Controller 2", "3", "MonPanel", "OutMonitorSelect", "0", "4" }, f.Skip(2));
            Assert.Equal("\"7:::Operator 7:::2:::Controller 2:::3\"", clsCtrlOpeLog.GetNDConvProcParam());
        }

        [Fact]
        public void OpeLogFilesOfARangeUpToTheLastDayAreTheDaysWithin()
        {
            string folder = clsCtrlOpeLog.GetOpeLogFolderPath();
            Directory.CreateDirectory(folder);
            foreach (string day in new[] { "20200101", "20200103", "20200102", "OTHER" })
            {
                File.WriteAllText(Path.Combine(folder, "OPE_" + day + ".csv"), "");
            }
            // The start is midday of the second day, yet that day's file is expected, so files are
            // chosen by whole day. The result is expected in ascending day order although the
            // files were written out of order, and Take(2) allows for later files already in the
            // real folder.
            var files = clsCtrlOpeLog.GetOpeLogFiles(new DateTime(2020, 1, 2, 12, 0, 0), DateTime.MaxValue).Select(Path.GetFileName).ToList();
            Assert.Equal(new[] { "OPE_20200102.csv", "OPE_20200103.csv" }, files.Take(2));
            Assert.DoesNotContain("OPE_20200101.csv", files);
            Assert.DoesNotContain("OPE_OTHER.csv", files);
        }
    }

    public class ClsLiveEventClientTests
    {
        [Fact]
        public void RaisesEachNewIdOnceAndOldOnesNever()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<R><E Id=\"1\"/><E Id=\"2\"/></R>");
            var ids = new List<string>();
            var client = new ClsLiveEventClient(new Uri(file).AbsoluteUri, 1);
            client.onEvent += e => { lock (ids) ids.Add((string)e.Attribute("Id")); };
            client.Start();
            // Waits at most 10 s (100 × 100 ms) for the first two ids.
            for (int i = 0; i < 100 && ids.Count < 2; i++)
            {
                Thread.Sleep(100);
            }
            // The rewrite keeps 1 and 2 and puts the new 3 between them; the expected list has 3
            // raised once after them and the old ids not raised again.
            File.WriteAllText(file, "<R><E Id=\"1\"/><E Id=\"3\"/><E Id=\"2\"/></R>");
            Thread.Sleep(2500);
            client.Stop();
            File.Delete(file);
            Assert.Equal(new[] { "1", "2", "3" }, ids);
        }
    }

    public class PostgreSQLAccTests
    {
        /// <summary>
        /// ASM970_DB replaces the connection string when it is set.
        /// </summary>
        static readonly string Db = Environment.GetEnvironmentVariable("ASM970_DB")
            ?? "Host=127.0.0.1;Port=5432;Username=asm970;Password=asm970;Database=dvr";
        static readonly DateTime From = new DateTime(2026, 12, 1, 10, 0, 0), To = From.AddHours(2);

        static Tuple<int, ArrayList, int, string> Fetch(PostgreSQLAcc acc, bool alarms, int camId)
        {
            var done = new TaskCompletionSource<Tuple<int, ArrayList, int, string>>();
            // TrySetResult is used because each handler stays subscribed on the shared acc and is
            // raised again by later fetches, after its own source has already completed.
            DataReturnHandler h = (result, ret, mode, host) => done.TrySetResult(Tuple.Create(result, ret, mode, host));
            if (alarms)
            {
                acc.onAlmDataReturn += h;
                acc.GetAlarmData(camId, From, To, 1);
            }
            else
            {
                acc.onRecordDataReturn += h;
                acc.GetRecordData(camId, From, To, 1);
            }
            // Fails if no result arrives within 30 s.
            Assert.True(done.Task.Wait(30000));
            return done.Task.Result;
        }

        [Fact]
        public void ReturnsTheRowsOfOneCameraWithinTheRange()
        {
            var acc = new PostgreSQLAcc(Db);
            var a = Fetch(acc, true, 100001);
            // Item1 is the row count here: 1 for camera 100001 and 2 when camera 0 asks for all
            // cameras; Item3 gives back the mode 1 that was passed.
            Assert.Equal(1, a.Item1);
            var alarm = (AlarmSt)a.Item2[0];
            Assert.Equal(new[] { 2, 100001 }, new[] { alarm.AlarmID, alarm.CameraID });
            Assert.Equal(new DateTime(2026, 12, 1, 10, 5, 0), alarm.Time);
            Assert.Equal(1, a.Item3);
            // The host reported must be the one in the connection string.
            Assert.Contains("Host=" + a.Item4, Db);

            var r = Fetch(acc, false, 100001);
            Assert.Equal(1, r.Item1);
            // A recording that starts two hours before From is still returned, so a recording that
            // overlaps the range counts.
            Assert.Equal(new DateTime(2026, 12, 1, 8, 0, 0), ((RecordSt)r.Item2[0]).Start);

            Assert.Equal(2, Fetch(acc, true, 0).Item1);
        }

        [Fact]
        public void ReportsMinusOneWhenTheDatabaseCannotBeReached()
        {
            var acc = new PostgreSQLAcc("Host=127.0.0.1;Port=1;Username=x;Password=x;Database=x");
            // A port where nothing listens gives -1 in Item1 rather than an exception.
            Assert.Equal(-1, Fetch(acc, false, 0).Item1);
        }
    }

    public class ClsFaceServerTests
    {
        [Fact]
        public void RegisteredFaceIsAnsweredFirstForItsOwnImage()
        {
            using (var server = new StubServer())
            {
                var face = new ClsFaceServer("http://" + server.Address + "/face/");
                byte[] image = Enumerable.Range(0, 500).Select(i => (byte)(i * 7)).ToArray();
                face.Register(image, "Ichiro Tanaka");
                var faces = face.Search(image, 5);
                Assert.Equal(4, faces.Count);
                // The exact image is expected first with a score of 100, the rest in descending
                // similarity, with a time from the last minute, and with equal registered and
                // matching URIs for the exact hit.
                Assert.Equal("Ichiro Tanaka", faces[0].Name);
                Assert.Equal(100, faces[0].Similarity);
                Assert.True(faces[1].Similarity >= faces[3].Similarity && faces[0].Time > DateTime.Now.AddMinutes(-1));
                Assert.Equal(faces[0].registeredFaceUri, faces[0].matchingFaceUri);
            }
        }
    }
}
