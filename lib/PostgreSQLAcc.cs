/*
 * Runs parameterised alarm and recording queries against a PostgreSQL database on thread-pool
 * threads and hands the rows back through events. GetAlarmData and GetRecordData only supply their
 * SQL, a row mapper and the event to raise. Query does the connect, read and callback, passing a
 * row count or -1, the rows, the caller's mode unchanged and the database host. Handlers run on
 * the worker thread, not the caller's.
 */
using System;
using System.Collections;
using System.Threading;
using ASM970.Lib.Common;
using Npgsql;

namespace ClsPostgreSQLAcc
{
    public delegate void DataReturnHandler(int result, ArrayList ret, int mode, string host);

    public class RecordSt
    {
        public int CameraID;
        public DateTime Start, End;
    }

    /// <summary>Alarms and recordings of the recorder database, fetched on a worker thread.</summary>
    public class PostgreSQLAcc
    {
        // The recorder database; set once the server settings are known.
        public string ConnectionString;

        public event DataReturnHandler onAlmDataReturn;
        public event DataReturnHandler onRecordDataReturn;

        public PostgreSQLAcc(string connection)
        {
            ConnectionString = connection;
        }

        /// <summary>Alarms of the camera (0 = every camera) between from and to.</summary>
        public void GetAlarmData(int camId, DateTime from, DateTime to, int mode)
        {
            // BETWEEN includes both ends, and camera 0 matches every row through the @cam = 0
            // test.
            Query("SELECT alarm_id, alarm_src_id, src_type, src_dev_type, cam_id, alarm_time FROM alarm" +
                  " WHERE alarm_time BETWEEN @from AND @to AND (@cam = 0 OR cam_id = @cam) ORDER BY alarm_time",
                camId, from, to, mode, () => onAlmDataReturn,
                r => new AlarmSt { AlarmID = r.GetInt32(0), AlarmSrcID = r.GetInt32(1), srcType = r.GetInt32(2),
                                   srcDevType = r.GetInt32(3), CameraID = r.GetInt32(4), Time = r.GetDateTime(5) });
        }

        /// <summary>Recordings of the camera (0 = every camera) overlapping from..to.</summary>
        public void GetRecordData(int camId, DateTime from, DateTime to, int mode)
        {
            // This is an overlap test: a recording from 10:00 to 10:30 is returned for a range of
            // 10:20 to 11:00, because it starts before the range ends and ends after it starts.
            Query("SELECT cam_id, start_time, end_time FROM record" +
                  " WHERE start_time <= @to AND end_time >= @from AND (@cam = 0 OR cam_id = @cam) ORDER BY start_time",
                camId, from, to, mode, () => onRecordDataReturn,
                r => new RecordSt { CameraID = r.GetInt32(0), Start = r.GetDateTime(1), End = r.GetDateTime(2) });
        }

        private void Query(string sql, int camId, DateTime from, DateTime to, int mode,
                           Func<DataReturnHandler> handler, Func<NpgsqlDataReader, object> row)
        {
            // The call returns at once, and results arrive only through the event.
            ThreadPool.QueueUserWorkItem(_ =>
            {
                ArrayList ret = new ArrayList();
                int result;
                string host = "";
                try
                {
                    // The host is read before connecting, so a later failure still reports it; a
                    // connection string that does not parse leaves it empty.
                    host = new NpgsqlConnectionStringBuilder(ConnectionString).Host;
                    using (NpgsqlConnection con = new NpgsqlConnection(ConnectionString))
                    using (NpgsqlCommand cmd = new NpgsqlCommand(sql, con))
                    {
                        cmd.Parameters.AddWithValue("cam", camId);
                        cmd.Parameters.AddWithValue("from", from);
                        cmd.Parameters.AddWithValue("to", to);
                        con.Open();
                        using (NpgsqlDataReader r = cmd.ExecuteReader())
                        {
                            while (r.Read())
                            {
                                ret.Add(row(r));
                            }
                        }
                    }
                    // Success reports the row count, 0 when there are no rows; any failure clears
                    // partial rows and reports -1.
                    result = ret.Count;
                }
                catch (Exception)
                {
                    ret.Clear();
                    result = -1;
                }
                // The event is read only after the query, so a subscriber added meanwhile is still
                // called; with no subscriber the result is dropped.
                DataReturnHandler h = handler();
                if (h != null)
                {
                    h(result, ret, mode, host);
                }
            });
        }
    }
}
