using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows;
using ASC970ServerInfo;
using ASM970.Lib.RegistryAccess;
using SX850Lib;

namespace ASM970.Lib.ClsWindows
{
    public partial class LoginWindow : Window
    {
        private const string Key = "SOFTWARE\\Lorvolin\\ASM970\\Server";
        public bool isCanClose = true;
        public bool AutoLogon;
        public ICOSX850Disp m_mpu;
        public string MainHostAddr = "";
        public bool isLogon;
        public int UserID;
        public int PassWD;
        public string SelectedAsc970ServerList = "";

        public LoginWindow()
        {
            InitializeComponent();
        }

        // Fills the local IPv4 addresses (the stored one selected) and the servers.
        public void setup()
        {
            ClsRegAccess reg = new ClsRegAccess();
            cmb_local_ip.Items.Clear();
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                foreach (UnicastIPAddressInformation a in ni.GetIPProperties().UnicastAddresses)
                {
                    if (a.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        cmb_local_ip.Items.Add(a.Address.ToString());
                    }
                }
            }
            // The stored address is selected only when it is among the current IPv4 addresses;
            // otherwise the first is taken.
            cmb_local_ip.SelectedItem = reg.getRegString(Key, "LocalIPA", "");
            if ((cmb_local_ip.SelectedIndex < 0) && (cmb_local_ip.Items.Count > 0))
            {
                cmb_local_ip.SelectedIndex = 0;
            }
            cmb_server.Items.Clear();
            ClsAsc970ServerList list = new ClsAsc970ServerList();
            foreach (string s in list.Servers)
            {
                cmb_server.Items.Add(s);
            }
            // The first listed server, whatever the last used one is.
            MainHostAddr = (list.Servers.Count > 0) ? list.Servers[0] : "";
            // Shows the last used server when one is stored.
            cmb_server.Text = (list.LastServer != "") ? list.LastServer : MainHostAddr;
        }

        private void OnShown(object sender, System.EventArgs e)
        {
            if (!AutoLogon)
            {
                return;
            }
            ClsRegAccess reg = new ClsRegAccess();
            // Unreadable data for another Windows user reads as "", the same as none stored, and
            // skips auto logon.
            string id = reg.GetRegLogonData(Key, "UserID");
            string pw = reg.GetRegLogonData(Key, "UserPW");
            if ((id == "") || (pw == ""))
            {
                return;
            }
            txt_user.Text = id;
            txt_pass.Password = pw;
            // Goes through OK, so the numeric check still applies.
            OnOK(this, null);
        }

        private void OnOK(object sender, RoutedEventArgs e)
        {
            // Both must be integers. On failure UserID and PassWD are left at 0.
            if (!int.TryParse(txt_user.Text, out UserID) || !int.TryParse(txt_pass.Password, out PassWD))
            {
                new msgDialog(iconSelect.Error, Title, "OK", null, ASM970.control.GUI.MainWindow.Properties.Resources.msgLoginNumber).ShowDialog();
                return;
            }
            SelectedAsc970ServerList = cmb_server.Text.Trim();
            m_mpu.IPLocalAddress = cmb_local_ip.Text;
            m_mpu.IPRemoteAddress = SelectedAsc970ServerList;
            isLogon = true;
            // Hidden, not closed, so the caller can read the fields and show the window again.
            Hide();
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            isLogon = false;
            Hide();
        }

        // While closing is not allowed, the close box acts as Cancel.
        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (isCanClose)
            {
                return;
            }
            // Cancel is set first so the window survives and is only hidden.
            e.Cancel = true;
            OnCancel(this, null);
        }
    }
}
