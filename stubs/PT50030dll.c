/*
 * Stand-in for the spectrometer's native driver (libPT50030dll.so). It is not the real driver
 * and talks to no device: it simulates one spectrometer that is always found, so that
 * HP2000Wrapper and the program can run on a machine without the instrument.
 *
 * The light the simulated detector sees is in counts per millisecond at each of the 4096 pixels,
 * read from the text file named by the environment variable PT50030_LIGHT (one number a line)
 * when it is set, else a fixed smooth lamp profile. A spectrum at integration time t (in
 * microseconds) is (light * t / 1000 + k * t + b) * pixelAccumulation, clipped to 0..65535,
 * with k and b taken from the working dark coefficient set.
 */
#include <math.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define PIXELS 4096
#define TIME_MIN 1000
#define TIME_MAX 60000000
#define TIME_STEP 10

typedef struct { float k, b; } DarkFactor;
typedef struct { int length; DarkFactor *factor; } DarkFactorArray;
typedef struct { int length; float *factor; } FactorArray;
typedef struct { int *array; int valid_flag; } SpectrumData;

static int opened, ready_flag, valid_flag;
static int spectrum[PIXELS];
static int integration_time = 100000, pixel_accumulation = 1;
static int average, gain, ld_power, ld_delay, slit_size, tec_setting, gpio, lamp, xiandeng,
    ccd_frequency = 1000;
static void *window_handle;
static unsigned char manufacturer[12] = "SIMULATED", product_date[8], product_pn[11],
    product_sn[16], version[12], angle[2];

/* Device memory and the driver's working set: fixed buffers whose addresses never change. */
static DarkFactor dark_memory[PIXELS], dark_working[PIXELS];
static float shape_memory[PIXELS], shape_working[PIXELS], linear_memory[PIXELS],
    linear_working[PIXELS], wave_memory[PIXELS], wave_working[PIXELS];
static DarkFactorArray dark_memory_set = {PIXELS, dark_memory}, dark_working_set = {PIXELS, dark_working};
static FactorArray shape_memory_set = {PIXELS, shape_memory}, shape_working_set = {PIXELS, shape_working},
    linear_memory_set = {1, linear_memory}, linear_working_set = {1, linear_working},
    wave_memory_set = {2, wave_memory}, wave_working_set = {2, wave_working};

__attribute__((constructor)) static void load_defaults(void)
{
    for (int i = 0; i < PIXELS; i++) {
        dark_memory[i].k = dark_working[i].k = 0.001f;
        dark_memory[i].b = dark_working[i].b = 100;
        shape_memory[i] = shape_working[i] = 1;
    }
    linear_memory[0] = linear_working[0] = 1;
    wave_memory[0] = wave_working[0] = 200;
    wave_memory[1] = wave_working[1] = 0.2f;
}

static void light(double *counts_per_ms)
{
    const char *path = getenv("PT50030_LIGHT");
    FILE *file = path ? fopen(path, "r") : NULL;
    for (int i = 0; i < PIXELS; i++) {
        double x = (i - 2048) / 900.0;
        counts_per_ms[i] = path ? 0 : 20 + 400 * exp(-x * x);
        if (file && fscanf(file, "%lf", &counts_per_ms[i]) != 1)
            counts_per_ms[i] = 0;
    }
    if (file)
        fclose(file);
}

static unsigned char set_time(int t)
{
    if (!opened || t < TIME_MIN || t > TIME_MAX)
        return 0;
    integration_time = t - t % TIME_STEP;
    return 1;
}

/* Fills the spectrum with the light part, the dark part, or both, as the detector counts them. */
static unsigned char acquire(int t, int with_light, int with_dark)
{
    static double counts_per_ms[PIXELS];
    if (!set_time(t))
        return 0;
    light(counts_per_ms);
    for (int i = 0; i < PIXELS; i++) {
        double v = 0;
        if (with_light)
            v += counts_per_ms[i] * integration_time / 1000.0;
        if (with_dark)
            v += dark_working[i].k * integration_time + dark_working[i].b;
        v = floor(v * pixel_accumulation + 0.5);
        spectrum[i] = v < 0 ? 0 : v > 65535 ? 65535 : (int)v;
    }
    ready_flag = valid_flag = 1;
    return 1;
}

unsigned char findSpectraMeter(void) { return 1; }
unsigned char openSpectraMeter(void) { opened = 1; return 1; }
unsigned char closeSpectraMeter(void) { opened = 0; return 1; }
unsigned char SetWnd(void *hWnd) { window_handle = hWnd; return 1; }
void *GetWnd(void) { return window_handle; }
int getCCDFrequency(void) { return ccd_frequency; }

unsigned char getSpectrum(int t) { return acquire(t, 1, 1); }
unsigned char getDarkSpectrum(int t) { return acquire(t, 0, 1); }
unsigned char getSpectrumLaman(int t) { return acquire(t, 1, 0); }
unsigned char getDarkLaman(int t) { return acquire(t, 0, 1); }
/* The simulated trigger comes at once. */
unsigned char getExtTrigSpectrum(int t) { return acquire(t, 1, 1); }
void stopexttrig(void) {}
int getSpectrumDataReadyFlag(void) { return ready_flag; }
unsigned char ClearSpectrumDataReadyFlag(void) { ready_flag = 0; return 1; }
SpectrumData ReadSpectrum(void)
{
    SpectrumData data = {spectrum, valid_flag};
    return data;
}

static unsigned char store(int *field, int value)
{
    if (!opened)
        return 0;
    *field = value;
    return 1;
}

unsigned char setAverage(int num) { return store(&average, num); }
unsigned char setPixelAccumulation(int num) { return store(&pixel_accumulation, num); }
unsigned char readPixelAccumulation(unsigned char *num) { num[0] = pixel_accumulation; return opened; }
unsigned char setGain(int value) { return store(&gain, value); }
unsigned char readGain(unsigned char *num) { num[0] = gain; return opened; }
unsigned char readAngle(unsigned char *num) { memcpy(num, angle, 2); return opened; }
unsigned char setXianDeng(unsigned char voltage) { return store(&xiandeng, voltage); }
unsigned char setDelayLDTime(int timeMicros) { return store(&ld_delay, timeMicros); }
unsigned char setLDPower(int power) { return store(&ld_power, power); }
unsigned char setGPIOEnable(int status) { return store(&gpio, status); }
unsigned char setLAMPEnable(unsigned char status) { return store(&lamp, status); }
unsigned char setSlitSize(int size) { return store(&slit_size, size); }
int getSlitSize(void) { return slit_size; }
unsigned char setCCDTecTemperature(int value) { return store(&tec_setting, value); }

unsigned char setIntegrationTime(int t) { return set_time(t); }
int getActualIntegrationTime(void) { return integration_time; }
int getIntegrationTimeBase(void) { return TIME_STEP; }
int getIntegrationTimeIncrement(void) { return TIME_STEP; }
int getIntegrationTimeMaximum(void) { return TIME_MAX; }
int getIntegrationTimeMinimum(void) { return TIME_MIN; }

static unsigned char put_field(unsigned char *field, size_t size, const unsigned char *bytes, size_t count)
{
    if (!opened)
        return 0;
    memset(field, 0, size);
    memcpy(field, bytes, count);
    return 1;
}

static unsigned char get_field(const void *field, size_t size, unsigned char *bytes)
{
    memcpy(bytes, field, size);
    return 1;
}

unsigned char getManufacturers(unsigned char *s) { return get_field(manufacturer, 12, s); }
unsigned char setProductDate(const unsigned char *s) { return put_field(product_date, 8, s, 8); }
unsigned char getProductDate(unsigned char *s) { return get_field(product_date, 8, s); }
unsigned char setProductPN(const unsigned char *s) { return put_field(product_pn, 11, s, 11); }
unsigned char getProductPN(unsigned char *s) { return get_field(product_pn, 11, s); }
unsigned char setProductSN(const unsigned char *s) { return put_field(product_sn, 16, s, 16); }
unsigned char getProductSN(unsigned char *s) { return get_field(product_sn, 16, s); }
unsigned char setHardwareVersion(const unsigned char *s) { return put_field(version, 12, s, 5); }
unsigned char getVersion(unsigned char *s) { return get_field(version, 12, s); }
unsigned char getCCDTecTemperature(unsigned char *s) { return get_field("-10.0", 5, s); }
unsigned char getCircuitboardTemperature(unsigned char *s) { return get_field("35.00", 5, s); }

static int clamp_length(int length) { return length < 0 ? 0 : length > PIXELS ? PIXELS : length; }

static unsigned char copy_dark(DarkFactorArray *to, DarkFactorArray from)
{
    if (!opened)
        return 0;
    to->length = clamp_length(from.length);
    memcpy(to->factor, from.factor, to->length * sizeof(DarkFactor));
    return 1;
}

static unsigned char copy_factors(FactorArray *to, FactorArray from)
{
    if (!opened)
        return 0;
    to->length = clamp_length(from.length);
    memcpy(to->factor, from.factor, to->length * sizeof(float));
    return 1;
}

unsigned char writeDarkCoefficientsToSpectrometer(DarkFactorArray f) { return copy_dark(&dark_memory_set, f); }
DarkFactorArray readDarkCoefficientsFromSpectrometer(void) { return dark_memory_set; }
unsigned char setDarkCorrectionCoefficient(DarkFactorArray f) { return copy_dark(&dark_working_set, f); }
DarkFactorArray getDarkCorrectionCoefficient(void) { return dark_working_set; }
unsigned char writeShapeCoefficientsToSpectrometer(FactorArray f) { return copy_factors(&shape_memory_set, f); }
FactorArray readShapeCoefficientsFromSpectrometer(void) { return shape_memory_set; }
unsigned char setShapeCorrectionCoefficient(FactorArray f) { return copy_factors(&shape_working_set, f); }
FactorArray getShapeCorrectionCoefficient(void) { return shape_working_set; }
unsigned char writeNonlinearityCoefficientsToSpectrometer(FactorArray f) { return copy_factors(&linear_memory_set, f); }
FactorArray readNonlinearityCoefficientsFromSpectrometer(void) { return linear_memory_set; }
unsigned char setNonlinearityCorrectionCoefficient(FactorArray f) { return copy_factors(&linear_working_set, f); }
FactorArray getNonlinearityCorrectionCoefficient(void) { return linear_working_set; }
unsigned char writeWavelengthCoefficientsToSpectrometer(FactorArray f) { return copy_factors(&wave_memory_set, f); }
FactorArray readWavelengthCoefficientsFromSpectrometer(void) { return wave_memory_set; }
unsigned char setWavelengthCorrectionCoefficient(FactorArray f) { return copy_factors(&wave_working_set, f); }
FactorArray getWavelengthCorrectionCoefficient(void) { return wave_working_set; }

/* Loads device memory into the working set, as the device does on start. */
int initialize(void)
{
    if (!opened)
        return -1;
    copy_dark(&dark_working_set, dark_memory_set);
    copy_factors(&shape_working_set, shape_memory_set);
    copy_factors(&linear_working_set, linear_memory_set);
    copy_factors(&wave_working_set, wave_memory_set);
    return integration_time;
}
