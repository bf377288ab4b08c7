// Stand-in for the MATLAB Runtime's MWArray library: a two-dimensional double matrix with the
// members that NMapClass calls.
using System;

namespace MathWorks.MATLAB.NET.Utility
{
}

namespace MathWorks.MATLAB.NET.Arrays
{
    public enum MWNumericType
    {
        Double,
        Single
    }

    public enum MWArrayComponent
    {
        Real
    }

    public class MWArray : IDisposable
    {
        public int[] Dimensions { get; protected set; }

        public int NumberofDimensions
        {
            get { return Dimensions.Length; }
        }

        // The values are managed; there is no native memory to release.
        public void Dispose()
        {
        }
    }

    public class MWNumericArray : MWArray
    {
        private readonly double[,] values;

        public MWNumericArray(double[,] values)
        {
            this.values = values;
            Dimensions = new int[] { values.GetLength(0), values.GetLength(1) };
        }

        public MWNumericType NumericType
        {
            get { return MWNumericType.Double; }
        }

        // Column by column, as MATLAB stores a matrix.
        public Array ToVector(MWArrayComponent component)
        {
            int rows = Dimensions[0];
            double[] vector = new double[values.Length];
            for (int i = 0; i < vector.Length; i++)
            {
                vector[i] = values[i % rows, i / rows];
            }
            return vector;
        }
    }
}
