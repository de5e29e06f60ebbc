/*
 * Routes camera-switch and playback requests from the fire alarm viewer and the face matching view
 * to the main window's camera control, and opens, closes and sets up both views. Handlers that may
 * run off the UI thread check Dispatcher access and, when needed, run the real work through a
 * synchronous Dispatcher.Invoke. Playback requests first store the camera and a start time in
 * lSelPly. They then either switch the camera through m_mpu or, when that camera is already shown,
 * jump straight to the time with playGotoDate. Face matching setup wires events, applies culture
 * and registry settings, then closes the view until it is shown; when the face view is embedded
 * rather than in its own window, it and the fire alarm viewer replace each other. A byte image can
 * also be turned into a BitmapImage and passed to registration, face search or KnowWho views,
 * chosen by an operation number.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Diagnostics;
using SX850Lib;
using ASM970.Lib.XML;
using ASM970.Lib.RegistryAccess;
using ASM970.Lib.WriteLog;
using ASM970.Lib.Common;
using ASM970.Lib.SoundControl;
using ASM970.Lib.Logic.Common;
using ASM970.Lib.Logic.FaceMatching;
using ASM970.Lib.OperationLog;
using ASM970.control.GUI.WriteLog;
using ASM970.control.GUI.MWFRPanel;
using ASM970.control.GUI.FRPanel;
using ASM970.control.GUI.FMPanel.FaceMatching;
using ASM970.control.GUI.FMPanel.FaceMatching.UserControls;
using ASM970.control.GUI.IPanel;
using ASM970.control.GUI.RPanel;
using System.Windows.Forms;
using ASM970.Lib.AlarmSetting;
using ClsPostgreSQLAcc;
using System.Windows.Threading;
using ASM970.Lib.Common.SX850;
using ASM970.Lib.EventAPI.Client.Live;








namespace ASM970.control.GUI.MainWindow
{
    /// <summary>
    /// Window1.xaml の相互作用ロジック
    /// </summary>
    public partial class Window1 : Window
    {
        #region 火災アラームイベント
        //-------------------------------------------------------------------
        /// <summary>
        /// 火災アラームビューアからのカメラ切り替えイベント
        /// </summary>
        /// <param name="sender">送信側クラス</param>
        /// <param name="e"></param>
        void falm_VideoControl(object sender, control.GUI.FRPanel.VideoControlEventArgs e)
        {
            // The event can be raised on a thread other than the window's, so the check decides
            // whether FR_VideoControl may be called directly or must be marshalled to the UI
            // thread.
            bool isAccess = this.Dispatcher.CheckAccess();

            if (isAccess == true)
            {
                FR_VideoControl(sender, e);
            }
            else
            {
                Action doAction = () => FR_VideoControl(sender, e);
                // Dispatcher.Invoke is synchronous, so the raising thread waits at Render priority
                // until FR_VideoControl has finished on the UI thread.
                this.Dispatcher.Invoke(DispatcherPriority.Render, doAction);
                doAction = null;
            }
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// 火災アラームビューアからのカメラ切り替えイベント
        /// </summary>
        /// <param name="sender">送信側クラス</param>
        /// <param name="e"></param>
        private void FR_VideoControl(object sender, control.GUI.FRPanel.VideoControlEventArgs e)
        {
            // Only LIVE and PLAYBACK are handled: LIVE switches the camera, PLAYBACK switches to
            // it and seeks to the alarm time.
            switch ( e.control )
            {
                case eVideoControls.LIVE:      // CAMERA SELECT
                    this.FR_CameraSelect(sender, e);
                    break;
                case eVideoControls.PLAYBACK:       // PLAYBACK
                    this.FR_CameraPlayback(sender, e);
                    break;
                default:
                    // Any other control value is ignored without logging.
                    return;
            }
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// 火災アラーム再生イベント
        /// </summary>
        /// <param name="sender">送信側クラス</param>
        /// <param name="e"></param>
        private void FR_CameraPlayback(object sender, control.GUI.FRPanel.VideoControlEventArgs e)
        {
            OutputLog.OutputLog("[EVENT]FR_CameraPlayback", LogLevel.DEBUG);
            Int32 camId = 0;
            Int32 unitId = 0;
            // A camera id that is not an integer ends the request before anything else happens,
            // including the alarm control call below.
            if (Int32.TryParse(e.cameraId, out camId) == false)
            {
                return;
            }

            // When an alarm is selected in the alarm panel, AlarmControl(4) is sent first; this
            // runs before the error-state check, so it is sent even when playback is then refused.
            if (Rpanel.selectedAlmID() != 0)
            {
                ((SX850Lib.ICOSX850Disp3)m_mpu).AlarmControl(4);
            }

            // In the error state nothing below runs, so lSelPly and m_DVRSelectFor keep their
            // previous values.
            if (flgErrorState == true)
            {
                return;
            }

            // In global mode the whole number is the camera id and the unit is 0. Otherwise the id
            // packs unit and camera as unit * 100000 + camera: for 300012, lSelPly.camID is 12 and
            // unitId is 3.
            if (m_XMLs.isGlobal == true)
            {
                lSelPly.camID = camId;
                unitId = 0;
            }
            else
            {
                lSelPly.camID = camId % 100000;
                unitId = camId / 100000;
            }

            ClsRegAccess regAccess = new ClsRegAccess();
            // PlaybackPreTime is read on every request, so a change in the registry takes effect
            // at the next playback without a restart.
            int preSec = regAccess.getRegData(
                "SOFTWARE\\Lorvolin\\ASM970\\Alarm",
                "PlaybackPreTime", 5, 0, 30);
            try
            {
                // Playback starts preSec seconds before the alarm: with startDate 10:00:00 and
                // preSec 5, playTime becomes 09:59:55.
                lSelPly.playTime = e.startDate.AddSeconds(-preSec);
            }
            catch (Exception er)
            {
                // AddSeconds throws ArgumentOutOfRangeException when the result falls outside the
                // DateTime range, for example when startDate is near DateTime.MinValue; playback
                // then starts at the alarm time itself.
                Trace.WriteLine(
                    "ASM970.control.GUI.MainWindow.Window1.FR_CameraPlayback [" + er.ToString() + "]");
                lSelPly.playTime = e.startDate;
            }
            // SelectMode and dst_Select are set before the branch below, so both the camera-switch
            // path and the direct seek see the same playback settings.
            lSelPly.SelectMode = 1;

            dst_Select = 0;

            // The full id is zero-padded to seven digits before comparing it with the camera
            // number the panel shows: 300012 compares as "0300012", so in unit mode the unit is
            // part of the match.
            if (camId.ToString("D7") != m_Ipanel.getCameraNumberText)
            {
                // m_DVRSelectFor is set to 2 only when the camera must be switched first; when the
                // camera already matches, playback starts at once through playGotoDate.
                m_DVRSelectFor = 2;
                if (m_XMLs.isGlobal == true)
                {
                    m_mpu.CameraSelect(0, 0, camId);
                    OutputLog.OutputLog("[MPU-CALL]CameraSelect UnitID[00] CameraID [" + camId.ToString("D5") + "]", LogLevel.DEBUG);
                }
                else
                {
                    // The unit number fits in a short: even Int32.MaxValue / 100000 gives 21474,
                    // below Int16.MaxValue.
                    m_mpu.CameraSelect(0, (short)unitId, camId % 100000);
                    OutputLog.OutputLog("[MPU-CALL]CameraSelect UnitID[" + S_UnitID.ToString("D2") + "] CameraID [" + (camId % 100000).ToString("D5") + "]", LogLevel.DEBUG);
                }
            }
            else
            {
                // The same camera is already on screen, so no CameraSelect is sent and the stored
                // lSelPly time is used directly.
                playGotoDate();
            }

        }

        //-------------------------------------------------------------------
        /// <summary>
        /// 火災アラームカメラ切り替え
        /// </summary>
        /// <param name="sender">送信側クラス</param>
        /// <param name="e"></param>
        private void FR_CameraSelect(object sender, control.GUI.FRPanel.VideoControlEventArgs e)
        {
            Int32 camId = 0;

            // The error state is checked before parsing here, and unlike playback no alarm control
            // command is sent.
            if (flgErrorState == true) return;
            if (Int32.TryParse(e.cameraId, out camId) == false)
            {
                return;
            }
            
            // カメラ単体の場合はカメラ番号取得
            if (true != m_XMLs.isGlobal)
            {
                // The same unit * 100000 + camera packing as playback: 1500007 selects camera 7 on
                // unit 15.
                Int32 nowCameraID = camId % 100000;
                Int16 nowUnitID = (Int16)(camId / 100000);

                m_mpu.CameraSelect(0, nowUnitID, nowCameraID);
                OutputLog.OutputLog("[EVENT]FR_CameraSelect, [UnitID:" + nowUnitID.ToString() + "][CameraID:" + nowCameraID.ToString() + "]", LogLevel.DEBUG);
                // After the switch, the map is aligned with the selected camera when map linking
                // is on.
                MapSelectByCamID(nowUnitID, nowCameraID);
            }
            else
            {
                Int32 nowCameraID = camId;
                m_mpu.CameraSelect(0, 0, nowCameraID);
                OutputLog.OutputLog("[CALL]CameraSelect, [UnitID:0][CameraID:" + nowCameraID.ToString("D7") + "]", LogLevel.DEBUG);
                // In global mode the unparsed full id goes to both CameraSelect and the map, with
                // unit 0.
                MapSelectByCamID(0, nowCameraID);
            }

        }

        //----------------------------------------------------------
        /// <summary>
        /// 顔選択モード　
        /// カメラ番号からカメラリンク表示情報を更新する
        /// </summary>
        /// <param name="unitId">UnitID(0:Global,1〜:Whitch)</param>
        /// <param name="camera_id">カメラ番号</param>
        private void MapSelectByCamID(int unitId, int camera_id)
        {
            // チェックボックスで切り替わる
            if (isCamMapLink == true)
            {
                //カメラ位置を表示内容の先頭に変更する
                Mpanel.MapViewChgFromCamID(camera_id);

                //表示中のマップの「カメラ」のみが選択状態になる
                List<AlarmSt> lstAlmSt = Rpanel.searchAlm();

                // Only runs when the map-link checkbox state isCamMapLink is true; every alarm
                // returned by Rpanel.searchAlm is then set to state 1 on the map.
                foreach (AlarmSt dat in lstAlmSt)
                {
                    int sta = 1;            // 1=選択

                    //カメラと入出力アラームは同じ扱い
                    //1カメラ、3IO、以外の場合でも機器種類が IP-Camera、Mini-Camera、Fusionは、カメラ扱い
                    if (dat.srcType == (int)M_OPE_ALARMKND.OPE_ALM_DTKIND_CMR ||
                        dat.srcType == (int)M_OPE_ALARMKND.OPE_ALM_DTKIND_IO)  //カメラ or 入出力
                    {
                        // Camera and input/output alarms are marked through opeIconStaChgIO, keyed
                        // by the alarm's own AlarmID.
                        Mpanel.opeIconStaChgIO(dat.AlarmID, sta);
                    }
                    else
                    {
                        // Other alarm types are marked only when their source device is a camera
                        // and the source type is not EXT; they use opeIconStChg keyed by
                        // AlarmSrcID, and all other alarms are left unchanged.
                        if (dat.srcDevType == (int)M_OPE_ALARMKND.OPE_ALM_DEVKND_CAM && dat.srcType != (int)M_OPE_ALARMKND.OPE_ALM_DTKIND_EXT)   //カメラ装置 ＆ カメラ以外
                        {
                            Mpanel.opeIconStChg(dat.AlarmSrcID, sta);
                        }
                    }
                }
            }
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// 火災アラーム初期化処理
        /// </summary>
        private void FR_InitialSetup()
        {
            OutputLog.OutputLog("[CALL]FR_InitialSetup", LogLevel.DEBUG);
            // Setup needs the viewer object to exist already; when falm is null it only logs and
            // returns.
            if (falm == null)
            {
                OutputLog.OutputLog("[CALL]FR_InitialSetup: Error: fire alarm window is null", LogLevel.DEBUG);
                return;
            }

            // Culture and date/time formats are applied before the XML data is loaded, so
            // SetupDataFromXML runs with the chosen language and formats.
            falm.SetCulture(m_ASM970SysData.Language);
            falm.SetDayFormat(m_ASM970SysData.DayFormat, m_ASM970SysData.TimeFormat);
            falm.XML_INFO = m_XMLs;
            falm.SetupDataFromXML();
            falm.setDivTime(m_ASM970SysData.Download);
            falm.setDownload(m_XMLs.Download);
            falm.setForceLogout(false);
            // The viewer is closed at the end of setup, so it stays hidden until FR_Show is
            // called.
            falm.Close();
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// 火災アラーム取得開始処理
        /// </summary>
        private void FR_StartClient()
        {
            if (falm != null)
            {
                // The client starts only when fire alarm control is enabled in the XML settings;
                // otherwise this call does nothing.
                if (m_XMLs.IsFireAlarmControl == true)
                {
                    OutputLog.OutputLog("[CALL]FR_StartClient", LogLevel.DEBUG);
                    falm.StartClient();
                }
            }
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// 火災アラーム停止処理と隠蔽処理
        /// </summary>
        private void FR_StopAndHide()
        {
            if (falm != null)
            {
                OutputLog.OutputLog("[CALL]FR_StopAndHide", LogLevel.DEBUG);

                // The client is stopped before the viewer closes; FM_Show and the other face views
                // call this when the face view is embedded.
                falm.StopClient();
                falm.Close();
            }
        }
        //-------------------------------------------------------------------
        /// <summary>
        /// 火災アラームビューイングを起動
        /// </summary>
        private void FR_Show()
        {
			OutputLog.OutputLog("[CALL]FR_Show", LogLevel.DEBUG);
            try
            {
                // In embedded mode only one of the two views is shown at a time, so the face view
                // is closed first; a separate face window is left open.
                if (m_blnFaceWindow != true && m_frmFm != null)
                {
                    m_frmFm.Close();
                }
                // The main window's state and width are passed to the viewer when it is shown.
                // Exceptions while showing are logged.
                falm.Show(this.WindowState == WindowState.Normal, (int)this.ActualWidth);
                // ShowCTMode(6) is called between Show and DisplayWindow(true), the same mode
                // value the face views use when they take the screen.
                this.ShowCTMode(6);
                falm.DisplayWindow(true);
            }
            catch (Exception e)
            {
                // Any exception while showing is logged at error level and the main window keeps
                // running.
                OutputLog.OutputLog("[ERROR]FR_Show " + e.Message, LogLevel.ERROR);
            }
        }
        #endregion

        #region 顔認証イベント

        //-------------------------------------------------------------------
        /// <summary>
        /// 顔認証イベントのハンドラ、ユーザコントロールへ渡すユーザデータ固有情報はここで生成する
        /// </summary>
        private void FM_SetupEvent()
        {
            OutputLog.OutputLog("[CALL]FM_SetupEvent", LogLevel.DEBUG);
            // Handlers are attached to m_frmFm only when it exists. uc_FacePopupCtrl is used
            // without a check, so FM_InitialSetup creates it before calling here.
            if (m_frmFm == null)
            {
                OutputLog.OutputLog("[CALL]FM_SetupEvent: Error: face matching window is null", LogLevel.DEBUG);
                return;
            }

            // The face view and the popup both route camera requests to
            // FaseMatchingForm_VideoControl, so both reach FM_VideoControl by the same path.
            m_frmFm.VideoControl += new FMPanel.FaceMatching.Pages.VideoControlEventHandler(FaseMatchingForm_VideoControl);
            m_frmFm.FaceMatchingAlarmEvent += new EventHandler<control.GUI.FMPanel.FaceMatching.UCFaceMatchingBase.AlarmNoticeEventArgs>(m_frmFm_FaceMatchingAlarmEvent);

            uc_FacePopupCtrl.VideoControl += new FMPanel.FaceMatching.Pages.VideoControlEventHandler(FaseMatchingForm_VideoControl);
            uc_FacePopupCtrl.AlarmListButtonClick += new EventHandler<EventArgs>(uc_FacePopupCtrl_AlarmListButtonClick);

            // Message and operation log requests from the face view arrive with their data in the
            // sender argument, not in EventArgs.
            m_frmFm.onMsgDisplay += new EventHandler(m_frmFm_MsgDisplay);
            //メッセージログ出力イベント
            m_frmFm.onOpeLogWrite += new EventHandler(m_frmFm_onOpeLogWrite);
        }
        //-------------------------------------------------------------------
        /// <summary>
        /// 操作ログ出力要求イベントハンドラ
        /// </summary>
        /// <param name="type">別パネルからの操作ログ出力要求種別</param>
        /// <param name="message">別パネルからの操作ログ出力要求操作種別に対応した操作内容</param>
        void m_frmFm_onOpeLogWrite(object sender, EventArgs e)
        {
            try
            {
                // sender is an object array: element 0 is the operation type and element 1 is the
                // text. A wrong shape or type throws and is only traced.
                clsCtrlOpeLog.Face.FaceMon.OpeType type = (clsCtrlOpeLog.Face.FaceMon.OpeType) ((object[]) sender)[0];
                string message = (string) ((object[]) sender)[1];
                clsCtrlOpeLog.Face.FaceMon.Write(type, message);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("m_frmFm_MsgDisplay:" + ex.Message);
            }
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// メッセージログ出力要求
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void m_frmFm_MsgDisplay(object sender, EventArgs e)
        {
            try
            {
                // sender is the message string itself; a non-string sender throws
                // InvalidCastException, which is only traced.
                this.MsgPanel.MessageDisplay((string) sender);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("m_frmFm_MsgDisplay:" + ex.Message);
            }
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// 顔認証初期化時レジストリ読取関数
        /// 世代情報、ポップアップ情報は保持したまま再指定で使用する
        /// </summary>
        /// <param name="isSetup">世代情報保持フラグ</param>
        private void FM_SetRegData(bool isSetup)
        {
            OutputLog.OutputLog("[CALL]FM_SetRegData", LogLevel.DEBUG);
            try
            {
                ClsRegAccess Registry_Access = new ClsRegAccess();

                // The display flags are read as 0 or 1, and StartMonitor with the limits 0 to 4.
                Int32 autoDisp = Registry_Access.getRegData(
                    "SOFTWARE\\Lorvolin\\ASM970\\FaceMatching", "AutoDisp", 0, 0, 1);
                Int32 similDisp = Registry_Access.getRegData(
                    "SOFTWARE\\Lorvolin\\ASM970\\FaceMatching", "SimilarityDisp", 0, 0, 1);
                Int32 repDisp = Registry_Access.getRegData(
                    "SOFTWARE\\Lorvolin\\ASM970\\FaceMatching", "ReportDisp", 0, 0, 1);
                Int32 startMon = Registry_Access.getRegData(
                    "SOFTWARE\\Lorvolin\\ASM970\\FaceMatching", "StartMonitor", 0, 0, 4);

                // 表示状態の初期化
                if (isSetup != true)
                {
                    Int32 dispTop;
                    Int32 dispLeft;
                    Int32 dispWidth;
                    Int32 dispHeight;
                    Int32 dispMax;
                    // Window placement is restored only on first setup and only when GetDispData
                    // succeeds; its current values are the fallback for Top, Left and Maximize.
                    if(m_frmFm.GetDispData(out dispTop, out dispLeft, out dispWidth, out dispHeight, out dispMax) == true)
                    {
                        dispTop = Registry_Access.getRegDataPos(
                                "SOFTWARE\\Lorvolin\\ASM970\\FaceMatching\\Disp", "Top", dispTop);
                        dispLeft = Registry_Access.getRegDataPos(
                            "SOFTWARE\\Lorvolin\\ASM970\\FaceMatching\\Disp", "Left", dispLeft);
                        // Width and Height fall back to the view's minimum size, not its current
                        // size, when no value is stored.
                        dispWidth = Registry_Access.getRegDataPos(
                            "SOFTWARE\\Lorvolin\\ASM970\\FaceMatching\\Disp", "Width", m_frmFm.MinWidth);
                        dispHeight = Registry_Access.getRegDataPos(
                            "SOFTWARE\\Lorvolin\\ASM970\\FaceMatching\\Disp", "Height", m_frmFm.MinHeight);
                        dispMax = Registry_Access.getRegDataPos(
                            "SOFTWARE\\Lorvolin\\ASM970\\FaceMatching\\Disp", "Maximize", dispMax);
                        m_frmFm.SetDispData(dispTop, dispLeft, dispWidth, dispHeight, dispMax);
                    }
                    // Complete alarm deletion is set only on first setup; a later call with
                    // isSetup true keeps the value already set.
                    Int32 faceDel = Registry_Access.getRegData(
                        "SOFTWARE\\Lorvolin\\ASM970\\FaceMatching", "AlarmEliminatePerfectry", 1, 0, 1);
                    m_frmFm.IsAlarmDeletePerfectry = (faceDel == 1) ? true : false;

                }

                // These two flags are read on every call, whether or not setup is first.
                Int32 getLatALM = Registry_Access.getRegData(
                    "SOFTWARE\\Lorvolin\\ASM970\\FaceMatching", "GetLatestAlarm", 1, 0, 1);
                Int32 confDel = Registry_Access.getRegData(
                    "SOFTWARE\\Lorvolin\\ASM970\\FaceMatching", "ConfirmAlmDel", 1, 0, 1);

                // Each flag is true only for a stored 1; 0 gives false.
                m_frmFm.AlarmAutoChange = (autoDisp == 1) ? true : false;
                m_frmFm.SimilarityVisibled = (similDisp == 1) ? true : false;
                m_frmFm.ReportPageVisibled = (repDisp == 1) ? true : false;
                // StartPage takes the number read with the limits 0 to 4 as is, with no
                // conversion.
                m_frmFm.StartPage = startMon;
                m_frmFm.GetLatestAlarm = (getLatALM == 1) ? true : false;
                m_frmFm.ConfirmAlmDel = (confDel == 1) ? true : false;
            }
            catch
            {

            }
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// 顔認証データセットアップ：レジストリ値を取得し、顔認証モジュールへ設定値を渡す
        /// </summary>
        private void FM_SetStaticRegData()
        {
            OutputLog.OutputLog("[CALL]FM_SetRegData", LogLevel.DEBUG);
            try
            {
                ClsRegAccess Registry_Access = new ClsRegAccess();
                // Every face setting is collected under its registry value name and handed over in
                // one SetFaceData call. Dictionary.Add throws on a duplicate name, which the empty
                // catch would hide, so each name here must be unique.
                Dictionary<string, Int32> Data = new Dictionary<string, Int32>();
                string BaseKey = "SOFTWARE\\Lorvolin\\ASM970\\FaceMatching";

                string strRegistString = "DisplayFaceMaxNum";
                Data.Add(strRegistString, Registry_Access.getRegData(BaseKey, strRegistString, 100, 10, 1000));
                strRegistString = "FaceDetectMaxSize";
                Data.Add(strRegistString, Registry_Access.getRegData(BaseKey, strRegistString, 320, 10, 1000));
                strRegistString = "FaceExcessRegion";
                Data.Add(strRegistString, Registry_Access.getRegData(BaseKey, strRegistString, 50, 0, 100));
                strRegistString = "FaceImageEvaluation";
                Data.Add(strRegistString, Registry_Access.getRegData(BaseKey, strRegistString, 1, 0, 1));
                strRegistString = "EyeMove";
                Data.Add(strRegistString, Registry_Access.getRegData(BaseKey, strRegistString, 0, 0, 1));
                strRegistString = "EyesDistance";
                Data.Add(strRegistString, Registry_Access.getRegData(BaseKey, strRegistString, 40, 5, 100));
                strRegistString = "SearchStartTime";
                Data.Add(strRegistString, Registry_Access.getRegData(BaseKey, strRegistString, 60, 0, 10080));
                strRegistString = "SearchEndTime";
                Data.Add(strRegistString, Registry_Access.getRegData(BaseKey, strRegistString, 60, 0, 10080));
                strRegistString = "JpegRegist";
                Data.Add(strRegistString, Registry_Access.getRegData(BaseKey, strRegistString, 1, 0, 1));
                strRegistString = "JpegQuality";
                Data.Add(strRegistString, Registry_Access.getRegData(BaseKey, strRegistString, 100, 0, 100));
                strRegistString = "FaceServerLongRspTime";
                Data.Add(strRegistString, Registry_Access.getRegData(BaseKey, strRegistString, 600000, 1000, 1200000));
                strRegistString = "FaceServerRspTime";
                Data.Add(strRegistString, Registry_Access.getRegData(BaseKey, strRegistString, 30000, 1000, 1200000));
                strRegistString = "DispFaceColumnNum";
                Data.Add(strRegistString, Registry_Access.getRegData(BaseKey, strRegistString, 3, 2, 7));
                strRegistString = "RTAlarmFixCount";
                Data.Add(strRegistString, Registry_Access.getRegData(BaseKey, strRegistString, 3, 1, 5));
                strRegistString = "FaceFileSaveLoad";
                Data.Add(strRegistString, Registry_Access.getRegData(BaseKey, strRegistString, 0, 0, 1));
                strRegistString = "AlarmSensitivity";
                Data.Add(strRegistString, Registry_Access.getRegData(BaseKey, strRegistString, 104, 0, 250));
                strRegistString = "ThumbSize1";
                // The five thumbnail sizes are read with adjacent, non-overlapping limits: 72–89,
                // 90–119, 120–139, 140–179 and 180–320.
                Data.Add(strRegistString, Registry_Access.getRegData(BaseKey, strRegistString, 72, 72, 89));
                strRegistString = "ThumbSize2";
                Data.Add(strRegistString, Registry_Access.getRegData(BaseKey, strRegistString, 90, 90, 119));
                strRegistString = "ThumbSize3";
                Data.Add(strRegistString, Registry_Access.getRegData(BaseKey, strRegistString, 120, 120, 139));
                strRegistString = "ThumbSize4";
                Data.Add(strRegistString, Registry_Access.getRegData(BaseKey, strRegistString, 140, 140, 179));
                strRegistString = "ThumbSize5";
                Data.Add(strRegistString, Registry_Access.getRegData(BaseKey, strRegistString, 180, 180, 320));
                strRegistString = "ThumbSizePresentValue";
                // ThumbSizePresentValue is read with the limits 1 to 5, the same count as the five
                // thumbnail sizes above.
                Data.Add(strRegistString, Registry_Access.getRegData(BaseKey, strRegistString, 1, 1, 5));
                strRegistString = "RTAlarmListImgSize";
                Data.Add(strRegistString, Registry_Access.getRegData(BaseKey, strRegistString, 100, 100, 240));
                strRegistString = "MouseDisp";
                Data.Add(strRegistString, Registry_Access.getRegData(BaseKey, strRegistString, 0, 0, 1));
                strRegistString = "RTAlarmPartsFontSize";
                Data.Add(strRegistString, Registry_Access.getRegData(BaseKey, strRegistString, 12, 1, 100));
                strRegistString = "KnowWhoListFontSize";
                Data.Add(strRegistString, Registry_Access.getRegData(BaseKey, strRegistString, 15, 1, 100));
                strRegistString = "KnowWhoListImageSize";
                Data.Add(strRegistString, Registry_Access.getRegData(BaseKey, strRegistString, 150, 1, 1000));
                strRegistString = "KnowWhoListColumnNum";
                Data.Add(strRegistString, Registry_Access.getRegData(BaseKey, strRegistString, 2, 1, 5));
                strRegistString = "KnowWhoDtlFontSize";
                Data.Add(strRegistString, Registry_Access.getRegData(BaseKey, strRegistString, 15, 1, 100));
                strRegistString = "KnowWhoDtlImageSize";
                Data.Add(strRegistString, Registry_Access.getRegData(BaseKey, strRegistString, 300, 1, 1000));
                strRegistString = "KnowWhoHtmlWithCond";
                Data.Add(strRegistString, Registry_Access.getRegData(BaseKey, strRegistString, 0, 0, 1));
                strRegistString = "FaceResultSimDisp";
                Data.Add(strRegistString, Registry_Access.getRegData(BaseKey, strRegistString, 0, 0, 1));
                strRegistString = "SimSrhDefValue";
                Data.Add(strRegistString, Registry_Access.getRegData(BaseKey, strRegistString, 104, 0, 200));

                m_frmFm.SetFaceData(Data);
                Data.Clear();
            }
            catch
            {

            }
        }
        

        //-------------------------------------------------------------------
        /// <summary>
        /// 顔認証の初期化処理
        /// </summary>
        private void FM_InitialSetup()
        {
            try
            {
                OutputLog.OutputLog("[CALL]FM_InitialSetup", LogLevel.DEBUG);

                // With a separate face window, uc_Face is taken out of Grid_Parts and hosted in a
                // new FMWindow. Otherwise the embedded control itself serves as m_frmFm.
                if (m_blnFaceWindow == true)
                {
                    Grid_Parts.Children.Remove(uc_Face);
                    m_frmFm = new FMWindow(uc_Face);
                }
                else
                {
                    m_frmFm = uc_Face;
                }

                // The popup is created only when none exists; FM_StopAndHide sets it to null, so
                // the next setup builds a new one with the current alarm sound settings.
                if (uc_FacePopupCtrl == null)
                {
                    uc_FacePopupCtrl = new FacePopupWindow();
                    uc_FacePopupCtrl.UpdateAlarmSoundSetting(m_AlmSetData);
                }
                
                if(m_frmFm == null)
                {
                    OutputLog.OutputLog("[CALL]FM_InitialSetup: Error: face matching window is null", LogLevel.DEBUG);
                    return;
                }

                // Event wiring comes first, so the popup exists here and handlers are attached
                // before data loads. Culture and formats are applied before the static registry
                // values and XML data; the view is then closed.
                FM_SetupEvent();
                uc_FacePopupCtrl.SetCulture(m_ASM970SysData.Language);
                uc_FacePopupCtrl.SetDayFormat(m_ASM970SysData.DayFormat, m_ASM970SysData.TimeFormat);
                m_frmFm.SetCulture(m_ASM970SysData.Language);
                m_frmFm.SetDayFormat(m_ASM970SysData.DayFormat, m_ASM970SysData.TimeFormat);
                FM_SetStaticRegData();
                m_frmFm.XMLSververInfo = m_XMLs;
                m_frmFm.SetupDataFromXML();
                m_frmFm.Close();

                // FM_SetRegData runs after Close with false, so saved window placement and the
                // deletion setting are also applied.
                FM_SetRegData(false);
            }
            catch(Exception e)
            {
                OutputLog.OutputLog("[ERROR]FM_InitialSetup " + e.Message, LogLevel.DEBUG);
            }
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// 顔認証ビューイングを起動
        /// </summary>
        private void FM_Show()
        {
            OutputLog.OutputLog("[CALL]FM_Show", LogLevel.DEBUG);
            try
            {
                // When the face view is embedded, the fire alarm viewer is stopped and closed
                // before the face view takes its place.
                if (m_blnFaceWindow != true)
                {
                    FR_StopAndHide();
                }
                // The main window's normal state and actual width are passed to the view when it
                // opens.
                m_frmFm.Show(this.WindowState == WindowState.Normal, (int)this.ActualWidth);
                if (m_blnFaceWindow != true)
                {
                    this.ShowCTMode(6);
                }
            }
            catch (Exception e)
            {
                OutputLog.OutputLog("[ERROR]FM_Show " + e.Message, LogLevel.ERROR);
            }
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// 顔認証ビューイングを起動
        /// </summary>
        private void FM_ShowByAlarm()
        {
            OutputLog.OutputLog("[CALL]FM_ShowByAlarm", LogLevel.DEBUG);
            try
            {
                if (m_blnFaceWindow != true)
                {
                    FR_StopAndHide();
                }
                // Same steps as FM_Show, but the view is opened through its alarm-triggered show
                // method.
                m_frmFm.ShowByAlarm(this.WindowState == WindowState.Normal, (int)this.ActualWidth);
                if (m_blnFaceWindow != true)
                {
                    this.ShowCTMode(6);
                }
            }
            catch (Exception e)
            {
                OutputLog.OutputLog("[ERROR]FM_ShowByAlarm " + e.Message, LogLevel.ERROR);
            }
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// 顔認証ビューイングを停止、隠蔽状態にする
        /// </summary>
        private void FM_StopAndHide()
        {
            if (m_frmFm != null)
            {
                // opeSetDataFaceMatchingDisp runs while the face view still exists, before Dispose
                // and Close.
                opeSetDataFaceMatchingDisp();
                OutputLog.OutputLog("[CALL]FM_StopAndHide", LogLevel.DEBUG);
                m_frmFm.Dispose();
                m_frmFm.Close();

            }
            try
            {
                if (uc_FacePopupCtrl != null)
                {
                    uc_FacePopupCtrl.AllPopupClose();
                    uc_FacePopupCtrl.Close();
                    // Clearing the field makes FM_InitialSetup create a new popup; until then
                    // FM_SetupEvent cannot be used.
                    uc_FacePopupCtrl = null;
                }
            }
            catch
            {
                
            }
        }

        //----------------------------------------------
        /// <summary>
        /// 顔認証ビューイングを起動
        /// </summary>
        private void FM_ShowByAlarmListClick()
        {
            OutputLog.OutputLog("[CALL]FM_ShowByAlarmListClick", LogLevel.DEBUG);
            try
            {
                if (m_blnFaceWindow != true)
                {
                    FR_StopAndHide();
                }
                // Same steps as FM_Show, opened through the alarm-list show method; failures here
                // are swallowed without a log.
                m_frmFm.ShowByAlarmListClick(this.WindowState == WindowState.Normal, (int)this.ActualWidth);
                if (m_blnFaceWindow != true)
                {
                    this.ShowCTMode(6);
                }
            }
            catch
            {

            }
        }

        //---------------------
        /// <summary>
        /// 顔認証新規アラームデータリスト取得要求イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uc_FacePopupCtrl_AlarmListButtonClick(object sender, EventArgs e)
        {
            try
            {
                // The popup's button event may arrive off the UI thread, so the show is marshalled
                // with a synchronous Invoke when needed.
                bool isAccess = this.Dispatcher.CheckAccess();

                if (isAccess == true)
                {
                    // アクセスドッグ上で操作を行います。
                    FM_ShowByAlarmListClick();
                }
                else
                {
                    // アクセスドッグではありませんので、Invokeを使用して、アクセスドッグ上の操作を呼び出します。
                    Action doAction = () => FM_ShowByAlarmListClick();
                    this.Dispatcher.Invoke(DispatcherPriority.Render, doAction);
                    doAction = null;
                }
            }
            catch (Exception ex)
            {
                OutputLog.OutputLog("[ERROR]uc_FacePopupCtrl_AlarmListButtonClick " + ex.Message, LogLevel.DEBUG);
            }
        }

        //--------------------
        /// <summary>
        /// 顔認証アラームイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void m_frmFm_FaceMatchingAlarmEvent(object sender, control.GUI.FMPanel.FaceMatching.UCFaceMatchingBase.AlarmNoticeEventArgs e)
        {
            // With face matching control disabled in the XML settings, alarms produce neither a
            // popup nor an automatic switch to the face view.
            if (m_XMLs.IsFaceMatchingControl != true)
            {
                return;
            }
            // A popup is built only when both the matched face and the registered face URIs are
            // present; the auto-show check below runs either way.
            if (string.IsNullOrEmpty(e.AlarmData.matchingFaceUri) == false &&
                string.IsNullOrEmpty(e.AlarmData.registeredFaceUri) == false)
            {
                e.PopupInfo = new control.GUI.FMPanel.FaceMatching.UCFaceMatchingBase.PopupInfo();
                Int32 camId = Convert.ToInt32(e.CameraData.CamListId);
                // In unit mode only the camera part of the list id is used: for 500021 the check
                // uses camera 21. In global mode the whole id is used.
                if (m_XMLs.isGlobal != true)
                {
                    camId = Convert.ToInt32(e.CameraData.CamListId % 100000);
                }
                else
                {
                    camId = Convert.ToInt32(e.CameraData.CamListId);
                }
                // Playback is offered in the popup only when the alarm panel's check for this
                // camera returns true; live view is always offered.
                if (Rpanel.opeAlarmCamCheck(camId) == true)
                {
                    e.PopupInfo.IsPlay = true;
                }
                e.PopupInfo.IsLive = true;

                bool isAccess = this.Dispatcher.CheckAccess();

                if (isAccess == true)
                {
                    // アクセスドッグ上で操作を行います。
                    System.Windows.Interop.WindowInteropHelper helper = new WindowInteropHelper(this);
                    // The popup targets the bounds of the screen that holds the main window, found
                    // from its Win32 handle through Windows Forms.
                    uc_FacePopupCtrl.TargetScreen = System.Windows.Forms.Screen.FromHandle(helper.Handle).Bounds;

                    uc_FacePopupCtrl.Update(e);
                }
                else
                {
                    // アクセスドッグではありませんので、Invokeを使用して、アクセスドッグ上の操作を呼び出します。
                    Action doAction = () =>
                        {
                            System.Windows.Interop.WindowInteropHelper helper = new WindowInteropHelper(this);
                            uc_FacePopupCtrl.TargetScreen = System.Windows.Forms.Screen.FromHandle(helper.Handle).Bounds;

                            uc_FacePopupCtrl.Update(e);
                        };
                    // The popup update runs on the UI thread, and the raising thread waits until
                    // it has finished.
                    this.Dispatcher.Invoke(DispatcherPriority.Render, doAction);
                    doAction = null;
                }
            }
            // With automatic switching on, every face alarm that passes the control check opens
            // the face view, whether or not a popup was shown.
            if(m_frmFm.AlarmAutoChange == true)
            {
                bool isAccess = this.Dispatcher.CheckAccess();

                if (isAccess == true)
                {
                    // アクセスドッグ上で操作を行います。
                    FM_ShowByAlarm();
                }
                else
                {
                    // アクセスドッグではありませんので、Invokeを使用して、アクセスドッグ上の操作を呼び出します。
                    Action doAction = () => FM_ShowByAlarm();
                    this.Dispatcher.Invoke(DispatcherPriority.Render, doAction);
                    doAction = null;
                }
            }
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// 顔認証からのカメラ切り替え
        /// </summary>
        /// <param name="sender">送信側クラス</param>
        /// <param name="e">CAMERA ID</param>
        private void FaseMatchingForm_VideoControl(object sender, control.GUI.FMPanel.FaceMatching.Pages.clsVideoControlEventArgs e)
        {
            // Requests from the face view or the popup may come from another thread, so
            // FM_VideoControl is run on the UI thread.
            bool isAccess = this.Dispatcher.CheckAccess();

            if (isAccess == true)
            {
                // アクセスドッグ上で操作を行います。
                FM_VideoControl(sender, e);
            }
            else
            {
                // アクセスドッグではありませんので、Invokeを使用して、アクセスドッグ上の操作を呼び出します。
                Action doAction = () => FM_VideoControl(sender, e);
                this.Dispatcher.Invoke(DispatcherPriority.Render, doAction);
                doAction = null;
            }
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// 顔認証カメラ切り替え
        /// </summary>
        /// <param name="sender">送信側クラス</param>
        /// <param name="e">CAMERA ID</param>
        private void FM_VideoControl(object sender, control.GUI.FMPanel.FaceMatching.Pages.clsVideoControlEventArgs e)
        {
            // A playback request writes a RELAY_TO_PLAY operation log entry before playback
            // starts; a live request writes none.
            switch (e.ControlType)
            {                
                case control.GUI.FMPanel.FaceMatching.Pages.clsVideoControlEventArgs.ControlTypes.Playback:       // PLAYBACK
                    ASM970.Lib.OperationLog.clsCtrlOpeLog.Face.FaceMon.Write(ASM970.Lib.OperationLog.clsCtrlOpeLog.Face.FaceMon.OpeType.RELAY_TO_PLAY);
                    FM_CameraPlayback(sender, e);
                    break;
                case control.GUI.FMPanel.FaceMatching.Pages.clsVideoControlEventArgs.ControlTypes.LIVE:      // CAMERA SELECT
                    FM_CameraSelect(sender, e);
                    break;
                default:
                    return;
            }
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// 顔アラーム再生
        /// </summary>
        /// <param name="sender">送信側クラス</param>
        /// <param name="e"></param>
        private void FM_CameraPlayback(object sender, control.GUI.FMPanel.FaceMatching.Pages.clsVideoControlEventArgs e)
        {
            OutputLog.OutputLog("[CALL]FR_CameraPlayback", LogLevel.DEBUG);
            Int32 camId = 0;
            Int32 unitId = 0;
            // Same steps as FR_CameraPlayback, except that the start time comes from e.PlayTime
            // instead of an alarm start date.
            if(Int32.TryParse(e.CamId, out camId) == false)
            {
                return;
            }

            if(Rpanel.selectedAlmID() != 0)
            {
                ((SX850Lib.ICOSX850Disp3)m_mpu).AlarmControl(4);
            }

            if(flgErrorState == true)
            {
                return;
            }

            if (m_XMLs.isGlobal == true)
            {
                lSelPly.camID = camId;
                unitId = 0;
            }
            else
            {
                lSelPly.camID = camId % 100000;
                unitId = camId / 100000;
            }

            // This cast is outside the try below, so a failure here goes to the caller instead of
            // falling back to the alarm time.
            DateTime tm = (DateTime)e.PlayTime;

            ClsRegAccess regAccess = new ClsRegAccess();
            int preSec = regAccess.getRegData(
                "SOFTWARE\\Lorvolin\\ASM970\\Alarm",
                "PlaybackPreTime", 5, 0, 30);
            try
            {
                // The lead time from the registry is subtracted. If that throws, playback starts
                // at the alarm time itself.
                lSelPly.playTime = tm.AddSeconds(-preSec);
            }
            catch (Exception er)
            {
                Trace.WriteLine(
                    "ASM970.control.GUI.MainWindow.Window1.FM_CameraPlayback [" + er.ToString() + "]");
                lSelPly.playTime = tm;
            }
            lSelPly.SelectMode = 1;

            dst_Select = 0;

            // The seven-digit comparison keeps the unit in the match, so switching to the same
            // camera on another unit is still treated as a switch.
            if (camId.ToString("D7") != m_Ipanel.getCameraNumberText)
            {
                m_DVRSelectFor = 2;
                if (m_XMLs.isGlobal == true)
                {
                    m_mpu.CameraSelect(0, 0, camId);
                    OutputLog.OutputLog("[MPU-CALL]CameraSelect UnitID[00] CameraID [" + camId.ToString("D5") + "]", LogLevel.DEBUG);
                }
                else
                {
                    m_mpu.CameraSelect(0, (short)unitId, camId % 100000);
                    OutputLog.OutputLog("[MPU-CALL]CameraSelect UnitID[" + S_UnitID.ToString("D2") + "] CameraID [" + (camId % 100000).ToString("D5") + "]", LogLevel.DEBUG);
                }
            }
            else
            {
                playGotoDate();
            }
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// 顔認証カメラ切り替え
        /// </summary>
        /// <param name="sender">送信側クラス</param>
        /// <param name="e"></param>
        private void FM_CameraSelect(object sender, control.GUI.FMPanel.FaceMatching.Pages.clsVideoControlEventArgs e)
        {
            Int32 camId = 0;

            // Same order as FR_CameraSelect: error state first, then parsing, then the global or
            // unit split.
            if (flgErrorState == true) return;
            if (Int32.TryParse(e.CamId, out camId) == false)
            {
                return;
            }
            if (true != m_XMLs.isGlobal)
            {
                Int32 nowCameraID = camId % 100000;
                Int16 nowUnitID = (Int16)(camId / 100000);

                m_mpu.CameraSelect(0, nowUnitID, nowCameraID);
                OutputLog.OutputLog("[EVENT]FR_CameraSelect, [UnitID:" + nowUnitID.ToString() + "][CameraID:" + nowCameraID.ToString() + "]", LogLevel.DEBUG);
                MapSelectByCamID(nowUnitID, nowCameraID);
            }
            else
            {
                Int32 nowCameraID = camId;
                m_mpu.CameraSelect(0, 0, nowCameraID);
                OutputLog.OutputLog("[CALL]CameraSelect, [UnitID:0][CameraID:" + nowCameraID.ToString("D7") + "]", LogLevel.DEBUG);
                MapSelectByCamID(0, nowCameraID);
            }
        }
#endregion
        /// <summary>
        /// 顏imageを獲得する。
        /// </summary>
        /// <param name="imageSource">顏image</param>
        public bool UCRegistFaceImageCall(byte[] imageSource , int opeNo)
        {
            // The image is built before the switch, so an opeNo outside 1 to 7 still decodes the
            // bytes and then does nothing.
            BitmapImage image = new BitmapImage();
            // The stream is not disposed here and stays the image's StreamSource.
            MemoryStream memStream = new MemoryStream(imageSource);
            image.BeginInit();

            image.StreamSource = memStream;
            image.EndInit();

            switch (opeNo)
            {
                case 1:
                    // Only one registration window is kept for operation 1: any existing one is
                    // closed before a new one is made.
                    if (m_frmRfi != null)
                    {
                        m_frmRfi.Close();
                        m_frmRfi = null;
                    }
                    m_frmRfi = new UCRegistFaceImage();
                    m_frmRfi.screenClass = 0;
                    m_frmRfi.imgSrc = image;
                    m_frmRfi.initializeWindow();
                    m_frmRfi.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    m_frmRfi.Owner = this;
                    m_frmRfi.Show();
                    // Setting Topmost and clearing it again brings the new window to the front
                    // without keeping it above other windows.
                    m_frmRfi.Topmost = true;
                    m_frmRfi.Topmost = false;
                    break;
                case 2:
                    // While a face search is starting, the request is dropped and true is still
                    // returned.
                    if (m_frmFm.IsSearchTheadStarting)
                    {
                        return true;
                    }
                    // The face view is shown before the image is passed, so the search acts on a
                    // visible view; in embedded mode this also stops the fire alarm viewer.
                    FM_Show();
                    m_frmFm.ThisFaceTo1Click(null, new TimelineIconContextMenuEventArgs(null , image , ""));
                    break;
                case 3:
                    if (m_frmFm.IsSearchTheadStarting)
                    {
                        return true;
                    }
                    FM_Show();
                    m_frmFm.ThisFaceTo2Click(null, new TimelineIconContextMenuEventArgs(null, image, ""));
                    break;
                case 4:
                    // Operation 4 opens the face-select-list form with screenClass 3. It does not
                    // close an earlier window or toggle Topmost, and it replaces the m_frmRfi
                    // reference.
                    m_frmRfi = new UCRegistFaceImage();
                    m_frmRfi.screenClass = 3;
                    m_frmRfi.imgSrc = image;
                    m_frmRfi.bFaceSelectList = true;
                    m_frmRfi.initializeWindow();
                    m_frmRfi.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    m_frmRfi.Owner = this;
                    m_frmRfi.Show();
                    break;
                case 5:
                case 6:
                case 7:
                    if (m_frmFm.IsSearchTheadStarting)
                    {
                        return true;
                    }
                    FM_Show();
                    // Operations 5 to 7 share one path, and opeNo is passed through so the face
                    // view can tell them apart.
                    m_frmFm.SetKnowWhoImage(image, opeNo);
                    break;
            }
            // Every path returns true, including a dropped request and an unknown opeNo.
            return true;
        }
    }
}
