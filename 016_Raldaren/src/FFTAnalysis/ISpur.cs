/*
 * A spur: frequency, center bin, left and right bins, label, and a type of None or Fundamental.
 */
using System;

namespace FFTAnalysis
{
    public enum SpurTypes { None, Fundamental }
    public interface ISpur
    {
        double Frequency { get; }
        Int32 CenterBin { get; }
        Int32 LeftBin { get; }
        Int32 RightBin { get; }
        string Label { get; }
        SpurTypes Type { get; }
    }
}
