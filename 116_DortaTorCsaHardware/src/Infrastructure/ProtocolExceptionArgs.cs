namespace DortaTor.Csa.Hardware.Infrastructure 
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using DortaTor.Csa.Exceptions;
    
    /// <summary>
	/// Represents the state information argument passed in the <see cref="ExceptionManager.ExceptionOccured"/>
	/// event in the case of a protocol related error.
	/// </summary>
	[Serializable]
	[SuppressMessage("Microsoft.Design", "CA1032:ImplementStandardExceptionConstructors", Justification = "ExceptionArgs object wraps exceptions.")]
	public sealed class ProtocolExceptionArgs : ExceptionArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ProtocolExceptionArgs"/> class.
		/// </summary>
		public ProtocolExceptionArgs()
		{
		}
    }
}
