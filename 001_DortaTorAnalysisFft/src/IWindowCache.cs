/*
 * Pool for window arrays stored under a window name with a length and a CG-scaling flag, so that
 * large windows are not rebuilt on every call; IWindowingRoutine holds one as its WindowCache.
 */
using System;

namespace DortaTor.Analysis.Fft
{
    public interface IWindowCache
    {
        long MaxWindowLength { get; }
        bool IsCaching { get; }
        double[] AllocateWindowBuffer(long length);
        bool TryApplyWindow(double[] sampleData, bool isComplex, string windowName, bool useCgScale);
        void StoreWindow(string windowName, double[] window, long length, bool isCgScaled);
        void ApplyAndStoreWindow(string windowName, Action<double[], long> generateWindow, double[] sampleData, long length, bool isComplex, bool isCgScaled);
        void Clear();
        void Clear(string windowName);
    }
}
