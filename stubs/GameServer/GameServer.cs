// Stand-in for the game's web server (api/proc.asp, api/jewel.asp, api/jewel_del.asp) on a loopback port; its files are in the data folder.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;

namespace Host
{
    public static class GameServer
    {
        const string LogFile = "server_gem_log.txt";
        /// <summary>Gems waiting for a player: e-mail to count. A test or a person edits it to grant gems.</summary>
        const string GemsFile = "server_gems.json";
        static readonly object Lock = new object();
        static HttpListener listener;

        public static int Port { get; private set; }

        public static void Start()
        {
            if (listener != null)
                return;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            listener.Start();
            Task.Run(() => Serve(listener));
        }

        public static void Stop()
        {
            listener?.Close();
            listener = null;
            Port = 0;
        }

        static async Task Serve(HttpListener l)
        {
            while (l.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await l.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                string answer;
                lock (Lock)
                    answer = Answer(context.Request.Url.AbsolutePath, HttpUtility.ParseQueryString(body));
                byte[] bytes = Encoding.UTF8.GetBytes(answer ?? string.Empty);
                context.Response.StatusCode = answer == null ? 404 : 200;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        static string Json(long jewel) => JsonSerializer.Serialize(new { jewel, message = "sucess" });

        static string Answer(string path, NameValueCollection form)
        {
            string uid = form["uid"];
            switch (path)
            {
                case "/api/proc.asp":
                    string line = "uid=" + uid + " jewel=" + form["jewel"] + " email=" + form["email"];
                    File.AppendAllText(Device.DataPath(LogFile), DateTime.Now.ToString("s") + " " + line + Environment.NewLine);
                    Device.Print("server", "gem log " + line);
                    return Json(0);
                case "/api/jewel.asp":
                    ServiceFiles.Load<Dictionary<string, long>>(GemsFile).TryGetValue(uid, out long waiting);
                    Device.Print("server", "gems waiting for " + uid + ": " + waiting);
                    return waiting > 0 ? Json(waiting) : string.Empty;
                case "/api/jewel_del.asp":
                    var gems = ServiceFiles.Load<Dictionary<string, long>>(GemsFile);
                    gems.Remove(uid);
                    ServiceFiles.Save(GemsFile, gems);
                    Device.Print("server", "gems cleared for " + uid);
                    return Json(0);
            }
            Device.Print("server", "not found: " + path);
            return null;
        }
    }
}
