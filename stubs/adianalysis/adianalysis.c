/*
 * Stand-in for the vendor's native analysis library adianalysis.dll, which
 * DortaTor.Csa.Analysis.RaldarenAnalysis P/Invokes (Mono maps the name to libadianalysis.so).
 * Only the entry points that the callers use, written from their names, arguments and the way
 * their results are used:
 * - fft_data is a power spectrum (magnitude squared) of num_samples bins, each fs / num_samples
 *   wide. A real spectrum has DC in bin 0 and is analysed up to bin num_samples / 2; a complex
 *   spectrum is rotated so that DC sits in bin num_samples / 2 and runs from -fs/2 to fs/2.
 * - A BinGroup is a peak bin with its leakage bins (LowBin..HighBin, inclusive) and their power.
 * - Powers are linear; ratios (SNR, SINAD, SFDR) are linear power ratios.
 */
#include <math.h>

#define EXPORT __attribute__((visibility("default")))

typedef struct
{
    int BinLoc;
    int LowBin;
    int HighBin;
    double Frequency;
    double Power;
} BinGroup;

typedef struct
{
    int NumNoiseBins;
    double NoisePower;
    double AvgBinNoise;
} NoiseCalc;

EXPORT int LimitBin(int complex, int bin, int num_samples)
{
    int last = complex ? num_samples - 1 : num_samples / 2;
    if (bin < 0)
        return 0;
    return bin > last ? last : bin;
}

EXPORT double BinToFrequency(int complex, int bin, int num_samples, double fs)
{
    if (complex)
        bin -= num_samples / 2;
    return bin * fs / num_samples;
}

EXPORT int FrequencyToBin(int complex, double f, int num_samples, double fs)
{
    int bin = (int)lround(f * num_samples / fs);
    return complex ? bin + num_samples / 2 : bin;
}

/* Folds f into the analysed band: [-fs/2, fs/2) for complex data, [0, fs/2] for real data. */
EXPORT double AliasFrequency(int complex, double f, double fs)
{
    f = fmod(f, fs);
    if (f < 0.0)
        f += fs;
    if (complex)
        return f >= fs / 2.0 ? f - fs : f;
    return f > fs / 2.0 ? fs - f : f;
}

static int IsIgnored(int bin, const BinGroup *bg_ignore, int num_bg)
{
    for (int i = 0; i < num_bg; i++)
        if (bin >= bg_ignore[i].LowBin && bin <= bg_ignore[i].HighBin)
            return 1;
    return 0;
}

/* Largest bin of start..stop outside the ignored groups, or -1 if every bin is ignored. */
static int PeakBin(const double *fft_data, int start, int stop, const BinGroup *bg_ignore, int num_bg)
{
    int peak = -1;
    for (int k = start; k <= stop; k++)
        if (!IsIgnored(k, bg_ignore, num_bg) && (peak < 0 || fft_data[k] > fft_data[peak]))
            peak = k;
    return peak;
}

/* The group of bin_leakage bins on each side of center; its location and frequency are those of its peak. */
static BinGroup Group(const double *fft_data, int num_samples, int complex, int bin_leakage, double fs, int center)
{
    BinGroup bg;
    if (bin_leakage < 0)
        bin_leakage = 0;
    center = LimitBin(complex, center, num_samples);
    bg.LowBin = LimitBin(complex, center - bin_leakage, num_samples);
    bg.HighBin = LimitBin(complex, center + bin_leakage, num_samples);
    bg.BinLoc = PeakBin(fft_data, bg.LowBin, bg.HighBin, 0, 0);
    bg.Frequency = BinToFrequency(complex, bg.BinLoc, num_samples, fs);
    bg.Power = 0.0;
    for (int k = bg.LowBin; k <= bg.HighBin; k++)
        bg.Power += fft_data[k];
    return bg;
}

EXPORT BinGroup FrequencyBins(double *fft_data, int num_samples, int complex, int bin_leakage, double fs, double f)
{
    return Group(fft_data, num_samples, complex, bin_leakage, fs, FrequencyToBin(complex, f, num_samples, fs));
}

/* The strongest group within start_bin..stop_bin whose peak lies outside the first num_bg ignored groups. */
EXPORT BinGroup WorstOtherBins(double *fft_data, int num_samples, int complex, int bin_leakage, double fs,
                               int start_bin, int stop_bin, BinGroup *bg_ignore, int num_bg)
{
    int start = LimitBin(complex, start_bin, num_samples);
    int stop = LimitBin(complex, stop_bin, num_samples);
    int peak = PeakBin(fft_data, start, stop, bg_ignore, num_bg);
    BinGroup bg = Group(fft_data, num_samples, complex, bin_leakage, fs, peak < 0 ? start : peak);
    if (peak >= 0)
    {
        bg.BinLoc = peak;
        bg.Frequency = BinToFrequency(complex, peak, num_samples, fs);
    }
    return bg;
}

/* Clears the group's bins from the spectrum and returns how many were cleared. */
EXPORT int RemoveBins(double *fft_data, int num_samples, int complex, BinGroup *bg)
{
    int removed = 0;
    for (int k = LimitBin(complex, bg->LowBin, num_samples); k <= LimitBin(complex, bg->HighBin, num_samples); k++)
    {
        fft_data[k] = 0.0;
        removed++;
    }
    return removed;
}

/* Noise over start_bin..stop_bin, leaving out the first num_bg groups. */
EXPORT NoiseCalc CalculateNoise(double *fft_data, int start_bin, int stop_bin, BinGroup *bg_ignore, int num_bg)
{
    NoiseCalc nc = { 0, 0.0, 0.0 };
    for (int k = start_bin; k <= stop_bin; k++)
    {
        if (!IsIgnored(k, bg_ignore, num_bg))
        {
            nc.NoisePower += fft_data[k];
            nc.NumNoiseBins++;
        }
    }
    if (nc.NumNoiseBins > 0)
        nc.AvgBinNoise = nc.NoisePower / nc.NumNoiseBins;
    return nc;
}

/* Power of bins low..high (ignored groups left out) less the average noise of each bin; a band that
   does not rise above the noise is given one bin of average noise. */
static double BandPower(const double *fft_data, int low, int high, const BinGroup *bg_ignore, int num_bg, double avg_bin_noise)
{
    double power = 0.0;
    for (int k = low; k <= high; k++)
        if (!IsIgnored(k, bg_ignore, num_bg))
            power += fft_data[k] - avg_bin_noise;
    return power > 0.0 ? power : avg_bin_noise;
}

EXPORT double Power(double *fft_data, BinGroup *bg, double avg_bin_noise)
{
    bg->Power = BandPower(fft_data, bg->LowBin, bg->HighBin, 0, 0, avg_bin_noise);
    return bg->Power;
}

EXPORT double NcSNR(NoiseCalc *nc, double fund_power)
{
    return fund_power / nc->NoisePower;
}

/* fund_power over the largest spur (peak with bin_leakage bins each side) outside the ignored groups. */
EXPORT double SFDR(double *fft_data, int start_bin, int stop_bin, BinGroup *bg_ignore, int num_bg,
                   double fund_power, double avg_bin_noise, int bin_leakage)
{
    int peak = PeakBin(fft_data, start_bin, stop_bin, bg_ignore, num_bg);
    int low, high;
    if (peak < 0)
        return INFINITY;
    low = peak - bin_leakage < start_bin ? start_bin : peak - bin_leakage;
    high = peak + bin_leakage > stop_bin ? stop_bin : peak + bin_leakage;
    return fund_power / BandPower(fft_data, low, high, bg_ignore, num_bg, avg_bin_noise);
}

/* Total power of the harmonic groups. */
EXPORT double THD(BinGroup *bg_harm, int num_bg)
{
    double power = 0.0;
    for (int i = 0; i < num_bg; i++)
        power += bg_harm[i].Power;
    return power;
}

EXPORT double NcSINAD(NoiseCalc *nc, double fund_power, double harm_power)
{
    return fund_power / (nc->NoisePower + harm_power);
}
