/*
 * Replacement for the native spectrum processing library (libspdll.so), written from what
 * HP2000Wrapper asks of it. It does the real processing on the data it is given: wavelength
 * calibration, Gaussian smoothing, dark deduction, shape and nonlinearity correction, and
 * CIE 1931 colour values. Every spectrum holds 4096 pixels.
 */
#include <math.h>
#include <stdlib.h>

#define PIXELS 4096
#define LEVELS 65536

typedef struct { float k, b; } DarkFactor;
typedef struct { int length; DarkFactor *factor; } DarkFactorArray;
typedef struct { int length; float *factor; } FactorArray;

/* The response table R(x) = x * sum(c_k * x^k) built by setlinearpowerarray. */
static double response[LEVELS];
static int have_response;

static int pixels_of(int length) { return length < 0 ? 0 : length > PIXELS ? PIXELS : length; }

static double polynomial(FactorArray c, double x)
{
    double sum = 0, power = 1;
    for (int k = 0; k < c.length; k++, power *= x)
        sum += c.factor[k] * power;
    return sum;
}

void wavelenthCalibration(float *wavelength, FactorArray c)
{
    for (int i = 0; i < PIXELS; i++)
        wavelength[i] = polynomial(c, i);
}

/* Gaussian smoothing with a standard deviation of sigma pixels, the kernel cut at 3 sigma and
   its weights renormalised where it runs past either end. */
void gaussFilter(const int *original, float *denoised, int sigma)
{
    if (sigma <= 0) {
        for (int i = 0; i < PIXELS; i++)
            denoised[i] = original[i];
        return;
    }
    int reach = 3 * sigma;
    double *weight = malloc((reach + 1) * sizeof(double));
    for (int j = 0; j <= reach; j++)
        weight[j] = exp(-0.5 * j * j / ((double)sigma * sigma));
    for (int i = 0; i < PIXELS; i++) {
        double sum = 0, total = 0;
        for (int j = i - reach; j <= i + reach; j++) {
            if (j < 0 || j >= PIXELS)
                continue;
            sum += weight[abs(j - i)] * original[j];
            total += weight[abs(j - i)];
        }
        denoised[i] = sum / total;
    }
    free(weight);
}

void deductDark(const int *original, DarkFactorArray dark, int *original_dark, int integrationtime, int pixaddnum)
{
    int n = pixels_of(dark.length);
    for (int i = 0; i < PIXELS; i++)
        original_dark[i] = i < n
            ? (int)lround(original[i] - ((double)dark.factor[i].k * integrationtime + dark.factor[i].b) * pixaddnum)
            : original[i];
}

void shapeCalibration(const float *original, float *power, FactorArray shape, int pixaddnum)
{
    int n = pixels_of(shape.length);
    for (int i = 0; i < PIXELS; i++)
        power[i] = i < n ? original[i] * shape.factor[i] : original[i];
}

void setlinearpowerarray(FactorArray c)
{
    for (int x = 0; x < LEVELS; x++)
        response[x] = x * polynomial(c, x);
    have_response = 1;
}

/* Inverts the response table for each pixel: finds x with R(x) = power / pixaddnum by binary
   search and linear interpolation (extrapolating past either end), and gives x * pixaddnum. */
void linearCalibration_search(const float *power, float *linear_power, int pixaddnum)
{
    for (int i = 0; i < PIXELS; i++) {
        if (!have_response) {
            linear_power[i] = power[i];
            continue;
        }
        double y = (double)power[i] / pixaddnum;
        int low = 0, high = LEVELS - 1;
        while (high - low > 1) {
            int middle = (low + high) / 2;
            if (response[middle] <= y)
                low = middle;
            else
                high = middle;
        }
        double step = response[low + 1] - response[low];
        double x = step != 0 ? low + (y - response[low]) / step : low;
        linear_power[i] = x * pixaddnum;
    }
}

void linearCalibration(const float *power, float *linear_power, FactorArray c)
{
    for (int i = 0; i < PIXELS; i++)
        linear_power[i] = power[i] / polynomial(c, power[i]);
}

/* One lobe of the multi-lobe Gaussian fit to the CIE 1931 2-degree colour-matching functions
   (Wyman, Sloan and Shirley, 2013): a Gaussian with a different width on each side of its mean. */
static double lobe(double wavelength, double mean, double below, double above)
{
    double t = (wavelength - mean) / (wavelength < mean ? below : above);
    return exp(-0.5 * t * t);
}

static void matching(double w, double *xyz)
{
    xyz[0] = 1.056 * lobe(w, 599.8, 37.9, 31.0) + 0.362 * lobe(w, 442.0, 16.0, 26.7)
        - 0.065 * lobe(w, 501.1, 20.4, 26.2);
    xyz[1] = 0.821 * lobe(w, 568.8, 46.9, 40.5) + 0.286 * lobe(w, 530.9, 16.3, 31.1);
    xyz[2] = 1.217 * lobe(w, 437.0, 11.8, 36.0) + 0.681 * lobe(w, 459.0, 26.0, 13.8);
}

/* X, Y and Z: the trapezoid integrals over wavelength of power times each matching function. */
void CIE1931(const float *wavelength, const float *power, float *xyz, int len)
{
    double sum[3] = {0, 0, 0}, last[3], now[3];
    for (int i = 0; i < len; i++) {
        matching(wavelength[i], now);
        for (int k = 0; k < 3; k++) {
            now[k] *= power[i];
            if (i > 0)
                sum[k] += (wavelength[i] - wavelength[i - 1]) * (now[k] + last[k]) / 2;
            last[k] = now[k];
        }
    }
    for (int k = 0; k < 3; k++)
        xyz[k] = sum[k];
}

/* Chromaticity coordinates x, y and z: each of X, Y and Z over their sum. */
void chromaTrans(const float *wavelength, const float *power, float *chroma, int len)
{
    float xyz[3];
    CIE1931(wavelength, power, xyz, len);
    double total = (double)xyz[0] + xyz[1] + xyz[2];
    for (int k = 0; k < 3; k++)
        chroma[k] = xyz[k] / total;
}
