using System;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;
using DortaTor.Csa.VectorGenerator.Interfaces;

namespace DortaTor.Csa.VectorGenerator
{
    // Defines a vector parameter where the events are usually not handled/propagated the same ways as in the device context
    // e.g. Parameter overrides are resolved within the code and not written to the registers
    /// <summary>
    /// Custom parameter for vector's data.
    /// </summary>
    /// <typeparam name="TData">Type of the data (bool, string,...)</typeparam>
    public class VectorParameter<TData> : VirtualParameter<TData>, IOverridableParameter where TData : IEquatable<TData>
    {
        /// <summary>
        /// Vector's parameter Unique Id.
        /// </summary>
        public const string VectorParameterUniqueIdPrefix = "vector-parameter-";

        /// <summary>
        /// Initializes a new instance of the VectorParameter class (for console).
        /// </summary>
        /// <param name="name">Name of the parameter.</param>
        /// <param name="defaultValue">Default value of the parameter.</param>
        /// <param name="widget">UI widget for the parameter.</param>
        public VectorParameter(string name, TData defaultValue, Widgets widget = Widgets.None) 
            : this(name, defaultValue, new EmptyValidator<TData>(), widget, -1)
        {
        }

        /// <summary>
        /// Initializes a new instance of the VectorParameter class.
        /// </summary>
        /// <param name="name">Name of the parameter.</param>
        /// <param name="defaultValue">Default value of the parameter.</param>
        /// <param name="validator">Validator associated to this instance.</param>
        /// <param name="widget">Optional widget hint for UI representation.</param>
        public VectorParameter(string name, TData defaultValue, IValidator<TData> validator, Widgets widget = Widgets.None)
            : this(name, defaultValue, validator, widget, -1)
        {
        }

        /// <summary>
        /// Initializes a new instance of the VectorParameter class.
        /// </summary>
        /// <param name="name">Name of the parameter.</param>
        /// <param name="defaultValue">Default value of the parameter.</param>
        /// <param name="validator">Validator associated to this instance.</param>
        /// <param name="widget">Optional widget hint for UI representation.</param>
        /// <param name="maxHexBitsLength">The maximum number of bits when displayed in hex format</param>
        public VectorParameter(string name, TData defaultValue, IValidator<TData> validator, Widgets widget, int maxHexBitsLength)
            : base(name, VectorParameterUniqueIdPrefix, name, defaultValue, validator, widget)
        {
            // Both shorter constructors pass -1 here. The console constructor also supplies an
            // EmptyValidator and no widget by default.
            HexParameterBitsWidth = maxHexBitsLength;
        }

        /// <summary>
        /// Gets or sets if this parameter is overriden. An overwritten parameter can not be changed by the user at runtime.
        /// </summary>
        public bool IsOverriden { get; set; }
    }
}
