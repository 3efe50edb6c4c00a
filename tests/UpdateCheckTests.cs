/*
 * Tests the update check in two groups, run one at a time because they share the setting folder,
 * the static loading flag and local ports. ProgramTests hand replies straight to
 * Program.onRequestFinished, pump Windows messages until the dialog's status changes or the
 * program's thread ends, and then read the dialog's controls by name. One of them starts the built
 * program as a process against a local server. DMDAsyncRequestTests run DMDAsyncRequest.Load
 * against one-shot HttpListener or raw TcpListener servers and wait on a callback that records
 * what it was handed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using talrovel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ProgramTests
{
    // Deleted where a test needs the setting as on a fresh machine: automatic checks on
    private static readonly String SettingFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "talrovel");

    private static LinkLabel Status(Program program)
    {
        return (LinkLabel)program.Form.Controls["llStatus"];
    }

    // Hands the program a request's result as DMDAsyncRequest does, and says whether the program ended
    private static bool Finish(Program program, bool success, bool forceCheck, String reply)
    {
        bool ended = false;
        // Subscribed before the call, so an exit raised while messages are pumped is not missed.
        program.ThreadExit += (sender, e) => ended = true;
        // The status text before the call, so a change shows that the posted delegate has run.
        String waiting = Status(program).Text;
        program.onRequestFinished(success, forceCheck, 1, new StringBuilder(reply));
        // Pumps messages for up to 10 s, because the result is posted with BeginInvoke and runs
        // only when this thread handles it.
        Stopwatch watch = Stopwatch.StartNew();
        while (!ended && Status(program).Text == waiting && watch.ElapsedMilliseconds < 10000) Application.DoEvents();
        return ended;
    }

    [Fact]
    public void NewerVersionOpensTheDialogWithItsDownloadLink()
    {
        Program program = new Program();
        // Split on newline leaves 1.1.0\r and _beta\r, and Trim removes the \r, so the name is
        // _beta; the automatic check must not end the program.
        Assert.False(Finish(program, true, false, "1.1.0\r\n_beta\r\n"));
        LinkLabel status = Status(program);
        // The link's text is cut out of the label by its LinkArea, so the test checks the sentence
        // around it and the link on its own.
        String link = status.Text.Substring(status.LinkArea.Start, status.LinkArea.Length);
        Assert.Equal("A newer version of TalroVel v1.1.0 is now available for download\n\n" + link
            + "\n\nClose and uninstall the current version before installing the new one", status.Text);
        Assert.StartsWith("http", link);
        Assert.EndsWith("/software/TalroVel_v1.1.0_beta.zip", link);
        Assert.True(program.Form.Visible);
    }

    [Fact]
    public void UserCheckTellsUpToDateOrNoInternet()
    {
        Program program = new Program();
        // The test expects 1.0.0 to parse but not to be newer than the built version, which gives
        // the up-to-date text.
        Finish(program, true, true, "1.0.0");
        Assert.Equal("Your version is up-to-date", Status(program).Text);
        program = new Program();
        // A failed request leaves serverVersion null, so a user's check says no internet.
        Finish(program, false, true, "");
        Assert.Equal("No internet connection. Please try again later", Status(program).Text);
        program = new Program();
        // This reply does not parse as a version, so it is handled like a failed request.
        Finish(program, true, true, "<html>Not Found</html>");
        Assert.Equal("No internet connection. Please try again later", Status(program).Text);
    }

    [Fact]
    public void AutomaticCheckEndsHiddenWhenNotNewer()
    {
        Program program = new Program();
        // With forceCheck false and no newer version, ExitThread runs, so Finish reports the end
        // and the dialog stays hidden.
        Assert.True(Finish(program, true, false, "1.0.0"));
        Assert.False(program.Form.Visible);
    }

    [Fact]
    public void CloseButtonClosesTheDialogAndEndsTheProgram()
    {
        Program program = new Program();
        bool ended = false;
        program.ThreadExit += (sender, e) => ended = true;
        program.Form.Show();
        ((Button)program.Form.Controls["btnClose"]).PerformClick();
        Assert.True(program.Form.IsDisposed);
        Assert.True(ended);
    }

    [Fact]
    public void CheckboxTurnsAutomaticChecksOffAndOn()
    {
        // Without the setting folder the checkbox must start checked, as on a fresh machine.
        if (Directory.Exists(SettingFolder)) Directory.Delete(SettingFolder, true);
        Program program = new Program();
        program.Form.Show();
        CheckBox automatic = (CheckBox)program.Form.Controls["chkAutoUpdate"];
        Assert.True(automatic.Checked);
        automatic.Checked = false;
        // Unchecking must store a single zero byte in update.bin.
        Assert.Equal(new byte[] { 0 }, File.ReadAllBytes(Path.Combine(SettingFolder, "update.bin")));
        Assert.False(CheckForUpdateForm.isAutomaticUpdateEnabled());
        automatic.Checked = true;
        Assert.True(CheckForUpdateForm.isAutomaticUpdateEnabled());
        program.Form.Close();
    }

    [Fact]
    public async Task StartAsksTheConfiguredServerWithItsVersionAndEndsWhenNotNewer()
    {
        // The launched program starts with no arguments, so the setting must allow the automatic
        // check or it quits before asking.
        if (Directory.Exists(SettingFolder)) Directory.Delete(SettingFolder, true);
        int port = DMDAsyncRequestTests.FreePort();
        Task<String> asked = DMDAsyncRequestTests.Serve(port, "1.0.0");
        ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + typeof(Program).Assembly.Location + "\"");
        start.UseShellExecute = false;
        // Points the program at the local server instead of its usual one.
        start.EnvironmentVariables["TALROVEL_UPDATE_SERVER"] = "http://127.0.0.1:" + port;
        Process program = Process.Start(start);
        // The reply 1.0.0 is not newer, so the hidden automatic check must end the process within
        // 30 s.
        Assert.True(program.WaitForExit(30000));
        // The query part must be the program's three-part version.
        Assert.Equal("/php/update.php?1.0.0", await asked);
    }
}

public class DMDAsyncRequestTests
{
    /// <summary>
    /// Records the callback's arguments and sets Given, so a test thread can wait for a result from
    /// another thread.
    /// </summary>
    private class Answer : DMDAsyncRequestCallback
    {
        public readonly ManualResetEvent Given = new ManualResetEvent(false);
        public bool Success, ForceCheck;
        public int RequestID;
        public String Data;

        public void onRequestFinished(bool success, bool forceCheck, int requestID, StringBuilder data)
        {
            Success = success;
            ForceCheck = forceCheck;
            RequestID = requestID;
            Data = data.ToString();
            Given.Set();
        }
    }

    internal static int FreePort()
    {
        // Port 0 lets the system choose a free port, which is read and then released for the test
        // server.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    // An update server on 127.0.0.1 that answers one request with the reply, and tells what was asked;
    // it closes after 30 s, so that a test whose request never comes fails
    internal static Task<String> Serve(int port, String reply)
    {
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Task.Delay(30000).ContinueWith(task => listener.Close());
        return Task.Run(() =>
        {
            HttpListenerContext context = listener.GetContext();
            byte[] body = Encoding.ASCII.GetBytes(reply);
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
            // PathAndQuery gives e.g. /php/update.php?1.0.0, which the tests compare.
            return context.Request.Url.PathAndQuery;
        });
    }

    private static Answer Load(String url, int requestID, bool forceCheck)
    {
        // DMDAsyncRequest.IsLoading is static, so this waits up to 10 s for a load left over from
        // an earlier test.
        SpinWait.SpinUntil(() => !DMDAsyncRequest.IsLoading, 10000);
        Answer answer = new Answer();
        new DMDAsyncRequest().Load(url, requestID, answer, forceCheck);
        // The callback must come within 10 s, whether or not the request succeeded.
        Assert.True(answer.Given.WaitOne(10000));
        return answer;
    }

    [Fact]
    public async Task LoadHandsOnTheServersReply()
    {
        int port = FreePort();
        Task<String> asked = Serve(port, "1.1.0\n_beta");
        // The ID 7 and forceCheck true must come back unchanged, along with the body as sent.
        Answer answer = Load("http://127.0.0.1:" + port + "/php/update.php?1.0.0", 7, true);
        Assert.Equal("/php/update.php?1.0.0", await asked);
        Assert.True(answer.Success);
        Assert.True(answer.ForceCheck);
        Assert.Equal(7, answer.RequestID);
        Assert.Equal("1.1.0\n_beta", answer.Data);
    }

    [Fact]
    public void LoadFailsWhereNothingListensOrTheReplyBreaksOff()
    {
        // Nothing listens on a freshly released port, so the connection fails; the ID and flag
        // must still be handed back.
        Answer answer = Load("http://127.0.0.1:" + FreePort() + "/php/update.php?1.0.0", 3, false);
        Assert.False(answer.Success);
        Assert.False(answer.ForceCheck);
        Assert.Equal(3, answer.RequestID);

        // The connection drops while the reply's body is read
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Task.Run(() =>
        {
            using (Socket client = listener.AcceptSocket())
            {
                client.Receive(new byte[4096]);
                // The headers promise 100 bytes but only 3 are sent, so the reader is still
                // waiting for the rest.
                client.Send(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 100\r\n\r\n1.1"));
                Thread.Sleep(500);
                // A zero linger time makes disposing the socket reset the connection, so the
                // reader gets an error in the middle of the body.
                client.LingerState = new LingerOption(true, 0);
            }
            // Stopped after its single connection.
            listener.Stop();
        });
        answer = Load("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/php/update.php?1.0.0", 4, false);
        Assert.False(answer.Success);
        Assert.Equal(4, answer.RequestID);
    }
}
