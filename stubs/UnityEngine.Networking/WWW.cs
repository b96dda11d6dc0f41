// Stand-in for Unity's UnityEngine.WWW and WWWForm: real HTTP on a background task, only to hosts mapped to this machine in stubs/GameServer/hosts.json.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Host;

namespace UnityEngine.Networking
{
    // BoosterButton imports this namespace without using it; a namespace needs a type.
    internal static class NetworkingNamespace { }
}

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));

        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
    }

    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient Client = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(10) };

        volatile bool done;

        public string text { get; private set; } = string.Empty;
        public string error { get; private set; }
        public override bool keepWaiting => !done;

        public WWW(string url, WWWForm form)
        {
            string target = Resolve(url);
            if (target == null)
            {
                error = "no network";
                done = true;
                return;
            }
            Task.Run(() => Send(target, form));
        }

        // The host of the URL must be mapped in hosts.json; it is sent to the game server stand-in's port.
        static string Resolve(string url)
        {
            if (Device.Offline || !Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
                return null;
            var hosts = ServiceFiles.Settings<Dictionary<string, string>>("GameServer/hosts.json");
            if (!hosts.TryGetValue(uri.Host, out string address))
                return null;
            return new UriBuilder(uri) { Host = address, Port = GameServer.Port }.Uri.ToString();
        }

        async Task Send(string url, WWWForm form)
        {
            try
            {
                using HttpResponseMessage response = await Client.PostAsync(url, new FormUrlEncodedContent(form.fields));
                text = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            done = true;
        }
    }
}
