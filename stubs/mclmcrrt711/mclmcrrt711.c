/*
 * Stand-in for the MATLAB Compiler Runtime 7.11 library mclmcrrt711.dll, which
 * DortaTor.HSDAC.AD9148.InverseSincInterface P/Invokes and the EngMATLib wrapper and the
 * InverseSincFilter library build on (Mono maps the name to libmclmcrrt711.so).
 * Only what they use: starting and stopping the runtime, and real double matrices (mxArray):
 * rows, columns and the values in column order.
 */
#include <stdbool.h>
#include <stdlib.h>

#define EXPORT __attribute__((visibility("default")))

typedef struct mxArray
{
    size_t rows;
    size_t cols;
    double *values;
} mxArray;

static bool initialized;

EXPORT bool mclInitializeApplication_proxy(const char *options, int count)
{
    (void)options;
    (void)count;
    initialized = true;
    return true;
}

EXPORT void mclTerminateApplication_proxy(void)
{
    initialized = false;
}

EXPORT bool mclIsMCRInitialized_proxy(void)
{
    return initialized;
}

/* A real rows x cols matrix of zeros (complexity other than real is not used by the callers). */
EXPORT mxArray *mxCreateDoubleMatrix_proxy(size_t rows, size_t cols, int complexity)
{
    (void)complexity;
    mxArray *a = malloc(sizeof(mxArray));
    if (a == NULL)
        return NULL;
    a->rows = rows;
    a->cols = cols;
    a->values = calloc(rows * cols > 0 ? rows * cols : 1, sizeof(double));
    if (a->values == NULL)
    {
        free(a);
        return NULL;
    }
    return a;
}

EXPORT double *mxGetPr_proxy(const mxArray *a)
{
    return a->values;
}

EXPORT size_t mxGetM_proxy(const mxArray *a)
{
    return a->rows;
}

EXPORT size_t mxGetN_proxy(const mxArray *a)
{
    return a->cols;
}

EXPORT void mxDestroyArray_proxy(mxArray *a)
{
    if (a != NULL)
    {
        free(a->values);
        free(a);
    }
}
