namespace DortaTor.Csa.Evaluation.Data.Analysis
{
    using DortaTor.Csa.Evaluation.Data.Analysis.Enumerations;
    using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
    using DortaTor.Csa.Evaluation.Devices.Parameters;
    using DortaTor.Csa.UI;
    using DortaTor.Csa.Validation;
    using System;
    using System.Diagnostics;

    /// <summary>
    /// An analysis result parameter.
    /// </summary>
    /// <typeparam name="TData">The data type of the argument.</typeparam>
    [DebuggerDisplay("{Name} = {Data}")]
    public class AnalysisResultParameter<TData> : VirtualParameter<TData>, IIndexedDeviceParameter
        where TData : IEquatable<TData>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AnalysisResultParameter{TData}"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="uniqueId">The unique identifier.</param>
        /// <param name="defaultData">The default data.</param>
        /// <param name="validator">The validator for new data.</param>
        /// <param name="index">The index.</param>
        public AnalysisResultParameter(string name, string uniqueId, TData defaultData, IValidator<TData> validator, int index)
            : this(name, uniqueId, defaultData, validator, index, -1)
        {
            this.Index = index;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AnalysisResultParameter{TData}"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="uniqueId">The unique identifier.</param>
        /// <param name="defaultData">The default data.</param>
        /// <param name="validator">The validator for new data.</param>
        /// <param name="index">The index.</param>
        /// <param name="maxHexTextBoxWidthBits">The maximum hexadecimal text box width in bits, defined bits width.</param>
        public AnalysisResultParameter(string name, string uniqueId, TData defaultData, IValidator<TData> validator, int index, int maxHexTextBoxWidthBits)
            : base(name, uniqueId, defaultData, validator, Widgets.TextBlock)
        {
            // The five-argument constructor passes -1 here for the bit width.
            this.Index = index;
            // This value is stored on the inherited parameter and used as the hexadecimal display
            // width in bits.
            this.HexParameterBitsWidth = maxHexTextBoxWidthBits;
        }

        /// <inheritdoc />
        public override bool IsReadOnly => true;

        /// <inheritdoc />
        public int Index { get; set; }
    }
}
