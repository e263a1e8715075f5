/*
 * Wraps a native spectrometer driver (PT50030dll) and a spectrum-processing library (spdll) behind
 * one instance API. Device and configuration calls forward to the driver and turn its byte status
 * into a bool, where nonzero means true. Calibration coefficient sets move between managed arrays
 * and pointer-carrying structs; each outgoing set is copied into an HGlobal block that is freed as
 * soon as the driver call returns. Coefficient caches, correction flags, the integration time and
 * the 4096-element result buffers are static, so every instance shares them and each processing
 * call overwrites the arrays that earlier calls returned. The constructor and initialize load the
 * cached sets, and initialize also gives the nonlinearity set to spdll.setlinearpowerarray. The
 * processing methods then chain dark deduction, Gaussian smoothing, linearity lookup and shape
 * calibration, each in its own order.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;

namespace HP2000_wrapper
{
    //结构体的定义要与LabVIEW中的一致，否则读写会很乱
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Spectrum
    {
        /// <summary>
        /// Holds a managed array reference, not inline data. The constructor sizes it to 4096, and
        /// ReadSpectrum copies into it in place, so every Spectrum value returned by ReadSpectrum
        /// shares this one array.
        /// </summary>
        public int[] array;
        /// <summary>
        /// Copied unchanged from the native read's valid_flag; the wrapper itself never tests it.
        /// </summary>
        public int valid_flag;
    };

    //光谱仪内存数据，该结构体是单像素响应度的b,k系数；
    unsafe struct DarkFactorArraysp
    {
        /// <summary>
        /// Count of k/b pairs that SDarkFactor points to; the readers size their float[n, 2] result
        /// from it without any other check.
        /// </summary>
        public int iFactorLenth;
        /// <summary>
        /// Points at iFactorLenth consecutive k,b float pairs. When the wrapper builds one of
        /// these, it owns the HGlobal block behind the pointer and frees it right after the native
        /// call.
        /// </summary>
        public s_DARK_FACTOR* SDarkFactor;
    };

    //光谱仪内存数据
    unsafe struct FactorArraysp
    {
        /// <summary>
        /// Count of floats behind Factor; each reader trusts it to size the returned array, so a
        /// count of 0 yields an empty array.
        /// </summary>
        public int iFactorLenth;
        /// <summary>
        /// Points at iFactorLenth contiguous floats, with the same ownership rule as the dark set:
        /// the wrapper frees blocks it allocates, and it never frees pointers returned by the
        /// driver.
        /// </summary>
        public float* Factor;
    };

    //读光谱数据用的指针结构体
    unsafe struct Spectrumsp
    {
        /// <summary>
        /// Native buffer returned by the driver. ReadSpectrum reads exactly 4096 ints through it,
        /// with no length carried alongside.
        /// </summary>
        public int* array;
        /// <summary>
        /// Passed straight into Spectrum.valid_flag by ReadSpectrum.
        /// </summary>
        public int valid_flag;
    }


    //读写光谱仪的结构体
    unsafe struct s_DARK_FACTOR
    {
        /// <summary>
        /// Field order k then b fixes the memory layout. The writers flatten each matrix row as [k,
        /// b] into that order, and the readers map k to column 0 and b to column 1.
        /// </summary>
        public float k;
        /// <summary>
        /// Second float of each 8-byte pair, so a row's b sits 4 bytes after its k.
        /// </summary>
        public float b;
    };


    /// <summary>
    /// The per-object buffers below belong to each instance, but the coefficient sets, flags,
    /// integration time and result arrays are static and shared by every instance and thread that
    /// uses this class.
    /// </summary>
    public class HP2000Wrapper
    {
        /// <summary>
        /// Shared result of ReadSpectrum. Each constructor call allocates a new array for it, so
        /// Spectrum values returned before that keep the old array and are no longer updated.
        /// </summary>
        static Spectrum spectrum_data = new Spectrum();
        /// <summary>
        /// Filled in place by getWavelength and getWavelength2 and returned as is, so callers get
        /// the same shared array every time.
        /// </summary>
        static float[] wavelengtharray = new float[4096];//波长数组，数组大小是固定的
        /// <summary>
        /// Result buffer of getdata1, getdata2 and getPower. Any of these calls overwrites it, so a
        /// caller that needs a result to persist must copy it first.
        /// </summary>
        static float[] g_powerarray = new float[4096];//光谱功率数组，数组大小是固定的
        /// <summary>
        /// Result buffer of getFilterData and getdata, and an intermediate stage inside getdata2,
        /// so those three methods overwrite each other's results.
        /// </summary>
        static float[] denoised_data = new float[4096];//降噪后的光谱数组，数组大小是固定的
        /// <summary>
        /// These coefficient sets hold pointers that the native driver returned. They are reloaded
        /// in the constructor and in initialize, so a later set call is not seen here until one of
        /// those runs again; setNonlinearityCorrectionCoefficient reloads its own set at once.
        /// </summary>
        static DarkFactorArraysp darkfactorarraysp = new DarkFactorArraysp();
        /// <summary>
        /// Nonlinearity set, passed to spdll.setlinearpowerarray and to the private
        /// linearCalibration. setNonlinearityCorrectionCoefficient refreshes it at once.
        /// </summary>
        static FactorArraysp linearfactorarraysp = new FactorArraysp();
        /// <summary>
        /// Shape set passed to spdll.shapeCalibration by getdata1, getdata2, getPower and the
        /// private shapeCalibration helper.
        /// </summary>
        static FactorArraysp shapefactorarraysp = new FactorArraysp();
        /// <summary>
        /// Wavelength set loaded with the others. getWavelength and getWavelength2 each fetch a
        /// fresh set into a local variable of the same name, which hides this field inside those
        /// methods.
        /// </summary>
        static FactorArraysp wavefactorarraysp = new FactorArraysp();

        /// <summary>
        /// Read only by getPower; getdata and getdata1/getdata2 take their own deductdark argument
        /// and ignore this flag.
        /// </summary>
        static bool g_bdeductdarkstate = true;//标识是否背景修正
        /// <summary>
        /// Read only by getPower to choose between linearity lookup and a pass-through.
        /// </summary>
        static bool g_bnonlinearcorrectstate = true;//标识是否线性度修正

        /// <summary>
        /// Set from the driver's actual time in initialize, from the requested time by every
        /// acquisition call, and by setIntegrationTime only on success. Every public
        /// spdll.deductDark call uses this value.
        /// </summary>
        static int g_integrationTime;//积分时间
        /// <summary>
        /// Per-instance scratch for getdata1/getdata2. It first holds the integer copy of the input
        /// and is later reused as the integer input to gaussFilter.
        /// </summary>
        int[] data1 = new int[4096];
        /// <summary>
        /// Dark-deducted output. When deduction is off, getdata1/getdata2 point this field at
        /// data1, and the two stay the same array for the rest of the instance's life, so later
        /// writes to data1 also show here.
        /// </summary>
        int[] original_dark1 = new int[4096];
        /// <summary>
        /// Linearity output. When linearity is off, getdata1 points it at g_powerarray and getdata2
        /// at linerdata1, so after that it may refer to one of those arrays instead of its own
        /// buffer.
        /// </summary>
        float[] linear_power1 = new float[4096];
        /// <summary>
        /// Float copy of the dark-corrected counts; in getdata2 it is also clamped in place before
        /// the linearity lookup.
        /// </summary>
        float[] linerdata1 = new float[4096];



        /// <summary>
        /// 构造函数，初始化光谱仪校准参数
        /// </summary>
        public HP2000Wrapper()
        {
            // Allocated here because ReadSpectrum writes indexes 0 to 4095 into it and would fail
            // on a null array.
            spectrum_data.array = new int[4096];
            // Fetching the four sets at construction gives the processing methods coefficients
            // even if initialize is never called; initialize fetches them again afterwards.
            darkfactorarraysp = PT50030dll.getDarkCorrectionCoefficient();
            shapefactorarraysp = PT50030dll.getShapeCorrectionCoefficient();
            linearfactorarraysp = PT50030dll.getNonlinearityCorrectionCoefficient();
            wavefactorarraysp = PT50030dll.getWavelengthCorrectionCoefficient();

            // These flags are static, so constructing any new instance switches both corrections
            // back on for all existing instances as well.
            g_bdeductdarkstate = true;
            g_bnonlinearcorrectstate = true;
        }

        /// <summary>
        /// 设置是否背景修正
        /// </summary>
        /// <param name="deductdarkstate">设置背景修正打开还是关闭</param>
        public void setdeductdarkstatus(bool deductdarkstate)
        {

            // Affects only getPower, and the next constructor call resets it to true.
            g_bdeductdarkstate = deductdarkstate;
        }

        /// <summary>
        /// 设置是否线性修正
        /// </summary>
        /// <param name="nonlinearcorrectstate">设置线性度修正打开还是关闭</param>
        public void setnonlinearcorrectstatus(bool nonlinearcorrectstate)
        {
            // Affects only getPower's choice between linearity lookup and pass-through, and the
            // next constructor call resets it.
            g_bnonlinearcorrectstate = nonlinearcorrectstate;
        }


        /// <summary>
        /// 打开光谱仪，只需要上电后打开一次
        /// </summary>
        /// <returns>返回成功或失败</returns>
        public bool openSpectraMeter()
        {
            // Zero from the driver maps to false and any other value to true; every status wrapper
            // in this class uses the same rule.
            byte status = PT50030dll.openSpectraMeter();
            if (status != 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Same status rule as openSpectraMeter: nonzero driver status becomes true.
        /// </summary>
        public bool findSpectraMeter()
        {
            byte status = PT50030dll.findSpectraMeter();
            if (status != 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 关闭光谱仪，该关闭程序只需要在关闭上位机程序之前运行一次
        /// </summary>
        /// <returns>返回成功或失败</returns>
        public bool closeSpectraMeter()
        {
            byte status = PT50030dll.closeSpectraMeter();
            if (status != 0)
                return true;
            else
                return false;
        }


        /// <summary>
        /// 初始化光谱仪，初始化成功后，光谱仪电路会将存储的系数装载到寄存器内。
        /// </summary>
        /// <returns>返回积分时间；返回-1表示初始化失败</returns>
        public int initialize()
        {
            // The driver's result is returned as is. The coefficient reload, time caching and
            // lookup rebuild below still run even when it reports failure with -1.
            int integraltime = PT50030dll.initialize();
            darkfactorarraysp = PT50030dll.getDarkCorrectionCoefficient();
            shapefactorarraysp = PT50030dll.getShapeCorrectionCoefficient();
            linearfactorarraysp = PT50030dll.getNonlinearityCorrectionCoefficient();
            wavefactorarraysp = PT50030dll.getWavelengthCorrectionCoefficient();
            // Caches the device's actual time for dark deduction. Later acquisition calls replace
            // it with the requested time rather than the actual one.
            g_integrationTime = PT50030dll.getActualIntegrationTime();
            // Must come after the nonlinearity set reload above so the lookup is built from the
            // freshly loaded coefficients.
            setlinearpowerarray();
            return integraltime;
        }

        /// <summary>
        /// 设置USB消息的句柄，不需要处理
        /// </summary>
        /// <param name="hWnd"></param>
        /// <returns></returns>
        public bool SetWnd(IntPtr hWnd)
        {
            // Handle forwarded unchanged; status mapped with the nonzero-is-true rule.
            byte status = PT50030dll.SetWnd(hWnd);
            if (status != 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 得到USB消息的句柄，不需要处理
        /// </summary>
        /// <returns></returns>
        public IntPtr GetWnd()
        {
            return PT50030dll.GetWnd();
        }

        /// <summary>
        /// 设置CCD的采样频率，没有用
        /// </summary>
        /// <param name="frequency"></param>
        /// <returns></returns>
        bool setCCDFrequency(int frequency)
        {
            // Private, so callers outside this class cannot reach it; frequency is forwarded
            // without a range check.
            byte status = PT50030dll.setCCDFrequency(frequency);
            if (status != 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 读CCD的采样频率，没有用
        /// </summary>
        /// <returns></returns>
        public int getCCDFrequency()
        {
            return PT50030dll.getCCDFrequency();
        }

        /// <summary>
        /// 获取校准后的光谱数据，该读数已经完成了线性度校准、消暗电流、非平整度修正等工作
        /// </summary>
        /// <param name="integrationtime">积分时间</param>
        /// <returns>成功或失败</returns>
        public bool getSpectrumLaman(int integrationtime)
        {
            // The cached integration time is updated before the status is tested, so it changes
            // even when the driver reports failure.
            byte status = PT50030dll.getSpectrumLaman(integrationtime);
            g_integrationTime = integrationtime;
            if (status != 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 读取光谱仪的暗电流，在本程序中没有用
        /// </summary>
        /// <param name="integrationtime"></param>
        /// <returns></returns>
        public bool getDarkLaman(int integrationtime)
        {
            // Same pattern: cached integration time updated regardless of the returned status.
            byte status = PT50030dll.getDarkLaman(integrationtime);
            g_integrationTime = integrationtime;
            if (status != 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 获取光谱，在程序中没有使用，使用后面 ReadSpectrum函数
        /// </summary>
        /// <param name="integrationtime">积分时间</param>
        /// <returns>成功或失败</returns>
        public bool getSpectrum(int integrationtime)
        {
            // Caches the requested time unconditionally, which later dark deduction in getdata,
            // getdata1, getdata2 and getPower uses.
            byte status = PT50030dll.getSpectrum(integrationtime);
            g_integrationTime = integrationtime;
            if (status != 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 获取光谱暗电流，在程序中没有使用，使用后面 ReadSpectrum函数
        /// </summary>
        /// <param name="integrationtime">积分时间</param>
        /// <returns>成功或失败</returns>
        public bool getDarkSpectrum(int integrationtime)
        {
            // Same caching of the requested time as the other acquisition starters.
            byte status = PT50030dll.getDarkSpectrum(integrationtime);
            g_integrationTime = integrationtime;
            if (status != 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 读取光谱仪的数据，因为没有异步处理，当前启动读取后，需要经过一段时间才能读数
        /// </summary>
        /// <returns></returns>
        unsafe public Spectrum ReadSpectrum()
        {
            // The default value is replaced at once by the driver's return value; only the struct
            // fields are copied, and the int pointer still refers to driver memory.
            Spectrumsp spdata = new Spectrumsp();
            spdata = PT50030dll.ReadSpectrum();

            // The flag is copied before the counts, and neither step depends on it, so an invalid
            // read still overwrites the shared array.
            spectrum_data.valid_flag = spdata.valid_flag;

            // Copying into the managed array detaches the counts from the driver buffer. Because
            // the target is the shared spectrum_data.array, the next ReadSpectrum changes values
            // seen through every earlier returned Spectrum.
            for (int i = 0; i < 4096; i++)
            {
                spectrum_data.array[i] = spdata.array[i];
            }

            // Returns a struct copy, but its array field still references the shared static array.
            return spectrum_data;

        }

        /// <summary>
        /// 光谱仪进入等待外触发模式
        /// </summary>
        /// <param name="integrationtime"></param>
        /// <returns></returns>
        public bool getExtTrigSpectrum(int integrationtime)
        {
            // Caches the requested integration time whether or not the driver accepted trigger
            // mode.
            byte status = PT50030dll.getExtTrigSpectrum(integrationtime);
            g_integrationTime = integrationtime;
            if (status != 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 要求光谱仪退出等待外触发模式。如果在规定的延时时间内没有检测到触发信号，则强行退出，也可不插入延时强行退出。不插入延时则会降低进入外触发等待的速度
        /// </summary>
        public void stopexttrig()
        {
            // Forwards the stop request and returns nothing, so a failed stop is not visible to
            // the caller.
            PT50030dll.stopexttrig();
        }

        /// <summary>
        /// 设置光谱的平滑累积次数，无效
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        public bool setAverage(int num)
        {
            // Count forwarded unchanged; no range check happens here.
            byte status = PT50030dll.setAverage(num);
            if (status != 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 设置光谱像素累积值大小
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        public bool setPixelAccumulation(int num)
        {
            // Count forwarded unchanged; readPixelAccumulation reads it back as a single byte.
            byte status = PT50030dll.setPixelAccumulation(num);
            if (status != 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 读光谱像素累积值
        /// </summary>
        /// <returns></returns>
        public int readPixelAccumulation()
        {
            // One-byte buffer filled by the driver and widened to int, so the result is always 0
            // to 255; a value set above 255 cannot be reported back.
            byte[] num = new byte[1];
            PT50030dll.readPixelAccumulation(num);
            return num[0];
        }

        /// <summary>
        /// 设置光谱增益
        /// </summary>
        /// <param name="gain"></param>
        /// <returns></returns>
        public bool setGain(int gain)
        {
            // Gain forwarded without a range check; readGain reads it back as a single byte.
            byte status = PT50030dll.setGain(gain);
            if (status != 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 读取光谱增益
        /// </summary>
        /// <returns></returns>
        public int readGain()
        {
            byte[] num = new byte[1];
            // Same single-byte readback as readPixelAccumulation, giving 0 to 255.
            PT50030dll.readGain(num);
            return num[0];
        }


        /// <summary>
        /// 读取转角
        /// </summary>
        /// <returns></returns>
        public byte[] readAngle()
        {
            
            // Two bytes from the device, returned raw, high byte first (0x01, 0x2C is 300).
            byte[] num = new byte[2];
            PT50030dll.readAngle(num);
            return num;

        }

        /// <summary>
        /// 设置线灯功能，目前控制方式和电压表示值均有待完善，功能暂时不可用。
        /// </summary>
        /// <param name="VoltageValue"></param>
        /// <returns></returns>
        public bool setXianDeng(byte VoltageValue)
        {
            // Byte forwarded unchanged, so the voltage value is limited to 0 to 255 by its type.
            byte status = PT50030dll.setXianDeng(VoltageValue);
            if (status != 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 设置光谱仪内部的延时时间
        /// </summary>
        /// <param name="timeMicros"></param>
        /// <returns></returns>
        public bool setDelayLDTime(int timeMicros)
        {
            // Time forwarded unchanged with the nonzero-is-true status rule.
            byte status = PT50030dll.setDelayLDTime(timeMicros);
            if (status != 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 查询当前光谱数据是否已经采集完成，光谱数据采集是一个启动后要等待一段时间才能完成的动作，该函数是为了LabVIEW设计的
        /// </summary>
        /// <returns></returns>
        public int getSpectrumDataReadyFlag()
        {
            // Raw int from the driver with no mapping, unlike the bool status wrappers.
            return PT50030dll.getSpectrumDataReadyFlag();
        }

        /// <summary>
        /// 异步获取光谱仪的光谱数据时会用到这个函数。
        /// </summary>
        /// <returns></returns>
        public bool ClearSpectrumDataReadyFlag()
        {
            // Status mapped with the usual nonzero-is-true rule.
            byte status = PT50030dll.ClearSpectrumDataReadyFlag();
            if (status != 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 设置积分时间
        /// </summary>
        /// <param name="timeMicros"></param>
        /// <returns></returns>
        public bool setIntegrationTime(int timeMicros)
        {
            // Unlike the acquisition starters, this method updates the cached time only when the
            // driver reports success.
            byte status = PT50030dll.setIntegrationTime(timeMicros);
            if (status != 0)
            {
                g_integrationTime = timeMicros;
                return true;
            }

            else
                return false;
        }

        /// <summary>
        /// 读取实际的积分时间，光谱仪的积分时间是根据一定的要求被转换的，最后设置的积分时间可能和实际积分时间有一些偏差
        /// </summary>
        /// <returns></returns>
        public int getActualIntegrationTime()
        {
            // Reads the driver's value directly; it does not update g_integrationTime.
            return PT50030dll.getActualIntegrationTime();
        }

        /// <summary>
        /// 读积分时间最小步进，该函数没有用
        /// </summary>
        /// <returns></returns>
        public int getIntegrationTimeBase()
        {
            // Passes the driver's value through unchanged.
            return PT50030dll.getIntegrationTimeBase();
        }

        /// <summary>
        /// 读积分时间的步进，该函数没有用
        /// </summary>
        /// <returns></returns>
        public int getIntegrationTimeIncrement()
        {
            return PT50030dll.getIntegrationTimeIncrement();
        }

        /// <summary>
        /// 读最大积分时间
        /// </summary>
        /// <returns></returns>
        public int getIntegrationTimeMaximum()
        {
            // Driver value passed through; setIntegrationTime does not check against it.
            return PT50030dll.getIntegrationTimeMaximum();
        }

        /// <summary>
        /// 读最小积分时间
        /// </summary>
        /// <returns></returns>
        public int getIntegrationTimeMinimum()
        {
            // Driver value passed through; setIntegrationTime does not check against it.
            return PT50030dll.getIntegrationTimeMinimum();
        }


        /// <summary>
        /// The int argument is forwarded unchanged; the returned byte is named state so it does not
        /// clash with the parameter.
        /// </summary>
        public bool setGPIOEnable(int status)
        {
            byte state = PT50030dll.setGPIOEnable(status);
            if (state != 0)
                return true;
            else
                return false;

        }

        public bool setLAMPEnable(bool status)
        {
            // Maps the bool to a driver byte: true becomes 1 and false stays 0.
            byte lampState = 0;

            if (status)
            {
                lampState = 1;
            }

            byte state = PT50030dll.setLAMPEnable(lampState);
            if (state != 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 读光谱仪制造商名称
        /// </summary>
        /// <returns></returns>
        public string getManufacturers()
        {
            // Fixed 12-byte buffer. ASCII decoding keeps any zero bytes as '\0' characters in the
            // string, so a shorter name comes back padded, and callers may need to trim it.
            byte[] manu = new byte[12];
            PT50030dll.getManufacturers(manu);
            string st = System.Text.Encoding.ASCII.GetString(manu);
            return st;
        }

        /// <summary>
        /// 设置光谱仪生产日期
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public bool setProductDate(string str)
        {
            // ASCII encoding yields one byte per character, with non-ASCII characters becoming
            // '?', so the length check effectively counts characters.
            byte[] manu = System.Text.Encoding.ASCII.GetBytes(str);
            // Only an exact 8-byte encoding reaches the driver. For example, an 8-character string
            // passes, while 7 or 9 characters return false without a driver call.
            if (manu.GetLength(0) != 8) return false;
            byte status = PT50030dll.setProductDate(manu);
            if (status != 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 读光谱仪生产日期
        /// </summary>
        /// <returns></returns>
        public string getProductDate()
        {
            // Reads the same 8 bytes the setter requires; zero bytes come back as '\0' characters.
            byte[] manu = new byte[8];
            PT50030dll.getProductDate(manu);
            string st = System.Text.Encoding.ASCII.GetString(manu);
            return st;
        }

        /// <summary>
        /// 设置光谱产品型号
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public bool setProductPN(string str)
        {
            byte[] manu = System.Text.Encoding.ASCII.GetBytes(str);
            // Requires exactly 11 ASCII bytes, the same size getProductPN reads back; any other
            // length returns false before the driver is called.
            if (manu.GetLength(0) != 11) return false;
            byte status = PT50030dll.setProductPN(manu);

            if (status != 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 读光谱产品型号
        /// </summary>
        /// <returns></returns>
        public string getProductPN()
        {
            // 11-byte buffer matching setProductPN's length check.
            byte[] manu = new byte[11];
            PT50030dll.getProductPN(manu);
            string st = System.Text.Encoding.ASCII.GetString(manu);
            return st;
        }

        /// <summary>
        /// 设置硬件版本号
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public bool setHardwareVersion(string str)
        {
            byte[] manu = System.Text.Encoding.ASCII.GetBytes(str);
            // Requires exactly 5 bytes; the reader getVersion uses a 12-byte buffer instead.
            if (manu.GetLength(0) != 5) return false;
            byte status = PT50030dll.setHardwareVersion(manu);

            if (status != 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 要光谱硬件版本号
        /// </summary>
        /// <returns></returns>
        public string getVersion()
        {
            // 12-byte buffer decoded as ASCII; any unused tail becomes '\0' characters.
            byte[] manu = new byte[12];
            PT50030dll.getVersion(manu);
            string st = System.Text.Encoding.ASCII.GetString(manu);
            return st;
        }

        /// <summary>
        /// 设置光谱仪固件序列号
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public bool setProductSN(string str)
        {
            byte[] manu = System.Text.Encoding.ASCII.GetBytes(str);
            // Requires exactly 16 ASCII bytes, matching getProductSN's buffer size.
            if (manu.GetLength(0) != 16) return false;
            byte status = PT50030dll.setProductSN(manu);

            if (status != 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 读光谱仪固件序列号
        /// </summary>
        /// <returns></returns>
        public string getProductSN()
        {
            // 16-byte buffer matching the setter's length check.
            byte[] manu = new byte[16];
            PT50030dll.getProductSN(manu);
            string st = System.Text.Encoding.ASCII.GetString(manu);
            return st;
        }

        /// <summary>
        /// 设置光谱仪进入的狭缝大小
        /// </summary>
        /// <param name="slitsize"></param>
        /// <returns></returns>
        public bool setSlitSize(int slitsize)
        {
            // Size forwarded as an int without a range check.
            byte status = PT50030dll.setSlitSize(slitsize);

            if (status != 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 读光谱仪进入的狭缝大小
        /// </summary>
        /// <returns></returns>
        public int getSlitSize()
        {
            // Driver value passed through unchanged.
            return PT50030dll.getSlitSize();
        }

        /// <summary>
        /// 读取内置的TEC温度
        /// </summary>
        /// <returns></returns>
        public string getCCDTecTemperature()
        {
            // Five raw bytes from the driver decoded as ASCII; the temperature arrives as text,
            // and any parsing is up to the caller.
            byte[] manu = new byte[5];
            PT50030dll.getCCDTecTemperature(manu);
            string st = System.Text.Encoding.ASCII.GetString(manu);
            return st;
        }

        /// <summary>
        /// 读取光谱仪CPU温度
        /// </summary>
        /// <returns></returns>
        public string getCircuitboardTemperature()
        {
            // Same 5-byte ASCII text readback as getCCDTecTemperature.
            byte[] manu = new byte[5];
            PT50030dll.getCircuitboardTemperature(manu);
            string st = System.Text.Encoding.ASCII.GetString(manu);
            return st;
        }

        /// <summary>
        /// 设置CCD的TEC温度。温度用两个字节表示，先高字节，后低字节。
        /// 比如想降温到30度，则常温下的温度比如25度，TEC的温度电压寄存器要根据数据手册设置在6847附近。
        /// 具体温度和电压的计算公式可以查看数据手册。
        /// </summary>
        /// <param name="CCD_Temp"></param>
        /// <returns></returns>
        public bool setCCDTecTemperature(int CCD_Temp)
        {
            // Forwarded as one int with no range check or byte splitting in this wrapper.
            byte status = PT50030dll.setCCDTecTemperature(CCD_Temp);
            if (status != 0)
                return true;
            else
                return false;
        }


        /// <summary>
        /// 设置LP管的功率，设置范围是0-255
        /// </summary>
        /// <param name="LD_Power"></param>
        /// <returns></returns>
        public bool setLDPower(int LD_Power)
        {
            // The range stated in the summary is not enforced here; any int is forwarded.
            byte status = PT50030dll.setLDPower(LD_Power);
            if (status != 0)
                return true;
            else
                return false;

        }

        /// <summary>
        /// 设置光谱仪暗背景修正的矩阵数据，而不进行整个光谱仪的修正工作
        /// </summary>
        /// <param name="array">传入的暗电流修正数据矩阵</param>
        /// <param name="length">传入的数据矩阵大小，光谱仪的数据长度为4096</param>
        /// <returns></returns>
        public bool writeDarkCoefficientsToSpectrometer(float[,] array, int length)
        {
            unsafe
            {
                DarkFactorArraysp SpecFactor = new DarkFactorArraysp();
                // Rows are pixels and columns are the k,b pair, so the expected shape is length ×
                // 2.
                int n = array.GetLength(0);
                int m = array.GetLength(1);
                // Only an n×2 matrix with n equal to length is sent. For example, float[4096,2]
                // with length 4096 passes, while float[4096,3] or a length of 2048 returns false
                // without a driver call.
                if (n == length && m == 2)
                {
                    // Row-major flattening: row i goes to indexes 2i (k) and 2i+1 (b). For
                    // example, array[3,1] lands at tempdata[7], matching the s_DARK_FACTOR pair
                    // layout.
                    float[] tempdata = new float[n * m];
                    for (int i = 0; i < n; i++) //将二位数组转成一维数组
                    {
                        for (int j = 0; j < m; j++)
                        {
                            tempdata[j + i * m] = array[i, j];
                        }
                    }

                    // n pairs × 2 floats × 4 bytes; for 4096 rows that is 32768 bytes, exactly
                    // what the copy fills.
                    IntPtr intPtr = Marshal.AllocHGlobal(n * 4 * 2);  //分配指针的大小*n
                    // Copies 2n floats, which exactly fills the block allocated above.
                    Marshal.Copy(tempdata, 0, intPtr, n * m); //把数组拷到指针里
                    SpecFactor.iFactorLenth = n;
                    // The struct only borrows this pointer; ownership stays with this method.
                    SpecFactor.SDarkFactor = (s_DARK_FACTOR*)intPtr;// --&gt;c#中结构体和C++中结构体的对应关系
                    // The block is freed right after this call, so its contents are valid for the
                    // driver only while the call runs.
                    byte status = PT50030dll.writeDarkCoefficientsToSpectrometer(SpecFactor);
                    Marshal.FreeHGlobal(intPtr); //释放指针

                    if (status != 0)
                        return true;
                    else
                        return false;
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// 读取当前光谱中暗背景修正矩阵数据，而不读取其他数据
        /// </summary>
        /// <returns>返回暗背景修正的数组，数组默认长度是4096</returns>
        public float[,] readDarkCoefficientsFromSpectrometer()
        {
            unsafe
            {
                DarkFactorArraysp SpecFactor = new DarkFactorArraysp();
                // The returned pointer refers to driver memory, which this method reads but never
                // frees.
                SpecFactor = PT50030dll.readDarkCoefficientsFromSpectrometer();
                int n = SpecFactor.iFactorLenth;
                // Sized from the driver's count, so a count of 0 gives an empty [0,2] array and
                // the loop is skipped.
                float[,] returndata = new float[n, 2];
                for (int i = 0; i < n; i++)
                {
                    // Inverse of the writers' flattening: k goes to column 0 and b to column 1.
                    returndata[i, 0] = SpecFactor.SDarkFactor[i].k;
                    returndata[i, 1] = SpecFactor.SDarkFactor[i].b;
                }

                return returndata;
            }
        }


        /// <summary>
        /// 设置光谱仪暗背景修正的矩阵数据，而不设置其他的光谱修正数据
        /// </summary>
        /// <param name="array">传入的数据</param>
        /// <param name="length">传入的数据矩阵大小，光谱仪的数据长度为4096</param>
        /// <returns></returns>
        public bool setDarkCorrectionCoefficient(float[,] array, int length)
        {
            unsafe
            {
                DarkFactorArraysp SpecFactor = new DarkFactorArraysp();
                int n = array.GetLength(0);
                int m = array.GetLength(1);
                // Same shape check as writeDarkCoefficientsToSpectrometer; a wrong shape returns
                // false before anything is allocated.
                if (n == length && m == 2)
                {
                    float[] tempdata = new float[n * m];
                    for (int i = 0; i < n; i++) //将二位数组转成一维数组
                    {
                        for (int j = 0; j < m; j++)
                        {
                            // Same row-major flattening: row i goes to tempdata[2i] and
                            // tempdata[2i+1].
                            tempdata[j + i * m] = array[i, j];
                        }
                    }

                    IntPtr intPtr = Marshal.AllocHGlobal(n * 4 * 2);  //分配指针的大小*n
                    Marshal.Copy(tempdata, 0, intPtr, n * m); //把数组拷到指针里
                    SpecFactor.iFactorLenth = n;
                    SpecFactor.SDarkFactor = (s_DARK_FACTOR*)intPtr;// --&gt;c#中结构体和C++中结构体的对应关系
                    // The driver call returns no status here, so any correctly shaped matrix
                    // reports true.
                    PT50030dll.setDarkCorrectionCoefficient(SpecFactor);
                    Marshal.FreeHGlobal(intPtr);





                    // True means only that the matrix shape was accepted, not that the driver
                    // applied the coefficients.
                    return true;
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// 读取当前暗背景修正矩阵数据，而不读取其他数据
        /// </summary>
        /// <returns>返回暗背景修正的数组，数组默认长度是4096</returns>
        public float[,] getDarkCorrectionCoefficient()
        {
            unsafe
            {
                DarkFactorArraysp SpecFactor = new DarkFactorArraysp();
                // Fetches the driver's current set on each call instead of using the cached static
                // darkfactorarraysp.
                SpecFactor = PT50030dll.getDarkCorrectionCoefficient();
                int n = SpecFactor.iFactorLenth;
                float[,] returndata = new float[n, 2];
                for (int i = 0; i < n; i++)
                {
                    // Column 0 holds k and column 1 holds b, the same mapping as
                    // readDarkCoefficientsFromSpectrometer.
                    returndata[i, 0] = SpecFactor.SDarkFactor[i].k;
                    returndata[i, 1] = SpecFactor.SDarkFactor[i].b;
                }

                return returndata;
            }
        }

        /// <summary>
        /// 设置光谱仪线性度修正的矩阵数据，而不设置其他的光谱修正数据
        /// </summary>
        /// <param name="array">传入的数据矩阵</param>
        /// <returns>按默认数据长度返回</returns>
        public bool writeShapeCoefficientsToSpectrometer(float[] array)
        {
            unsafe
            {
                {
                    FactorArraysp SpecFactor = new FactorArraysp();
                    // No length check: an array of any size, empty included, is forwarded with its
                    // own length as iFactorLenth.
                    int n = array.GetLength(0);

                    SpecFactor.iFactorLenth = n;
                    // 4 bytes per float, so 4096 coefficients need 16384 bytes.
                    IntPtr intPtr = Marshal.AllocHGlobal(n * 4);  //分配指针的大小*n
                    Marshal.Copy(array, 0, intPtr, n); //把数组拷到指针里
                    SpecFactor.Factor = (float*)intPtr;// --&gt;c#中结构体和C++中结构体的对应关系
                    // The block is freed right after this call, so the driver sees the data only
                    // while the call runs.
                    byte status = PT50030dll.writeShapeCoefficientsToSpectrometer(SpecFactor);
                    Marshal.FreeHGlobal(intPtr); //释放指针

                    if (status != 0)
                        return true;
                    else
                        return false;
                }
            }
        }

        /// <summary>
        /// 读取当前的线性度修正矩阵数据，而不读取其他光谱仪数据
        /// </summary>
        /// <returns>返回的数据有默认长度</returns>
        public float[] readShapeCoefficientsFromSpectrometer()
        {
            unsafe
            {
                FactorArraysp SpecFactor = new FactorArraysp();
                SpecFactor = PT50030dll.readShapeCoefficientsFromSpectrometer();
                int n = SpecFactor.iFactorLenth;
                // Sized from the driver's count; the driver's pointer is read and never freed.
                float[] returndata = new float[n];
                for (int i = 0; i < n; i++)
                {
                    returndata[i] = SpecFactor.Factor[i];
                }

                return returndata;
            }
        }

        /// <summary>
        /// 设置光谱仪线性度修正的矩阵数据，而不设置其他的光谱修正数据
        /// </summary>
        /// <param name="array">传入的数据</param>
        /// <returns></returns>
        public bool setShapeCorrectionCoefficient(float[] array)
        {
            unsafe
            {
                {
                    FactorArraysp SpecFactor = new FactorArraysp();
                    // Forwards any length, empty included, just like the write variant.
                    int n = array.GetLength(0);

                    SpecFactor.iFactorLenth = n;
                    IntPtr intPtr = Marshal.AllocHGlobal(n * 4);  //分配指针的大小*n
                    Marshal.Copy(array, 0, intPtr, n); //把数组拷到指针里
                    SpecFactor.Factor = (float*)intPtr;// --&gt;c#中结构体和C++中结构体的对应关系
                    // No status is returned by this driver call; the cached shapefactorarraysp
                    // used by processing stays unchanged until the constructor or initialize
                    // reloads it.
                    PT50030dll.setShapeCorrectionCoefficient(SpecFactor);

                    Marshal.FreeHGlobal(intPtr); 

                    // Always true; nothing above can report a driver failure.
                    return true;

                }
            }
        }

        /// <summary>
        /// 读取当前的线性度修正系数，而不读取光谱中的其他数据
        /// </summary>
        /// <returns></returns>
        public float[] getShapeCorrectionCoefficient()
        {
            unsafe
            {
                FactorArraysp SpecFactor = new FactorArraysp();
                SpecFactor = PT50030dll.getShapeCorrectionCoefficient();
                int n = SpecFactor.iFactorLenth;
                // Built from the driver's current set, not from the cached static field.
                float[] returndata = new float[n];
                for (int i = 0; i < n; i++)
                {
                    returndata[i] = SpecFactor.Factor[i];
                }

                return returndata;
            }
        }

        /// <summary>
        /// 设置光谱仪非线性度修正的矩阵数据，而不设置其他的光谱修正数据
        /// </summary>
        /// <param name="array">传入的数据</param>
        /// <returns></returns>
        public bool writeNonlinearityCoefficientsToSpectrometer(float[] array)
        {
            unsafe
            {
                {
                    FactorArraysp SpecFactor = new FactorArraysp();
                    // No length check; the array's own length becomes iFactorLenth.
                    int n = array.GetLength(0);

                    SpecFactor.iFactorLenth = n;
                    IntPtr intPtr = Marshal.AllocHGlobal(n * 4);  //分配指针的大小*n
                    Marshal.Copy(array, 0, intPtr, n); //把数组拷到指针里
                    SpecFactor.Factor = (float*)intPtr;// --&gt;c#中结构体和C++中结构体的对应关系
                    // The status is captured before the block is freed and tested after.
                    byte status = PT50030dll.writeNonlinearityCoefficientsToSpectrometer(SpecFactor);

                    Marshal.FreeHGlobal(intPtr); //释放指针

                    if (status != 0)
                        return true;
                    else
                        return false;

                }
            }
        }


        /// <summary>
        /// 将非线性度修正系数从光谱仪中读出来。
        /// </summary>
        /// <returns></returns>
        public float[] readNonlinearityCoefficientsFromSpectrometer()
        {
            unsafe
            {
                FactorArraysp SpecFactor = new FactorArraysp();
                SpecFactor = PT50030dll.readNonlinearityCoefficientsFromSpectrometer();
                int n = SpecFactor.iFactorLenth;
                // Sized from the driver's count; the pointer stays owned by the driver.
                float[] returndata = new float[n];
                for (int i = 0; i < n; i++)
                {
                    returndata[i] = SpecFactor.Factor[i];
                }

                return returndata;
            }
        }

        /// <summary>
        /// 设置光谱仪非线性度修正的矩阵数据，而不设置其他的光谱修正数据
        /// </summary>
        /// <param name="array">传入的数据</param>
        /// <returns></returns>
        public bool setNonlinearityCorrectionCoefficient(float[] array)
        {
            unsafe
            {
                {
                    FactorArraysp SpecFactor = new FactorArraysp();
                    // Any length, empty included, is forwarded.
                    int n = array.GetLength(0);

                    SpecFactor.iFactorLenth = n;
                    IntPtr intPtr = Marshal.AllocHGlobal(n * 4);  //分配指针的大小*n
                    Marshal.Copy(array, 0, intPtr, n); //把数组拷到指针里
                    SpecFactor.Factor = (float*)intPtr;// --&gt;c#中结构体和C++中结构体的对应关系
                    PT50030dll.setNonlinearityCorrectionCoefficient(SpecFactor);
                    // Takes the new set from the driver and rebuilds the native linearity lookup
                    // from it.
                    linearfactorarraysp = PT50030dll.getNonlinearityCorrectionCoefficient();
                    // Both the reload and the lookup rebuild run while the passed block is still
                    // allocated, before FreeHGlobal below.
                    setlinearpowerarray();
                    Marshal.FreeHGlobal(intPtr); 

                    // Always true; the driver calls above return no status to check.
                    return true;

                }
            }
        }

        /// <summary>
        /// 获取非线性度修正的系数，而不读取其他数据
        /// </summary>
        /// <returns></returns>
        public float[] getNonlinearityCorrectionCoefficient()
        {
            unsafe
            {
                FactorArraysp SpecFactor = new FactorArraysp();
                SpecFactor = PT50030dll.getNonlinearityCorrectionCoefficient();
                int n = SpecFactor.iFactorLenth;
                // Reads the driver's current set; it can differ from linearfactorarraysp only if
                // the driver changes it outside this class's setter.
                float[] returndata = new float[n];
                for (int i = 0; i < n; i++)
                {
                    returndata[i] = SpecFactor.Factor[i];
                }

                return returndata;
            }
        }


        /// <summary>
        /// 设置光谱仪波长修正的矩阵数据，而不设置其他的光谱修正数据
        /// </summary>
        /// <param name="array">传入的数据</param>
        /// <returns>成功或失败</returns>
        public bool writeWavelengthCoefficientsToSpectrometer(float[] array)
        {
            unsafe
            {
                {
                    FactorArraysp SpecFactor = new FactorArraysp();
                    // No length check; the array's own length is sent as the count.
                    int n = array.GetLength(0);

                    SpecFactor.iFactorLenth = n;
                    IntPtr intPtr = Marshal.AllocHGlobal(n * 4);  //分配指针的大小*n
                    Marshal.Copy(array, 0, intPtr, n); //把数组拷到指针里
                    SpecFactor.Factor = (float*)intPtr;// --&gt;c#中结构体和C++中结构体的对应关系
                    // The block stays valid only until the FreeHGlobal that follows.
                    byte status = PT50030dll.writeWavelengthCoefficientsToSpectrometer(SpecFactor);
                    Marshal.FreeHGlobal(intPtr); 

                    if (status != 0)
                        return true;
                    else
                        return false;

                }
            }
        }


        /// <summary>
        /// 读取光谱仪波长修正的矩阵数据，而不读取其他数据
        /// </summary>
        /// <returns>返回数据长度不一定都是20</returns>
        public float[] readWavelengthCoefficientsFromSpectrometer()
        {
            unsafe
            {
                FactorArraysp SpecFactor = new FactorArraysp();
                SpecFactor = PT50030dll.readWavelengthCoefficientsFromSpectrometer();
                int n = SpecFactor.iFactorLenth;
                // Sized from the driver's count, which the summary notes is not always 20.
                float[] returndata = new float[n];
                for (int i = 0; i < n; i++)
                {
                    returndata[i] = SpecFactor.Factor[i];
                }

                return returndata;
            }
        }


        /// <summary>
        /// 设置光谱仪波长修正的矩阵数据，而不设置其他数据
        /// </summary>
        /// <param name="array">传入的数据</param>
        /// <returns>成功或失败</returns>
        public bool setWavelengthCorrectionCoefficient(float[] array)
        {
            unsafe
            {
                {
                    FactorArraysp SpecFactor = new FactorArraysp();
                    // Any length, empty included, is forwarded.
                    int n = array.GetLength(0);

                    SpecFactor.iFactorLenth = n;
                    IntPtr intPtr = Marshal.AllocHGlobal(n * 4);  //分配指针的大小*n
                    Marshal.Copy(array, 0, intPtr, n); //把数组拷到指针里
                    SpecFactor.Factor = (float*)intPtr;// --&gt;c#中结构体和C++中结构体的对应关系
                    // getWavelength fetches the set fresh on every call, so a change made here
                    // shows up there at once, unlike the dark and shape caches.
                    PT50030dll.setWavelengthCorrectionCoefficient(SpecFactor);
                    Marshal.FreeHGlobal(intPtr); 
                    // Always true; the driver call returns no status.
                    return true;

                }
            }
        }

        /// <summary>
        /// 获取当前波长修正系数
        /// </summary>
        /// <returns></returns>
        public float[] getWavelengthCorrectionCoefficient()
        {
            unsafe
            {
                FactorArraysp SpecFactor = new FactorArraysp();
                SpecFactor = PT50030dll.getWavelengthCorrectionCoefficient();
                int n = SpecFactor.iFactorLenth;
                // A copy of the driver's current wavelength set, read through the driver's own
                // pointer.
                float[] returndata = new float[n];
                for (int i = 0; i < n; i++)
                {
                    returndata[i] = SpecFactor.Factor[i];
                }

                return returndata;
            }
        }



        /// <summary>
        /// 从Debug文件夹下载入Dark因子，不调用
        /// </summary>
        /// <returns></returns>
        private float[,] ReadDarkFactorFromFile(string fdir)
        {
            unsafe
            {
                DarkFactorArraysp SpecFactor = new DarkFactorArraysp();

                // Path string forwarded to the driver; the returned pairs are converted with the
                // same k and b column mapping as readDarkCoefficientsFromSpectrometer.
                SpecFactor = PT50030dll.ReadDarkFactorFromFile(fdir);

                int n = SpecFactor.iFactorLenth;
                float[,] returndata = new float[n, 2];
                for (int i = 0; i < n; i++)
                {
                    returndata[i, 0] = SpecFactor.SDarkFactor[i].k;
                    returndata[i, 1] = SpecFactor.SDarkFactor[i].b;
                }

                return returndata;
            }
        }



        /// <summary>
        /// 从Debug文件夹下载入Shape因子，没有用
        /// </summary>
        /// <returns></returns>
        private float[] ReadShapeFactorFromFile(string fdir)
        {
            unsafe
            {
                FactorArraysp SpecFactor = new FactorArraysp();

                // Path forwarded; the returned count sizes the result.
                SpecFactor = PT50030dll.ReadShapeFactorFromFile(fdir);

                int n = SpecFactor.iFactorLenth;
                float[] returndata = new float[n];
                for (int i = 0; i < n; i++)
                {
                    returndata[i] = SpecFactor.Factor[i];
                }

                return returndata;
            }
        }




        /// <summary>
        /// 从Debug文件夹下载入线性度因子，没有用
        /// </summary>
        /// <returns></returns>
        private float[] ReadLinearFactorFromFile(string fdir)
        {
            unsafe
            {
                FactorArraysp SpecFactor = new FactorArraysp();

                // Path forwarded; the floats are copied out in order.
                SpecFactor = PT50030dll.ReadLinearFactorFromFile(fdir);

                int n = SpecFactor.iFactorLenth;
                float[] returndata = new float[n];
                for (int i = 0; i < n; i++)
                {
                    returndata[i] = SpecFactor.Factor[i];
                }

                return returndata;
            }
        }




        /// <summary>
        /// 从Debug文件夹下载入Wave因子，不调用
        /// </summary>
        /// <returns></returns>
        private float[] ReadWaveFactorFromFile(string fdir)
        {
            unsafe
            {
                FactorArraysp SpecFactor = new FactorArraysp();

                // Path forwarded; the floats are copied out in order.
                SpecFactor = PT50030dll.ReadWaveFactorFromFile(fdir);

                int n = SpecFactor.iFactorLenth;
                float[] returndata = new float[n];
                for (int i = 0; i < n; i++)
                {
                    returndata[i] = SpecFactor.Factor[i];
                }

                return returndata;
            }
        }

        /// <summary>
        /// 获取波长数组
        /// </summary>
        /// <returns></returns>
        public float[] getWavelength()
        {

            // This local hides the static field, so each call uses the driver's current set rather
            // than the cached one.
            FactorArraysp wavefactorarraysp = PT50030dll.getWavelengthCorrectionCoefficient();

            // Fills the shared wavelengtharray in place, so every caller holds the same array, and
            // it changes on the next call.
            spdll.wavelenthCalibration(wavelengtharray, wavefactorarraysp);

            return wavelengtharray;
        }






        /// <summary>
        /// 不要调用这个函数
        /// </summary>
        /// <returns></returns>
        unsafe public float[] getWavelength2()
        {

            // Factor entries 0 to 5 act as per-pixel steps, and entries 6 to 12 as pixel
            // boundaries truncated to int; each segment fills wavelengtharray from its own base
            // constant.
            FactorArraysp wavefactorarraysp = PT50030dll.getWavelengthCorrectionCoefficient();

            int location = 0;

            //第一阶波长，及260.70-290.26,30个点
            int position1 = (int)(*(wavefactorarraysp.Factor + 6));

            // The first segment is written downward: step i writes index position1 - i, so indexes
            // position1 down to 1 get the base minus i steps. For example, if Factor[6] truncates
            // to 30, index 30 gets the base and index 1 gets the base minus 29 × Factor[0].
            for (int i = 0; i < position1; i++)
            {
                wavelengtharray[position1 - i] = 365.01f - *(wavefactorarraysp.Factor) * i;
            }
            // Index 0 is never reached by the loop, so it is extended one more Factor[0] step
            // below index 1.
            wavelengtharray[0] = wavelengtharray[1] - *(wavefactorarraysp.Factor);


            //第二阶波长，及291.63-344.56，59个点，加29个点
            location = (int)(*(wavefactorarraysp.Factor + 6));
            // Each later segment starts at the previous boundary and runs for the difference
            // between consecutive boundaries. Index Factor[6] is written by both the first and
            // second loops, each time with the same base value, because i is 0 there.
            position1 = (int)(*(wavefactorarraysp.Factor + 7) - *(wavefactorarraysp.Factor + 6));
            for (int i = 0; i < position1; i++)
            {
                wavelengtharray[location + i] = 365.01f + *(wavefactorarraysp.Factor) * i;
            }
            //第三阶波长,345.57-423.12，79个点，加29+58=87个点
            location = (int)(*(wavefactorarraysp.Factor + 7));
            // The third segment uses Factor[1] as its step and the range between boundaries
            // Factor[7] and Factor[8].
            position1 = (int)(*(wavefactorarraysp.Factor + 8) - *(wavefactorarraysp.Factor + 7));
            for (int i = 0; i < position1; i++)
            {
                wavelengtharray[location + i] = 404.66f + *(wavefactorarraysp.Factor + 1) * i;
            }

            //第4阶及435.60-475.61，40个点，加（29+58+79)=166个点
            location = (int)(*(wavefactorarraysp.Factor + 8));
            // Fourth segment: step Factor[2], from boundary Factor[8] up to Factor[9].
            position1 = (int)(*(wavefactorarraysp.Factor + 9) - *(wavefactorarraysp.Factor + 8));
            for (int i = 0; i < position1; i++)
            {
                wavelengtharray[location + i] = 435.84f + *(wavefactorarraysp.Factor + 2) * i;
            }

            //第5阶435.60-475.61，40个点，加（29+58+79+40)=206个点

            location = (int)(*(wavefactorarraysp.Factor + 9));
            // Fifth segment: step Factor[3], from boundary Factor[9] up to Factor[10].
            position1 = (int)(*(wavefactorarraysp.Factor + 10) - *(wavefactorarraysp.Factor + 9));
            for (int i = 0; i < position1; i++)
            {
                wavelengtharray[location + i] = 491.6f + *(wavefactorarraysp.Factor + 3) * i;
            }

            //第6阶及536.47-581.259，46个点，加（29+58+79+40*2)=246个点
            location = (int)(*(wavefactorarraysp.Factor + 10));
            // Sixth segment: step Factor[4], from boundary Factor[10] up to Factor[11].
            position1 = (int)(*(wavefactorarraysp.Factor + 11) - *(wavefactorarraysp.Factor + 10));
            for (int i = 0; i < position1; i++)
            {
                wavelengtharray[location + i] = 546.08f + *(wavefactorarraysp.Factor + 4) * i;
            }

            //第7阶及，712.702-808.55，96个点，加（29+58+79+40*2+46)=292个点

            location = (int)(*(wavefactorarraysp.Factor + 11));
            // The seventh segment reuses Factor[5] as its step, and so does the final segment
            // below.
            position1 = (int)(*(wavefactorarraysp.Factor + 12) - *(wavefactorarraysp.Factor + 11));
            for (int i = 0; i < position1; i++)
            {
                wavelengtharray[location + i] = 730.02f + *(wavefactorarraysp.Factor + 5) * i;
            }



            //最后一段波长            
            location = (int)(*(wavefactorarraysp.Factor + 12));
            // The final segment ends at index 2047, so only entries 0 to 2047 are written here;
            // entries 2048 to 4095 keep whatever an earlier call left.
            position1 = (int)(2048 - *(wavefactorarraysp.Factor + 12));

            for (int i = 0; i < position1; i++)
            {
                wavelengtharray[location + i] = 809.32f + *(wavefactorarraysp.Factor + 5) * i;
            }



            // Returns the shared static array, the same one getWavelength fills.
            return wavelengtharray;
        }


        /// <summary>
        /// 获取降噪后的光谱数据
        /// </summary>
        /// <param name="original_data">原始光谱数组</param>
        /// <param name="boxcar">降噪强度</param>
        /// <returns></returns>
        public float[] getFilterData(double[] original_data, int boxcar)
        {

            // Only used by the filter branch; with boxcar 0 it is filled but not read.
            int[] raw_data = new int[4096];

            // A boxcar of 0 means no smoothing: values are copied as floats with fractions kept.
            // Input must hold at least 4096 elements, or indexing throws.
            if (boxcar == 0)
            {
                for (int i = 0; i < 4096; i++)
                {
                    denoised_data[i] = (float)original_data[i];
                    // A cast to int truncates toward zero, so 12.9 becomes 12 and -0.5 becomes 0.
                    raw_data[i] = (int)original_data[i];
                }

            }
            else
            {
                for (int i = 0; i < 4096; i++)
                {
                    // The filter works on truncated integers, so fractional input is lost when
                    // smoothing is on.
                    raw_data[i] = (int)original_data[i];
                }
                // Writes into the shared denoised_data, which getdata and getdata2 also overwrite.
                spdll.gaussFilter(raw_data, denoised_data, boxcar);
            }

            // Returns the shared buffer, so a later call changes this result.
            return denoised_data;



        }

        /// <summary>
        /// 获取消暗电流并降噪后的数组
        /// </summary>
        /// <param name="original_data">原始光谱数组数据</param>
        /// <param name="sigma_selected">降噪参数</param>
        /// <param name="deductdark">标识是否消暗电流</param>
        /// <returns></returns>
        public float[] getdata(double[] original_data, int sigma_selected, bool deductdark)
        {

            // Locals sized 4096. Loops below run to original_data.Length, so longer input throws,
            // while shorter input leaves the tail of denoised_data from an earlier call.
            int[] raw_data = new int[4096];
            int[] original_dark = new int[4096];

            if (sigma_selected == 0)
            {
                for (int i = 0; i < original_data.Length; i++)
                {
                    denoised_data[i] = (float)original_data[i];
                    // The integer copy is kept even without smoothing because dark deduction below
                    // reads raw_data.
                    raw_data[i] = (int)original_data[i];
                }

            }
            else
            {
                for (int i = 0; i < original_data.Length; i++)
                {
                    raw_data[i] = (int)original_data[i];
                }
                spdll.gaussFilter(raw_data, denoised_data, sigma_selected);
            }
            // With dark deduction the output is the dark-corrected data, smoothed when sigma is
            // nonzero.
            if (deductdark)
            {
                // Reads the unsmoothed raw_data with an accumulation factor of 1 and the cached
                // integration time, so the denoised_data produced above is fully replaced in this
                // branch.
                spdll.deductDark(raw_data, darkfactorarraysp, original_dark, g_integrationTime, 1);
                if (sigma_selected != 0)
                {
                    // Smoothing is applied to the dark-corrected counts, which is the only
                    // smoothing that survives when dark deduction is on.
                    spdll.gaussFilter(original_dark, denoised_data, sigma_selected);
                }
                else
                {
                    // Integer dark-corrected counts are widened to float in the shared buffer.
                    for (int i = 0; i < original_data.Length; i++)
                    {
                        denoised_data[i] = original_dark[i];
                    }
                }
            }

            return denoised_data;
        }

        /// <summary>
        /// 根据参数条件获取光谱数据
        /// </summary>
        /// <param name="original_data">原始光谱数据</param>
        /// <param name="sigma_selected">降噪参数</param>
        /// <param name="deductdark">是否消暗电流</param>
        /// <param name="linear">是否线性度修正</param>
        /// <param name="shapecorrection">是否消平整度修正</param>
        /// <param name="pixaddnum">光谱积分参数</param>
        /// <returns></returns>
        public float[] getdata1(double[] original_data, int sigma_selected, bool deductdark, bool linear, bool shapecorrection, int pixaddnum)
        {


            // Order in this method: dark deduction, then shape calibration with an upper clamp,
            // then a negative clamp and linearity lookup, then optional smoothing.
            if (deductdark)
            {
                for (int i = 0; i < original_data.Length; i++)
                {
                    data1[i] = (int)original_data[i];
                }
                // pixaddnum is passed through, unlike getdata, which fixes it at 1.
                spdll.deductDark(data1, darkfactorarraysp, original_dark1, g_integrationTime, pixaddnum);
            }
            else
            {
                for (int i = 0; i < original_data.Length; i++)
                {
                    data1[i] = (int)original_data[i];
                }
                // From here on original_dark1 and data1 are the same array, so the integer copy
                // for smoothing at the end also overwrites original_dark1.
                original_dark1 = data1;
            }

            for (int i = 0; i < original_data.Length; i++)
            {

                // Integer counts are widened to float for the float-based calibrations.
                linerdata1[i] = original_dark1[i];
            }

            if (shapecorrection)
            {
                // Shape calibration writes into the shared g_powerarray, which is then clamped.
                spdll.shapeCalibration(linerdata1, g_powerarray, shapefactorarraysp, pixaddnum);
                for (int i = 0; i < original_data.Length; i++)
                {
                    // Only the upper bound is applied after shape calibration; for example, 70000
                    // becomes 65535, while negative values pass through here.
                    if (g_powerarray[i] > 65535)
                    {
                        g_powerarray[i] = 65535;
                    }
                }
            }
            else
            {
                for (int i = 0; i < original_data.Length; i++)
                {
                    g_powerarray[i] = linerdata1[i];
                }
            }

            if (linear)
            {
                for (int i = 0; i < original_data.Length; i++)
                {
                    // Negatives are clamped to 0 only when linearity runs, just before the lookup.
                    if (g_powerarray[i] < 0)
                    {
                        g_powerarray[i] = 0;
                    }
                }
                spdll.linearCalibration_search(g_powerarray, linear_power1, pixaddnum);
            }
            else
            {
                // From here on linear_power1 refers to g_powerarray, so with sigma 0 the copy
                // below is a self-copy, and with smoothing its values are read into data1 before
                // the filter overwrites g_powerarray.
                linear_power1 = g_powerarray;
            }


            if (sigma_selected == 0)
            {
                for (int i = 0; i < original_data.Length; i++)
                {
                    g_powerarray[i] = linear_power1[i];
                }
            }
            else
            {
                for (int i = 0; i < original_data.Length; i++)
                {
                    // Truncated to int because gaussFilter takes integer input.
                    data1[i] = (int)linear_power1[i];
                }
                spdll.gaussFilter(data1, g_powerarray, sigma_selected);
            }




            // Returns the shared g_powerarray, which getdata2 and getPower also overwrite.
            return g_powerarray;
        }



        /// <summary>
        /// 根据参数条件获取光谱数据，与上面一种的区别在于，先消平整度修正，再做线性度修正。
        /// </summary>
        /// <param name="original_data">原始光谱数据</param>
        /// <param name="sigma_selected">降噪参数</param>
        /// <param name="deductdark">是否消暗电流</param>
        /// <param name="linear">是否线性度修正</param>
        /// <param name="shapecorrection">是否消平整度修正</param>
        /// <param name="pixaddnum">光谱积分参数</param>
        /// <returns></returns>
        public float[] getdata2(double[] original_data, int sigma_selected, bool deductdark, bool linear, bool shapecorrection, int pixaddnum)
        {


            // Order here: dark deduction, negative clamp, linearity lookup, optional smoothing,
            // then shape calibration with an upper clamp last. Loops are fixed at 4096, so input
            // must have at least that many elements.
            if (deductdark)
            {
                for (int i = 0; i < 4096; i++)
                {
                    data1[i] = (int)original_data[i];
                }
                spdll.deductDark(data1, darkfactorarraysp, original_dark1, g_integrationTime, pixaddnum);
            }
            else
            {
                for (int i = 0; i < 4096; i++)
                {
                    data1[i] = (int)original_data[i];
                }
                // Same aliasing as getdata1: original_dark1 becomes data1 for the rest of the
                // instance's life.
                original_dark1 = data1;
            }

            for (int i = 0; i < 4096; i++)
            {

                linerdata1[i] = original_dark1[i];
            }

            if (linear)
            {
                for (int i = 0; i < 4096; i++)
                {
                    // Negative dark-corrected values become 0 in place before the lookup.
                    if (linerdata1[i] < 0)
                    {
                        linerdata1[i] = 0;
                    }
                }
                spdll.linearCalibration_search(linerdata1, linear_power1, pixaddnum);
            }
            else
            {
                // linear_power1 now refers to linerdata1, so later calls without linearity read
                // and write the same buffer.
                linear_power1 = linerdata1;
            }


            if (sigma_selected == 0)
            {
                for (int i = 0; i < 4096; i++)
                {
                    // Writes the shared denoised_data, which getFilterData and getdata also
                    // return.
                    denoised_data[i] = linear_power1[i];
                }
            }
            else
            {
                for (int i = 0; i < 4096; i++)
                {
                    // Truncated to int for gaussFilter's integer input.
                    data1[i] = (int)linear_power1[i];
                }
                spdll.gaussFilter(data1, denoised_data, sigma_selected);
            }




            if (shapecorrection)
            {
                // Shape calibration runs on the smoothed data here, whereas getdata1 smooths after
                // it.
                spdll.shapeCalibration(denoised_data, g_powerarray, shapefactorarraysp, pixaddnum);
                for (int i = 0; i < 4096; i++)
                {
                    // Upper clamp at 65535 after shape calibration; no lower clamp follows.
                    if (g_powerarray[i] > 65535)
                    {
                        g_powerarray[i] = 65535;
                    }
                }
            }
            else
            {
                for (int i = 0; i < 4096; i++)
                {
                    g_powerarray[i] = denoised_data[i];
                }
            }


            return g_powerarray;
        }



        /// <summary>
        /// 根据保存在程序中的校准参数设置获取光谱的功率数组
        /// </summary>
        /// <param name="data">原始数据</param>
        /// <param name="sigma_selected">降噪强度</param>
        /// <param name="pixaddnum">光谱积分参数</param>
        /// <returns></returns>
        public float[] getPower(int[] data, int sigma_selected, int pixaddnum)
        {
            // These locals hide the instance fields of the same names, so this method leaves the
            // getdata1/getdata2 scratch buffers untouched.
            int[] data1 = new int[4096];
            float[] realdata1 = new float[4096];
            float[] realdata2 = new float[4096];

            // Uses the shared static flag rather than a parameter; the caller's array is only
            // read.
            if (g_bdeductdarkstate)
            {
                spdll.deductDark(data, darkfactorarraysp, data1, g_integrationTime, pixaddnum);
            }
            else
            {
                // No copy is made; data1 now refers to the caller's array for the steps below.
                data1 = data;
            }


            if (sigma_selected == 0)
            {
                for (int i = 0; i < 4096; i++)
                {
                    // Without smoothing, integer counts are widened to float unchanged.
                    realdata1[i] = data1[i];
                }

            }
            else
            {
                // Smoothing reads the dark-corrected integers and writes the float stage.
                spdll.gaussFilter(data1, realdata1, sigma_selected); //sigma=1-7表示光谱降噪的程度
            }

            if (g_bnonlinearcorrectstate)
            {
                // The lookup is used rather than the coefficient-based linearCalibration.
                spdll.linearCalibration_search(realdata1, realdata2, pixaddnum);
            }
            else
            {
                // Pass-through: realdata2 now refers to realdata1.
                realdata2 = realdata1;
            }

            // Shape calibration always runs here, and unlike getdata1 and getdata2, no 65535 clamp
            // or negative clamp follows.
            spdll.shapeCalibration(realdata2, g_powerarray, shapefactorarraysp, pixaddnum);

            // Returns the shared g_powerarray.
            return g_powerarray;
        }

        /// <summary>
        /// 获取色坐标数值
        /// </summary>
        /// <param name="wavelength">波长数组</param>
        /// <param name="power">功率数组</param>
        /// <param name="len">数组长度</param>
        /// <param name="pixaddnum">功率积分因子</param>
        /// <returns></returns>
        public float[] getchroma(float[] wavelength, float[] power , int len, int pixaddnum)
        {
            // Fresh three-element result on each call; len is forwarded without a check against
            // either array's length.
            float[] chroma1931 = new float[3];

            spdll.chromaTrans(wavelength, power, chroma1931, len);

            return chroma1931;
        }


        /// <summary>
        /// 获取CIE1931数值
        /// </summary>
        /// <param name="wavelength">波长数组</param>
        /// <param name="power">功率数组</param>
        /// <param name="len">数组长度</param>
        /// <param name="pixaddnum">功率积分因子</param>
        /// <returns></returns>
        public float[] getCIE1931(float[] wavelength, float[] power, int len, int pixaddnum)
        {
            // Fresh three-element result filled by spdll.CIE1931; len is forwarded unchecked.
            float[] chroma1931 = new float[3];

            spdll.CIE1931(wavelength, power, chroma1931, len);

            return chroma1931;
        }

        /// <summary>
        /// 使用dll库消暗电流
        /// </summary>
        /// <param name="original">原始数据</param>
        /// <param name="integrationtime">积分时间</param>
        /// <param name="pixaddnum">积分值</param>
        /// <returns></returns>
        private int[] deductDark(int[] original, int integrationtime, int pixaddnum)
        {
            // Unlike the public pipelines, this helper takes the integration time as an argument
            // and returns a new array instead of a shared buffer.
            int[] original_dark = new int[4096];
            spdll.deductDark(original, darkfactorarraysp, original_dark, integrationtime, pixaddnum);
            return original_dark;
        }

        /// <summary>
        /// 进行平滑降噪
        /// </summary>
        /// <param name="original_dark"></param>
        /// <param name="sigma_selected"></param>
        /// <returns></returns>
        private float[] gaussFilter(int[] original_dark, int sigma_selected)
        {
            // New 4096-element buffer on each call, so results from different calls do not
            // overwrite each other.
            float[] denoised_dark = new float[4096];
            spdll.gaussFilter(original_dark, denoised_dark, sigma_selected);
            return denoised_dark;
        }

        /// <summary>
        /// 线性矫正，没有用搜索
        /// </summary>
        /// <param name="power"></param>
        /// <returns></returns>
        private float[] linearCalibration(float[] power)
        {
            float[] data3 = new float[4096];
            // Applies the cached nonlinearity set directly, rather than the lookup built by
            // setlinearpowerarray.
            spdll.linearCalibration(power, data3, linearfactorarraysp);
            return data3;
        }


        /// <summary>
        /// 线性矫正
        /// </summary>
        private void setlinearpowerarray()
        {
            // Called by initialize and by setNonlinearityCorrectionCoefficient, each time after
            // linearfactorarraysp has been refreshed.
            spdll.setlinearpowerarray(linearfactorarraysp);
        }
        

        /// <summary>
        /// 线性矫正使用线性度逆变换
        /// </summary>
        /// <param name="power">功率数组</param>
        /// <param name="pixaddnum">功率放大系数</param>
        /// <returns></returns>
        private float[] linearCalibration_search(float[] power, int pixaddnum)
        {
            float[] data3 = new float[4096];
            // Uses the lookup built from linearfactorarraysp and writes into a new buffer.
            spdll.linearCalibration_search(power, data3, pixaddnum);
            return data3;
        }

        /// <summary>
        /// 消平整度计算
        /// </summary>
        /// <param name="denoised_dark">去噪光谱数组</param>
        /// <param name="pixaddnum">功率积分因子</param>
        /// <returns></returns>
        private float[] shapeCalibration(float[] denoised_dark, int pixaddnum)
        {
            float[] power1 = new float[4096];
            // Applies the cached shape set into a new buffer; no clamp is applied, unlike getdata1
            // and getdata2.
            spdll.shapeCalibration(denoised_dark, power1, shapefactorarraysp, pixaddnum);

            return power1;
        }


    }
}
