// Stand-in for the app's web server: answers the form actions the app posts (field "a") and serves the stored files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using StbImageSharp;

namespace DrawHomeServer
{
    public class Server
    {
        const string XmlHead = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>";
        static readonly Dictionary<string, string[]> Needs = new Dictionary<string, string[]>
        {
            { "userPostPlan", new[] { "username", "scene_number", "thumb", "file" } },
            { "userGetPlan", new[] { "username", "scene_number" } },
            { "userDelPlan", new[] { "id" } },
            { "layoutShare", new[] { "scene_id", "username", "content", "address", "size" } },
            { "ordergetcode", new[] { "username", "uuid" } },
            { "Get_Userfavorite", new[] { "username" } },
            { "imageSearch", new[] { "image" } },
        };

        HttpListener Listener;
        Thread Loop;
        string Data;
        readonly object Lock = new object();
        public string Url { get; private set; }
        public Action<string> Log;

        public void Start(int port, string dataFolder)
        {
            Data = Path.GetFullPath(dataFolder);
            Directory.CreateDirectory(Data);
            Url = "http://127.0.0.1:" + port + "/";
            Listener = new HttpListener();
            Listener.Prefixes.Add(Url);
            Listener.Start();
            Loop = new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext ctx;
                    try { ctx = Listener.GetContext(); }
                    catch { return; }
                    ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
                }
            }) { IsBackground = true };
            Loop.Start();
        }

        public void Stop()
        {
            Listener.Close();
            Loop.Join();
        }

        void Handle(HttpListenerContext ctx)
        {
            HttpListenerRequest req = ctx.Request;
            byte[] body;
            try
            {
                if (req.HttpMethod == "GET")
                {
                    Log?.Invoke("GET " + req.Url.AbsolutePath);
                    string path = req.Url.AbsolutePath.StartsWith("/files/") ? Path.GetFullPath(Path.Combine(Data, Uri.UnescapeDataString(req.Url.AbsolutePath.Substring(7)))) : "";
                    if (path.StartsWith(Data + Path.DirectorySeparatorChar) && File.Exists(path))
                        body = File.ReadAllBytes(path);
                    else
                    {
                        ctx.Response.StatusCode = 404;
                        body = Encoding.UTF8.GetBytes("not found");
                    }
                }
                else
                {
                    List<(string Name, byte[] Value)> form = ReadForm(req);
                    string a = Text(form, "a");
                    Log?.Invoke(a ?? "(no a)");
                    string answer;
                    lock (Lock)
                        answer = Answer(a, form);
                    body = Encoding.UTF8.GetBytes(answer);
                }
            }
            catch (Exception e)
            {
                ctx.Response.StatusCode = 500;
                body = Encoding.UTF8.GetBytes(e.Message);
            }
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }

        string Answer(string a, List<(string Name, byte[] Value)> f)
        {
            if (a == null)
                return "-1*缺少字段: a";
            if (!Needs.ContainsKey(a))
                return "-1*未知的操作: " + a;
            string missing = Needs[a].FirstOrDefault(n => Text(f, n) == null);
            if (missing != null)
                return "-1*缺少字段: " + missing;
            string plans = Path.Combine(Data, "plans");
            switch (a)
            {
                case "userPostPlan":
                    {
                        string id = Next("plan").ToString();
                        string dir = Path.Combine(plans, id);
                        Directory.CreateDirectory(dir);
                        File.WriteAllBytes(Path.Combine(dir, "thumb.jpg"), Bytes(f, "thumb"));
                        File.WriteAllBytes(Path.Combine(dir, "plan.zip"), Bytes(f, "file"));
                        new XElement("plan", new XAttribute("username", Text(f, "username")), new XAttribute("scene_number", Text(f, "scene_number")),
                            new XAttribute("title", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"))).Save(Path.Combine(dir, "info.xml"));
                        return "1*" + id;
                    }
                case "userGetPlan":
                    {
                        XElement note = new XElement("note");
                        if (Directory.Exists(plans))
                            foreach (string dir in Directory.GetDirectories(plans).OrderBy(d => int.Parse(Path.GetFileName(d))))
                            {
                                XElement info = XElement.Load(Path.Combine(dir, "info.xml"));
                                if ((string)info.Attribute("username") != Text(f, "username") || (string)info.Attribute("scene_number") != Text(f, "scene_number"))
                                    continue;
                                string id = Path.GetFileName(dir);
                                note.Add(new XElement("plan", new XAttribute("id", id), new XAttribute("title", (string)info.Attribute("title")),
                                    new XAttribute("thumb", Url + "files/plans/" + id + "/thumb.jpg"), new XAttribute("file", Url + "files/plans/" + id + "/plan.zip")));
                            }
                        return XmlHead + note.ToString(SaveOptions.DisableFormatting);
                    }
                case "userDelPlan":
                    {
                        string id = Text(f, "id");
                        if (!int.TryParse(id, out _) || !Directory.Exists(Path.Combine(plans, id)))
                            return "-1*方案不存在: " + id;
                        Directory.Delete(Path.Combine(plans, id), true);
                        return "1*";
                    }
                case "layoutShare":
                    {
                        int n = Next("share");
                        Directory.CreateDirectory(Path.Combine(Data, "shares"));
                        new XElement("share", Needs[a].Select(k => new XAttribute(k, Text(f, k))), new XAttribute("time", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")))
                            .Save(Path.Combine(Data, "shares", n + ".xml"));
                        return "1*" + Url + "files/shares/" + n + ".xml";
                    }
                case "ordergetcode":
                    return "1*" + DateTime.Now.ToString("yyyyMMdd") + Next("order").ToString("D4");
                case "Get_Userfavorite":
                    {
                        // favorites.txt: one "username*productid" per line; the favourite's id is its line number.
                        XElement note = new XElement("note");
                        string file = Path.Combine(Data, "favorites.txt");
                        string[] lines = File.Exists(file) ? File.ReadAllLines(file) : new string[0];
                        for (int i = 0; i < lines.Length; i++)
                        {
                            string[] p = lines[i].Split('*');
                            if (p.Length == 2 && p[0] == Text(f, "username"))
                                note.Add(new XElement("favorite", new XAttribute("id", i + 1), new XAttribute("proid", p[1])));
                        }
                        return XmlHead + note.ToString(SaveOptions.DisableFormatting);
                    }
                default:
                    return ImageSearch(f);
            }
        }

        string ImageSearch(List<(string Name, byte[] Value)> f)
        {
            float[] sent = Signature(Bytes(f, "image"));
            if (sent == null)
                return "-1*图片格式错误";
            // products/<id>.<ext> or products/<id>/<any image>; an id keeps its best image's score.
            string dir = Path.Combine(Data, "products");
            Dictionary<string, int> scores = new Dictionary<string, int>();
            if (Directory.Exists(dir))
                foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                {
                    float[] sig = Signature(File.ReadAllBytes(file));
                    if (sig == null)
                        continue;
                    string id = Path.GetFileNameWithoutExtension(Path.GetRelativePath(dir, file).Split(Path.DirectorySeparatorChar)[0]);
                    int score = (int)Math.Round(100 - sent.Zip(sig, (x, y) => Math.Abs(x - y)).Average() / 2.55f);
                    if (!scores.TryGetValue(id, out int old) || score > old)
                        scores[id] = score;
                }
            if (scores.Count == 0)
                return "-1*没有产品图片";
            return "1*" + string.Join("$", scores.OrderByDescending(p => p.Value).ThenBy(p => p.Key, StringComparer.Ordinal).Take(10).Select(p => p.Key + "-" + p.Value));
        }

        // Average colour of each cell of a 4x4 grid, RGB 0..255.
        static float[] Signature(byte[] bytes)
        {
            ImageResult img;
            try { img = ImageResult.FromMemory(bytes, ColorComponents.RedGreenBlue); }
            catch { return null; }
            float[] sig = new float[48];
            int[] count = new int[16];
            for (int y = 0; y < img.Height; y++)
                for (int x = 0; x < img.Width; x++)
                {
                    int cell = y * 4 / img.Height * 4 + x * 4 / img.Width, i = (y * img.Width + x) * 3;
                    for (int c = 0; c < 3; c++)
                        sig[cell * 3 + c] += img.Data[i + c];
                    count[cell]++;
                }
            for (int k = 0; k < sig.Length; k++)
                sig[k] /= Math.Max(1, count[k / 3]);
            return sig;
        }

        int Next(string name)
        {
            string file = Path.Combine(Data, "counters", name + ".txt");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            int n = File.Exists(file) ? int.Parse(File.ReadAllText(file)) + 1 : 1;
            File.WriteAllText(file, n.ToString());
            return n;
        }

        static byte[] Bytes(List<(string Name, byte[] Value)> f, string name)
        {
            return f.Where(p => p.Name == name).Select(p => p.Value).FirstOrDefault();
        }

        static string Text(List<(string Name, byte[] Value)> f, string name)
        {
            byte[] b = Bytes(f, name);
            return b == null ? null : Encoding.UTF8.GetString(b);
        }

        static List<(string Name, byte[] Value)> ReadForm(HttpListenerRequest req)
        {
            MemoryStream ms = new MemoryStream();
            req.InputStream.CopyTo(ms);
            byte[] b = ms.ToArray();
            List<(string Name, byte[] Value)> form = new List<(string Name, byte[] Value)>();
            string type = req.ContentType ?? "";
            int bi = type.IndexOf("boundary=");
            if (type.StartsWith("multipart/form-data") && bi >= 0)
            {
                byte[] delim = Encoding.ASCII.GetBytes("--" + type.Substring(bi + 9).Split(';')[0].Trim('"'));
                int pos = b.AsSpan().IndexOf(delim);
                while (pos >= 0)
                {
                    int start = pos + delim.Length + 2;
                    if (start > b.Length || b[start - 2] == '-')
                        break;
                    int next = b.AsSpan(start).IndexOf(delim) + start;
                    if (next < start)
                        break;
                    int headEnd = b.AsSpan(start).IndexOf("\r\n\r\n"u8) + start;
                    string head = Encoding.UTF8.GetString(b, start, headEnd - start);
                    int ni = head.IndexOf(" name=\"") + 7;
                    form.Add((head.Substring(ni, head.IndexOf('"', ni) - ni), b[(headEnd + 4)..(next - 2)]));
                    pos = next;
                }
            }
            else
                foreach (string pair in Encoding.UTF8.GetString(b).Split('&', StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] kv = pair.Split('=', 2);
                    form.Add((WebUtility.UrlDecode(kv[0]), Encoding.UTF8.GetBytes(kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "")));
                }
            return form;
        }
    }
}
