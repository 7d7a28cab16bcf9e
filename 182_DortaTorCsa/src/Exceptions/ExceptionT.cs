namespace DortaTor.Csa.Exceptions
{
    using System;
    using System.Runtime.Serialization;
    using System.Security.Permissions;

    using DortaTor.Csa.Extensions;

    /// <summary>
    /// The exception args.
    /// </summary>
    [Serializable]
    public abstract class ExceptionArgs
    {
        /// <summary>
        /// Gets the details of the ExceptionArgs.
        /// </summary>
        public virtual string Details
        {
            get
            {
                // The default is an empty string. Derived args classes override this to supply
                // text.
                return string.Empty;
            }
        }
    }

    /// <summary>The exception class.</summary>
    /// <typeparam name="TExceptionArgs">Type of the exception args class.</typeparam>
    [Serializable]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1032:ImplementStandardExceptionConstructors", Justification = "Need to supply a non-null args parameter in the constructor.")]
    public class Exception<TExceptionArgs> : AceException
        where TExceptionArgs : ExceptionArgs
    {
        /// <summary>
        /// The args name constant.
        /// </summary>
        private const string ArgsName = "Args";

        /// <summary>Initializes a new instance of the Exception class.</summary>
        /// <param name="args">The exception arguments.</param>
        public Exception(TExceptionArgs args)
            : this(args, string.Empty, null)
        {
        }

        /// <summary>Initializes a new instance of the Exception class.</summary>
        /// <param name="args">The exception arguments.</param>
        /// <param name="message">The message describing this exception.</param>
        public Exception(TExceptionArgs args, string message)
            : this(args, message, null)
        {
        }

        /// <summary>Initializes a new instance of the Exception class.</summary>
        /// <param name="args">The exception arguments.</param>
        /// <param name="message">The message describing this exception.</param>
        /// <param name="innerException">The inner exception.</param>
        public Exception(TExceptionArgs args, string message, Exception innerException)
            : base(message, innerException)
        {
            // Both checks run after the base constructor. The one-argument constructor passes
            // string.Empty rather than null so it gets past the message check.
            if (args == null)
            {
                throw new ArgumentNullException("args", "Exception arguments cannot be null.");
            }

            if (message == null)
            {
                throw new ArgumentNullException("message", "Exception message cannot be null.");
            }

            this.Args = args;
        }

        /// <summary>Initializes a new instance of the Exception class.</summary>
        /// <param name="info">Serialization info</param>
        /// <param name="context">Streaming context.</param>        
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        private Exception(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Reads the key written under ArgsName in GetObjectData.
            this.Args = (TExceptionArgs)info.GetValue(ArgsName, typeof(TExceptionArgs));
        }

        /// <summary>Gets the exception arguments.</summary>
        public TExceptionArgs Args { get; private set; }

        /// <summary>Determines whether two exceptions are equal.</summary>
        /// <param name="obj">Provides an exception to compare with the current exception.</param>
        /// <returns>True if the exceptions are equal, false otherwise.</returns>
        public override bool Equals(object obj)
        {
            var equals = false;
            var e = obj as Exception<TExceptionArgs>;
            if (e != null)
            {
                // Neither AceException nor System.Exception overrides Equals, so base.Equals is
                // reference equality. Two distinct instances with equal Args therefore compare
                // unequal.
                equals = (object.Equals(this.Args, e.Args) && base.Equals(obj));
            }

            return equals;
        }

        /// <summary>Get has code.</summary>
        /// <returns>The hash code.</returns>        
        public override int GetHashCode()
        {
            // Args is non-null for instances built by the public constructors, which reject null
            // args.
            return base.GetHashCode().CombineHash(this.Args.GetHashCode());
        }

        /// <summary>Gets object data.</summary>
        /// <param name="info">Serialization info</param>
        /// <param name="context">Streaming context.</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Adds Args to the serialized data. SerializableAttribute is not inherited, so every
            // concrete TExceptionArgs type needs its own [Serializable] for this to serialize.
            info.AddValue(ArgsName, this.Args);
        }
    }
}
