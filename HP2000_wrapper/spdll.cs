/*
 * Declares the native spectrum processing routines: wavelength calibration, Gaussian denoising,
 * dark subtraction, shape and linearity correction, and colour calculations. The numeric arrays
 * are blittable and are pinned during each call, so the native code writes output arrays such as
 * denoised or linear_power in place.
 */
using System.Runtime.InteropServices;

namespace HP2000_wrapper
{
    /// <summary>
    /// 光谱处理库的接口声明。Every spectrum array holds 4096 pixels; the coefficient sets are the
    /// {length, pointer} structs that the driver returns.
    /// </summary>
    static class spdll
    {
        const string Dll = "spdll";

        [DllImport(Dll)] public static extern void wavelenthCalibration(float[] wavelength, FactorArraysp factor);
        /// <summary>
        /// The caller allocates denoised with as many entries as original before the call.
        /// </summary>
        [DllImport(Dll)] public static extern void gaussFilter(int[] original, float[] denoised, int sigma);
        [DllImport(Dll)] public static extern void deductDark(int[] original, DarkFactorArraysp factor, int[] original_dark, int integrationtime, int pixaddnum);
        [DllImport(Dll)] public static extern void shapeCalibration(float[] original, float[] power, FactorArraysp factor, int pixaddnum);
        [DllImport(Dll)] public static extern void setlinearpowerarray(FactorArraysp factor);
        [DllImport(Dll)] public static extern void linearCalibration_search(float[] power, float[] linear_power, int pixaddnum);
        [DllImport(Dll)] public static extern void linearCalibration(float[] power, float[] linear_power, FactorArraysp factor);
        [DllImport(Dll)] public static extern void CIE1931(float[] wavelength, float[] power, float[] xyz, int len);
        [DllImport(Dll)] public static extern void chromaTrans(float[] wavelength, float[] power, float[] chroma, int len);
    }
}
