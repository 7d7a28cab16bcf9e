using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.Devices
{
    /// <summary>
    /// Defines an interface for an object that has extended values
    /// in addition to its data
    /// </summary>
    /// <typeparam name="TData"></typeparam>
    public interface IExtendedDataProvider<TData>
    {
        /// <summary>
        /// An extended value held beside the data, with the enumeration entries it can take.
        /// </summary>
        TData ExtendedData { get; set; }

        IEnumerable<EnumerationElementLookup<TData>> ExtendedValues { get; }
        /// <summary>
        /// The subset of ExtendedValues that is currently enabled.
        /// </summary>
        IEnumerable<EnumerationElementLookup<TData>> EnabledExtendedValues { get; }
    }
}
