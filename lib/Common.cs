/*
 * Shared enums and plain data holders for log levels, server state, view modes, alarm and playback
 * records, plus one helper that turns day and time format codes into a date-time format pattern.
 */
using System;

namespace ASM970.Lib.WriteLog
{
    public enum LogLevel { ERROR, DEBUG, VERBOSE }
}

namespace ASM970.Lib.Common
{
    public enum ServerSts { NoFm, Error }
    public enum DOWNLOAD { NOTOCCER, OCCER }
    public enum ERR : sbyte { OK = 0, NG = -1 }
    public enum VIEWMODE { CONTROLLER, CONTROLLER_PLAYBACK, CONTROLLER_MAP, PLAYBACK, SEARCH_MAP, CONTROLLER_SEARCH_MAP, PARTS }

    /// <summary>再生するカメラと時刻</summary>
    public class SelectPlayData
    {
        public int camID;
        public DateTime playTime;
        public int SelectMode;
    }

    /// <summary>アラーム一件</summary>
    public class AlarmSt
    {
        public int AlarmID, AlarmSrcID, srcType, srcDevType, CameraID;
        public DateTime Time;
    }

    /// <summary>システム設定 (SOFTWARE\Lorvolin\ASM970\System)</summary>
    public class ASM970SysData
    {
        public int Monitor, Language, DayFormat, TimeFormat, Download, FtpInterval;

        /// <summary>
        /// Day format 1 gives month first, 2 gives day first and any other value year first; time
        /// format 1 adds a 12-hour clock with AM/PM, anything else a 24-hour clock. Example: (2, 0)
        /// gives "dd/MM/yyyy HH:mm:ss".
        /// </summary>
        public static string DatePattern(int dayFormat, int timeFormat)
        {
            string day = dayFormat == 1 ? "MM/dd/yyyy" : dayFormat == 2 ? "dd/MM/yyyy" : "yyyy/MM/dd";
            return day + (timeFormat == 1 ? " hh:mm:ss tt" : " HH:mm:ss");
        }
    }
}

namespace ASM970.Lib.Common.SX850
{
    public enum M_OPE_ALARMKND { OPE_ALM_DTKIND_CMR = 1, OPE_ALM_DTKIND_IO = 3, OPE_ALM_DTKIND_EXT = 4, OPE_ALM_DEVKND_CAM = 1 }
}
