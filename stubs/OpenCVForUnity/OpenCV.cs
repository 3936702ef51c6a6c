// Stand-in for OpenCV for Unity (the asset that wraps OpenCV): the calls the app makes, computed in managed code.
using System;
using System.Numerics;
using System.Threading.Tasks;
using UnityEngine;

namespace OpenCVForUnity
{
    public class CvType
    {
        public const int CV_8U = 0, CV_8UC1 = 0, CV_8UC3 = 16, CV_8UC4 = 24, CV_32FC1 = 5, CV_32FC2 = 13, CV_64FC1 = 6;
    }

    public class Mat
    {
        int r, c, t;
        internal double[] d = new double[0];
        public Mat() { }
        /// <summary>
        /// A new Mat is zero-filled here, whereas OpenCV leaves the data of a Mat made this way
        /// uninitialized.
        /// </summary>
        public Mat(int rows, int cols, int type) { Set(rows, cols, type, new double[rows * cols * ((type >> 3) + 1)]); }
        internal void Set(int rows, int cols, int type, double[] data) { r = rows; c = cols; t = type; d = data; }
        public int rows() { return r; }
        public int cols() { return c; }
        public int channels() { return (t >> 3) + 1; }
        public int type() { return t; }
        public Mat clone() { var m = new Mat(); m.Set(r, c, t, (double[])d.Clone()); return m; }
        public static Mat zeros(int rows, int cols, int type) { return new Mat(rows, cols, type); }
        public void Dispose() { Set(0, 0, t, new double[0]); }
        internal double Sat(double v) { int dp = t & 7; return dp == 0 ? Math.Clamp(Math.Round(v), 0, 255) : dp == 5 ? (float)v : v; }
        public int put(int row, int col, params double[] data)
        {
            for (int i = 0; i < data.Length; i++) d[(row * c + col) * channels() + i] = Sat(data[i]);
            return data.Length;
        }
        public double[] get(int row, int col)
        {
            var v = new double[channels()];
            Array.Copy(d, (row * c + col) * v.Length, v, 0, v.Length);
            return v;
        }
    }

    public class Point
    {
        public double x, y;
        public Point(double x, double y) { this.x = x; this.y = y; }
    }

    public class Scalar
    {
        public double[] val;
        public Scalar(double v0, double v1 = 0, double v2 = 0, double v3 = 0) { val = new[] { v0, v1, v2, v3 }; }
    }

    public class Rect
    {
        public int x, y, width, height;
        public Rect(Point p1, Point p2)
        {
            x = (int)Math.Min(p1.x, p2.x); y = (int)Math.Min(p1.y, p2.y);
            width = (int)Math.Max(p1.x, p2.x) - x; height = (int)Math.Max(p1.y, p2.y) - y;
        }
        public Point tl() { return new Point(x, y); }
        public Point br() { return new Point(x + width, y + height); }
    }

    public class Size
    {
        public double width, height;
        public Size(double width, double height) { this.width = width; this.height = height; }
    }

    public class Utils
    {
        public static void texture2DToMat(Texture2D texture, Mat mat)
        {
            int w = texture.width, h = texture.height, n = mat.channels();
            double s = (mat.type() & 7) == 0 ? 255 : 1;
            Color[] px = texture.GetPixels();
            var d = new double[w * h * n];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    Color p = px[(h - 1 - y) * w + x];
                    for (int k = 0; k < n; k++) d[(y * w + x) * n + k] = mat.Sat(s * (k == 0 ? p.r : k == 1 ? p.g : k == 2 ? p.b : p.a));
                }
            // Here the Mat is reshaped to the texture's size; OpenCV for Unity instead throws when
            // the Mat's size differs from the texture's.
            mat.Set(h, w, mat.type(), d);
        }

        public static void matToTexture2D(Mat mat, Texture2D texture)
        {
            int w = mat.cols(), h = mat.rows(), n = mat.channels();
            double s = (mat.type() & 7) == 0 ? 255 : 1;
            double[] d = mat.d;
            var px = new Color[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int i = (y * w + x) * n;
                    float r = (float)(d[i] / s);
                    px[(h - 1 - y) * w + x] = n < 3 ? new Color(r, r, r) : new Color(r, (float)(d[i + 1] / s), (float)(d[i + 2] / s), n < 4 ? 1 : (float)(d[i + 3] / s));
                }
            texture.SetPixels(px);
            texture.Apply();
        }
    }

    public class Imgproc
    {
        public const int COLOR_BGR2GRAY = 6, TM_CCORR_NORMED = 3;

        public static void cvtColor(Mat src, Mat dst, int code)
        {
            int n = src.channels(), N = src.rows() * src.cols();
            double[] s = src.d, d = new double[N];
            // code is ignored: every call converts as COLOR_BGR2GRAY, taking channel 0 as blue and
            // channel 2 as red, where OpenCV converts according to code.
            for (int i = 0; i < N; i++) d[i] = src.Sat(0.114 * s[i * n] + 0.587 * s[i * n + 1] + 0.299 * s[i * n + 2]);
            dst.Set(src.rows(), src.cols(), src.type() & 7, d);
        }

        static void Lin(double v, int n, out int a, out int b, out double f)
        {
            a = (int)Math.Floor(v); f = v - a;
            if (a < 0) { a = 0; f = 0; }
            if (a >= n - 1) { a = n - 1; f = 0; }
            b = Math.Min(a + 1, n - 1);
        }

        public static void resize(Mat src, Mat dst, Size dsize)
        {
            int W = (int)dsize.width, H = (int)dsize.height, w = src.cols(), h = src.rows(), n = src.channels();
            double[] s = src.d, d = new double[W * H * n];
            for (int y = 0; y < H; y++)
            {
                Lin((y + 0.5) * h / H - 0.5, h, out int y0, out int y1, out double fy);
                for (int x = 0; x < W; x++)
                {
                    Lin((x + 0.5) * w / W - 0.5, w, out int x0, out int x1, out double fx);
                    int a = y0 * w, b = y1 * w;
                    for (int k = 0; k < n; k++)
                        d[(y * W + x) * n + k] = src.Sat((1 - fy) * ((1 - fx) * s[(a + x0) * n + k] + fx * s[(a + x1) * n + k])
                            + fy * ((1 - fx) * s[(b + x0) * n + k] + fx * s[(b + x1) * n + k]));
                }
            }
            dst.Set(H, W, src.type(), d);
        }

        /// <summary>
        /// lineType and shift are ignored here, whereas OpenCV reads shift as the number of
        /// fractional bits in the point coordinates.
        /// </summary>
        public static void rectangle(Mat img, Point pt1, Point pt2, Scalar color, int thickness, int lineType = 8, int shift = 0)
        {
            int t = thickness, h = t < 0 ? 0 : t / 2, n = img.channels(), W = img.cols();
            int x1 = (int)Math.Min(pt1.x, pt2.x) - h, y1 = (int)Math.Min(pt1.y, pt2.y) - h;
            int x2 = (int)Math.Max(pt1.x, pt2.x) - h + Math.Max(t, 1) - 1, y2 = (int)Math.Max(pt1.y, pt2.y) - h + Math.Max(t, 1) - 1;
            for (int y = Math.Max(y1, 0); y <= Math.Min(y2, img.rows() - 1); y++)
                for (int x = Math.Max(x1, 0); x <= Math.Min(x2, W - 1); x++)
                    if (t < 0 || x < x1 + t || x > x2 - t || y < y1 + t || y > y2 - t)
                        for (int k = 0; k < n; k++) img.d[(y * W + x) * n + k] = img.Sat(color.val[k]);
        }

        /// <summary>
        /// method is ignored, so every call computes TM_CCORR_NORMED; nothing checks that the
        /// template fits inside the image, which OpenCV asserts, so a larger template gives a
        /// negative result width or height here.
        /// </summary>
        public static void matchTemplate(Mat image, Mat templ, Mat result, int method)
        {
            int n = image.channels(), W = image.cols(), w = templ.cols(), h = templ.rows(), L = w * n;
            int RW = W - w + 1, RH = image.rows() - h + 1, K = Vector<double>.Count;
            double[] I = image.d, T = templ.d, d = new double[RW * RH];
            double tt = 0;
            foreach (double v in T) tt += v * v;
            Parallel.For(0, RH, y =>
            {
                for (int x = 0; x < RW; x++)
                {
                    Vector<double> vn = Vector<double>.Zero, vi = vn;
                    double num = 0, ii = 0;
                    for (int j = 0; j < h; j++)
                    {
                        int a = ((y + j) * W + x) * n, b = j * L, i = 0;
                        for (; i <= L - K; i += K)
                        {
                            var v = new Vector<double>(I, a + i);
                            vn += v * new Vector<double>(T, b + i); vi += v * v;
                        }
                        for (; i < L; i++) { num += I[a + i] * T[b + i]; ii += I[a + i] * I[a + i]; }
                    }
                    num += Vector.Sum(vn); ii += Vector.Sum(vi);
                    double den = Math.Sqrt(tt * ii);
                    d[y * RW + x] = (float)(Math.Abs(num) < den ? num / den : Math.Abs(num) < 1.125 * den ? Math.Sign(num) : 0);
                }
            });
            result.Set(RH, RW, CvType.CV_32FC1, d);
        }

        public static Mat getPerspectiveTransform(Mat src, Mat dst)
        {
            var A = new double[8, 9];
            for (int i = 0; i < 4; i++)
            {
                double x = src.d[2 * i], y = src.d[2 * i + 1], u = dst.d[2 * i], v = dst.d[2 * i + 1];
                double[] r0 = { x, y, 1, 0, 0, 0, -x * u, -y * u, u }, r1 = { 0, 0, 0, x, y, 1, -x * v, -y * v, v };
                for (int k = 0; k < 9; k++) { A[i, k] = r0[k]; A[i + 4, k] = r1[k]; }
            }
            for (int i = 0; i < 8; i++)
            {
                int p = i;
                for (int j = i + 1; j < 8; j++) if (Math.Abs(A[j, i]) > Math.Abs(A[p, i])) p = j;
                for (int k = 0; k < 9; k++) (A[i, k], A[p, k]) = (A[p, k], A[i, k]);
                for (int j = 0; j < 8; j++)
                    if (j != i)
                        for (int k = 8; k >= i; k--) A[j, k] -= A[j, i] / A[i, i] * A[i, k];
            }
            var M = new Mat(3, 3, CvType.CV_64FC1);
            for (int i = 0; i < 8; i++) M.d[i] = A[i, 8] / A[i, i];
            M.d[8] = 1;
            return M;
        }

        public static void warpPerspective(Mat src, Mat dst, Mat M, Size dsize)
        {
            double[] m = M.d, s = src.d, v = { m[4] * m[8] - m[5] * m[7], m[2] * m[7] - m[1] * m[8], m[1] * m[5] - m[2] * m[4],
                m[5] * m[6] - m[3] * m[8], m[0] * m[8] - m[2] * m[6], m[2] * m[3] - m[0] * m[5],
                m[3] * m[7] - m[4] * m[6], m[1] * m[6] - m[0] * m[7], m[0] * m[4] - m[1] * m[3] };
            int W = (int)dsize.width, H = (int)dsize.height, w = src.cols(), h = src.rows(), n = src.channels();
            var d = new double[W * H * n];
            for (int y = 0; y < H; y++)
                for (int x = 0; x < W; x++)
                {
                    double q = v[6] * x + v[7] * y + v[8], X = (v[0] * x + v[1] * y + v[2]) / q, Y = (v[3] * x + v[4] * y + v[5]) / q;
                    int x0 = (int)Math.Floor(X), y0 = (int)Math.Floor(Y);
                    double fx = X - x0, fy = Y - y0;
                    for (int k = 0; k < n; k++)
                    {
                        double P(int a, int b) { return a < 0 || b < 0 || a >= w || b >= h ? 0 : s[(b * w + a) * n + k]; }
                        // Bilinear weights use the exact fractions fx and fy here, while OpenCV
                        // rounds its interpolation weights to fixed-point steps, so pixel values
                        // can differ slightly.
                        d[(y * W + x) * n + k] = src.Sat((1 - fy) * ((1 - fx) * P(x0, y0) + fx * P(x0 + 1, y0)) + fy * ((1 - fx) * P(x0, y0 + 1) + fx * P(x0 + 1, y0 + 1)));
                    }
                }
            dst.Set(H, W, src.type(), d);
        }
    }

    public class Core
    {
        public const int FILLED = -1;

        public class MinMaxLocResult
        {
            public double minVal, maxVal;
            public Point minLoc, maxLoc;
        }

        /// <summary>
        /// Unlike OpenCV, which asserts a single-channel input, any Mat is accepted here; with
        /// several channels the returned positions count elements, not pixels.
        /// </summary>
        public static MinMaxLocResult minMaxLoc(Mat src)
        {
            double[] d = src.d;
            double lo = d[0], hi = lo;
            int a = 0, b = 0, c = src.cols();
            for (int i = 1; i < d.Length; i++)
            {
                if (d[i] < lo) lo = d[a = i];
                if (d[i] > hi) hi = d[b = i];
            }
            return new MinMaxLocResult { minVal = lo, maxVal = hi, minLoc = new Point(a % c, a / c), maxLoc = new Point(b % c, b / c) };
        }

        public static void transpose(Mat src, Mat dst)
        {
            int r = src.rows(), c = src.cols(), n = src.channels();
            double[] s = src.d, d = new double[s.Length];
            for (int y = 0; y < r; y++)
                for (int x = 0; x < c; x++) Array.Copy(s, (y * c + x) * n, d, (x * r + y) * n, n);
            dst.Set(c, r, src.type(), d);
        }

        public static void flip(Mat src, Mat dst, int flipCode)
        {
            int r = src.rows(), c = src.cols(), n = src.channels();
            double[] s = src.d, d = new double[s.Length];
            for (int y = 0; y < r; y++)
                for (int x = 0; x < c; x++)
                    Array.Copy(s, (y * c + x) * n, d, ((flipCode > 0 ? y : r - 1 - y) * c + (flipCode == 0 ? x : c - 1 - x)) * n, n);
            dst.Set(r, c, src.type(), d);
        }
    }
}
