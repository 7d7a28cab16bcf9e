using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.Devices.Parameters
{
    /// <summary>
    /// Class for gpio parameters
    /// </summary>
    public class GpioParameter : VirtualParameter<bool>
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="GpioParameter" /> class.
        /// </summary>
        /// <param name="name">Human readable name of the object.</param>
        /// <param name="uniqueId">A string that is unique to the dataType which identifies this object.</param>
        /// <param name="defaultData">The default data.</param>
        public GpioParameter(string name, string uniqueId, bool defaultData)
            : this(name, uniqueId, defaultData, new EmptyValidator<bool>())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GpioParameter" /> class.
        /// </summary>
        /// <param name="name">Human readable name of the object.</param>
        /// <param name="uniqueId">A string that is unique to the dataType which identifies this object.</param>
        /// <param name="defaultData">The default data.</param>
        /// <param name="widget">The widget to display.</param>
        public GpioParameter(string name, string uniqueId, bool defaultData, Widgets widget)
            : this(name, uniqueId, defaultData, new EmptyValidator<bool>(), widget)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GpioParameter" /> class.
        /// </summary>
        /// <param name="name">Human readable name of the object.</param>
        /// <param name="uniqueId">A string that is unique to the dataType which identifies this object.</param>
        /// <param name="defaultData">The default data.</param>
        /// <param name="validator">The validator.</param>
        public GpioParameter(string name, string uniqueId, bool defaultData, IValidator<bool> validator)
            : this(name, uniqueId, defaultData, validator, Widgets.HexEditor)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GpioParameter" /> class.
        /// </summary>
        /// <param name="name">Human readable name of the object.</param>
        /// <param name="uniqueId">A string that is unique to the dataType which identifies this object.</param>
        /// <param name="defaultData">The default data.</param>
        /// <param name="validator">The validator.</param>
        /// <param name="widget">The widget to display.</param>
        public GpioParameter(string name, string uniqueId, bool defaultData, IValidator<bool> validator, Widgets widget)
            : base(name, string.Empty, uniqueId, defaultData, validator, widget)
        {
            // A GPIO setting is not pushed to or read from the device on its own; callers must
            // sync it explicitly, unlike parameters that keep AutoSync on.
            this.AutoSync = false;
            // Four bits, so the hex editor shows the on/off value as a single hex digit, 0 for
            // false and 1 for true, rather than a wider field.
            this.HexParameterBitsWidth = 4;
        }
    }
}
