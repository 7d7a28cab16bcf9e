using System;

namespace DortaTor.Csa.Logging
{
    /// <summary>
    /// Enables or disables log calls
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class)]
    public sealed class MethodLoggingAttribute : Attribute
    {
        /// <summary>
        /// The actual setting
        /// </summary>
        private readonly bool enableLogging = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="MethodLoggingAttribute"/> class.
        /// </summary>
        /// <param name="enableLogging">if set to <c>true</c> [enable logging].</param>
        public MethodLoggingAttribute(bool enableLogging)
        {
            // The field initializer default is always replaced here, since the only constructor
            // requires a value.
            this.enableLogging = enableLogging;
        }

        /// <summary>
        /// Gets a value indicating whether log is a method call.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if enable logging; otherwise, <c>false</c>.
        /// </value>
        public bool EnableLogging
        {
            // True marks the method or class for call logging, false excludes it; the attribute
            // may sit on either.
            get { return this.enableLogging; }
        }
	}
}
