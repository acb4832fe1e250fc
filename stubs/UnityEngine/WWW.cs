// Stand-in for Unity's WWW and WWWForm: file:// reads from disk, http(s) GET/POST (multipart form) through HttpClient.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    public partial class WWW : CustomYieldInstruction, IDisposable
    {
        internal static int pending;
        byte[] data;
        string err, dir;
        volatile bool done;
        AssetBundle bundle;
        CancellationTokenSource cts;

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            // Unlike Unity's WWW, which loads file URLs in the background, this stub reads the
            // file at once in the constructor. keepWaiting is therefore false from the start, and
            // bytes and error are ready before any yield.
            if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
            {
                string p = url.Substring(5);
                if (p.StartsWith("//")) p = p.Substring(2);
                if (p.Length > 2 && p[0] == '/' && p[2] == ':') p = p.Substring(1);
                p = Uri.UnescapeDataString(p);
                dir = Path.GetDirectoryName(p);
                try { data = File.ReadAllBytes(p); }
                catch (Exception) { err = "Couldn't open file " + p; data = new byte[0]; }
                done = true;
                return;
            }
            Interlocked.Increment(ref pending);
            cts = new CancellationTokenSource();
            _ = Send(form);
        }
        async Task Send(WWWForm form)
        {
            try
            {
                using var req = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (form != null) req.Content = form.Content();
                using var res = await Http.Client.SendAsync(req, cts.Token);
                data = await res.Content.ReadAsByteArrayAsync();
                if (!res.IsSuccessStatusCode) err = (int)res.StatusCode + " " + res.ReasonPhrase;
            }
            catch (Exception e) { err = e.Message; data ??= new byte[0]; }
            finally { done = true; Interlocked.Decrement(ref pending); }
        }

        public string url { get; }
        public override bool keepWaiting => !done;
        public string error => done ? err : null;
        public byte[] bytes => done ? data : new byte[0];
        public string text => Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
        public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
        public AssetBundle assetBundle => bundle ??= AssetBundle.Load(bytes, dir ?? "");
        public void Dispose() => cts?.Cancel();
    }

    public partial class WWWForm
    {
        readonly List<(string name, byte[] data, string file, string mime)> parts = new List<(string, byte[], string, string)>();
        public void AddField(string fieldName, string value) => parts.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, "text/plain; charset=utf-8"));
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            bool png = contents.Length > 8 && contents[0] == 0x89 && contents[1] == 'P' && contents[2] == 'N' && contents[3] == 'G';
            parts.Add((fieldName, contents, fileName ?? fieldName + (png ? ".png" : ".dat"), mimeType ?? (png ? "image/png" : "application/octet-stream")));
        }
        internal HttpContent Content()
        {
            var m = new MultipartFormDataContent();
            foreach (var p in parts)
            {
                var c = new ByteArrayContent(p.data);
                c.Headers.ContentType = MediaTypeHeaderValue.Parse(p.mime);
                c.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data") { Name = "\"" + p.name + "\"", FileName = p.file == null ? null : "\"" + p.file + "\"" };
                m.Add(c);
            }
            return m;
        }
    }
}
