/*
 * Runs the plug-in from the command line and saves its maps as PNGs. It prints every declared
 * parameter and the chart flags, then takes the block size from the second argument or from the
 * declared default. It passes that value with the image path to Process. Exit code 1 means there
 * was no image argument, the block size was refused or no map came back.
 */
using GNMAPI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Example
{
    // Does the host program's part: shows what the plug-in declares, checks the block size against
    // it, calls Process and saves the bitmaps it returns.
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("usage: dotnet run --project example -- IMAGE [BLOCKSIZE]");
                return 1;
            }
            NMapClass plugin = new NMapClass();
            for (int i = 0; i < plugin.parameterNamesList.Length; i++)
            {
                Console.WriteLine("{0}: min {1}, max {2}, default {3}", plugin.parameterNamesList[i],
                    plugin.parameterMinList[i], plugin.parameterMaxList[i], plugin.defaultParameterList[i]);
            }
            Console.WriteLine("isHaveProgressBar: {0}, isHaveChart: {1}, GetChartNo: {2}",
                plugin.isHaveProgressBar, plugin.isHaveChart, plugin.GetChartNo());

            // Only the first declared parameter is read and checked, and Process gets it as a
            // one-element array.
            int min = plugin.parameterMinList[0];
            int max = plugin.parameterMaxList[0];
            int blockSize = plugin.defaultParameterList[0];
            // With no second argument the default stands. Text that is not a number fails TryParse
            // and is refused before the range test is reached.
            if (args.Length > 1 && (!int.TryParse(args[1], out blockSize) || blockSize < min || blockSize > max))
            {
                Console.WriteLine("Refused: {0} must be a whole number from {1} to {2}.", plugin.parameterNamesList[0], min, max);
                return 1;
            }

            List<Bitmap> maps = plugin.Process(args[0], new int[] { blockSize });
            if (maps.Count == 0)
            {
                Console.WriteLine("No noise map was made from {0}.", args[0]);
                return 1;
            }
            for (int i = 0; i < maps.Count; i++)
            {
                // For example, photo.jpg gives photo.noisemap.png, then photo.1.noisemap.png. The
                // folder is dropped, so the files land in the working directory.
                string name = Path.GetFileNameWithoutExtension(args[0]) + (i == 0 ? "" : "." + i) + ".noisemap.png";
                maps[i].Save(name, ImageFormat.Png);
                Console.WriteLine("{0}: {1} x {2}", name, maps[i].Width, maps[i].Height);
            }
            return 0;
        }
    }
}
