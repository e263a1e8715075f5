/*
 * Exercises the HP2000 wrapper from xUnit against a device whose lamp a test can replace: SeeLight
 * writes 4096 per-pixel light levels to a temporary file and names it in the PT50030_LIGHT
 * variable. xUnit builds a new instance for each test, so the constructor runs before every test
 * and Dispose after it. The constructor writes default coefficients to device memory, and
 * initialize loads them into the wrapper's working set. Tests then acquire, change settings or
 * coefficients, or pass arrays through the processing calls. Expected values are worked from those
 * defaults: with 100000 as integration time, dark is 0.001 * 100000 + 100 = 200 counts per pixel.
 */
using System;
using System.IO;
using System.Linq;
using HP2000_wrapper;
using Xunit;

// The simulated device and the wrapper's coefficient sets are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class HP2000WrapperTests : IDisposable
    {
        private readonly HP2000Wrapper wrapper = new HP2000Wrapper();
        /// <summary>
        /// Path.GetTempFileName creates an empty file at once, so each instance owns one file, and
        /// Dispose removes it.
        /// </summary>
        private readonly string lightFile = Path.GetTempFileName();

        /// <summary>
        /// Each test starts on an open device that holds the default coefficients and sees the
        /// stand-in's own lamp.
        /// </summary>
        public HP2000WrapperTests()
        {
            // Clearing the variable first keeps a light file left by an earlier test from reaching
            // this one.
            Environment.SetEnvironmentVariable("PT50030_LIGHT", null);
            Assert.True(wrapper.openSpectraMeter());
            wrapper.setPixelAccumulation(1);
            wrapper.setIntegrationTime(100000);
            // Device memory must hold these sets before initialize, because initialize reloads the
            // working set from device memory (see Initialize_ReloadsDeviceMemory).
            wrapper.writeDarkCoefficientsToSpectrometer(Dark(0.001f, 100), 4096);
            wrapper.writeShapeCoefficientsToSpectrometer(Enumerable.Repeat(1f, 4096).ToArray());
            wrapper.writeNonlinearityCoefficientsToSpectrometer(new float[] { 1 });
            wrapper.writeWavelengthCoefficientsToSpectrometer(new float[] { 200, 0.2f });
            wrapper.initialize();
            // With both flags on, getPower subtracts dark and corrects nonlinearity unless a test
            // turns them off again.
            wrapper.setdeductdarkstatus(true);
            wrapper.setnonlinearcorrectstatus(true);
        }

        public void Dispose()
        {
            // The variable is cleared before the file is deleted, so no later acquisition is
            // pointed at a missing file.
            Environment.SetEnvironmentVariable("PT50030_LIGHT", null);
            File.Delete(lightFile);
        }

        /// <summary>
        /// Builds a dark set with the same slope k and offset b on all 4096 rows; the tests expect
        /// a pixel's dark level to be k times the integration time plus b, e.g. 0.002 * 100000 +
        /// 300 = 500.
        /// </summary>
        private static float[,] Dark(float k, float b)
        {
            float[,] dark = new float[4096, 2];
            for (int i = 0; i < 4096; i++)
            {
                dark[i, 0] = k;
                dark[i, 1] = b;
            }
            return dark;
        }

        /// <summary>Lets the device see the given light, in counts per millisecond.</summary>
        private void SeeLight(Func<int, double> light)
        {
            // One line per pixel, index 0 to 4095, each holding that pixel's level as text.
            File.WriteAllLines(lightFile, Enumerable.Range(0, 4096).Select(i => light(i).ToString()));
            Environment.SetEnvironmentVariable("PT50030_LIGHT", lightFile);
        }

        private double[] Acquire(int integrationTime)
        {
            Assert.True(wrapper.getSpectrum(integrationTime));
            // Copies the spectrum into doubles, the input type of getdata1 and the other
            // processing calls.
            return wrapper.ReadSpectrum().array.Select(v => (double)v).ToArray();
        }

        [Fact]
        public void Connect()
        {
            Assert.True(wrapper.findSpectraMeter());
            Assert.True(wrapper.openSpectraMeter());
            Assert.True(wrapper.setIntegrationTime(20000));
            // initialize is expected to return the integration time just set, here 20000.
            Assert.Equal(20000, wrapper.initialize());
            Assert.True(wrapper.SetWnd(new IntPtr(1234)));
            Assert.Equal(new IntPtr(1234), wrapper.GetWnd());
            Assert.True(wrapper.closeSpectraMeter());
        }

        [Fact]
        public void ClosedDeviceRefusesCallsAndInitialize()
        {
            wrapper.closeSpectraMeter();
            // After closing, initialize reports -1 and the other calls return false rather than
            // throwing.
            Assert.Equal(-1, wrapper.initialize());
            Assert.False(wrapper.getSpectrum(100000));
            Assert.False(wrapper.setIntegrationTime(100000));
            Assert.False(wrapper.setGain(1));
            Assert.False(wrapper.setProductDate("20261214"));
        }

        [Fact]
        public void Acquire_AllModes()
        {
            SeeLight(i => 10);
            Assert.True(wrapper.getSpectrum(100000));
            Assert.Equal(1, wrapper.getSpectrumDataReadyFlag());
            Spectrum spectrum = wrapper.ReadSpectrum();
            Assert.Equal(1, spectrum.valid_flag);
            // 10 counts per millisecond over 100000 gives 1000, so the integration time is read as
            // microseconds; the 200 is the default dark level, which a raw spectrum still holds.
            Assert.All(spectrum.array, v => Assert.Equal(1000 + 200, v));
            Assert.True(wrapper.ClearSpectrumDataReadyFlag());
            Assert.Equal(0, wrapper.getSpectrumDataReadyFlag());

            Assert.True(wrapper.getDarkSpectrum(100000));
            // A dark acquisition shows only the 200 dark counts, and the Laman acquisition below
            // shows only the 1000 light counts.
            Assert.Equal(200, wrapper.ReadSpectrum().array[7]);
            Assert.True(wrapper.getSpectrumLaman(100000));
            Assert.Equal(1000, wrapper.ReadSpectrum().array[7]);
            Assert.True(wrapper.getDarkLaman(100000));
            Assert.Equal(200, wrapper.ReadSpectrum().array[7]);
            Assert.True(wrapper.getExtTrigSpectrum(100000));
            // The externally triggered spectrum is only read after stopexttrig, and it holds light
            // plus dark, 1200.
            wrapper.stopexttrig();
            Assert.Equal(1200, wrapper.ReadSpectrum().array[7]);
        }

        [Fact]
        public void Settings()
        {
            Assert.True(wrapper.setIntegrationTime(50000));
            Assert.Equal(50000, wrapper.getActualIntegrationTime());
            // Limits and step that the next test relies on: 1000 to 60000000 in steps of 10.
            Assert.Equal(1000, wrapper.getIntegrationTimeMinimum());
            Assert.Equal(60000000, wrapper.getIntegrationTimeMaximum());
            Assert.Equal(10, wrapper.getIntegrationTimeBase());
            Assert.Equal(10, wrapper.getIntegrationTimeIncrement());
            Assert.True(wrapper.setAverage(3));
            Assert.True(wrapper.setPixelAccumulation(2));
            Assert.Equal(2, wrapper.readPixelAccumulation());
            Assert.True(wrapper.setGain(5));
            Assert.Equal(5, wrapper.readGain());
            Assert.True(wrapper.setLDPower(128));
            Assert.True(wrapper.setDelayLDTime(500));
            Assert.True(wrapper.setSlitSize(50));
            Assert.Equal(50, wrapper.getSlitSize());
            Assert.True(wrapper.setCCDTecTemperature(6847));
            Assert.True(wrapper.setGPIOEnable(1));
            Assert.True(wrapper.setLAMPEnable(true));
            Assert.True(wrapper.setXianDeng(3));
            // readAngle is only checked for returning two values.
            Assert.Equal(2, wrapper.readAngle().Length);
            Assert.True(wrapper.getCCDFrequency() > 0);
        }

        [Fact]
        public void IntegrationTime_OutOfRangeRefused_ActualRoundedToStep()
        {
            // 999 is one below the minimum and 60000010 one step above the maximum; both are
            // refused.
            Assert.False(wrapper.setIntegrationTime(999));
            Assert.False(wrapper.setIntegrationTime(60000010));
            Assert.True(wrapper.setIntegrationTime(12345));
            // 12345 is accepted but the actual time drops to the step below, 12340.
            Assert.Equal(12340, wrapper.getActualIntegrationTime());
        }

        [Fact]
        public void Identity()
        {
            Assert.True(wrapper.setProductDate("20261214"));
            Assert.Equal("20261214", wrapper.getProductDate());
            Assert.True(wrapper.setProductPN("HP2000-A001"));
            Assert.Equal("HP2000-A001", wrapper.getProductPN());
            Assert.True(wrapper.setProductSN("SN00000000000042"));
            Assert.Equal("SN00000000000042", wrapper.getProductSN());
            Assert.True(wrapper.setHardwareVersion("V1.02"));
            // The version comes back padded with NUL characters, so it is trimmed before
            // comparing.
            Assert.Equal("V1.02", wrapper.getVersion().TrimEnd('\0'));
            Assert.NotEqual("", wrapper.getManufacturers().TrimEnd('\0'));
            Assert.Equal(5, wrapper.getCCDTecTemperature().Length);
            Assert.Equal(5, wrapper.getCircuitboardTemperature().Length);
        }

        [Fact]
        public void Identity_WrongLengthRefused()
        {
            // Each value is one character shorter or longer than the accepted one above (8, 11, 16
            // and 5 characters), and each is refused.
            Assert.False(wrapper.setProductDate("2026121"));
            Assert.False(wrapper.setProductPN("HP2000-A0012"));
            Assert.False(wrapper.setProductSN("SN0000000000042"));
            Assert.False(wrapper.setHardwareVersion("V1.2"));
        }

        [Fact]
        public void Coefficients_WorkingSetAndMemory()
        {
            // set and get work on the wrapper's working set; the write and read calls further down
            // work on device memory.
            Assert.True(wrapper.setDarkCorrectionCoefficient(Dark(0.002f, 50), 4096));
            float[,] dark = wrapper.getDarkCorrectionCoefficient();
            Assert.Equal(new[] { 0.002f, 50f }, new[] { dark[4095, 0], dark[4095, 1] });
            // The row count must match the 4096-row array, so 2048 is refused.
            Assert.False(wrapper.setDarkCorrectionCoefficient(Dark(0.002f, 50), 2048));
            Assert.True(wrapper.setShapeCorrectionCoefficient(new float[] { 2, 3 }));
            Assert.Equal(new float[] { 2, 3 }, wrapper.getShapeCorrectionCoefficient());
            Assert.True(wrapper.setNonlinearityCorrectionCoefficient(new float[] { 1 }));
            Assert.Equal(new float[] { 1 }, wrapper.getNonlinearityCorrectionCoefficient());
            Assert.True(wrapper.setWavelengthCorrectionCoefficient(new float[] { 300, 0.1f }));
            Assert.Equal(new float[] { 300, 0.1f }, wrapper.getWavelengthCorrectionCoefficient());

            Assert.True(wrapper.writeDarkCoefficientsToSpectrometer(Dark(0.003f, 70), 4096));
            Assert.Equal(70f, wrapper.readDarkCoefficientsFromSpectrometer()[0, 1]);
            Assert.True(wrapper.writeShapeCoefficientsToSpectrometer(new float[] { 4 }));
            Assert.Equal(new float[] { 4 }, wrapper.readShapeCoefficientsFromSpectrometer());
            Assert.True(wrapper.writeNonlinearityCoefficientsToSpectrometer(new float[] { 1, 0 }));
            Assert.Equal(new float[] { 1, 0 }, wrapper.readNonlinearityCoefficientsFromSpectrometer());
            Assert.True(wrapper.writeWavelengthCoefficientsToSpectrometer(new float[] { 400, 0.05f }));
            Assert.Equal(new float[] { 400, 0.05f }, wrapper.readWavelengthCoefficientsFromSpectrometer());
        }

        [Fact]
        public void Initialize_ReloadsDeviceMemory()
        {
            wrapper.writeDarkCoefficientsToSpectrometer(Dark(0.002f, 300), 4096);
            wrapper.writeWavelengthCoefficientsToSpectrometer(new float[] { 500, 0.1f });
            // Writing to device memory leaves the working set at the constructor's values until
            // initialize runs.
            Assert.Equal(new float[] { 200, 0.2f }, wrapper.getWavelengthCorrectionCoefficient());

            wrapper.initialize();
            Assert.Equal(new float[] { 500, 0.1f }, wrapper.getWavelengthCorrectionCoefficient());
            Assert.Equal(300f, wrapper.getDarkCorrectionCoefficient()[9, 1]);
            // Dark deduction now uses the reloaded set: 0.002 * 100000 + 300 counts.
            double[] dark = Enumerable.Repeat(500.0, 4096).ToArray();
            // Arguments after the data: smoothing level 0, dark deduction on, nonlinearity
            // correction off, accumulation 1.
            Assert.Equal(0f, wrapper.getdata1(dark, 0, true, false, false, 1)[100]);
        }

        [Fact]
        public void WavelengthAxis()
        {
            float[] axis = wrapper.getWavelength();
            Assert.Equal(200f, axis[0], 3);
            // With the set {200, 0.2}, pixel i sits at 200 + 0.2 * i nm, so pixel 4095 sits at
            // 1019 nm.
            Assert.Equal(200 + 0.2f * 4095, axis[4095], 2);

            // Six segment slopes, then the seven pixel boundaries of the segments.
            wrapper.setWavelengthCorrectionCoefficient(new float[] { 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 100, 200, 300, 400, 500, 600, 700 });
            axis = wrapper.getWavelength2();
            // Between pixels 0 and 150 the axis rises by the 0.5 slope per pixel, from 315.01 to
            // 390.01.
            Assert.Equal(315.01f, axis[0], 2);
            Assert.Equal(390.01f, axis[150], 2);
            Assert.Equal(404.66f, axis[200], 2);
            // The expected value is written as 809.32 plus 0.5 for each of the 1347 pixels from
            // 700, the last boundary, to 2047.
            Assert.Equal(809.32f + 0.5f * 1347, axis[2047], 2);
        }

        [Fact]
        public void Processing()
        {
            double[] spike = new double[4096];
            spike[2000] = 1000;
            // Level 0 leaves the data unchanged.
            Assert.Equal(1000f, wrapper.getFilterData(spike, 0)[2000]);
            float[] smooth = wrapper.getFilterData(spike, 2);
            Assert.InRange(smooth[2000], 199f, 200f);
            // Level 2 keeps the spike's total of 1000 but lowers its peak to about a fifth, with
            // values falling away on each side.
            Assert.Equal(1000f, smooth.Sum(), 0);
            Assert.True(smooth[2002] > 0 && smooth[2002] < smooth[2001]);

            double[] flat = Enumerable.Repeat(1200.0, 4096).ToArray();
            // 1200 raw counts less the 200 dark counts gives 1000.
            Assert.Equal(1000f, wrapper.getdata(flat, 0, true)[5]);
            // A spike of 1000 over the dark level comes back both dark-corrected and smoothed.
            flat[2000] = 2200;
            // After dark deduction the spike is 2000 on a base of 1000; smoothing leaves about
            // 1000 + 1000 / 5 = 1200.
            Assert.InRange(wrapper.getdata(flat, 2, true)[2000], 1199f, 1200f);
            flat[2000] = 1200;
            Assert.Equal(1000f, wrapper.getdata1(flat, 3, true, true, true, 1)[5]);
            Assert.Equal(1000f, wrapper.getdata2(flat, 3, true, true, true, 1)[5]);
            // getPower takes integers and uses the wrapper's dark and nonlinearity flags instead
            // of boolean arguments.
            Assert.Equal(1000f, wrapper.getPower(flat.Select(v => (int)v).ToArray(), 3, 1)[5]);
        }

        [Fact]
        public void Getdata1_DarkDeductionGivesBackTheLightSeen()
        {
            SeeLight(i => i % 50);
            // Accumulation 2 makes each raw value twice one frame's sum, so getdata1 is passed 2
            // to take away twice the 200 dark counts.
            wrapper.setPixelAccumulation(2);
            double[] raw = Acquire(100000);
            float[] light = wrapper.getdata1(raw, 0, true, false, false, 2);
            for (int i = 0; i < 4096; i++)
            {
                // Pixel i sees i % 50 counts per millisecond for 100 ms, doubled by accumulation;
                // pixel 7 gives 7 * 100 * 2 = 1400.
                Assert.Equal(i % 50 * 100 * 2, light[i]);
            }
        }

        [Fact]
        public void GetPower_FollowsDarkAndNonlinearityFlags()
        {
            // Response R(x) = x * (1 - 2e-6 x): R(10000) = 9800 and R(9791.7) = 9600.
            wrapper.writeNonlinearityCoefficientsToSpectrometer(new float[] { 1, -2e-6f });
            // initialize loads the new nonlinearity set from device memory into the working set
            // that getPower uses.
            wrapper.initialize();
            int[] data = Enumerable.Repeat(9800, 4096).ToArray();

            wrapper.setdeductdarkstatus(false);
            wrapper.setnonlinearcorrectstatus(false);
            Assert.Equal(9800f, wrapper.getPower(data, 0, 1)[0]);
            wrapper.setdeductdarkstatus(true);
            // Dark on, correction off: 9800 - 200 = 9600.
            Assert.Equal(9600f, wrapper.getPower(data, 0, 1)[0]);
            wrapper.setnonlinearcorrectstatus(true);
            // Both on: the 9600 left after dark is mapped back through R to about 9791.7.
            Assert.Equal(9791.7f, wrapper.getPower(data, 0, 1)[0], 0);
            wrapper.setdeductdarkstatus(false);
            // Correction alone: 9800 is read as R(10000), so 10000 comes back.
            Assert.Equal(10000f, wrapper.getPower(data, 0, 1)[0], 0);
        }

        [Fact]
        public void SetNonlinearity_KnownResponseIsInverted()
        {
            // Device memory and the set read at initialize hold the one-term set {1}.
            Assert.True(wrapper.setNonlinearityCorrectionCoefficient(new float[] { 1, -3e-6f }));

            // R(x) = x * (1 - 3e-6 x) counts 20000 as 18800, and 40000 as 35200.
            double[] counts = new double[4096];
            counts[0] = 18800;
            counts[1] = 35200;
            // The new set works in getdata1 at once, without initialize; here dark deduction is
            // off and nonlinearity correction on.
            float[] linear = wrapper.getdata1(counts, 0, false, true, false, 1);
            Assert.Equal(20000f, linear[0], 0);
            Assert.Equal(40000f, linear[1], 0);
        }

        [Fact]
        public void Colour_EqualEnergySpectrum()
        {
            // An equal-energy spectrum from 380 to 780 nm: X, Y and Z each about 106.8, and the
            // chromaticity is the white point (1/3, 1/3, 1/3).
            float[] wavelength = Enumerable.Range(380, 401).Select(w => (float)w).ToArray();
            float[] power = Enumerable.Repeat(1f, 401).ToArray();
            // The wavelength and power arrays pass one value per nanometre, 401 in all.
            float[] xyz = wrapper.getCIE1931(wavelength, power, 401, 1);
            Assert.All(xyz, v => Assert.InRange(v, 105.5f, 108f));
            float[] chroma = wrapper.getchroma(wavelength, power, 401, 1);
            Assert.All(chroma, v => Assert.InRange(v, 0.330f, 0.337f));
        }
    }
}
