using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Net;
using System.Diagnostics;
#if !OPENTK_1
using OpenTK.Graphics.OpenGL4;
#else
using OpenTK.Graphics.OpenGL;
#endif
namespace talrovel
{
    public class RequestState
    {
        private const int BufferSize = 1024;
        public StringBuilder RequestData;
        public byte[] BufferRead;
        public HttpWebRequest Request;
        public Stream ResponseStream;
        public Decoder StreamDecode = Encoding.UTF8.GetDecoder();

        public RequestState()
        {
            BufferRead = new byte[BufferSize];
            RequestData = new StringBuilder(String.Empty);
            Request = null;
            ResponseStream = null;
        }
    }
    public partial class CheckForUpdateForm : Form
    {
        private static String AutoUpdateFile     =   Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\talrovel\\update.bin";
        private static String UpdateServer       =   Environment.GetEnvironmentVariable("TALROVEL_UPDATE_SERVER") ?? "https://www.updates.example";
        public CheckForUpdateForm()
        {
            InitializeComponent();
            this.Padding = new System.Windows.Forms.Padding(2);
            llStatus.Text = "Checking for updates.\n\nPlease wait...";
            llStatus.LinkArea = new LinkArea(0, 0);
        }
        public static bool isAutomaticUpdateEnabled() {
            return isCheckForUpdatesEnabled();
        }
        public static void CheckForUpdate(String version, int requestID, DMDAsyncRequestCallback callback, bool forceCheck) {
            if (DMDAsyncRequest.IsLoading) return;
            new DMDAsyncRequest().Load(UpdateServer + "/php/update.php?"+version, requestID, callback, forceCheck);
        }

        public void ShowDownloadLink(Version serverVersion, String versionName) {
            llStatus.Text = "A newer version of TalroVel v" + serverVersion + " is now available for download\n\n";
            String dl = UpdateServer + "/software/TalroVel_v" + serverVersion + versionName +".zip";
            llStatus.Text += dl;
            llStatus.LinkArea = new LinkArea(llStatus.Text.Length - dl.Length, dl.Length);
            llStatus.Text += "\n\nClose and uninstall the current version before installing the new one";
            llStatus.Refresh();
        }
        public void ShowUpToDate() {
            llStatus.Text = "Your version is up-to-date";
            llStatus.LinkArea = new LinkArea(0, 0);
            llStatus.Refresh();
        }
        public void ShowNoInternet() {
            llStatus.Text = "No internet connection. Please try again later";
            llStatus.LinkArea = new LinkArea(0, 0);
            llStatus.Refresh();
        }
        private void CheckForUpdateForm_Load(object sender, EventArgs e)
        {
            chkAutoUpdate.Checked = isCheckForUpdatesEnabled();
        }
        private void llStatus_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start(llStatus.Text.Substring(e.Link.Start, e.Link.Length));
            Close();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }
        private static bool isCheckForUpdatesEnabled()
        {
            bool isEnabled = true;
            if (!File.Exists(AutoUpdateFile)) return isEnabled;
            FileStream fs = File.OpenRead(AutoUpdateFile);
            isEnabled = fs.ReadByte() == 1;
            fs.Close();
            return isEnabled;
        }
        private static void setCheckForUpdatesEnabled(bool status)
        {
            Directory.CreateDirectory(AutoUpdateFile.Substring(0, AutoUpdateFile.LastIndexOf('\\')));
            FileStream fs = File.Create(AutoUpdateFile);
            fs.WriteByte(status ? (byte)1 : (byte)0);
            fs.Flush();
            fs.Close();
        }

        private void chkAutoUpdate_CheckedChanged(object sender, EventArgs e)
        {
            setCheckForUpdatesEnabled(chkAutoUpdate.Checked);
        }
        private void CheckForUpdateForm_Paint(object sender, PaintEventArgs e)
        {
            using (Pen pen = new Pen(Brushes.Black, 2))
                e.Graphics.DrawRectangle(pen, this.DisplayRectangle);
        }
    }
}
