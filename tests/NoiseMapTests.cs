/*
 * Tests the estimator and the plug-in on grey PNGs with a known noise spread. MakeImage draws
 * seeded Gaussian noise around 128 whose spread depends on position. The tests then check the
 * declared parameter, where the coloured map puts red and blue, the raw estimates against the
 * spread and the empty result for a missing file and for a noiseless image.
 */
using GetNoiseMap;
using GNMAPI;
using MathWorks.MATLAB.NET.Arrays;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Xunit;

public class NoiseMapTests
{
    // A grey image whose noise has the spread sigma(x, y), saved as a PNG.
    private static string MakeImage(int width, int height, Func<int, int, double> sigma)
    {
        // A fixed seed makes every image reproducible, so the range checks cannot flake from run
        // to run.
        Random random = new Random(1);
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
        using (Bitmap image = new Bitmap(width, height))
        {
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Box-Muller gives a standard normal value from two uniform draws. Because 1 -
                    // NextDouble lies in (0, 1], Log never sees 0.
                    double normal = Math.Sqrt(-2 * Math.Log(1 - random.NextDouble())) * Math.Cos(2 * Math.PI * random.NextDouble());
                    int v = (int)Math.Max(0, Math.Min(255, Math.Round(128 + sigma(x, y) * normal)));
                    image.SetPixel(x, y, Color.FromArgb(v, v, v));
                }
            }
            image.Save(path);
        }
        return path;
    }

    [Fact]
    public void DeclaresBlocksizeAndNoCharts()
    {
        NMapClass plugin = new NMapClass();
        Assert.Equal(new[] { "Blocksize" }, plugin.parameterNamesList);
        Assert.Equal(new[] { 1 }, plugin.parameterMinList);
        Assert.Equal(new[] { 256 }, plugin.parameterMaxList);
        Assert.Equal(new[] { 8 }, plugin.defaultParameterList);
        Assert.False(plugin.isHaveChart);
        Assert.Equal(0, plugin.GetChartNo());
    }

    [Fact]
    public void ProcessMapsTheNoisiestBlocksInRed()
    {
        NMapClass plugin = new NMapClass();
        Assert.InRange(plugin.defaultParameterList[0], plugin.parameterMinList[0], plugin.parameterMaxList[0]);
        // With the default block of 8, each map cell covers 16 pixels. The noisy quarter (x < 96,
        // y < 64) therefore fills map columns 0-5 and rows 0-3.
        string path = MakeImage(192, 128, (x, y) => x < 96 && y < 64 ? 30 : 5);
        List<Bitmap> maps = plugin.Process(path);
        Bitmap map = Assert.Single(maps);
        Assert.Equal(12, map.Width);
        Assert.Equal(8, map.Height);
        int hot = 0, cool = 0;
        for (int y = 0; y < 4; y++)
        {
            for (int x = 0; x < 6; x++)
            {
                // Red marks high values and blue low ones, so the noisy quarter should sum red
                // over blue and the quiet quarter blue over red.
                hot += map.GetPixel(x, y).R - map.GetPixel(x, y).B;
                cool += map.GetPixel(x + 6, y + 4).B - map.GetPixel(x + 6, y + 4).R;
            }
        }
        Assert.True(hot > 0 && cool > 0, "red-blue balance: " + hot + " top left, " + -cool + " bottom right");

        // Sides that differ by an odd number of blocks: 8 x 11, noisy in the top row only.
        Bitmap tall = Assert.Single(plugin.Process(MakeImage(128, 176, (x, y) => y < 16 ? 30 : 5)));
        // At 128 x 176 pixels the map is 8 x 11 cells, and the noisy band y < 16 is exactly map
        // row 0. Row 10 is the last row and is quiet.
        Assert.Equal(8, tall.Width);
        for (int x = 0; x < 8; x++)
        {
            Assert.True(tall.GetPixel(x, 0).R > tall.GetPixel(x, 0).B && tall.GetPixel(x, 10).B > tall.GetPixel(x, 10).R);
        }
    }

    [Fact]
    public void MapValuesEstimateTheNoiseSpread()
    {
        // Each of the 4 x 4 estimates comes from 1024 coefficients, so 8.5 to 11.5 leaves room for
        // sampling error around sigma 10.
        string path = MakeImage(256, 256, (x, y) => 10);
        MWArray result = new GNMClass().GetNoiseMap(path, 32);
        Assert.Equal(new[] { 4, 4 }, result.Dimensions);
        foreach (double value in (double[])((MWNumericArray)result).ToVector(MWArrayComponent.Real))
        {
            Assert.InRange(value, 8.5, 11.5);
        }
    }

    [Fact]
    public void MissingOrFlatImageGivesNoMap()
    {
        NMapClass plugin = new NMapClass();
        Assert.Empty(plugin.Process(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png")));
        // A spread of 0 makes every pixel 128, so every coefficient and every map value is 0.
        Assert.Empty(plugin.Process(MakeImage(64, 64, (x, y) => 0)));
    }
}
