/*
 * Declares the native spectrometer driver entry points as P/Invoke calls, grouped into connection,
 * acquisition, device settings, integration time, device information and correction coefficients.
 * Form1, through HP2000Wrapper, calls find, open and initialize in that order and treats -1 from
 * initialize as failure. One acquisition is a request such as getSpectrum, polling
 * getSpectrumDataReadyFlag until it is 1, ReadSpectrum and then ClearSpectrumDataReadyFlag.
 * Coefficient sets move as FactorArraysp or DarkFactorArraysp structs passed and returned by
 * value.
 */
using System;
using System.Runtime.InteropServices;

namespace HP2000_wrapper
{
    /// <summary>
    /// 光谱仪驱动库的接口声明。Every call that returns a byte reports success with any nonzero
    /// value; the byte[] buffers are filled in place with the field sizes HP2000Wrapper gives.
    /// </summary>
    static class PT50030dll
    {
        /// <summary>
        /// Every import names this library, so the native file must be found under this name at run
        /// time.
        /// </summary>
        const string Dll = "PT50030dll";

        /// <summary>
        /// No CallingConvention is given, so the default Winapi convention applies and the native
        /// exports must match it.
        /// </summary>
        [DllImport(Dll)] public static extern byte openSpectraMeter();
        [DllImport(Dll)] public static extern byte findSpectraMeter();
        [DllImport(Dll)] public static extern byte closeSpectraMeter();
        [DllImport(Dll)] public static extern int initialize();
        [DllImport(Dll)] public static extern byte SetWnd(IntPtr hWnd);
        [DllImport(Dll)] public static extern IntPtr GetWnd();
        [DllImport(Dll)] public static extern byte setCCDFrequency(int frequency);
        [DllImport(Dll)] public static extern int getCCDFrequency();

        /// <summary>
        /// Each call requests a frame with the given integration time; the data comes later through
        /// ReadSpectrum once the ready flag is set.
        /// </summary>
        [DllImport(Dll)] public static extern byte getSpectrumLaman(int integrationtime);
        [DllImport(Dll)] public static extern byte getDarkLaman(int integrationtime);
        [DllImport(Dll)] public static extern byte getSpectrum(int integrationtime);
        [DllImport(Dll)] public static extern byte getDarkSpectrum(int integrationtime);
        [DllImport(Dll)] public static extern byte getExtTrigSpectrum(int integrationtime);
        [DllImport(Dll)] public static extern void stopexttrig();
        /// <summary>
        /// Returns the frame struct by value, copied out of native memory at the call.
        /// </summary>
        [DllImport(Dll)] public static extern Spectrumsp ReadSpectrum();
        /// <summary>
        /// Form1 reads a frame only when this returns 1.
        /// </summary>
        [DllImport(Dll)] public static extern int getSpectrumDataReadyFlag();
        [DllImport(Dll)] public static extern byte ClearSpectrumDataReadyFlag();

        [DllImport(Dll)] public static extern byte setAverage(int num);
        [DllImport(Dll)] public static extern byte setPixelAccumulation(int num);
        /// <summary>
        /// The read calls fill a byte buffer that the caller must allocate large enough for the
        /// native write.
        /// </summary>
        [DllImport(Dll)] public static extern byte readPixelAccumulation(byte[] num);
        [DllImport(Dll)] public static extern byte setGain(int gain);
        [DllImport(Dll)] public static extern byte readGain(byte[] num);
        [DllImport(Dll)] public static extern byte readAngle(byte[] num);
        /// <summary>
        /// Takes a single byte, unlike the int-valued setters around it.
        /// </summary>
        [DllImport(Dll)] public static extern byte setXianDeng(byte VoltageValue);
        [DllImport(Dll)] public static extern byte setDelayLDTime(int timeMicros);
        [DllImport(Dll)] public static extern byte setLDPower(int LD_Power);
        [DllImport(Dll)] public static extern byte setGPIOEnable(int status);
        [DllImport(Dll)] public static extern byte setLAMPEnable(byte status);
        [DllImport(Dll)] public static extern byte setSlitSize(int slitsize);
        [DllImport(Dll)] public static extern int getSlitSize();
        [DllImport(Dll)] public static extern byte setCCDTecTemperature(int CCD_Temp);

        /// <summary>
        /// The Base, Increment, Maximum and Minimum getters give the limits and step that a
        /// requested integration time is held to.
        /// </summary>
        [DllImport(Dll)] public static extern byte setIntegrationTime(int timeMicros);
        [DllImport(Dll)] public static extern int getActualIntegrationTime();
        [DllImport(Dll)] public static extern int getIntegrationTimeBase();
        [DllImport(Dll)] public static extern int getIntegrationTimeIncrement();
        [DllImport(Dll)] public static extern int getIntegrationTimeMaximum();
        [DllImport(Dll)] public static extern int getIntegrationTimeMinimum();

        /// <summary>
        /// Text and identity fields pass through caller-allocated byte buffers in both directions.
        /// </summary>
        [DllImport(Dll)] public static extern byte getManufacturers(byte[] manu);
        [DllImport(Dll)] public static extern byte setProductDate(byte[] manu);
        [DllImport(Dll)] public static extern byte getProductDate(byte[] manu);
        [DllImport(Dll)] public static extern byte setProductPN(byte[] manu);
        [DllImport(Dll)] public static extern byte getProductPN(byte[] manu);
        [DllImport(Dll)] public static extern byte setHardwareVersion(byte[] manu);
        [DllImport(Dll)] public static extern byte getVersion(byte[] manu);
        [DllImport(Dll)] public static extern byte setProductSN(byte[] manu);
        [DllImport(Dll)] public static extern byte getProductSN(byte[] manu);
        /// <summary>
        /// Temperatures are read into byte buffers as well, not returned as numbers.
        /// </summary>
        [DllImport(Dll)] public static extern byte getCCDTecTemperature(byte[] manu);
        [DllImport(Dll)] public static extern byte getCircuitboardTemperature(byte[] manu);

        /// <summary>
        /// Each coefficient kind, apart from dark, comes in four calls: write and read against the
        /// spectrometer, and set and get of the correction coefficient.
        /// </summary>
        [DllImport(Dll)] public static extern byte writeDarkCoefficientsToSpectrometer(DarkFactorArraysp factor);
        [DllImport(Dll)] public static extern DarkFactorArraysp readDarkCoefficientsFromSpectrometer();
        [DllImport(Dll)] public static extern byte setDarkCorrectionCoefficient(DarkFactorArraysp factor);
        [DllImport(Dll)] public static extern DarkFactorArraysp getDarkCorrectionCoefficient();
        [DllImport(Dll)] public static extern byte writeShapeCoefficientsToSpectrometer(FactorArraysp factor);
        [DllImport(Dll)] public static extern FactorArraysp readShapeCoefficientsFromSpectrometer();
        [DllImport(Dll)] public static extern byte setShapeCorrectionCoefficient(FactorArraysp factor);
        [DllImport(Dll)] public static extern FactorArraysp getShapeCorrectionCoefficient();
        [DllImport(Dll)] public static extern byte writeNonlinearityCoefficientsToSpectrometer(FactorArraysp factor);
        [DllImport(Dll)] public static extern FactorArraysp readNonlinearityCoefficientsFromSpectrometer();
        [DllImport(Dll)] public static extern byte setNonlinearityCorrectionCoefficient(FactorArraysp factor);
        [DllImport(Dll)] public static extern FactorArraysp getNonlinearityCorrectionCoefficient();
        [DllImport(Dll)] public static extern byte writeWavelengthCoefficientsToSpectrometer(FactorArraysp factor);
        [DllImport(Dll)] public static extern FactorArraysp readWavelengthCoefficientsFromSpectrometer();
        [DllImport(Dll)] public static extern byte setWavelengthCorrectionCoefficient(FactorArraysp factor);
        [DllImport(Dll)] public static extern FactorArraysp getWavelengthCorrectionCoefficient();

        // 从文件载入系数，路径为ANSI字符串
        [DllImport(Dll)] public static extern DarkFactorArraysp ReadDarkFactorFromFile(string fdir);
        /// <summary>
        /// Returns the coefficient struct by value, like the device readers above.
        /// </summary>
        [DllImport(Dll)] public static extern FactorArraysp ReadShapeFactorFromFile(string fdir);
        [DllImport(Dll)] public static extern FactorArraysp ReadLinearFactorFromFile(string fdir);
        [DllImport(Dll)] public static extern FactorArraysp ReadWaveFactorFromFile(string fdir);
    }
}
