namespace DortaTor.Csa.Hardware.Infrastructure 
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using DortaTor.Csa.Exceptions;
    
    /// <summary>
	/// Represents the state information argument passed in the <see cref="ExceptionManager.ExceptionOccured"/>
	/// event in the case of a hardware related error (hardware exception).
	/// </summary>
	[Serializable]
	[SuppressMessage("Microsoft.Design", "CA1032:ImplementStandardExceptionConstructors", Justification = "Wraps exceptions.")]
	public class HardwareExceptionArgs : ExceptionArgs
	{
		#region - Fields -
		private HardwareErrorRecoveryAction recommendedAction;
        /// <summary>
        /// -1 is what ErrorCode returns when the parameterless constructor is used and
        /// InitHardwareException is never called.
        /// </summary>
        private int errorCode = -1;
        /// <summary>
        /// Integration is the layer reported when no layer is supplied; RecommendedAction then
        /// stays at its zero value, FatalResetApplication.
        /// </summary>
        private HardwareExceptionSource layer = HardwareExceptionSource.Integration;
        #endregion

        #region - Constructors -
        /// <summary>
		/// Initializes a new instance of the <see cref="HardwareExceptionArgs"/> class.
		/// </summary>
		public HardwareExceptionArgs()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="HardwareExceptionArgs"/> with the specified exception,
		/// <see cref="DriverError"/> error code, and <see cref="HardwareErrorRecoveryAction"/>.
		/// </summary>
		/// <param name="layer">The <see cref="HardwareExceptionSource"/> layer where the exception occurred.</param>
		/// <param name="recommendedAction">The recommended <see cref="HardwareErrorRecoveryAction"/>.</param>
		/// <param name="errorCode">The associated <see cref="DriverError"/> error code.</param>
		public HardwareExceptionArgs(HardwareExceptionSource layer, HardwareErrorRecoveryAction recommendedAction, int errorCode)
		{
            // All fields are set through this shared method, so a deserialization path that calls
            // it sets the same state as this constructor does.
            this.InitHardwareException(layer, recommendedAction, errorCode);
		}
		#endregion

		#region - Properties -
		/// <summary>
		/// Gets the associated <see cref="DriverError"/> error code, if any.
		/// </summary>
		public virtual int ErrorCode
		{
			// The properties are virtual, so a derived type can override them and return values
			// other than the stored fields.
			get
			{
                return this.errorCode;
			}
		}

        /// <summary>
        /// Gets the layer from which the hardware exception originated.
        /// </summary>
        public virtual HardwareExceptionSource Layer
        {
            get
            {
                return this.layer;
            }
        }

        /// <summary>
		/// Gets the <see cref="HardwareErrorRecoveryAction"/> the clien recommends following the occurrence of this hardware exception.
		/// </summary>
		public virtual HardwareErrorRecoveryAction RecommendedAction
		{
			get
			{
				return this.recommendedAction;
			}
		}
		#endregion
		
		#region - underlying members for the connector specific class _------

		/// <summary>
		/// Abstracts the matter of whether to initialize in object creation or the
		/// deserializer's <see cref="SimpleObjectInitializer.DoInitialization"/>
		/// </summary>
		/// <param name="layer">The <see cref="HardwareExceptionSource"/> layer where the exception occurred.</param>
		/// <param name="recommendedAction">The recommended <see cref="HardwareErrorRecoveryAction"/>.</param>
		/// <param name="errorCode">The associated <see cref="DriverError"/> error code.</param>
        protected void InitHardwareException(HardwareExceptionSource layer, HardwareErrorRecoveryAction recommendedAction, int errorCode)
		{
            // This assigns all three fields together and overwrites the defaults; calling it again
            // replaces the earlier values.
            this.layer = layer;
			this.recommendedAction = recommendedAction;
            this.errorCode = errorCode;
		}
	
		#endregion
	}
}
