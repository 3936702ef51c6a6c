// Stand-in for the Unity engine's pictures and media: Color, Rect, Texture2D, Sprite, WWW and WebCamTexture.
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        /// <summary>
        /// Components are compared exactly, unlike Unity, where Color equality counts colors within
        /// a tiny tolerance as equal.
        /// </summary>
        public static bool operator ==(Color x, Color y) { return (x.r, x.g, x.b, x.a) == (y.r, y.g, y.b, y.a); }
        public static bool operator !=(Color x, Color y) { return !(x == y); }
        public override bool Equals(object o) { return o is Color c && c == this; }
        public override int GetHashCode() { return (r, g, b, a).GetHashCode(); }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] px;
        public TextureFormat format { get; private set; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain, bool linear) { this.format = format; Resize(width, height); }
        public bool Resize(int width, int height) { this.width = width; this.height = height; px = new Color[width * height]; return true; }
        public Color GetPixel(int x, int y) { return px[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)]; }
        public void SetPixel(int x, int y, Color color) { px[y * width + x] = color; }
        public Color[] GetPixels() { return (Color[])px.Clone(); }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++) Array.Copy(px, (y + j) * width + x, r, j * blockWidth, blockWidth);
            return r;
        }
        public void SetPixels(Color[] colors) { Array.Copy(colors, px, px.Length); }
        public void Apply() { }

        static byte B(float v) { return (byte)Math.Round(Math.Clamp(v, 0, 1) * 255); }

        public byte[] EncodeToPNG()
        {
            var b = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color c = px[(height - 1 - y) * width + x];
                    int i = (y * width + x) * 4;
                    b[i] = B(c.r); b[i + 1] = B(c.g); b[i + 2] = B(c.b); b[i + 3] = B(c.a);
                }
            var ms = new MemoryStream();
            new ImageWriter().WritePng(b, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
            return ms.ToArray();
        }

        public bool LoadImage(byte[] data)
        {
            ImageResult im;
            try { im = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            Resize(im.Width, im.Height);
            byte[] d = im.Data;
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int i = ((height - 1 - y) * width + x) * 4;
                    px[y * width + x] = new Color(d[i] / 255f, d[i + 1] / 255f, d[i + 2] / 255f, d[i + 3] / 255f);
                }
            return true;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        /// <summary>
        /// The rect and pivot are ignored and the sprite keeps only its texture, unlike Unity,
        /// where they set the sprite's rect and pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture }; }
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        byte[] data = new byte[0];
        volatile bool done;

        public WWW(string url) : this(url, null) { }
        public WWW(string url, byte[] postData)
        {
            Task.Run(async () =>
            {
                try
                {
                    var r = postData == null ? await client.GetAsync(url) : await client.PostAsync(url,
                        new ByteArrayContent(postData) { Headers = { ContentType = new MediaTypeHeaderValue("application/octet-stream") } });
                    data = await r.Content.ReadAsByteArrayAsync();
                    if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
                }
                catch (Exception e) { error = e.Message; }
                done = true;
            });
        }

        public bool isDone { get { return done; } }
        public string error { get; private set; }
        public byte[] bytes { get { return data; } }
        public string text { get { return Encoding.UTF8.GetString(data); } }
        public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(data); return t; } }
        /// <summary>
        /// This does nothing here, so the request keeps running, unlike Unity, where disposing a
        /// WWW aborts a download still in progress.
        /// </summary>
        public void Dispose() { }
    }

    public struct WebCamDevice
    {
        public string name;
        public bool isFrontFacing;
    }

    public class WebCamTexture : Texture
    {
        public static string PictureFile;
        Color[] px;
        public static WebCamDevice[] devices { get { return PictureFile == null ? new WebCamDevice[0] : new[] { new WebCamDevice { name = "Back Camera" } }; } }
        /// <summary>
        /// The device name, size and frame rate are all ignored. Play loads the image file named by
        /// PictureFile, unlike Unity, which streams frames from the chosen camera.
        /// </summary>
        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS) { }
        public bool isPlaying { get; private set; }
        public void Play()
        {
            var t = new Texture2D(2, 2);
            t.LoadImage(File.ReadAllBytes(PictureFile));
            px = t.GetPixels(); width = t.width; height = t.height; isPlaying = true;
        }
        public void Stop() { isPlaying = false; }
        public Color[] GetPixels() { return (Color[])px.Clone(); }
    }
}
