/*
 * Describes a start index and a maximum sample count, both of one comparable, equatable type.
 */
using System;
namespace DortaTor.Csa.Evaluation.Analyzers.Settings
{
    public interface ICaptureRange<T> where T : IComparable<T>, IEquatable<T>
    {
        T StartIndex { get; set; }

        T MaxSampleCount { get; set; }
    }
}
