/*
 * Main window of the controller: the constructor wires the MPU, panel, database, timer and worker
 * events, then runs the whole sign-in flow before it returns. LoginCall shows the login dialog;
 * MainSetup then loads the server settings through a modal LoginSequence, reads the local settings
 * and prepares every panel. LoginCall continues by storing auto-login data, applying the start
 * window mode, starting the monitor client processes or logging on to the MPU directly, and
 * writing a startup script. Two background workers poll the server while _fConnectMPU is true, and
 * flgErrorState, set by the health check, blocks MPU commands from the UI handlers. Logout runs
 * Dispose, hides the window and calls LoginCall again; m_XMLs must be built by XMLServerSetup
 * before anything reads it.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using SX850Lib;

using System.Windows.Threading;
using ASM970.Lib.Common;
using ASM970.Lib.RegistryAccess;
using ASM970.Lib.Resource;
using ASM970.Lib.ClsWindows;
using ASM970.Lib.RemoteTransObject;
using ASM970.Lib.Alarm;
using ASM970.Lib.XML;
using ASM970.control.GUI.LPanel;
using ASM970.control.GUI.SRPanel;
using ASM970.control.GUI.ARPanel;
using ASM970.control.GUI.ORPanel;
using ASM970.control.GUI.SPanel;
using ASM970.control.GUI.RPanel;
using ASM970.control.GUI.PBPanel;
using ASM970.control.GUI.IPanel;
using ASM970.control.GUI.CPanel;
using ASM970.control.GUI.WriteLog;
using ASM970.control.GUI.WV_SetupEV_Web;
using ASM970.control.GUI.FMPanel.FaceMatching;
using ASM970.control.GUI.FMPanel.Genetec;
using ASM970.Lib.FireReport;
using ASM970.Lib.OperationLog;
using ASM970.Lib.ipropsapi;
using IExtDisp = ASM970.Lib.RemoteTransObject.Server.IExtDisp;
using ASC970ServerInfo;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Linq;
using Xml = ASM970.control.GUI.MainWindow;

using ASM970.control.GUI.FMPanel.FaceMatching;
using System.Diagnostics;
using ASM970.Lib.FileTransport;
using ASM970.Lib.ClientSvrCtrl;
using ASM970.Lib.AlarmSetting;
using ASM970.control.GUI.FMPanel.FaceMatching.UserControls;
using ClsPostgreSQLAcc;

namespace ASM970.control.GUI.MainWindow
{
    /// <summary>
    /// Window1.xaml の相互作用ロジック
    /// </summary>
    public partial class Window1 : Window
    {
        #region コンストラクタ

        private ClsOutputLog OutputLog = new ClsOutputLog();
        /// <summary>
        /// MPU connection object: it raises the camera-change and alarm events handled below, takes
        /// log-on, monitor, camera and recorder selection and playback commands, and reports the
        /// local and remote IP addresses.
        /// </summary>
        private ICOSX850Disp m_mpu = new COSX850Class();
        /// <summary>
        /// Server settings of the current sign-in. This stays null only until the first
        /// XMLServerSetup, and GetAutoLogon uses that null to tell the program start from a later
        /// logout.
        /// </summary>
        private XMLServerInfo m_XMLs;
        /// <summary>
        /// Filled by GetRegData after each successful LoginSequence; Monitor is the number of
        /// monitor client processes, and 0 marks the standalone form.
        /// </summary>
        private ASM970SysData m_ASM970SysData = new ASM970SysData();
        private AlarmAssist Alm = new AlarmAssist();
        /// <summary>
        /// Built with an empty connection string; PBPanelNormalSetup sets the real one before the
        /// first timeline query. Query results come back through the onAlmDataReturn and
        /// onRecordDataReturn events.
        /// </summary>
        private PostgreSQLAcc m_PostgreAcc = new PostgreSQLAcc(string.Empty);
        /// <summary>
        /// Camera, select mode and time that playGotoDate plays back.
        /// </summary>
        private SelectPlayData lSelPly = new SelectPlayData();
        private LoginWindow linw;
        private SetupWindow stWindow;
        private IFaceMatchingForm m_frmFm;
        private FacePopupWindow uc_FacePopupCtrl;
        private UCRegistFaceImage m_frmRfi;
        /// <summary>
        /// One client per monitor process: cs_Setup sizes the array to CCNumber, and LoginCall
        /// creates each element before opening its channel.
        /// </summary>
        private ClsClient[] cc;
        /// <summary>
        /// One-shot timer: it is started after sign-in with a 1 second interval, and its tick stops
        /// it before bringing the window to the front.
        /// </summary>
        private DispatcherTimer controlUITimer = new DispatcherTimer();
        /// <summary>
        /// Runs the health-check loop for as long as _fConnectMPU stays true.
        /// </summary>
        private System.ComponentModel.BackgroundWorker HealthCheckThread = new System.ComponentModel.BackgroundWorker();
        /// <summary>
        /// Runs the loop that reloads the server settings every 60 seconds while connected.
        /// </summary>
        private System.ComponentModel.BackgroundWorker ASC970CheckThread = new System.ComponentModel.BackgroundWorker();

        /// <summary>
        /// Started once per monitor, with the monitor's index as its only argument.
        /// </summary>
        private const string STR_ASM970MONITOR = "ASM970Monitor.exe";
        /// <summary>
        /// Startup script name is this prefix, then the remote address, then the extension.
        /// opeSetStartUp deletes any other file in the Startup folder whose name begins with this
        /// prefix.
        /// </summary>
        private const string StartUpFilePrefix = "ASM970_";
        private const string StartUpFileExtension = ".vbs";
        /// <summary>
        /// Both help paths are resolved against the application base folder; the CH file is chosen
        /// only when the model string is exactly "CH".
        /// </summary>
        private readonly string strEngHelpFileName = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help", "ASM970_ENG.chm");
        private readonly string strCHHelpFileName = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help", "ASM970_CH.chm");

        private int UserID;
        private int PassWD;
        private bool mBlnAutoLogon;
        private bool mExcutedAutoLogon;
        private bool fExecloginOnBackground;
        private bool isMap;
        /// <summary>
        /// Volatile because both worker threads poll it. MainSetup sets it true on success; it is
        /// cleared on failure and by Dispose, which ends both worker loops once they have finished
        /// their current sleep.
        /// </summary>
        private volatile bool _fConnectMPU;
        /// <summary>
        /// Written by the health-check thread and read on the UI thread; while it is true, the
        /// monitor, camera and recorder selection handlers send nothing to the MPU.
        /// </summary>
        private volatile bool flgErrorState;
        /// <summary>
        /// Seconds between health checks, taken from the server settings in MainSetup.
        /// </summary>
        private int _hlsIntValINI;
        private bool flgStartMonSelect;
        private bool IsOpenSPanel;
        private bool m_blnFaceWindow;
        /// <summary>
        /// Four slots; LoginCall fills the first CCNumber of them with the monitor port numbers
        /// from the server settings.
        /// </summary>
        private string[] ClientMonPortNo;
        private int StartMonitorCount;
        private int lMon;
        private string LocalIPAddress;
        private string RemoteIPAddress;
        private string m_model = string.Empty;
        private string m_externalAppPath = string.Empty;
        private int dst_Select;
        /// <summary>
        /// Four entries, all reset to -1 on each successful MainSetup.
        /// </summary>
        private Int16[] homeMonitorID;
        /// <summary>
        /// Any value other than NOTOCCER makes logout and the setup window refuse to open.
        /// </summary>
        private int m_DownloadOccer = (int)DOWNLOAD.NOTOCCER;
        /// <summary>
        /// When this is 2, the next CameraChange event resets it to 0 and starts playGotoDate.
        /// </summary>
        private int m_DVRSelectFor;
        /// <summary>
        /// Unit of the last CameraChange event; playGotoDate uses it to build the whole camera
        /// number when numbering is not global.
        /// </summary>
        private short S_UnitID;
        /// <summary>
        /// Current layout, set only by ShowCTMode; starting as CONTROLLER decides what a first
        /// ShowCTMode(4) turns into.
        /// </summary>
        private VIEWMODE m_viewMode = VIEWMODE.CONTROLLER;

        /// <summary>
        /// Number of monitor clients, read straight from the system setting, so it is only
        /// meaningful after GetRegData.
        /// </summary>
        private int CCNumber { get { return m_ASM970SysData.Monitor; } }
        private bool isCamMapLink { get { return Mpanel.IsCamMapLink; } }
        private AlarmSettingData m_AlmSetData { get { return Alm.SettingData; } }

        /// <summary>
        /// 自動ログイン設定 (Server\Auto Login が 1)
        /// </summary>
        private bool GetAutoLogon
        {
            // Only at the program's start (no server settings loaded yet): after a logout the login
            // window waits for the operator.
            get { return (m_XMLs == null) && (new ClsRegAccess().getRegData("SOFTWARE\\Lorvolin\\ASM970\\Server", "Auto Login", 0, 0, 1) == 1); }
        }

        /// <summary>
        /// LoginCall runs the whole sign-in with modal dialogs and ends the process on cancel or
        /// failure, so the constructor returns only with a signed-in window. Every handler is
        /// attached first, so events raised during sign-in setup already reach this window.
        /// </summary>
        public Window1()
        {
            InitializeComponent();
            this.OutputLog.OutputLog("[CALL]Window1", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            m_mpu.CameraChange += new CameraChangeHandler(m_mpu_CameraChange);
            m_mpu.AlarmOccur += new AlarmOccurHandler(m_mpu_AlarmOccur);
            IPanelSetup();
            falm.VideoControl += new EventHandler<control.GUI.FRPanel.VideoControlEventArgs>(falm_VideoControl);
            m_PostgreAcc.onAlmDataReturn += new DataReturnHandler(m_PostgreAcc_onAlmDataReturn);
            m_PostgreAcc.onRecordDataReturn += new DataReturnHandler(m_PostgreAcc_onRecordDataReturn);
            Ppanel.onTLGetTime += new TLGetTimeHandler(Ppanel_onTLGetTime);
            // With one second, the window is brought forward roughly one second after LoginCall
            // starts the timer.
            controlUITimer.Interval = TimeSpan.FromSeconds(1);
            controlUITimer.Tick += new EventHandler(controlUITimer_Tick);
            HealthCheckThread.DoWork += new System.ComponentModel.DoWorkEventHandler(HealthCheckThread_DoWork);
            ASC970CheckThread.DoWork += new System.ComponentModel.DoWorkEventHandler(ASC970CheckThread_DoWork);
            LoginCall();
        }

        /// <summary>
        /// 終了処理
        /// </summary>
        public void Dispose()
        {
            this.OutputLog.OutputLog("[CALL]Dispose", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            // Shared teardown for logout and closing. Clearing _fConnectMPU lets both worker loops
            // fall out after their sleep; m_XMLs and the MPU object are kept, so LoginCall can run
            // again.
            _fConnectMPU = false;
            // Stops the one-shot timer in case it has not fired yet.
            controlUITimer.Stop();
            // The timeline clock is started again by PBPanelNormalSetup at the next sign-in.
            Ppanel.opeTLClock(false);
            FR_StopAndHide();
            FM_StopAndHide();
        }

        /// <summary>
        /// 画面を閉じる時はログアウトと同じ終了処理
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            this.OutputLog.OutputLog("[EVENT]OnClosed", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            // Closing runs the same teardown as a logout before the base class finishes closing.
            Dispose();
            base.OnClosed(e);
        }

        #region 初期設定
        private void XMLServerSetup()
        {
            this.OutputLog.OutputLog("[CALL]XMLServerSetup", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            // linw must still exist here: MainSetup is called from LoginCall while the login
            // window is held. A new settings object is built on every sign-in from the chosen
            // server, the MPU's local address and the entered credentials.
            RemoteIPAddress = linw.SelectedAsc970ServerList;
            m_XMLs = new XMLServerInfo(RemoteIPAddress, m_mpu.IPLocalAddress, UserID, PassWD);
        }

        private void GetRegData()
        {
            this.OutputLog.OutputLog("[CALL]GetRegData", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            ClsRegAccess r = new ClsRegAccess();
            string key = "SOFTWARE\\Lorvolin\\ASM970\\System";
            // The Monitor value decides between the standalone path (0) and the monitor-process
            // path throughout the sign-in.
            m_ASM970SysData.Monitor = r.getRegData(key, "Monitor", 0, 0, 4);
            m_ASM970SysData.Language = r.getRegData(key, "Language", 0, 0, 1);
            m_ASM970SysData.DayFormat = r.getRegData(key, "DayFormat", 0, 0, 2);
            m_ASM970SysData.TimeFormat = r.getRegData(key, "TimeFormat", 0, 0, 1);
            m_ASM970SysData.Download = r.getRegData(key, "Download", 0, 0, 60);
            m_ASM970SysData.FtpInterval = r.getRegData(key, "FtpInterval", 0, 0, 1440);
            // The model string picks the help file and is sent as the model query of the startup
            // script's URL.
            m_model = r.getRegString(key, "Model", string.Empty);
            // When FaceWindow is anything but 1, opening the search view also closes the face
            // matching form.
            m_blnFaceWindow = r.getRegData("SOFTWARE\\Lorvolin\\ASM970\\FaceMatching", "FaceWindow", 0, 0, 1) == 1;
        }

        /// <summary>
        /// モニタープロセスとの通信用チャネル
        /// </summary>
        private void cs_Setup()
        {
            this.OutputLog.OutputLog("[CALL]cs_Setup", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            // Only the array is made here; its elements are created in LoginCall, one per monitor.
            cc = new ClsClient[CCNumber];
            // A client channel of this name is registered once per process; registering the same
            // name twice fails, so a second sign-in skips this step.
            if (System.Runtime.Remoting.Channels.ChannelServices.GetChannel("ipc client") == null)
            {
                System.Runtime.Remoting.Channels.ChannelServices.RegisterChannel(new System.Runtime.Remoting.Channels.Ipc.IpcClientChannel(), false);
            }
        }

        private void opeSetIPAReg()
        {
            this.OutputLog.OutputLog("[CALL]opeSetIPAReg", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            ClsRegAccess r = new ClsRegAccess();
            // Copies the main and backup addresses from the server settings into the local
            // settings on every sign-in.
            r.setRegData("SOFTWARE\\Lorvolin\\ASM970\\Server", "MainIPA", m_XMLs.MainIPA);
            r.setRegData("SOFTWARE\\Lorvolin\\ASM970\\Server", "BackUpIPA", m_XMLs.BackUpIPA);
        }

        private void Cu950Setup()
        {
            this.OutputLog.OutputLog("[CALL]Cu950Setup", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            ClsRegAccess r = new ClsRegAccess();
            // The CU950 is set up only when its Use value is 1; its port is passed to the MPU as a
            // short.
            if (r.getRegData("SOFTWARE\\Lorvolin\\ASM970\\CU950", "Use", 0, 0, 1) == 1)
            {
                m_mpu.CU950Setup((short)r.getRegData("SOFTWARE\\Lorvolin\\ASM970\\CU950", "Port", 1, 1, 255));
            }
        }

        private void MapPanelXMLSetup()
        {
            this.OutputLog.OutputLog("[CALL]MapPanelXMLSetup", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            Mpanel.SetupMap(m_XMLs.Map);
        }

        private void LeftPanelSetup()
        {
            this.OutputLog.OutputLog("[CALL]LeftPanelSetup", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            Lpanel.SetInfo(m_XMLs.OperatorName, m_XMLs.ControllerName);
        }

        private void RightPanelSetup()
        {
            this.OutputLog.OutputLog("[CALL]RightPanelSetup", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            // The alarms of an earlier sign-in go; AlarmCheck asks the MPU for the active ones.
            Rpanel.Clear();
        }

        private void PBPanelNormalSetup()
        {
            this.OutputLog.OutputLog("[CALL]PBPanelNormalSetup", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            // The connection string must be set before the two timeline queries below, because
            // both queries go through m_PostgreAcc.
            m_PostgreAcc.ConnectionString = m_XMLs.DBConnection;
            // Starting the clock puts both timelines on now before their data is asked for.
            Ppanel.opeTLClock(true);
            // Timeline indexes 0 and 1. Each call sends an alarm query and a record query, and the
            // results come back through the data-return handlers with the same index as mode.
            Ppanel_onTLGetTime(0);
            Ppanel_onTLGetTime(1);
        }

        private void SetupWindowSetup()
        {
            this.OutputLog.OutputLog("[CALL]SetupWindowSetup", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            // The setup window is made once and reused across sign-ins, so its onSetupEnd handler
            // is attached only once.
            if (stWindow == null)
            {
                stWindow = new SetupWindow();
                stWindow.onSetupEnd += new EventHandler(stWindow_onSetupEnd);
            }
        }

        void stWindow_onSetupEnd(object sender, EventArgs e)
        {
            this.OutputLog.OutputLog("[EVENT]stWindow_onSetupEnd", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            // When the setup window ends, the face matching registry data is applied again.
            FM_SetRegData(true);
        }

        private void SPanelSetup()
        {
            this.OutputLog.OutputLog("[CALL]SPanelSetup", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            // The search panel receives the database connection and all three result panels, which
            // it fills.
            Spanel.Setup(m_XMLs.DBConnection, ARpanel, ORpanel, SRpanel);
        }

        private void SRPanelSetup()
        {
            this.OutputLog.OutputLog("[CALL]SRPanelSetup", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            // Hides all three result windows; ShowCTMode calls this each time the layout leaves
            // the search views.
            SRpanel.VisibleChangeResultWindow(false);
            ARpanel.VisibleChangeResultWindow(false);
            ORpanel.VisibleChangeResultWindow(false);
        }

        private void setupExternalApplication()
        {
            this.OutputLog.OutputLog("[CALL]setupExternalApplication", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            // Stays empty if nothing is stored, and StartProcess then reports the file as not
            // found.
            m_externalAppPath = new ClsRegAccess().getRegString("SOFTWARE\\Lorvolin\\ASM970\\ExternalApp", "Path", string.Empty);
        }
        #endregion 初期設定


        #region ログイン
        /// <summary>
        /// 初期設定SETUP用メソッド
        /// </summary>
        private bool LoginCall()
        {
            // Runs one full sign-in. It shows the login dialog, then MainSetup, then the
            // post-login start-up. Cancel or any failure ends the process through
            // Environment.Exit, so the method returns only after success. It is called by the
            // constructor and again by NormalLogout.
            this.OutputLog.OutputLog("[CALL]LoginCall", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            //ログイン用起動
            linw = new LoginWindow();
            // Keeps the operator from closing the login window; it is allowed to close again just
            // before the window is disposed at the end.
            linw.isCanClose = false;
            // Auto-logon is offered only at program start, because GetAutoLogon also needs m_XMLs
            // to be null.
            mBlnAutoLogon = GetAutoLogon;
            linw.AutoLogon = mBlnAutoLogon;
            // The login window shares the same MPU object, so the addresses it resolves are the
            // ones the rest of the window uses.
            linw.m_mpu = m_mpu;
            linw.setup();


            //サーバのIPアドレスが取得出来てなければ「IPアドレスの取得に失敗しました」を表示して終了する
            if (string.IsNullOrEmpty(linw.MainHostAddr))
            {
                // An empty main host address means no server can be reached: after the message,
                // the process exits with code 0.
                msgDialog msg = new msgDialog(iconSelect.Error, null, null, Properties.Resources.msg5053, Properties.Resources.msg5104);
                msg.ShowDialog();
                //ログ
                this.OutputLog.OutputLog("[CALL]Login_GetIPError", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
                this.Dispose();
                Environment.Exit(0);
                return true;
            }

            // IPアドレスの一覧がゼロの場合は「IPアドレスが表示更新できません」を表示して終了する
            if (linw.cmb_local_ip.Items.Count == 0)
            {
                // With no local IP in the list, the process exits with code 0 before the login
                // dialog is ever shown.
                msgDialog msg = new msgDialog(iconSelect.Error, null, null, Properties.Resources.msg5053, Properties.Resources.msg5102);
                msg.ShowDialog();
                //ログ
                this.OutputLog.OutputLog("[CALL]Login_GetIPError", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
                Environment.Exit(0);
                return true;
            }

            fExecloginOnBackground = false;
            //ログインウインドウ
            linw.ShowDialog();
			bool result = true;

            if (linw.isLogon && result != false)
            {
                // Credentials are kept as integers; they feed XMLServerInfo and, in standalone
                // mode, the MPU LogOn.
                UserID = linw.UserID;
                PassWD = linw.PassWD;
                // Resetting isLogon keeps a stale success from counting for the next dialog.
                linw.isLogon = false;
                this.mExcutedAutoLogon = linw.AutoLogon;
                isMap = false;

                if (MainSetup())
                {
                    #region 顔照合起動用データの準備
                    // Converted with the invariant culture so they compare reliably with the
                    // server's stored auto-login strings.
                    string userId = UserID.ToString(CultureInfo.InvariantCulture);
                    string password = PassWD.ToString(CultureInfo.InvariantCulture);

                    if (m_XMLs != null)
                    {
                        #region 顔照合起動用データの格納
                        ClsRegAccess clsregaccess = new ClsRegAccess();
                        // Three cases. If the entered pair equals the server's auto-login pair,
                        // that pair and the chosen server are stored. If the server has no pair,
                        // auto-login is turned off. Otherwise the server's pair is stored instead
                        // of the entered one. Example: operator 12 signs in while the server's
                        // pair is for 34, and 34 is what gets stored.
                        if (userId.Equals(m_XMLs.AutoLoginID) && password.Equals(m_XMLs.AutoLoginPass)) 
                        {
                            // 自動ログインメニューにチェック：あり
                            clsregaccess.setRegData("SOFTWARE\\Lorvolin\\ASM970\\Server", "Auto Login", 1);

                            clsregaccess.SetRegLogonData("SOFTWARE\\Lorvolin\\ASM970\\Server", "UserID", userId);
                            clsregaccess.SetRegLogonData("SOFTWARE\\Lorvolin\\ASM970\\Server", "UserPW", password);
                            clsregaccess.setRegData("SOFTWARE\\Lorvolin\\ASM970\\Server", "Login Server", linw.SelectedAsc970ServerList);
                        }
                        else if(string.IsNullOrEmpty(m_XMLs.AutoLoginID) && string.IsNullOrEmpty(m_XMLs.AutoLoginPass))
                        {
                            clsregaccess.setRegData("SOFTWARE\\Lorvolin\\ASM970\\Server", "Auto Login", 0);
                        }
                        else
                        {
                            // 自動ログインメニューにチェック：あり
                            clsregaccess.setRegData("SOFTWARE\\Lorvolin\\ASM970\\Server", "Auto Login", 1);

                            clsregaccess.SetRegLogonData("SOFTWARE\\Lorvolin\\ASM970\\Server", "UserID", m_XMLs.AutoLoginID);
                            clsregaccess.SetRegLogonData("SOFTWARE\\Lorvolin\\ASM970\\Server", "UserPW", m_XMLs.AutoLoginPass);
                            clsregaccess.setRegData("SOFTWARE\\Lorvolin\\ASM970\\Server", "Login Server", linw.SelectedAsc970ServerList);
                        }

                        // デコーダーを使用するかどうか
                        int u = clsregaccess.getRegData("SOFTWARE\\Lorvolin\\ASM970\\Monitor", "UseAsDecoder", 0, 0, 1);

                        clsregaccess = null;
                        #endregion
                        #endregion

                        //起動直後専用タイマースタート
                        controlUITimer.Tag = 0;
                        controlUITimer.Start();

                        #region ディフォルト表示形態
                        // Open mode 1 starts the window minimized, 2 starts it full screen through
                        // the borderless toggle, and any other value leaves a normal window.
                        int StartMode = m_XMLs.getOpenMode(3);
                        // The window is shown before its state is changed, so the minimize or
                        // full-screen step applies to a visible window.
                        this.Show();
                        if ((StartMode == 1) || (u == 1))
                        {
                            this.WindowState = WindowState.Minimized;
                        }
                        else if (StartMode == 2)
                        {
                            ChangeFullScreen();
                        }
                        #endregion

                        // Rpanel was cleared in RightPanelSetup, so the MPU's answer to this
                        // request rebuilds the active alarm list for this sign-in.
                        AlarmCheck();
                        Cu950Setup();

                        //FR関連の初期化
                        FR_StartClient();

                        // Port numbers are copied for each monitor, and each monitor gets its own
                        // client and process, with the index as argument.
                        ClientMonPortNo = new string[4];
                        StartMonitorCount = 0;
                        lMon = m_XMLs.getMonitorState;
                        //スタンドアロン型ではない場合
                        if (m_ASM970SysData.Monitor != 0)
                        {
                            //モニター側のポートNOを保存する
                            for (int i = 0; i < CCNumber; i++)
                            {
                                ClientMonPortNo[i] = m_XMLs.portNoOnXML[i];
                                flgStartMonSelect = true;
                                cc[i] = new ClsClient();
                                //Monitorを起動する
                                System.Diagnostics.Process.Start(STR_ASM970MONITOR, i.ToString());
                            }
                            //１秒後にクライアント（甲）を起動する
                             System.Threading.Thread.Sleep(1000);


                             // Channel i is opened with the same index string that was passed to
                             // monitor process i, which pairs each client with its monitor; this
                             // happens only after all processes were started and the fixed 1000 ms
                             // pause had passed.
                             for (int i = 0; i < CCNumber; i++)
                             {
                                 cc[i].make_client_channel(i.ToString());
                             }
                        }
                        else
                        {
                            // In standalone mode no monitor processes exist, so the controller
                            // logs on to the MPU itself; the log line masks the password.
                            m_mpu.LogOn(UserID, PassWD);
                            this.OutputLog.OutputLog("[MPU_CALL]LogOn UserID[" + UserID.ToString("D5") + "] PassWD[****]", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
                        }

                        //VBS起動ファイル作成
                        this.opeSetStartUp();
                    }
                    else
                    {
                        //コンストラクタでのエラー(ログに出す必要は無い)
                        this.OutputLog.OutputLog("[Error]Login_Error", ASM970.Lib.WriteLog.LogLevel.ERROR);
                        // Setup failures exit with code -1, while cancel and address errors exit
                        // with 0.
                        Dispose();
                        Environment.Exit(-1);
                    }
                }
                else
                {
                    //コンストラクタでのエラー(ログに出す必要は無い)
                    this.OutputLog.OutputLog("[Error]Login_Error", ASM970.Lib.WriteLog.LogLevel.ERROR);
                    Dispose();
                    Environment.Exit(-1);
                }
            }
            else
            {
                //ログ
                this.OutputLog.OutputLog("[CALL]Login_Canncel", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
                if (!result)
                {
                    msgDialog msg = new msgDialog(iconSelect.Error, null, null, Properties.Resources.msg5053, "You need ASC970 version 5.9.0.2.");
                    msg.ShowDialog();
                }
                this.Dispose();
                Environment.Exit(0);
            }
            // Reached only after a successful sign-in; the login window is released, and the next
            // logout creates a new one.
            linw.isCanClose = true;
            linw.Close();
            linw = null;
            return true;
        }

        /// <summary>
        /// ASM970 起動用ファイルを添付します。
        /// スタートアップフォルダに保存する形になります。
        /// </summary>
        private void opeSetStartUp()
        {
            // Keeps one startup script for the current server in the user's Startup folder. Every
            // other file whose name starts with the prefix is deleted, the script is written only
            // if it is missing, and with RegStartup 0 the script and a .url file of the same name
            // are removed as well.
            this.OutputLog.OutputLog("[CALL]opeSetStartUp", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            //StartUpフォルダ取得
            string ShortCutFolder = System.Environment.GetFolderPath(Environment.SpecialFolder.Startup);

            // Without a Startup folder, the failure message is shown and nothing is written.
            if (string.IsNullOrEmpty(ShortCutFolder))
            {
                this.OutputLog.OutputLog("[Error]opeSetStartUp ShortCutFolder is null or empty", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
                MsgDisplay(Properties.Resources.msg5206);
                return;
            }

            bool existURL = false;

            ClsRegAccess rAccess = new ClsRegAccess();
            int regStartup = rAccess.getRegData("SOFTWARE\\Lorvolin\\ASM970\\System", "RegStartup", 1, 0, 1);
            // スタートアップ直後スリープ秒数
            int intStartupSleep = rAccess.getRegData("SOFTWARE\\Lorvolin\\ASM970\\System", "StartupSleep", 10000, 10000, 30000);
            rAccess = null;
            try
            {
                // Without a remote address, the folder is left untouched.
                if (!string.IsNullOrEmpty(RemoteIPAddress))
                {
                    string fileName = StartUpFilePrefix + RemoteIPAddress + StartUpFileExtension;
                    string urlFileName = StartUpFilePrefix + RemoteIPAddress + ".url";
                    string fullPath = System.IO.Path.Combine(ShortCutFolder, fileName);
                    string urlFullPath = System.IO.Path.Combine(ShortCutFolder, urlFileName);
                    string[] files = System.IO.Directory.GetFiles(ShortCutFolder);

                    foreach (string f in files)
                    {
                        // The prefix check also matches a .url file for the same address; its path
                        // differs from fullPath, so it is deleted here too.
                        if (f.StartsWith(ShortCutFolder + "\\" + StartUpFilePrefix))
                        {
                            if (fullPath.Equals(f))
                            {
                                // 同じファイルパスなら削除しない
                                existURL = true;
                            }
                            else
                            {
                                try
                                {
                                    // A file that cannot be deleted, for example one in use, is
                                    // skipped, and the loop continues.
                                    System.IO.File.Delete(f);
                                }
                                catch { ;}
                            }
                        }
                    }

                    // The script is written only when it is absent, so an existing script keeps
                    // the sleep value and model it was first written with.
                    if (!existURL)
                    {
                        // The script opens the server root, waits, opens the application URL with
                        // the model query, waits again, then quits the browser object.
                        string SearchStr = "http://" + RemoteIPAddress + "/ASM970/ASM970Controller.application?model=" + this.m_model;
                        string defaltStr = "http://" + RemoteIPAddress;
                        // The script file is written in Shift_JIS and replaces any file at that
                        // path.
                        System.Text.Encoding SJIS = System.Text.Encoding.GetEncoding("shift_jis");
                        using (System.IO.StreamWriter sw = new System.IO.StreamWriter(fullPath, false, SJIS))
                        {
                            string SleepStr = "WScript.sleep(" + intStartupSleep + ")";

                            sw.WriteLine("Set objIE = Wscript.CreateObject(\"InternetExplorer.Application\")");
                            sw.WriteLine("objIE.Navigate2 \"" + defaltStr + "\"");
                            sw.WriteLine(SleepStr);
                            sw.WriteLine("objIE.Navigate2 \"" + SearchStr + "\"");
                            sw.WriteLine(SleepStr);
                            sw.WriteLine("objIE.Quit");
                            sw.WriteLine("Set objIE =Nothing");
                            sw.Close();
                        }
                    }

                    // With RegStartup 0, even a script written just above is removed, so no
                    // startup entry is left for this server.
                    if (regStartup == 0)
                    {
                        // 起動用ファイルを削除する
                        try
                        {
                            System.IO.File.Delete(fullPath);
                        }
                        catch
                        {
                        }
                        try
                        {
                            System.IO.File.Delete(urlFullPath);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any error in the steps above logs its stack trace and shows the same message as
                // a missing Startup folder.
                this.OutputLog.OutputLog("[Error]opeSetStartUp Exception:" + e.StackTrace, ASM970.Lib.WriteLog.LogLevel.VERBOSE);
                MsgDisplay(Properties.Resources.msg5206);
            }
        }
        #endregion

        /// <summary>
        /// 事前設定メソッド
        /// </summary>
        private bool MainSetup()
        {
            // Loads the server settings and prepares every panel for one sign-in. It returns true
            // only when the LoginSequence dialog ends with isEnd 0. On failure it clears
            // _fConnectMPU and shows a message chosen by the negative isEnd code.
            this.OutputLog.OutputLog("[CALL]MainSetup", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            bool result = false;

            //初期設定からXMLデータを取得する
            XMLServerSetup();

            //ログイン時の状態画面表示用
            LoginSequence lsq = new LoginSequence();
            lsq.msg1 = Properties.Resources.msg_5108;
            lsq.loginXML = m_XMLs;
            // Modal: it runs the login steps and leaves the outcome in isEnd.
            lsq.ShowDialog();

            //エラーが無ければ続ける
            if (lsq.isEnd == 0)
            {
                int i;
                lsq.Close();
                lsq = null;
                this.dst_Select = 0;

                // The local settings are read only after success, and before the Monitor value is
                // used by cs_Setup below.
                GetRegData();

                //モニター用オブジェクトの初期化
                homeMonitorID = new Int16[4];
                for (i = 0; i < 4; i++)
                {
                    // -1 marks a monitor with no home monitor assigned.
                    homeMonitorID[i] = -1;
                }

                //スタンドアロン型ではない場合
                if (m_ASM970SysData.Monitor != 0)
                {
                    //ClientServer間通信初期化
                    cs_Setup();

                    // In monitor-process mode, the addresses are taken from the MPU and replace
                    // the server chosen in XMLServerSetup; this RemoteIPAddress is the one that
                    // names the startup script.
                    LocalIPAddress = m_mpu.IPLocalAddress;
                    RemoteIPAddress = m_mpu.IPRemoteAddress;
                }

                if (!string.IsNullOrEmpty(m_mpu.IPLocalAddress))
                {
                    //レジストリにIPアドレスを保存
                    ClsRegAccess rAccess = new ClsRegAccess();
                    // The local address is saved only when the MPU reports one.
                    rAccess.setRegData("SOFTWARE\\Lorvolin\\ASM970\\Server", "LocalIPA", m_mpu.IPLocalAddress);
                    rAccess = null;
                }

                this.opeSetIPAReg();
                
                result = true;
                //ロングポーリング対応でコントローラは取得専用
                m_XMLs.CopyDataToPartner();
                // Must be true before the workers below start, since both loops test it first and
                // would end at once.
                this._fConnectMPU = true;// 接続完了
                //XMLのチェッカーをTrueにする
                m_XMLs.DBChecker = true;
                m_XMLs.DBCheckerLocal = true;

                //サーバタブ判定用フォーカスServer.00
                m_Ipanel.ServerStatus = Lib.Common.ServerSts.NoFm;

                //デジタル表記設定
                this.m_Ipanel.GlobalCamNumbering = this.m_XMLs.GlobalCamNumbering;

                //ps new
                ps.GlobalCamNumbering = m_XMLs.GlobalCamNumbering;

                //アラーム・アシスト初期化
                Alm.info = m_XMLs;
                // Alm needs its settings object before setXML is called.
                Alm.setXML();
                //MAPパネル初期設定
                MapPanelXMLSetup();
                //事前に作っておいた左パネルを初期化
                LeftPanelSetup();
                //右パネルを初期化
                RightPanelSetup();
                //プレイバックパネル平常時モード設定
                PBPanelNormalSetup();
                //表示形態を状態によって変更
                int StartMode = m_XMLs.getOpenMode(2);
                // Open mode 1 maps to PLAYBACK (3), 2 to CONTROLLER_PLAYBACK (0), 3 to
                // CONTROLLER_MAP (2), and any other value to CONTROLLER (1).
                switch (StartMode)
                {
                    case 1:
                        ShowCTMode(3);
                        break;
                    case 2:
                        ShowCTMode(0);
                        break;
                    case 3:
                        ShowCTMode(2);
                        break;
                    default:
                        ShowCTMode(1);
                        break;
                }
                //セットアップの準備
                SetupWindowSetup();
                //事前に作っておいたサーチパネルを初期化
                SPanelSetup();
                //事前に作っておいたサーチ結果パネルを初期化
                SRPanelSetup();

                #region 火災報知器関連の初期化

                FR_InitialSetup();
                //FR用ボタンを起動時に表示するか否か(m_XMLs表示設定)
                m_Ipanel.DispFireAlarmButton(m_XMLs.IsFireAlarmControl);
                #endregion 火災報知器関連の初期化

                #region 顔照合の表示制御(dllにiniファイルのパスを渡す&m_XMLs表示設定)
                m_Ipanel.DispFaceMatchingButton(m_XMLs.IsFaceMatchingControl);
                // FM_InitialSetup runs on every sign-in; the setup handler later reads m_frmFm,
                // which depends on it.
                FM_InitialSetup();
                #endregion

                #region 操作ログに引き渡すログイン情報の読み込み（ＸＭＬから取得したログイン情報を渡す）
                // The operator and controller data of this sign-in are passed to the operation
                // log; the IDs are passed as strings.
                clsCtrlOpeLog.Init(m_XMLs.OperatorID,
                                                            m_XMLs.OperatorName,
                                                            m_XMLs.ControllerID.ToString(),
                                                            m_XMLs.ControllerName,
                                                            m_XMLs.UnitID.ToString());
                #endregion

                #region　外部転送設定
                // 操作ログ出力用 外部集配信装置設定（主IPAｗ、従IPAを設定）
                clsCtrlOpeLog.SetFtpTransmissionRemoteSetting(m_XMLs.MainIPA, m_XMLs.BackUpIPA);

                // 操作ログ転送間隔設定を設定
                clsCtrlOpeLog.SetFtpTransmissionIntervalSetting(m_ASM970SysData.FtpInterval);

                // NDコンバートプロセスパラメータ取得
                string ndConvProcParam = clsCtrlOpeLog.GetNDConvProcParam();
                // Trailing quotes are trimmed here and one quote is added back after the folder.
                // Example: a parameter X" with the folder D\ becomes X:::D".
                ndConvProcParam = ndConvProcParam.TrimEnd('"');

                // 操作ログファイルパス取得
                string opeLogFolderPath = clsCtrlOpeLog.GetOpeLogFolderPath();
                opeLogFolderPath = opeLogFolderPath.TrimEnd('\\');

                // NDコンバートの為の操作ログ出力に必要な情報
                ndConvProcParam = ndConvProcParam + ":::" + opeLogFolderPath + "\"";

                // The NDImageConverter button later passes this string as the converter's
                // arguments.
                uc_Face.OpeLogStartUpParameter = ndConvProcParam;
                #endregion　外部転送設定

                #region 結果ファイル出力：Clientサーバのスレッドを開始
                // A worker still in its loop from an earlier sign-in (it can sleep up to 60 s) is
                // busy, and RunWorkerAsync on a busy worker throws; that loop carries on with the
                // new m_XMLs, because it reads the field on each pass.
                if (!this.ASC970CheckThread.IsBusy)
                {
                    this.ASC970CheckThread.RunWorkerAsync();
                }
                #endregion 結果ファイル出力：Clientサーバのスレッドを開始

                #region ヘルスチェック用： ヘルスチェックを行うスレッドを開始するようにする
                // The interval is read before the health worker starts, and the loop reads it
                // again on every pass.
                this._hlsIntValINI = m_XMLs.HealthCheckInterval;
                if (!this.HealthCheckThread.IsBusy)
                {
                    this.HealthCheckThread.RunWorkerAsync();
                }
                #endregion ヘルスチェック用

                #region External Application
                setupExternalApplication();
                #endregion
            }
            else
            {
                // Clearing the flag also stops any worker left running from an earlier sign-in.
                this._fConnectMPU = (false);// 接続不可
                fExecloginOnBackground = false;
                //ログ
                this.OutputLog.OutputLog("[Error]MainSetup_Error ErrorCode:[" + lsq.isEnd.ToString() + "]", ASM970.Lib.WriteLog.LogLevel.ERROR);

                string msg = null;
                string buttonName1 = null;
                // Codes -5 and -10 show the same message; any other code leaves msg null, so no
                // dialog is shown.
                switch (lsq.isEnd)
                {
                    case -1:
                        msg = Properties.Resources.msg5120;
                        buttonName1 = Properties.Resources.msg5123;
                        break;
                    case -2:
                        msg = Properties.Resources.msg5113;
                        buttonName1 = Properties.Resources.msg5123;
                        break;
                    case -3:
                        msg = Properties.Resources.msg5110;
                        buttonName1 = Properties.Resources.msg5123;
                        break;
                    case -4:
                        msg = Properties.Resources.msg5118;
                        buttonName1 = Properties.Resources.msg5123;
                        break;
                    case -5:
                        msg = Properties.Resources.msg5122;
                        buttonName1 = Properties.Resources.msg5123;
                        break;
                    case -10:
                        msg = Properties.Resources.msg5122;
                        buttonName1 = Properties.Resources.msg5123;
                        break;
                }
                // The dialog is closed only after isEnd has been read for the message choice.
                lsq.Close();
                lsq = null;
                if ((buttonName1 != null) && (msg != null))
                    ShowDialogMSG(iconSelect.Information,
                                        string.Empty,
                                        buttonName1,
                                        string.Empty,
                                        msg
                                        );
            }
            return result;
        }
        #endregion コンストラクタ

        #region イベントハンドラ

        #region 検索結果
        /// <summary>
        /// 検索結果表示用
        /// </summary>
        /// <param name="result"></param>
        /// <param name="ret"></param>
        /// <param name="mode"></param>
        private void m_PostgreAcc_onAlmDataReturn(int result, ArrayList ret, int mode, string host)
        {
            // mode is the timeline index that Ppanel_onTLGetTime passed with the query, so the
            // panel knows which timeline to fill.
            Ppanel.setAlarmData(result, ret, mode, host);
        }

        /// <summary>
        /// 録画内容結果表示用
        /// </summary>
        /// <param name="result"></param>
        /// <param name="ret"></param>
        /// <param name="mode"></param>
        private void m_PostgreAcc_onRecordDataReturn(int result, ArrayList ret, int mode, string host)
        {
            // Same as the alarm result: mode carries the timeline index of the record query.
            Ppanel.setRecordData(result, ret, mode, host);
        }

        #endregion 検索結果

        /// <summary>
        /// アラームボードチェック
        /// </summary>
        private void AlarmCheck()
        {
            this.OutputLog.OutputLog("[CALL]AlarmCheck", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            // Starts as an empty array and is passed by reference for the MPU to fill.
            System.Array ret = new int[0];

            this.m_mpu.AlarmStatusRequest(ref ret);
            this.OutputLog.OutputLog("[MPU_CALL]AlarmStatusRequest", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
        }

        #region 初期化系
        /// <summary>
        /// IPanelの初期化
        /// </summary>
        private void IPanelSetup()
        {
            // Attached once from the constructor; the handlers survive logouts because the panel
            // instance is kept.
            this.OutputLog.OutputLog("[CALL]IPanelSetup", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            m_Ipanel.onCameraClick += new RoutedEventHandler(m_Ipanel_onCameraClick);
            m_Ipanel.onPlaybackClick += new RoutedEventHandler(m_Ipanel_onPlaybackClick);
            m_Ipanel.onSearchClick += new RoutedEventHandler(m_Ipanel_onSearchClick);
            m_Ipanel.onSetupClick += new RoutedEventHandler(m_Ipanel_onSetupClick);
            m_Ipanel.onLogoutClick += new RoutedEventHandler(m_Ipanel_onLogoutClick);
            m_Ipanel.onHelpClick += new RoutedEventHandler(m_Ipanel_onHelpClick);
            m_Ipanel.onVersionClick += new RoutedEventHandler(m_Ipanel_onVersionClick);

            m_Ipanel.onOperatorFullClick += new RoutedEventHandler(m_Ipanel_onFullScreenClick);
            m_Ipanel.onMoniSelect += new MoniSelectHandler(m_Ipanel_onMonitorSelect);
            m_Ipanel.onCameraSelect += new CameraSelectHandler(m_Ipanel_onCameraSelect);
            m_Ipanel.onRecSelect += new CameraSelectHandler(m_Ipanel_onRecSelect);
            m_Ipanel.onOperatorEnableChange += new OperatorEnableChangeHandler(m_Ipanel_onOperatorEnableChange);
            m_Ipanel.onNdImageConverterClick += new RoutedEventHandler(m_Ipanel_onNdImageConverterClick);

            #region 火災報知器ボタン_Click
            m_Ipanel.onFireAlarmButtonClick += new RoutedEventHandler(m_Ipanel_onFireAlarmButtonClick);
            #endregion 火災報知器ボタン_Click
            #region 顔照合ボタン_Click
            m_Ipanel.onFaceMatchingButtonClick += new RoutedEventHandler(m_Ipanel_onFaceMatchingButtonClick);
            #endregion 顔照合ボタン_Click
            #region 外部アプリボタン_Click
            m_Ipanel.onExternalAppButtonClick += new RoutedEventHandler(m_Ipanel_onExternalAppButtonClick);
            #endregion 外部アプリボタン_Click
        }
        #endregion 初期化系

        #region IPanel_Monitor選択
        /// <summary>
        /// 出力モニター選択
        /// </summary>
        /// <param name="sMMode">省電力時用MVP番号</param>
        /// <param name="sMID"> mpuのmvpに該当する</param>
        void m_Ipanel_onMonitorSelect(object sender, short sMMode, short sMID)
        {
            this.OutputLog.OutputLog("[EVENT]Lpanel_onMonitorSelect", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            // While the last health check failed, the selection is dropped without an MPU call.
            if (!flgErrorState)
            {
                //ログ出力
                try
                {
                    // A failure in the operation log is ignored, so the monitor selection still
                    // reaches the MPU.
                    clsCtrlOpeLog.MonSep.MonPanel.Write(clsCtrlOpeLog.MonSep.MonPanel.OpeType.OutMonitorSelect, false, sMID);
                }
                catch { }

                //ログ
                m_mpu.MonitorSelect(sMMode, sMID);
                this.OutputLog.OutputLog("[MPU_CALL]MonitorSelect [SelectMode:" + sMMode.ToString() + "][MonitorID:" + sMID.ToString() + "]", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            }
        }
        #endregion IPanel_Monitor選択

        #region IPanel_カメラ選択
        /// <summary>
        /// 各モニタ上部のサーバでフォーカスを当てた時に選択状態になる（ｸﾘｯｸ）
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="cid"></param>
        void m_Ipanel_onCameraSelect(object sender, short sCMode, short sUID, int iCID)
        {
            this.OutputLog.OutputLog("[EVENT]m_Ipanel_onCameraSelect", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            if (!flgErrorState)
            {
                // Only reached when the last health check succeeded; mode, unit and camera are
                // passed through unchanged.
                m_mpu.CameraSelect(sCMode, sUID, iCID);
                this.OutputLog.OutputLog("[MPU_CALL]CameraSelect [SelectMode:" + sCMode.ToString() + "][UnitID:" + sUID.ToString() + "][CameraID:" + iCID.ToString() + "]", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            }
        }
        #endregion IPanel_カメラ選択

        #region IPanel_カメラ選択
        /// <param name="uid"></param>
        /// <param name="cid"></param>
        void m_Ipanel_onRecSelect(object sender, short sRMode, short sUID, int iRID)
        {
            this.OutputLog.OutputLog("[EVENT]m_Ipanel_onRecSelect", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            if (!flgErrorState)
            {
                // The same guard applies to recorder selection; the ID is passed to DVRSelect.
                m_mpu.DVRSelect(sRMode, sUID, iRID);
                this.OutputLog.OutputLog("[MPU_CALL]DVRSelect [SelectMode:" + sRMode.ToString() + "][UnitID:" + sUID.ToString() + "][DVRID:" + iRID.ToString() + "]", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            }
        }
        #endregion IPanel_カメラ選択    

        #region IPanel_ バージョン情報
        void m_Ipanel_onVersionClick(object sender, RoutedEventArgs e)
        {
            //ログ出力(メニューボタン)
            this.OutputLog.OutputLog("[EVENT]m_Ipanel_onVersionClick", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            // Shown modally and owned by this window, so it stays above it until closed.
            VersionDisplay vd = new VersionDisplay();
            vd.Owner = this;
            vd.ShowDialog();
            vd = null;
            return;
        }
        #endregion IPanel_バージョン情報

        #region IPanel_フルスクリーン変更
        /// <summary>
        /// フルスクリーン変更
        /// </summary>
        void m_Ipanel_onFullScreenClick(object sender, RoutedEventArgs e)
        {
            //ログ出力(メニューボタン)
            this.OutputLog.OutputLog("[EVENT]m_Ipanel_onFullScreenClick", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            ChangeFullScreen();
        }
        #endregion IPanel_フルスクリーン変更

        #region IPanel_ヘルプ
        /// <summary>
        /// ヘルプ起動
        /// </summary>
        void m_Ipanel_onHelpClick(object sender, RoutedEventArgs e)
        {
            string msg = string.Empty;
            string buttonName1 = string.Empty;
            //ログ出力(メニューボタン)
            this.OutputLog.OutputLog("[EVENT]m_Ipanel_onHelpClick", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            string strHelpFileName = strEngHelpFileName;
            // An exact, case-sensitive comparison: any model other than "CH" uses the English
            // help.
            if (this.m_model.Equals("CH"))
            {
                strHelpFileName = strCHHelpFileName;
            }
            if (System.IO.File.Exists(strHelpFileName))
            {
                // The Windows Forms help call needs a Windows Forms control as parent, and the
                // hosted child supplies one.
                Help.ShowHelp(this.windowsFormsHost1.Child, strHelpFileName);
                this.OutputLog.OutputLog("help open", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            }
            else
            {
                msg = Properties.Resources.msg5077;
                buttonName1 = Properties.Resources.msg5077_buttonName1;
                ShowDialogMSG(iconSelect.Error, string.Empty, buttonName1, string.Empty, msg);

                this.OutputLog.OutputLog("[ERROR]HelpFile is not found.", ASM970.Lib.WriteLog.LogLevel.ERROR);
            }
        }
        #endregion IPanel_ヘルプ

        #region IPanel_ログアウト
        /// <summary>
        /// ログアウト
        /// </summary>
        void m_Ipanel_onLogoutClick(object sender, RoutedEventArgs e)
        {
            //ログ出力(メニューボタン)
            this.OutputLog.OutputLog("[EVENT]m_Ipanel_onLogoutClick", ASM970.Lib.WriteLog.LogLevel.VERBOSE);

            // Logout is refused while a download or a search is still running, with a message for
            // each case.
            if (m_DownloadOccer != (int)DOWNLOAD.NOTOCCER)
            {
                ShowDialogMSG(iconSelect.Information, null, Properties.Resources.msg5062, null, Properties.Resources.msg5063);
                return;
            }
            if (Spanel.IsNowSearching == true)
            {
                ShowDialogMSG(iconSelect.Information, null, Properties.Resources.msg5062, null, Properties.Resources.msg5061);
                return;
            }
            //ログ出力
            try
            {
                clsCtrlOpeLog.Other.OtherCont.Write(clsCtrlOpeLog.Other.OtherCont.OpeType.TVSClickLogout, false);
            }
            catch { }

            // The operation is logged before NormalLogout, which does not return until the next
            // sign-in is complete.
            NormalLogout();
        }
        #endregion IPanel_ログアウト

        /// <summary>
        /// セットアップ画面 開く
        /// </summary>
        void m_Ipanel_onSetupClick(object sender, RoutedEventArgs e)
        {
            //ログ出力(メニューボタン)
            this.OutputLog.OutputLog("[EVENT]m_Ipanel_onSetupClick", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            bool JudgeFlg = false;

            #region アームボタンと解除ボタンの制限(共通設定と個別設定かどうかで分岐)
            // Setup opens for an operator with the setup right or with either alarm arm/disarm
            // right; everyone else gets the server status set to Error.
            if (m_XMLs.IsASM970Setup == true)
            {
                JudgeFlg = true;
            }
            else
            {
                if ((m_XMLs.IsALMArmDis == true) || (m_XMLs.IsALMArmDisAll == true))
                {
                    JudgeFlg = true;
                }
            }

            if (JudgeFlg == true)
            {
                if (Spanel.IsNowSearching == true)//検索中は閉じないように出来るようにする
                {
                    // Non-modal message; the setup window stays closed while a search runs.
                    ShowMSG(iconSelect.Information, null, Properties.Resources.msg5062, null, Properties.Resources.msg5150);
                    return;
                }
                if (m_DownloadOccer != (int)DOWNLOAD.NOTOCCER)
                {
                    ShowMSG(iconSelect.Information, null, Properties.Resources.msg5062, null, Properties.Resources.msg5080);
                    return;
                }

                // If timeline sync failed, the status shows Error and setup is not opened.
                if (this.Ppanel.getSyncStatus == (sbyte)ERR.NG)
                {
                    m_Ipanel.ServerStatus = ServerSts.Error;
                    return;
                }

                // In the search views the timeline clock is paused while setup is open, then
                // restarted with fresh queries afterwards.
                int nowLayout = getUnderPanelOpenMode();
                if ((nowLayout == (int)VIEWMODE.SEARCH_MAP) ||
                    (nowLayout == (int)VIEWMODE.CONTROLLER_SEARCH_MAP))
                {
                    Ppanel.opeTLClock(false);
                }
                ClsRegAccess rAccess = new ClsRegAccess();
                string path = "ConfirmAlmDel";
                // Needs m_frmFm from FM_InitialSetup; the flag is stored as 1 or 0.
                rAccess.setRegData("SOFTWARE\\Lorvolin\\ASM970\\FaceMatching", path, (this.m_frmFm.ConfirmAlmDel ? 1 : 0));

                System.Windows.Point LPanelPoint = new System.Windows.Point();
                LPanelPoint.X = 0;
                LPanelPoint.Y = 0;
                System.Windows.Point dispPoint = new System.Windows.Point();
                // The setup window starts at the left panel's top-left corner on screen and spans
                // the main grid minus the outer margins of the left and right panels, at the left
                // panel's height.
                dispPoint = Lpanel.PointToScreen(LPanelPoint);

                stWindow.Top = dispPoint.Y;
                stWindow.Left = dispPoint.X;
                stWindow.Width = Grid_Main.ActualWidth - (Lpanel.Margin.Left + Rpanel.Margin.Right);
                stWindow.Height = Lpanel.ActualHeight;
                stWindow.Owner = (Window)this;
                //セットアップ画面開く
                stWindow.ShowDialog();
                if ((nowLayout == (int)VIEWMODE.SEARCH_MAP) ||
                    (nowLayout == (int)VIEWMODE.CONTROLLER_SEARCH_MAP))
                {
                    // Both timelines are queried again before the clock restarts, so their data
                    // covers anything changed during setup.
                    Ppanel_onTLGetTime(0);
                    Ppanel_onTLGetTime(1);
                    Ppanel.opeTLClock(true);
                }
            }
            else
            {
                m_Ipanel.ServerStatus = ServerSts.Error;
            }
            #endregion アームボタンと解除ボタンの制限
        }

        /// <summary>
        /// 検索画面
        /// </summary>
        void m_Ipanel_onSearchClick(object sender, RoutedEventArgs e)
        {
            //ログ出力(メニューボタン)
            this.OutputLog.OutputLog("[EVENT]m_Ipanel_onSearchClick", ASM970.Lib.WriteLog.LogLevel.VERBOSE);

            if (m_blnFaceWindow == false)
            {
            // Unless FaceWindow is 1, opening search closes the face matching form.
            m_frmFm.Close();
            }
            falm.Close();
            // Nothing changes while a search is running.
            if (!(Spanel.IsNowSearching))
            {
                // First open: ShowCTMode(4) turns CONTROLLER into CONTROLLER_SEARCH_MAP and any
                // other layout into SEARCH_MAP. The result window shown follows the search panel's
                // log type.
                if (!IsOpenSPanel)
                {
                    ShowCTMode(4);
                    if (Spanel.isAlarmlog)
                    {
                        ARpanel.VisibleChangeResultWindow(true);
                    }
                    else if (Spanel.isOpelog)
                    {
                        ORpanel.VisibleChangeResultWindow(true);
                    }
                    else
                    {
                        SRpanel.VisibleChangeResultWindow(true);
                    }
                    IsOpenSPanel = true;
                }
                else
                {
                    // Later opens reset the layout first so that mode 4 is worked out again.
                    // Example: from PLAYBACK, Cpanel is compact and Ppanel is not, so 3 then 4
                    // gives SEARCH_MAP. From CONTROLLER or PARTS, 1 then 4 gives
                    // CONTROLLER_SEARCH_MAP, which makes Ppanel compact, so the second block is
                    // skipped.
                    if (!(Cpanel.IsCompactStyle))
                    {
                        ShowCTMode(1);
                        ShowCTMode(4);
                        if (Spanel.isAlarmlog)
                        {
                            ARpanel.VisibleChangeResultWindow(true);
                        }
                        else if (Spanel.isOpelog)
                        {
                            ORpanel.VisibleChangeResultWindow(true);
                        }
                        else
                        {
                            SRpanel.VisibleChangeResultWindow(true);
                        }
                    }

                    if (!(Ppanel.IsCompactStyle))
                    {
                        ShowCTMode(3);
                        ShowCTMode(4);
                        if (Spanel.isAlarmlog)
                        {
                            ARpanel.VisibleChangeResultWindow(true);
                        }
                        else if (Spanel.isOpelog)
                        {
                            ORpanel.VisibleChangeResultWindow(true);
                        }
                        else
                        {
                            SRpanel.VisibleChangeResultWindow(true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 再生画面呼び出し
        /// </summary>
        void m_Ipanel_onPlaybackClick(object sender, RoutedEventArgs e)
        {
            //ログ出力(メニューボタン)
            this.OutputLog.OutputLog("[EVENT]m_Ipanel_onPlaybackClick", ASM970.Lib.WriteLog.LogLevel.VERBOSE);

            opePBShow();
        }
        #region MPUイベント
        void m_mpu_CameraChange(short unitId, int cameraId)
        {
            this.OutputLog.OutputLog("[EVENT]m_mpu_CameraChange [UnitID:" + unitId.ToString() + "][CameraID:" + cameraId.ToString() + "]", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            S_UnitID = unitId;
            // Whole camera number, unit times 100000 plus camera: for example, unit 3 with camera
            // 12 gives 300012.
            m_Ipanel.SetCameraNumber(unitId * 100000 + cameraId);
            ps.SetCamera(unitId, cameraId);
            // A playback that waited for its camera switch starts now.
            if (m_DVRSelectFor == 2)
            {
                m_DVRSelectFor = 0;
                playGotoDate();
            }
        }

        void m_mpu_AlarmOccur(int AlarmID, int AlarmSrcID, int SrcType, int SrcDevType, int CameraID)
        {
            this.OutputLog.OutputLog("[EVENT]m_mpu_AlarmOccur [AlarmID:" + AlarmID.ToString() + "]", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            // The alarm is stamped with this machine's local time on arrival.
            Rpanel.AddAlarm(new AlarmSt { AlarmID = AlarmID, AlarmSrcID = AlarmSrcID, srcType = SrcType, srcDevType = SrcDevType, CameraID = CameraID, Time = DateTime.Now });
        }
        #endregion MPUイベント

        #region 画面制御
        /// <summary>
        /// 表示形態の変更 (0:CONTROLLER_PLAYBACK 1:CONTROLLER 2:CONTROLLER_MAP 3:PLAYBACK 4:SEARCH 6:PARTS)
        /// </summary>
        private void ShowCTMode(int mode)
        {
            this.OutputLog.OutputLog("[CALL]ShowCTMode [" + mode.ToString() + "]", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            switch (mode)
            {
                case 0:
                    m_viewMode = VIEWMODE.CONTROLLER_PLAYBACK;
                    break;
                case 1:
                    m_viewMode = VIEWMODE.CONTROLLER;
                    break;
                case 2:
                    m_viewMode = VIEWMODE.CONTROLLER_MAP;
                    break;
                case 3:
                    m_viewMode = VIEWMODE.PLAYBACK;
                    break;
                case 4:
                    // Mode 4 depends on the layout before it: only CONTROLLER leads to
                    // CONTROLLER_SEARCH_MAP.
                    m_viewMode = (m_viewMode == VIEWMODE.CONTROLLER) ? VIEWMODE.CONTROLLER_SEARCH_MAP : VIEWMODE.SEARCH_MAP;
                    break;
                case 6:
                    m_viewMode = VIEWMODE.PARTS;
                    break;
                // An unknown mode, for example 5, leaves the layout and m_viewMode unchanged.
                default:
                    return;
            }
            bool search = (m_viewMode == VIEWMODE.SEARCH_MAP) || (m_viewMode == VIEWMODE.CONTROLLER_SEARCH_MAP);
            bool parts = (m_viewMode == VIEWMODE.PARTS);
            // The panel that is not shown full size is marked compact; from the parts view the
            // search view is opened again through the controller.
            Cpanel.IsCompactStyle = !parts && (m_viewMode != VIEWMODE.CONTROLLER) && (m_viewMode != VIEWMODE.CONTROLLER_MAP);
            // In the parts view the playback panel keeps its previous compact flag.
            if (!parts)
            {
                Ppanel.IsCompactStyle = (m_viewMode != VIEWMODE.PLAYBACK);
            }
            // The controller shows in CONTROLLER, CONTROLLER_PLAYBACK, CONTROLLER_MAP and
            // CONTROLLER_SEARCH_MAP; playback shows in PLAYBACK, CONTROLLER_PLAYBACK and
            // SEARCH_MAP; the map shows in both search views and CONTROLLER_MAP.
            Cpanel.Visibility = FMPanel.Ui.Vis(!parts && m_viewMode != VIEWMODE.PLAYBACK && m_viewMode != VIEWMODE.SEARCH_MAP);
            Ppanel.Visibility = FMPanel.Ui.Vis(m_viewMode == VIEWMODE.PLAYBACK || m_viewMode == VIEWMODE.CONTROLLER_PLAYBACK || m_viewMode == VIEWMODE.SEARCH_MAP);
            Spanel.Visibility = FMPanel.Ui.Vis(search);
            Mpanel.Visibility = FMPanel.Ui.Vis(search || m_viewMode == VIEWMODE.CONTROLLER_MAP);
            Grid_Parts.Visibility = FMPanel.Ui.Vis(parts);
            // Leaving a search view hides all three result windows.
            if (!search)
            {
                SRPanelSetup();
            }
        }

        private int getUnderPanelOpenMode()
        {
            this.OutputLog.OutputLog("[CALL]getUnderPanelOpenMode", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            // Returned as an int, and callers compare it with VIEWMODE values cast to int.
            return (int)m_viewMode;
        }

        private void ChangeFullScreen()
        {
            this.OutputLog.OutputLog("[CALL]ChangeFullScreen", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            // A toggle: borderless means full screen now, so it goes back to a bordered normal
            // window, and the other way round.
            if (this.WindowStyle == WindowStyle.None)
            {
                this.WindowStyle = WindowStyle.SingleBorderWindow;
                this.WindowState = WindowState.Normal;
            }
            else
            {
                this.WindowStyle = WindowStyle.None;
                this.WindowState = WindowState.Maximized;
            }
        }

        private void MsgDisplay(string msg)
        {
            this.OutputLog.OutputLog("[CALL]MsgDisplay", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            // Shown in the message panel without blocking.
            MsgPanel.MessageDisplay(msg);
        }

        private void ShowDialogMSG(iconSelect icon, string caption, string button1, string button2, string msg)
        {
            this.OutputLog.OutputLog("[CALL]ShowDialogMSG", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            // Blocks until the dialog closes, while ShowMSG below returns at once.
            new msgDialog(icon, caption, button1, button2, msg).ShowDialog();
        }

        private void ShowMSG(iconSelect icon, string caption, string button1, string button2, string msg)
        {
            this.OutputLog.OutputLog("[CALL]ShowMSG", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            new msgDialog(icon, caption, button1, button2, msg).Show();
        }

        private void opePBShow()
        {
            this.OutputLog.OutputLog("[CALL]opePBShow", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            ShowCTMode(3);
        }

        /// <summary>
        /// lSelPly のカメラと時刻へ再生する
        /// </summary>
        private void playGotoDate()
        {
            this.OutputLog.OutputLog("[MPU_CALL]PlayGotoDate [CameraID:" + lSelPly.camID.ToString() + "]", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            opePBShow();
            // The recorder database keeps the whole camera number (unit * 100000 + camera).
            Ppanel.SetPlayTime(m_XMLs.isGlobal ? lSelPly.camID : S_UnitID * 100000 + lSelPly.camID, lSelPly.playTime);
            // The MPU receives the plain camera ID with the select mode cast to short.
            m_mpu.PlayGotoDate((short)lSelPly.SelectMode, lSelPly.camID, lSelPly.playTime);
        }

        private void Ppanel_onTLGetTime(int tl)
        {
            this.OutputLog.OutputLog("[CALL]Ppanel_onTLGetTime", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            // Both queries use the same camera and time range of timeline tl, and tl comes back as
            // mode in the result handlers.
            m_PostgreAcc.GetAlarmData(Ppanel.TLCamera(tl), Ppanel.TLStart(tl), Ppanel.TLEnd(tl), tl);
            m_PostgreAcc.GetRecordData(Ppanel.TLCamera(tl), Ppanel.TLStart(tl), Ppanel.TLEnd(tl), tl);
        }

        private void opeSetDataFaceMatchingDisp()
        {
            this.OutputLog.OutputLog("[CALL]opeSetDataFaceMatchingDisp", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            int top, left, width, height, max;
            // The position is saved only when the form reports valid display data.
            if (m_frmFm.GetDispData(out top, out left, out width, out height, out max))
            {
                ClsRegAccess r = new ClsRegAccess();
                string key = "SOFTWARE\\Lorvolin\\ASM970\\FaceMatching\\Disp";
                r.setRegData(key, "Top", top);
                r.setRegData(key, "Left", left);
                r.setRegData(key, "Width", width);
                r.setRegData(key, "Height", height);
                r.setRegData(key, "Maximize", max);
            }
        }

        /// <summary>
        /// ログアウトしてログイン画面へ戻る
        /// </summary>
        private void NormalLogout()
        {
            this.OutputLog.OutputLog("[CALL]NormalLogout", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            // Dispose stops the timer, clock and workers; the error and search flags are then
            // reset so the next sign-in starts clean.
            Dispose();
            flgErrorState = false;
            IsOpenSPanel = false;
            // The next sign-in applies its start mode to a normal window.
            if (this.WindowStyle == WindowStyle.None)
            {
                ChangeFullScreen();
            }
            // The window is hidden while LoginCall shows its dialogs; LoginCall shows it again
            // after success or ends the process.
            this.Hide();
            LoginCall();
        }
        #endregion 画面制御

        #region スレッド
        void controlUITimer_Tick(object sender, EventArgs e)
        {
            this.OutputLog.OutputLog("[EVENT]controlUITimer_Tick", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            // 起動直後に一度だけ前面に出す
            controlUITimer.Stop();
            this.Activate();
            // Setting Topmost and clearing it again raises the window without leaving it always on
            // top.
            this.Topmost = true;
            this.Topmost = false;
        }

        void HealthCheckThread_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            this.OutputLog.OutputLog("[EVENT]HealthCheckThread_DoWork", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            // Runs on the worker thread. flgErrorState is set before the UI update, which goes
            // through the Dispatcher because WPF controls belong to the UI thread.
            while (_fConnectMPU)
            {
                bool ok = m_XMLs.HealthCheck();
                flgErrorState = !ok;
                this.Dispatcher.Invoke(new Action(() => m_Ipanel.ServerStatus = ok ? ServerSts.NoFm : ServerSts.Error));
                // At least one second per pass: an interval of 0 or below sleeps 1000 ms, and 5
                // sleeps 5000 ms.
                System.Threading.Thread.Sleep(Math.Max(1, _hlsIntValINI) * 1000);
            }
        }

        void ASC970CheckThread_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            this.OutputLog.OutputLog("[EVENT]ASC970CheckThread_DoWork", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            // The first reload comes 60 seconds after start, and the loop ends when the connection
            // flag or DBChecker is cleared.
            while (_fConnectMPU && m_XMLs.DBChecker)
            {
                System.Threading.Thread.Sleep(60000);
                // The flag is checked again after the sleep so no reload happens after a logout. A
                // result of 0 from Load is required, and the copy also needs DBCheckerLocal.
                if (_fConnectMPU && (m_XMLs.Load() == 0) && m_XMLs.DBCheckerLocal)
                {
                    m_XMLs.CopyDataToPartner();
                }
            }
        }
        #endregion スレッド

        #region IPanel_その他
        void m_Ipanel_onCameraClick(object sender, RoutedEventArgs e)
        {
            this.OutputLog.OutputLog("[EVENT]m_Ipanel_onCameraClick", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            // Returns to the plain controller layout, which also hides the search result windows.
            ShowCTMode(1);
        }

        void m_Ipanel_onFireAlarmButtonClick(object sender, RoutedEventArgs e)
        {
            this.OutputLog.OutputLog("[EVENT]m_Ipanel_onFireAlarmButtonClick", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            FR_Show();
        }

        void m_Ipanel_onFaceMatchingButtonClick(object sender, RoutedEventArgs e)
        {
            this.OutputLog.OutputLog("[EVENT]m_Ipanel_onFaceMatchingButtonClick", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            FM_Show();
        }

        void m_Ipanel_onNdImageConverterClick(object sender, RoutedEventArgs e)
        {
            this.OutputLog.OutputLog("[EVENT]m_Ipanel_onNdImageConverterClick", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            // NDImageConverter.exe in the application folder is the fallback passed when no path
            // is stored.
            string path = new ClsRegAccess().getRegString("SOFTWARE\\Lorvolin\\ASM970\\NDConverter", "Path",
                System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NDImageConverter.exe"));
            // Passes the parameter string that MainSetup built from the operation log settings.
            StartProcess(path, uc_Face.OpeLogStartUpParameter);
        }

        void m_Ipanel_onExternalAppButtonClick(object sender, RoutedEventArgs e)
        {
            this.OutputLog.OutputLog("[EVENT]m_Ipanel_onExternalAppButtonClick", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            StartProcess(m_externalAppPath, string.Empty);
        }

        private void StartProcess(string path, string arguments)
        {
            this.OutputLog.OutputLog("[CALL]StartProcess", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            // A missing or empty path does not throw; the panel shows a not-found message with the
            // path instead.
            if (System.IO.File.Exists(path))
            {
                Process.Start(path, arguments);
            }
            else
            {
                MsgDisplay(string.Format(Properties.Resources.msgFileNotFound, path));
            }
        }

        void m_Ipanel_onOperatorEnableChange(object sender, bool enable)
        {
            this.OutputLog.OutputLog("[EVENT]m_Ipanel_onOperatorEnableChange [" + enable.ToString() + "]", ASM970.Lib.WriteLog.LogLevel.VERBOSE);
            // The five content panels are switched together; the IPanel itself stays enabled, so
            // this change can be reversed.
            Lpanel.IsEnabled = enable;
            Rpanel.IsEnabled = enable;
            Cpanel.IsEnabled = enable;
            Ppanel.IsEnabled = enable;
            Spanel.IsEnabled = enable;
        }
        #endregion IPanel_その他

        #endregion  イベントハンドラ
    }
}
