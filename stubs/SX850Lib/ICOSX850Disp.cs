// Stand-in for the MPU's COM library SX850Lib (the switcher/recorder device is not rebuilt).
using System;

namespace SX850Lib
{
    public delegate void CameraChangeHandler(short unitId, int cameraId);
    public delegate void AlarmOccurHandler(int AlarmID, int AlarmSrcID, int SrcType, int SrcDevType, int CameraID);

    public interface ICOSX850Disp
    {
        string IPLocalAddress { get; set; }
        string IPRemoteAddress { get; set; }
        void LogOn(int userId, int password);
        void AlarmStatusRequest(ref Array status);
        void MonitorSelect(short mode, short monitorId);
        void CameraSelect(short mode, short unitId, int cameraId);
        void DVRSelect(short mode, short unitId, int dvrId);
        void CU950Setup(short port);
        void PlayGotoDate(short mode, int cameraId, DateTime time);
        event CameraChangeHandler CameraChange;
        event AlarmOccurHandler AlarmOccur;
    }

    public interface ICOSX850Disp3 : ICOSX850Disp
    {
        void AlarmControl(short control);
    }
}
