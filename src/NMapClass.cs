/*
 * Turns an image file into a colour noise-map bitmap. Process copies the file to a temp path,
 * passes it with a block size to the MATLAB-compiled GetNoiseMap, and reads back a numeric array.
 * For a two-dimensional double result, colormapTrans stretches the values to 0–255 and they become
 * bytes. The bytes are then reordered from MATLAB's column-major layout into a Mat, coloured with
 * Jet by myImagesc and turned upright by Rotate. The public properties describe one integer
 * parameter, Blocksize, for a host to present.
 */
using GetNoiseMap;
using MathWorks.MATLAB.NET.Arrays;
using MathWorks.MATLAB.NET.Utility;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using TypeLibrary;
using Emgu;
using System.Runtime.CompilerServices;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.Util;

namespace GNMAPI
{
    public class NMapClass
    {
        #region 需要提供给系统的内容
        //显示的参数名，根据个数自动生成输入文本框，目前最多支持8个
        public string[] parameterNamesList { get; set; }
        //最大值、最小值、默认值列表，提交前需要合理性检查；如果只有一个参数，可以不适用[]来标出，例如 Public int defaultParameterList=0;
        public int[] parameterMaxList { get; set; }
        public int[] parameterMinList { get; set; }
        public int[] defaultParameterList { get; set; }
        //是否具有将处理过程显示在一个ProgressBare中
        public bool isHaveProgressBar { get; set; }
        //是否具有中间结果（图形或者是统计图表）bChart 是为了来控制是否显示Jump到，tabPageNo 是为了包含几个图表
        public bool isHaveChart { get; set; }
        private List<TypeDefine.retChart> retCharts;
        private int retChartNo;
        //是否设置图形参数，如果没有的话，会提示仅使用默认参数运行
        public bool isHaveParameter { get; set; }

        /// <summary>
        /// Declares a single parameter, Blocksize, ranging 1 to 256 with default 8; the same 8 is
        /// what Process uses when para is null.
        /// </summary>
        public NMapClass()
        {
            isHaveProgressBar = false;
            isHaveParameter = true;
            isHaveChart = false;
            parameterNamesList = new string[] { "Blocksize" };
            parameterMaxList = new int[] { 256 };
            parameterMinList = new int[] { 1 };
            defaultParameterList = new int[] { 8 };
            retCharts = new List<TypeDefine.retChart>();
            retChartNo = 0;

        }


        #endregion     
        
        #region 进度显示的定义
        //如果允许显示并报告进度的话，进度指针
        public delegate void fnProgress(int percent);
        #endregion
        

        #region 具体功能
        public List<Bitmap> Process(string image_in, int[] para = null, fnProgress fnPro = null)
        {
            try
            {
                string image_tmp = "";
                if (File.Exists(image_in))
                {
                    FileInfo fi = new FileInfo(image_in);
                    // Each call copies to the same temp name, keeping the original extension, and
                    // overwrites any earlier copy there.
                    image_tmp = Path.Combine(Path.GetTempPath(), "temp"+fi.Extension);
                    File.Copy(image_in, image_tmp, true);
                }
                else
                    return new List<Bitmap>();
                List<Bitmap> finalRet = new List<Bitmap>();
                int blockSize = 8;

                // Only para[0] is read; an empty array throws here and lands in the catch, which
                // returns an empty list.
                if (para != null) blockSize = para[0];


                GNMClass gNM = new GNMClass();
           

                MWArray result=gNM.GetNoiseMap(image_tmp, blockSize);



                MWNumericArray numArr = (MWNumericArray)result;

                //Type: float32, double64
                MWNumericType numType = numArr.NumericType;
                

                if (result.NumberofDimensions == 2)
                {
                    int rows = result.Dimensions[0];
                    int cols = result.Dimensions[1];
                    int len = rows * cols;


                    // MATLAB stores arrays column-major, so the vector holds column 0 first:
                    // element i*rows+j is row j of column i.
                    Array floatArray = numArr.ToVector(MWArrayComponent.Real);

                    switch (numType)
                    {
                        case MWNumericType.Double:
                            double[] doubleArray = (double[])floatArray;

                            colormapTrans(doubleArray);

                            byte[] bytePixels = new byte[len];
                            for (int i = 0; i < doubleArray.Length; i++)
                            {
                                // Convert.ToByte rounds to the nearest integer with ties to even,
                                // so 127.5 becomes 128.
                                bytePixels[i] = Convert.ToByte(doubleArray[i]);
                            }
                            // Reverses each column in place, swapping row j with row rows-1-j.
                            // With rows=3, column i swaps i*3 and i*3+2 and leaves the middle.
                            // Together with the quarter turn below, this puts map row 0 at the
                            // top.
                            for (int i = 0; i < cols; i++)
                            {
                                for (int j = 0; j < rows / 2; j++)
                                {
                                    byte swap = bytePixels[i * rows + j];
                                    bytePixels[i * rows + j] = bytePixels[(i + 1) * rows - j - 1];
                                    bytePixels[(i + 1) * rows - j - 1] = swap;
                                }
                            }

                            // Each column of the map is one row of the Mat.
                            Mat matImg = new Mat(cols, rows, DepthType.Cv8U, 1);
                            matImg.SetTo(bytePixels);
                            Mat img = myImagesc(matImg);
                            Image<Bgr, byte> image = img.ToImage<Bgr, byte>();
                            Bitmap bitmap = image.ToBitmap();
                            // A 90 degree turn brings the map upright: cols wide and rows high.
                            finalRet.Add(Rotate(bitmap,90));
                            // Rotate draws into a new bitmap, so these intermediates can be
                            // disposed once it returns.
                            bitmap.Dispose();
                            image.Dispose();
                            img.Dispose();
                            matImg.Dispose();
                            break;
                        case MWNumericType.Single:
                            
                            float[] floatArr = (float[])floatArray;
                            break;
                    }
                }
                // A result that is not two-dimensional reaches here with nothing added, so the
                // list comes back empty.
                result.Dispose();
                return finalRet;
            }
            catch (Exception)
            {

                // Any failure, such as a MATLAB runtime error or a failed cast, gives the same
                // empty list as a missing input file.
                return new List<Bitmap>();
            }
        }
        public int GetChartNo()
        {
            return retChartNo;
        }
        #endregion


        /// <summary>
        /// Rescales in place so the minimum maps to 0 and the maximum to 255, then lifts exact
        /// zeros to 1. For example, with min 2 and max 6, the value 4 becomes 127.5, and 2 becomes
        /// 0 and then 1. Min and max come from a sorted copy, so the caller's element order is
        /// kept.
        /// </summary>
        private void colormapTrans(double[] doubleArray)
        {
            double[] data = (double[])doubleArray.Clone();
            Array.Sort(data);
            double dataMin = data[0];
            double dataMax = data[doubleArray.Length - 1];
            for (int i = 0; i < doubleArray.Length; i++)
            {
                doubleArray[i] = (doubleArray[i] - dataMin) * 255.0 / (dataMax - dataMin);
                if (doubleArray[i] == 0)
                {
                    doubleArray[i] = 1;
                }

            }
        }

        /// <summary>
        /// Draws b rotated about its centre into a new bitmap sized to the rotated bounding box; b
        /// itself is left unchanged and undisposed.
        /// </summary>
        private Bitmap Rotate(Bitmap b, int angle)
        {

            angle = angle % 360;

            //弧度转换  

            double radian = angle * Math.PI / 180.0;

            double cos = Math.Cos(radian);

            double sin = Math.Sin(radian);

            //原图的宽和高  

            int w = b.Width;

            int h = b.Height;

            // At 90 degrees cos is about 0 and sin is 1, so W is h and H is w; a 100x40 image
            // yields a 40x100 canvas.
            int W = (int)(Math.Max(Math.Abs(w * cos - h * sin), Math.Abs(w * cos + h * sin)));

            int H = (int)(Math.Max(Math.Abs(w * sin - h * cos), Math.Abs(w * sin + h * cos)));

            //目标位图  

            Bitmap dsImage = new Bitmap(W, H);

            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(dsImage);

            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Bilinear;

            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

            //计算偏移量  

            PointF Offset = new PointF((W - w) / 2f, (H - h) / 2f);

            //构造图像显示区域：让图像的中心与窗口的中心点一致  

            RectangleF rect = new RectangleF(Offset.X, Offset.Y, w, h);

            //原图的中心点  

            PointF center = new PointF(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);

            // Rotation happens about the origin, so the centre is moved there, rotated, and moved
            // back. In the 100x40 case, rect starts at (-30,30) and its centre (20,50) is the
            // canvas centre.
            g.TranslateTransform(center.X, center.Y);

            // GDI+ angles turn clockwise on screen, so 360-angle turns the image counterclockwise;
            // for 90 that is a quarter turn counterclockwise.
            g.RotateTransform(360 - angle);

            //恢复图像在水平和垂直方向的平移  

            g.TranslateTransform(-center.X, -center.Y);

            g.DrawImage(b, rect);

            //重至绘图的所有变换  

            g.ResetTransform();

            g.Save();

            g.Dispose();

            return dsImage;

        }

        /// <summary>
        /// Stretches src linearly to the full 0–255 range, then passes the gray levels through the
        /// Jet colormap; the returned Mat belongs to the caller, who must dispose it.
        /// </summary>
        private Emgu.CV.Mat myImagesc(Emgu.CV.Mat src)
        {
            double min, max;
            int[] minid = { };
            int[] maxid = { };
            CvInvoke.MinMaxIdx(src, out min, out max, minid, maxid);
            Emgu.CV.Mat imgCov = new Emgu.CV.Mat(src.Cols, src.Rows, Emgu.CV.CvEnum.DepthType.Cv8U, 1);
            // a and b map min to 0 and max to 255; with min 1 and max 255, a is about 1.004 and b
            // about -1.004.
            Single a = 255.0f / (Single)(max - min);
            double b = -min * a;
            src.ConvertTo(imgCov, Emgu.CV.CvEnum.DepthType.Cv8U, a, b);
            Emgu.CV.Mat RGBimgCov = new Mat(src.Cols, src.Rows, Emgu.CV.CvEnum.DepthType.Cv8U, 1);
            // For single-channel 8-bit input, ApplyColorMap writes a three-channel BGR image,
            // which is what ToImage<Bgr, byte> in Process expects.
            CvInvoke.ApplyColorMap(imgCov, RGBimgCov, Emgu.CV.CvEnum.ColorMapType.Jet);
            imgCov.Dispose();

            return RGBimgCov;
        }

    }

}
