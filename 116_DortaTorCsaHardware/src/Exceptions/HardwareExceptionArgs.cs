using System;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware.Enumerations;

namespace DortaTor.Csa.Hardware.Exceptions
{
    /// <summary>
    /// Arguments to a hardware exception.
    /// </summary>
    [Serializable]
    public class HardwareExceptionArgs : ExceptionArgs
    {
        /// <summary>
        /// The action recommended to recover from the error.
        /// </summary>
        private HardwareErrorRecoveryAction recommendedAction;

        /// <summary>
        /// The error code (if available).
        /// </summary>
        private int errorCode = -1;

        /// <summary>
        /// The exception generation layer.
        /// </summary>
        private HardwareExceptionSource layer = HardwareExceptionSource.Integration;

        /// <summary>
        /// Leaves the defaults in place: error code -1 and the Integration layer, with the recovery
        /// action at its enum default.
        /// </summary>
        public HardwareExceptionArgs()
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HardwareExceptionArgs"/> class.
        /// </summary>
        /// <param name="layer">The generating layer.</param>
        /// <param name="recommendedAction">The recommended action.</param>
        /// <param name="errorCode">The error code (if available).</param>
        public HardwareExceptionArgs(HardwareExceptionSource layer, HardwareErrorRecoveryAction recommendedAction, int errorCode)
        {
            // All field assignment goes through InitHardwareException so that derived arguments
            // can fill in the same three values after construction.
            this.InitHardwareException(layer, recommendedAction, errorCode);
        }

        #region Protected

        /// <summary>
        /// Initialize the container for a hardware exception.
        /// </summary>
        /// <param name="layer">The layer in which the error was generated.</param>
        /// <param name="recommendedAction">The recommended action to deal with the error.</param>
        /// <param name="errorCode">The error code, if available (default -1).</param>
        protected void InitHardwareException(HardwareExceptionSource layer, HardwareErrorRecoveryAction recommendedAction, int errorCode)
        {
            // Overwrites every field, including the -1 error code default, so callers with no code
            // must pass -1 themselves.
            this.layer = layer;
            this.recommendedAction = recommendedAction;
            this.errorCode = errorCode;
        }

        #endregion

        #region Public

        /// <summary>
        /// The error code, if available.
        /// </summary>
        /// <returns>
        /// The error code, if available.
        /// </returns>
        public virtual int ErrorCode
        {
            // Returns -1 when no code was supplied, either through the default constructor or by
            // the caller passing -1.
            get { return this.errorCode; }
        }

        /// <summary>
        /// Layer in the hardware driver backlog from which the Hardware Exception was thrown.
        /// </summary>
        public virtual HardwareExceptionSource Layer
        {
            // Integration unless a constructor or InitHardwareException set another layer.
            get { return this.layer; }
        }

        /// <summary>
        /// A suggestion for some action to take to possibly correct the problem.
        /// </summary>
        /// <returns>
        /// One of the constants from the Recovery Actions class
        /// </returns>
        public virtual HardwareErrorRecoveryAction RecommendedAction
        {
            // Holds the enum's default value when the parameterless constructor was used.
            get { return this.recommendedAction; }
        }

        #endregion    
    }
}
