// A stand-in for the update server, so that the update check can be tried on this machine.
// Usage: UpdateServer <port> <folder of release files named TalroVel_v<version><name>.zip>
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
namespace talrovel
{
    public class UpdateServer
    {
        private static readonly Regex Release = new Regex(@"^TalroVel_v(\d+(?:\.\d+){1,3})(.*)\.zip$");

        public static void Main(string[] args)
        {
            String folder = args[1];
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
            listener.Start();
            Console.WriteLine("Serving " + folder + " on http://127.0.0.1:" + args[0]);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                String path = context.Request.Url.AbsolutePath;
                byte[] body = null;
                if (path == "/php/update.php") body = NewestRelease(folder);
                else if (path.StartsWith("/software/"))
                {
                    String file = Path.Combine(folder, Path.GetFileName(path));
                    if (File.Exists(file)) body = File.ReadAllBytes(file);
                }
                if (body == null) context.Response.StatusCode = 404;
                else context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        // The newest release's version on the first line, its name, when it has one, on the second
        private static byte[] NewestRelease(String folder)
        {
            Version newest = null;
            String name = null;
            foreach (String file in Directory.GetFiles(folder))
            {
                Match match = Release.Match(Path.GetFileName(file));
                if (!match.Success) continue;
                Version version = new Version(match.Groups[1].Value);
                if (newest != null && version <= newest) continue;
                newest = version;
                name = match.Groups[2].Value;
            }
            if (newest == null) return null;
            return Encoding.ASCII.GetBytes(newest + (name == "" ? "" : "\n" + name));
        }
    }
}
