/*
 * Runs the update check as its own Windows Forms program. Main quits unless the user passed check
 * or automatic checks are on; otherwise it starts a check with the program's version and runs a
 * message loop around the dialog. The reply arrives on another thread, where onRequestFinished
 * parses it and posts the choice of download link, up-to-date, no-internet or a quiet exit to the
 * dialog's thread.
 */
using System;
using System.Text;
using System.Windows.Forms;
namespace talrovel
{
    public class Program : ApplicationContext, DMDAsyncRequestCallback
    {
        private const int UpdateRequestID = 1;
        /// <summary>
        /// ToString(3) sends only major.minor.build, e.g. 1.0.0, as the check's version.
        /// </summary>
        private static readonly Version OwnVersion = typeof(Program).Assembly.GetName().Version;
        public readonly CheckForUpdateForm Form = new CheckForUpdateForm();

        [STAThread]
        static void Main(string[] args)
        {
            // Only an exact first argument of check forces a visible check; with automatic checks
            // off nothing else runs.
            bool forceCheck = args.Length > 0 && args[0] == "check";
            if (!forceCheck && !CheckForUpdateForm.isAutomaticUpdateEnabled()) return;
            Program program = new Program();
            if (forceCheck) program.Form.Show();
            CheckForUpdateForm.CheckForUpdate(OwnVersion.ToString(3), UpdateRequestID, program, forceCheck);
            Application.Run(program);
        }

        public Program()
        {
            // Closing the dialog ends the message loop that Application.Run started.
            Form.FormClosed += (sender, e) => ExitThread();
            IntPtr handle = Form.Handle; //the dialog's window takes the results even while it is hidden
        }

        //Called on the request's worker thread
        public void onRequestFinished(bool success, bool forceCheck, int requestID, StringBuilder data)
        {
            String[] reply = data.ToString().Split('\n');
            Version serverVersion = null;
            // A reply that is not a version, such as an HTML error page, leaves serverVersion
            // null, the same as a failed request.
            if (success) Version.TryParse(reply[0].Trim(), out serverVersion);
            String versionName = reply.Length > 1 ? reply[1].Trim() : "";
            // BeginInvoke needs the handle created in the constructor and runs the choice on the
            // dialog's thread.
            Form.BeginInvoke(new MethodInvoker(() =>
            {
                // Example: a server reply of 1.1.0 beats 1.0.0.x on the minor part, so the link is
                // shown even on an automatic check.
                if (serverVersion != null && serverVersion > OwnVersion)
                {
                    Form.ShowDownloadLink(serverVersion, versionName);
                    Form.Show();
                }
                else if (!forceCheck) ExitThread();
                else if (serverVersion != null) Form.ShowUpToDate();
                else Form.ShowNoInternet();
            }));
        }
    }
}
