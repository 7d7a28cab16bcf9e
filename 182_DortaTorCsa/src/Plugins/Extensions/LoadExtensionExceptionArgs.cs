using System;
using DortaTor.Csa.Exceptions;

namespace DortaTor.Csa.Plugins.Extensions
{
    /// <summary>
    /// Exception arguments for Load Extension exceptions
    /// </summary>
    [Serializable()]
    public class LoadExtensionExceptionArgs : ExceptionArgs
    {
        /// <summary>
        /// This fixed text is the only Details this class ever returns.
        /// </summary>
        private string msg = "Type for an extension service or implementation could not be obtained.";

        /// <summary>
        /// Instance Constructor
        /// </summary>
        public LoadExtensionExceptionArgs() : base()
        {

        }

        /// <summary>
        /// Returns the Exception Message for this exception
        /// </summary>
        public override string Details
        {
            get { return msg; }
        }
    }
}
