/*
 * Loads the image, turns each pixel into luma with the Rec. 601 weights and disposes the bitmap
 * before the transform. It then gathers one noise estimate per block into a double matrix, with
 * map rows first. That matrix is returned wrapped as an MWNumericArray.
 */
using MathWorks.MATLAB.NET.Arrays;
using System;
using System.Drawing;

namespace GetNoiseMap
{
    public class GNMClass
    {
        /// <summary>
        /// Estimates the noise of each blockSize x blockSize block of the diagonal subband of a one-level
        /// Haar transform of the grey image, as the median absolute coefficient divided by 0.6745.
        /// </summary>
        public MWArray GetNoiseMap(string imagePath, double blockSize)
        {
            int size = (int)blockSize;
            double[,] grey;
            using (Bitmap image = new Bitmap(imagePath))
            {
                grey = new double[image.Height, image.Width];
                for (int y = 0; y < image.Height; y++)
                {
                    for (int x = 0; x < image.Width; x++)
                    {
                        Color c = image.GetPixel(x, y);
                        grey[y, x] = 0.299 * c.R + 0.587 * c.G + 0.114 * c.B;
                    }
                }
            }
            // Each coefficient spans a 2 x 2 pixel cell, so a map cell covers 2*size pixels a side
            // and any leftover edge is dropped. For example, 192 x 128 pixels with size 8 gives 8
            // rows by 12 columns. A size of 0 makes this division throw.
            double[,] map = new double[grey.GetLength(0) / 2 / size, grey.GetLength(1) / 2 / size];
            double[] block = new double[size * size];
            for (int i = 0; i < map.GetLength(0); i++)
            {
                for (int j = 0; j < map.GetLength(1); j++)
                {
                    for (int k = 0; k < block.Length; k++)
                    {
                        int y = 2 * (i * size + k / size);
                        int x = 2 * (j * size + k % size);
                        // Halving keeps the noise scale. Four independent pixels of spread sigma
                        // sum to a spread of 2 sigma, which halving brings back to sigma.
                        block[k] = Math.Abs(grey[y, x] - grey[y, x + 1] - grey[y + 1, x] + grey[y + 1, x + 1]) / 2;
                    }
                    Array.Sort(block);
                    // An even count averages the two middle entries (64 entries use indices 31 and
                    // 32). An odd count uses the one middle entry twice.
                    map[i, j] = (block[(block.Length - 1) / 2] + block[block.Length / 2]) / 2 / 0.6745;
                }
            }
            return new MWNumericArray(map);
        }
    }
}
