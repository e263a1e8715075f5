/*
 * Checks the static Algorithm routines in xUnit, which builds a new instance for each test and
 * disposes it afterwards. Dispose restores Form1.CCD_DATA_PACK_SIZE because the interpolation test
 * changes that shared static, which Algorithm reads.
 */
using System;
using System.Linq;
using Gallavio;
using Xunit;

namespace Tests
{
    public class AlgorithmTests : IDisposable
    {
        public void Dispose()
        {
            // Without this reset, later tests in the run would see a pack size of 1024.
            Form1.CCD_DATA_PACK_SIZE = 4096;
        }

        /// <summary>
        /// digits makes xUnit compare values rounded to that many decimal places.
        /// </summary>
        private static void Near(double[] expected, double[] actual, int digits)
        {
            Assert.Equal(expected.Length, actual.Length);
            for (int i = 0; i < expected.Length; i++)
            {
                Assert.Equal(expected[i], actual[i], digits);
            }
        }

        [Fact]
        public void Search()
        {
            double[] sorted = { 1, 3, 5, 7, 9, 11 };
            // 9 sits at index 4; 4 is absent, so -1.
            Assert.Equal(4, Algorithm.bin_find(sorted, sorted.Length, 9));
            Assert.Equal(-1, Algorithm.bin_find(sorted, sorted.Length, 4));
            double near = 0;
            // 6.2 is 0.8 from 7 and 1.2 from 5, so 7.
            Algorithm.FindNearNum(sorted, 6.2, ref near);
            Assert.Equal(7, near);
            double[] data = { 4, -2, 8, 8, 0 };
            Assert.Equal(2, Algorithm.find_max(data));
            // -2 at index 1 is the minimum.
            Assert.Equal(1, Algorithm.find_min(data));
        }

        [Fact]
        public void Statistics()
        {
            double[] data = { 1, 2, 3, 4 };
            Assert.Equal(10, Algorithm.Pro_ArraySum(data));
            Assert.Equal(2.5, Algorithm.Pro_ArrayAverage(data));
            // An empty array averages to 0, not NaN.
            Assert.Equal(0, Algorithm.Pro_ArrayAverage(new double[0]));
            // Sample standard deviation of 2, 3 and 4, the points from index 1 to 3.
            Assert.Equal(1.0, Algorithm.std(new float[] { 1, 2, 3, 4 }, 1, 3), 5);
        }

        [Fact]
        public void Smoothing_RemovesAlternatingNoise()
        {
            // Values alternate 11 and 9 around 10.
            double[] noisy = Enumerable.Range(0, 200).Select(i => 10.0 + (i % 2 == 0 ? 1 : -1)).ToArray();
            double[] smooth = Algorithm.ArrayFilter(noisy, noisy.Length);
            Assert.Equal(200, smooth.Length);
            // The five points at each end are left out of the check.
            Assert.All(smooth.Skip(5).Take(190), v => Assert.InRange(v, 9.8, 10.2));
        }

        [Fact]
        public void CurveFitting()
        {
            double[] x = { 1, 2, 3, 4, 5 };
            // Polyfit takes y before x, while MultiLine takes x, y, the point count and the order;
            // both return coefficients constant first.
            Near(new double[] { 1, 2, 3 }, Algorithm.Polyfit(x.Select(v => 1 + 2 * v + 3 * v * v).ToArray(), x, 2), 6);
            Near(new double[] { 1, 2, 3 }, Algorithm.MultiLine(x, x.Select(v => 1 + 2 * v + 3 * v * v).ToArray(), 5, 2), 6);
            // LOGEST fits y = a + b ln x.
            Near(new double[] { 2, 3 }, Algorithm.LOGEST(x.Select(v => 2 + 3 * Math.Log(v)).ToArray(), x), 6);
            Near(new double[] { 2, 3 }, Algorithm.PowEST(x.Select(v => 2 * Math.Pow(v, 3)).ToArray(), x), 6);
            // IndexEST returns the multiplier and the base e^0.5, not the rate 0.5.
            Near(new double[] { 2, Math.Exp(0.5) }, Algorithm.IndexEST(x.Select(v => 2 * Math.Exp(0.5 * v)).ToArray(), x), 6);
            // An x of 0 throws the base Exception type exactly, as Assert.Throws requires.
            Assert.Throws<Exception>(() => Algorithm.LOGEST(x, new double[] { 0, 1, 2, 3, 4 }));
        }

        [Fact]
        public void Linear_SolvesDataWhoseFirstPivotWouldBeZero()
        {
            // Linear takes y then x; with x of -1, 0 and 1 the x values sum to zero, and the fit
            // is 3 + 2x.
            Near(new double[] { 3, 2 }, Algorithm.Linear(new double[] { 1, 3, 5 }, new double[] { -1, 0, 1 }), 9);
        }

        [Fact]
        public void MultiLine_CountsPointsAtZeroWithTheirValue()
        {
            // The same line as above, through MultiLine with x first and the point at x = 0
            // included.
            Near(new double[] { 3, 2 }, Algorithm.MultiLine(new double[] { -1, 0, 1 }, new double[] { 1, 3, 5 }, 3, 1), 9);
        }

        [Fact]
        public void Baseline_RemovesASlopeAndKeepsThePeak()
        {
            // A slope rising from 100 plus a Gaussian of height 500 at index 500; the raw peak is
            // 650 on a baseline of about 150.
            double[] signal = Enumerable.Range(0, 1000).Select(i => 100 + 0.1 * i + 500 * Math.Exp(-Math.Pow((i - 500) / 10.0, 2))).ToArray();
            double[] corrected = Algorithm.NewBaselineCorrectionInt2(signal, signal.Length);
            Assert.InRange(corrected[500], 450, 510);
            // Points 50 to 399, away from the peak, must come out between 0 and 1.
            Assert.All(corrected.Take(400).Skip(50), v => Assert.InRange(v, 0, 1));
            Assert.All(corrected, v => Assert.True(v >= 0));
        }

        [Fact]
        public void Interpolation_DoublesA1024PointSpectrumTo2048()
        {
            // Pro_Interpolation reads the shared pack size, which decides the doubling to 2048.
            Form1.CCD_DATA_PACK_SIZE = 1024;
            double[] line = Enumerable.Range(0, 1024).Select(i => (double)i).ToArray();
            double[] result = Algorithm.Pro_Interpolation(line);
            Assert.Equal(2048, result.Length);
            // Points fall halfway between the samples and on them: 0.5, 1, 1.5, 2, ...
            for (int t = 0; t < 2046; t++)
            {
                // Output index t maps to (t + 1) / 2: 0 gives 0.5, 1 gives 1.
                Assert.Equal((t + 1) / 2.0, result[t], 9);
            }
        }
    }
}
