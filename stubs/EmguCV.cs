// Stand-in for Emgu CV: an 8-bit matrix with the conversions, the Jet colour map and the bitmap
// output that NMapClass calls.
using System;
using System.Drawing;
using Emgu.CV.CvEnum;

namespace Emgu.Util
{
}

namespace Emgu.CV.CvEnum
{
    public enum DepthType
    {
        Cv8U
    }

    public enum ColorMapType
    {
        Jet
    }
}

namespace Emgu.CV.Structure
{
    public struct Bgr
    {
    }
}

namespace Emgu.CV
{
    public class Mat : IDisposable
    {
        internal byte[] Data;

        public int Rows { get; private set; }

        public int Cols { get; private set; }

        internal int Channels { get; private set; }

        /// <summary>
        /// This stub zero-fills the new matrix, whereas Emgu CV leaves a new Mat's contents unset.
        /// </summary>
        public Mat(int rows, int cols, DepthType type, int channels)
        {
            Create(rows, cols, channels);
        }

        internal void Create(int rows, int cols, int channels)
        {
            Rows = rows;
            Cols = cols;
            Channels = channels;
            Data = new byte[rows * cols * channels];
        }

        public void SetTo(byte[] data)
        {
            Array.Copy(data, Data, Data.Length);
        }

        /// <summary>
        /// The depth argument is ignored here and the result is always bytes, whereas Emgu CV
        /// converts to the requested depth.
        /// </summary>
        public void ConvertTo(Mat dst, DepthType type, double alpha, double beta)
        {
            dst.Create(Rows, Cols, Channels);
            for (int i = 0; i < Data.Length; i++)
            {
                dst.Data[i] = (byte)Math.Max(0, Math.Min(255, Math.Round(Data[i] * alpha + beta)));
            }
        }

        public Image<TColor, TDepth> ToImage<TColor, TDepth>()
        {
            return new Image<TColor, TDepth>(this);
        }

        public void Dispose()
        {
            Data = null;
        }
    }

    public class Image<TColor, TDepth> : IDisposable
    {
        private readonly Mat mat;

        internal Image(Mat mat)
        {
            this.mat = mat;
        }

        public Bitmap ToBitmap()
        {
            Bitmap bitmap = new Bitmap(mat.Cols, mat.Rows);
            for (int y = 0; y < mat.Rows; y++)
            {
                for (int x = 0; x < mat.Cols; x++)
                {
                    int k = (y * mat.Cols + x) * 3;
                    bitmap.SetPixel(x, y, Color.FromArgb(mat.Data[k + 2], mat.Data[k + 1], mat.Data[k]));
                }
            }
            return bitmap;
        }

        // The image shares the Mat's data and holds nothing of its own.
        public void Dispose()
        {
        }
    }

    public static class CvInvoke
    {
        /// <summary>
        /// The stub never fills minIdx or maxIdx, unlike Emgu CV, which writes the positions into
        /// arrays that are given.
        /// </summary>
        public static void MinMaxIdx(Mat src, out double min, out double max, int[] minIdx, int[] maxIdx)
        {
            min = 255;
            max = 0;
            foreach (byte v in src.Data)
            {
                min = Math.Min(min, v);
                max = Math.Max(max, v);
            }
        }

        // Jet: dark blue at 0, then blue, cyan, yellow and red, dark red at 255.
        public static void ApplyColorMap(Mat src, Mat dst, ColorMapType colorMapType)
        {
            dst.Create(src.Rows, src.Cols, 3);
            for (int i = 0; i < src.Data.Length; i++)
            {
                double x = src.Data[i] * 4.0 / 255;
                dst.Data[3 * i] = JetChannel(x - 1);
                dst.Data[3 * i + 1] = JetChannel(x - 2);
                dst.Data[3 * i + 2] = JetChannel(x - 3);
            }
        }

        private static byte JetChannel(double distance)
        {
            return (byte)Math.Round(255 * Math.Max(0, Math.Min(1, 1.5 - Math.Abs(distance))));
        }
    }
}
