namespace DortaTor.Csa.Exceptions
{
    using System;
    using System.Runtime.Serialization;
    using System.Security.Permissions;

    /// <summary>The validation exception class.</summary>
    [Serializable]
    public sealed class ValidationException : AceException
    {
        /// <summary>Initializes a new instance of the ValidationException class.</summary>
        /// <param name="result">The validation result.</param>
        public ValidationException(Validation.ValidationResult result)
            : this(result, null)
        {
        }

        /// <summary>Initializes a new instance of the ValidationException class.</summary>
        /// <param name="result">The validation result.</param>
        /// <param name="innerException">The inner exception.</param>
        public ValidationException(Validation.ValidationResult result, Exception innerException)
            : base(result == null ? "Validation exception" : result.Message, innerException)
        {
            // The base constructor has already run and used the fixed text "Validation exception"
            // for a null result. The null check can only happen here, after the base call.
            result.AssertNotNull("result");
            // A new ValidationResult is built from the three fields, so later changes to the
            // caller's object do not alter this exception.
            this.Error = new Validation.ValidationResult(result.MessageType, result.MessageCode, result.Message);
        }

        /// <summary>Initializes a new instance of the ValidationException class.</summary>
        /// <param name="info">Serialization info</param>
        /// <param name="context">Streaming context.</param>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        private ValidationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // "Error" must match the key written in GetObjectData.
            this.Error = (Validation.ValidationResult)info.GetValue("Error", typeof(Validation.ValidationResult));
        }

        /// <summary>Initializes a new instance of the ValidationException class.</summary>
        private ValidationException()
        {
        }

        /// <summary>Gets the validation result.</summary>
        public Validation.ValidationResult Error { get; private set; }

        /// <summary>When overridden in a derived class, sets the data associated with an exception.</summary>
        /// <param name="info">Serialization info</param>
        /// <param name="context">Streaming context.</param>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AssertNotNull("info");

            info.AddValue("Error", this.Error);

            base.GetObjectData(info, context);
        }
    }
}
