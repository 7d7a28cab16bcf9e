using System;
using System.Numerics;

namespace DortaTor.Csa.Evaluation.UI.Interfaces
{
    /// <summary>
    /// Disposable, so the owner must dispose it. RawParameterValue is meaningful only while
    /// HasRawParameterValue is true, and the value spans RawParameterWidth bits; a width of 16
    /// gives values from 0 to 65535.
    /// </summary>
    public interface IPagedDeviceParameterViewModel : IDisposable
    {
        /// <summary>
        /// Indicates that this paged parameter view model has an initialized raw parameter value
        /// </summary>
        bool HasRawParameterValue { get; }

        /// <summary>
        /// The raw parameter value which contains the paged parameter bit values set.
        /// </summary>
        BigInteger RawParameterValue { get; }

        /// <summary>
        /// The number of bits in the raw parameter (data width of the parent register)
        /// </summary>
        int RawParameterWidth { get; }

        /// <summary>
        /// The name of the Page group that this parameter belongs to.
        /// </summary>
        string PageGroupName { get; }

        /// <summary>
        /// The register to write to in order to use or display the parameter value.
        /// </summary>
        string ParameterHostRegister { get; }

        /// <summary>
        /// Parameter name
        /// </summary>
        string ParameterName { get; }

        /// <summary>
        /// Functional Group Name(s)
        /// </summary>
        string FunctionalGroups { get; }

        /// <summary>
        /// Parameter visible description
        /// </summary>
        string ParameterVisibleDescription { get; }

        /// <summary>
        /// Indicates whether this model represents a paged parameter
        /// </summary>
        bool IsPaged { get; }

        /// <summary>
        /// Gets a value indicating if any of the parameters have been modified.
        /// </summary>
        bool IsUserModified { get; }
    }
}
