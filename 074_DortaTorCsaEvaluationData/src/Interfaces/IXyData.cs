/*
 * Named XY series with axis labels and a count; the generic form re-declares the untyped X and Y
 * sequences as T1 and T2.
 */
using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.Data.Interfaces
{
    public interface IXyData
    {
        string Name { get; }

        string XLabel { get; }

        string YLabel { get; }

        int Count { get; }

        IEnumerable<object> XData { get; }

        IEnumerable<object> YData { get; }
    }

    public interface IXyData<T1, T2> : IXyData
    {
        new IEnumerable<T1> XData { get; }

        new IEnumerable<T2> YData { get; }
    }
}
