/*
 * Stand-in for the compiled MATLAB library InverseSincFilter.dll, which
 * DortaTor.HSDAC.AD9148.InverseSincInterface P/Invokes (Mono maps the name to
 * libInverseSincFilter.so, and the entry point that the caller binds by ordinal, #7, to
 * mlfInverseSincFilter). Its matrices are those of the mclmcrrt711 stand-in.
 * Written from the caller's description: the DAC sample rate fdac (Hz), the upper edge
 * frequency fc (Hz) and the interpolation (2 to 24) give the complex FIR coefficients that undo
 * the DAC's sin(x)/x roll-off over the band, with the roll-off and the compensated response for
 * plotting. The design:
 * - The filter runs on the complex data at the data rate fdata = fdac / interpolation, ahead of
 *   the modulator. The data band passed is the inner 80% of fdata (-0.4 to 0.4 fdata), which the
 *   modulator shifts by fc - 0.4 fdata, so that the band's upper edge is fc.
 * - Wanted response at data frequency f: D(f) = s_min / s(f + shift), s(x) = |sin(pi x/fdac) /
 *   (pi x/fdac)|, s_min its least value over the band, so that the gain is at most 1 and the
 *   compensated response is flat at s_min.
 * - TAPS coefficients h[n], n = -(TAPS-1)/2 .. (TAPS-1)/2, H(f) = sum h[n] exp(-j 2 pi f n / fdata),
 *   by least squares over GRID points of the band (normal equations, Gaussian elimination).
 *   The band is not centred on 0 Hz, so the coefficients are complex.
 * - Outputs: coefficient real and imaginary parts (1 x TAPS each); the frequencies of the band at
 *   the DAC output (1 x PLOT, Hz) with the roll-off in dB (PLOT x 1); the same frequencies
 *   (1 x PLOT) with the compensated response in dB (PLOT x 1).
 * A setting outside these bounds (interpolation other than 2 to 24, fdac or fc not above 0, fc
 * not below fdac) is refused: the call returns false and sets no output.
 */
#include <complex.h>
#include <math.h>
#include <stdbool.h>
#include <stddef.h>

#define EXPORT __attribute__((visibility("default")))
#define TAPS 15
#define GRID 256
#define PLOT 256
#define PASSBAND 0.8

typedef struct mxArray mxArray;
extern mxArray *mxCreateDoubleMatrix_proxy(size_t rows, size_t cols, int complexity);
extern double *mxGetPr_proxy(const mxArray *a);

static double Scalar(const mxArray *a)
{
    return a == NULL ? NAN : mxGetPr_proxy(a)[0];
}

static double Rolloff(double f, double fdac)
{
    double x = M_PI * f / fdac;
    return x == 0 ? 1.0 : fabs(sin(x) / x);
}

static double complex Response(const double complex *h, double f, double fdata)
{
    double complex sum = 0;
    for (int n = 0; n < TAPS; n++)
        sum += h[n] * cexp(-I * 2 * M_PI * f * (n - (TAPS - 1) / 2) / fdata);
    return sum;
}

/* Solves g x = b (TAPS x TAPS) by Gaussian elimination with partial pivoting; false if singular. */
static bool Solve(double complex g[TAPS][TAPS], double complex *b, double complex *x)
{
    for (int c = 0; c < TAPS; c++)
    {
        int pivot = c;
        for (int r = c + 1; r < TAPS; r++)
            if (cabs(g[r][c]) > cabs(g[pivot][c]))
                pivot = r;
        if (cabs(g[pivot][c]) < 1e-12)
            return false;
        for (int k = 0; k < TAPS; k++)
        {
            double complex t = g[c][k];
            g[c][k] = g[pivot][k];
            g[pivot][k] = t;
        }
        double complex t = b[c];
        b[c] = b[pivot];
        b[pivot] = t;
        for (int r = c + 1; r < TAPS; r++)
        {
            double complex factor = g[r][c] / g[c][c];
            for (int k = c; k < TAPS; k++)
                g[r][k] -= factor * g[c][k];
            b[r] -= factor * b[c];
        }
    }
    for (int r = TAPS - 1; r >= 0; r--)
    {
        double complex sum = b[r];
        for (int k = r + 1; k < TAPS; k++)
            sum -= g[r][k] * x[k];
        x[r] = sum / g[r][r];
    }
    return true;
}

EXPORT void InverseSincFilterInitialize(void)
{
}

EXPORT void InverseSincFilterTerminate(void)
{
}

EXPORT bool mlfInverseSincFilter(int nargout, mxArray **coefsReal, mxArray **coefsImag,
                                 mxArray **responseX, mxArray **responseY,
                                 mxArray **compensatedX, mxArray **compensatedY,
                                 mxArray *fdacIn, mxArray *fcIn, mxArray *interpolationIn)
{
    double fdac = Scalar(fdacIn), fc = Scalar(fcIn), interpolation = Scalar(interpolationIn);
    if (!(interpolation >= 2 && interpolation <= 24 && fdac > 0 && fc > 0 && fc < fdac))
        return false;

    double fdata = fdac / interpolation;
    double half = PASSBAND / 2 * fdata;
    double shift = fc - half;

    double f[GRID], smin = INFINITY;
    for (int m = 0; m < GRID; m++)
    {
        f[m] = -half + 2 * half * m / (GRID - 1);
        double s = Rolloff(f[m] + shift, fdac);
        if (s < smin)
            smin = s;
    }

    /* normal equations of the least-squares fit: g = A^H A, b = A^H d */
    double complex g[TAPS][TAPS] = { { 0 } }, b[TAPS] = { 0 }, h[TAPS];
    for (int m = 0; m < GRID; m++)
    {
        double complex a[TAPS];
        for (int n = 0; n < TAPS; n++)
            a[n] = cexp(-I * 2 * M_PI * f[m] * (n - (TAPS - 1) / 2) / fdata);
        double d = smin / Rolloff(f[m] + shift, fdac);
        for (int r = 0; r < TAPS; r++)
        {
            for (int c = 0; c < TAPS; c++)
                g[r][c] += conj(a[r]) * a[c];
            b[r] += conj(a[r]) * d;
        }
    }
    if (!Solve(g, b, h))
        return false;

    mxArray *out[6] = {
        mxCreateDoubleMatrix_proxy(1, TAPS, 0), mxCreateDoubleMatrix_proxy(1, TAPS, 0),
        mxCreateDoubleMatrix_proxy(1, PLOT, 0), mxCreateDoubleMatrix_proxy(PLOT, 1, 0),
        mxCreateDoubleMatrix_proxy(1, PLOT, 0), mxCreateDoubleMatrix_proxy(PLOT, 1, 0)
    };
    for (int n = 0; n < TAPS; n++)
    {
        mxGetPr_proxy(out[0])[n] = creal(h[n]);
        mxGetPr_proxy(out[1])[n] = cimag(h[n]);
    }
    for (int p = 0; p < PLOT; p++)
    {
        double fd = -half + 2 * half * p / (PLOT - 1);
        double s = Rolloff(fd + shift, fdac);
        mxGetPr_proxy(out[2])[p] = fd + shift;
        mxGetPr_proxy(out[3])[p] = 20 * log10(s);
        mxGetPr_proxy(out[4])[p] = fd + shift;
        mxGetPr_proxy(out[5])[p] = 20 * log10(s * cabs(Response(h, fd, fdata)));
    }

    mxArray **outputs[6] = { coefsReal, coefsImag, responseX, responseY, compensatedX, compensatedY };
    for (int i = 0; i < 6; i++)
        if (i < nargout && outputs[i] != NULL)
            *outputs[i] = out[i];
    return true;
}
