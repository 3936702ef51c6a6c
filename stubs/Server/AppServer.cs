// Stand-in for the app's server (catalog, simulation, image search): a small HTTP server on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using StbImageSharp;
using StbImageWriteSharp;
using Rgba = StbImageSharp.ColorComponents;

namespace AppServerStub
{
    public sealed class AppServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly string dir, outDir = Path.Combine(Path.GetTempPath(), "appserver-" + Guid.NewGuid().ToString("N"));
        readonly JToken categories, layer, fabricNames;
        int simulations;
        public string BaseURL { get; }

        AppServer(string catalogDir)
        {
            dir = catalogDir ?? Path.Combine(AppContext.BaseDirectory, "catalog");
            var catalog = JObject.Parse(File.ReadAllText(Path.Combine(dir, "catalog.json")));
            (categories, layer, fabricNames) = (catalog["categories"], catalog["layer"], catalog["fabrics"]);
            Directory.CreateDirectory(outDir);
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            BaseURL = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add(BaseURL + "/");
            listener.Start();
            Task.Run(Loop);
        }

        public static AppServer Start(string catalogDir = null) => new AppServer(catalogDir);

        public void Dispose()
        {
            listener.Close();
            Directory.Delete(outDir, true);
        }

        async Task Loop()
        {
            while (true)
            {
                HttpListenerContext c;
                try { c = await listener.GetContextAsync(); } catch { return; }
                _ = Task.Run(() => Serve(c));
            }
        }

        void Serve(HttpListenerContext c)
        {
            var r = c.Response;
            try
            {
                byte[] body = Answer(c.Request, out string type);
                if (body == null) r.StatusCode = 404;
                else { r.ContentType = type; r.ContentLength64 = body.Length; r.OutputStream.Write(body); }
            }
            catch (Exception e) { r.StatusCode = 500; Console.Error.WriteLine(e.Message); }
            r.Close();
        }

        byte[] Answer(HttpListenerRequest req, out string type)
        {
            var q = req.QueryString;
            string p = req.Url.AbsolutePath;
            int I(string k) => int.TryParse(q[k], out int v) ? v : -1;
            JToken cat = Nodes(categories).FirstOrDefault(n => (int)n["id"] == I("cid"));
            JToken j;
            type = "application/json; charset=utf-8";
            switch (p)
            {
                case "/categories":
                    j = Tree(categories, q["layer"] == "1" ? new HashSet<int>(layer.Values<int>()) : null, false);
                    break;
                case "/products":
                    j = new JArray((cat?["products"] ?? new JArray()).Select(x => Product(x, q["side"] == "back")));
                    break;
                case "/fabrics":
                    j = new JArray((cat?["fabrics"] ?? new JArray()).Take(I("count")).Select(f => new JObject
                        { ["_id"] = f, ["_name"] = fabricNames[f.ToString()], ["_image_url"] = $"/img/f{f}.png" }));
                    break;
                case "/simulate":
                    j = Simulate(I("product"), q["fabric"] == null ? null : "f" + I("fabric"));
                    if (j == null) return null;
                    break;
                case "/search" when req.HttpMethod == "POST":
                    var ms = new MemoryStream();
                    req.InputStream.CopyTo(ms);
                    var m = Mean(ImageResult.FromMemory(ms.ToArray(), Rgba.RedGreenBlueAlpha));
                    var found = Nodes(categories).SelectMany(n => n["products"] ?? new JArray())
                        .OrderBy(x => Mean(Load((int)x["id"] + "")).Zip(m, (a, b) => (a - b) * (a - b)).Sum()).ToList();
                    j = new JObject { ["front"] = new JArray(found.Select(x => Product(x, false))), ["back"] = new JArray(found.Select(x => Product(x, true))) };
                    break;
                default:
                    string f = Path.Combine(p.StartsWith("/img/") ? Path.Combine(dir, "img") : p.StartsWith("/out/") ? outDir : "/nonexistent", Path.GetFileName(p));
                    type = "image/png";
                    return File.Exists(f) ? File.ReadAllBytes(f) : null;
            }
            return System.Text.Encoding.UTF8.GetBytes(j.ToString(Newtonsoft.Json.Formatting.None));
        }

        // Paints the product's picture with the fabric tile where it is not transparent, shaded by the picture's own grey.
        JObject Simulate(int product, string fabric)
        {
            string picture = Path.Combine(dir, "img", product + ".png");
            if (!File.Exists(picture) || fabric != null && !File.Exists(Path.Combine(dir, "img", fabric + ".png"))) return null;
            var im = Load(product + "");
            var tile = fabric == null ? null : Load(fabric);
            byte[] d = im.Data;
            int w = im.Width, h = im.Height, l = w, t = h, rt = 0, b = 0;
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int i = (y * w + x) * 4;
                    if (d[i + 3] == 0) continue;
                    (l, rt, t, b) = (Math.Min(l, x), Math.Max(rt, x + 1), Math.Min(t, y), Math.Max(b, y + 1));
                    if (tile == null) continue;
                    int k = ((y % tile.Height) * tile.Width + x % tile.Width) * 4;
                    for (int ch = 0; ch < 3; ch++) d[i + ch] = (byte)(tile.Data[k + ch] * d[i + ch] / 255);
                }
            string url = "/img/" + product + ".png";
            if (tile != null)
            {
                url = $"/out/{Interlocked.Increment(ref simulations)}_{product}_{fabric}.png";
                using var s = File.Create(Path.Combine(outDir, Path.GetFileName(url)));
                new ImageWriter().WritePng(d, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, s);
            }
            return new JObject { ["url"] = url, ["left"] = l, ["right"] = rt, ["top"] = t, ["bottom"] = b };
        }

        ImageResult Load(string name) => ImageResult.FromMemory(File.ReadAllBytes(Path.Combine(dir, "img", name + ".png")), Rgba.RedGreenBlueAlpha);

        // Mean colour of the non-transparent pixels.
        static double[] Mean(ImageResult im)
        {
            var s = new double[4];
            for (int i = 0; i < im.Data.Length; i += 4)
                if (im.Data[i + 3] > 0)
                {
                    for (int ch = 0; ch < 3; ch++) s[ch] += im.Data[i + ch];
                    s[3]++;
                }
            return s.Take(3).Select(v => v / Math.Max(1, s[3])).ToArray();
        }

        static JObject Product(JToken p, bool back)
        {
            var id = p[back ? "back" : "id"];
            return new JObject { ["_id"] = id, ["_name"] = p["name"], ["_thumb_url"] = $"/img/{id}s.png", ["_image_url"] = $"/img/{id}.png" };
        }

        static IEnumerable<JToken> Nodes(JToken cats) => cats?.SelectMany(c => Nodes(c["children"]).Prepend(c)) ?? Enumerable.Empty<JToken>();

        // The category tree as CATEGORY_LEVEL; with `only`, the marked categories (whole subtrees) and their ancestors.
        static JArray Tree(JToken cats, HashSet<int> only, bool under)
        {
            var a = new JArray();
            foreach (var c in cats ?? new JArray())
            {
                bool on = only == null || under || only.Contains((int)c["id"]);
                var kids = Tree(c["children"], only, on);
                if (on || kids.Count > 0) a.Add(new JObject { ["id"] = c["id"], ["categoryName"] = c["categoryName"], ["children"] = kids });
            }
            return a;
        }
    }
}
