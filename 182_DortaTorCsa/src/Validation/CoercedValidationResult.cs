using DortaTor.Csa.Numerics;

namespace DortaTor.Csa.Validation
{
    /// <summary>
    /// Validation result for a validation prior to coercing the data.
    /// </summary>
    public class CoercedValidationResult : ValidationResult
    {
        /// <summary>
        /// The value is held as object because a single result type serves validators of every data
        /// type.
        /// </summary>
        private readonly object coercedValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="CoercedValidationResult"/> class.
        /// </summary>
        public CoercedValidationResult(string message, object coercedValue) :
            base(ValidationMessageType.Warning, ValidationMessageCode.ValueOutOfRange, message)
        {
            this.coercedValue = coercedValue;
        }

        /// <summary>
        /// Gets the coerced value.
        /// </summary>
        /// <value>
        /// The coerced value.
        /// </value>
        public object CoercedValue
        {
            get
            {
                return coercedValue;
            }
        }
    }
}
