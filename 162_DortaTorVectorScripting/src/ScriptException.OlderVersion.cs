using System;

namespace DortaTor.Vector.Scripting
{
	/// <summary>
	/// This exception class defines an Exception (and a message) based on an integer return value that should be returned from script handlers.
	/// The error codes returned from this exception map directly to the <see cref="ScriptExceptionCode"/> values.
	/// </summary>
	public class ScriptException : Exception
	{
		/// <summary>
		/// Gets a special message string (to pass to <b>ScriptException</b> constructor when this type of exception is to be thrown from a driver.
		/// </summary>
		public static string GetMessage( int nCode )
		{
			switch ( nCode )
			{
				case ScriptExceptionCode.None:
					return "No error occurred.";
				case ScriptExceptionCode.Format:
					return "Command syntax format is incorrect.";
				case ScriptExceptionCode.Object:
					return "Invalid object was specified by the script.";
				case ScriptExceptionCode.Method:
					return "Invalid method was specified by the script.";
				case ScriptExceptionCode.ParameterCount:
					return "Invalid number of parameters were passed in.";
				case ScriptExceptionCode.Argument:
					return "An argument not valid for the context of the method or object was passed in.";
				default:
					return "An unknown error occurred.";
			}
		}

		/// <summary>
		/// Gets the code of this exception as an <see cref="Int32"/> which is an <see cref="ScriptExceptionCode"/> value.
		/// </summary>
		public int Code
		{
			get;
		}

		/// <summary>
		/// Create an instance of <see cref="ScriptException"/> with an integer code value.
		/// </summary>
		/// <param name="code">An integer value direct mapping to <see cref="ScriptExceptionCode"/> values.</param>
		public ScriptException( int code )
			: base( GetMessage( code ) )
		{
			this.Code = code;
		}

		/// <summary>
		/// Create an instance of <see cref="ScriptException"/> with an integer code value.
		/// </summary>
		/// <param name="code">An integer value direct mapping to <see cref="ScriptExceptionCode"/> values.</param>
		/// <param name="message">A user message to associate with this exception.</param>
		public ScriptException( int code, string message )
			: base( message )
		{
			this.Code = code;
		}

		/// <summary>
		/// Create an instance of <see cref="ScriptException"/> with an integer code value.
		/// </summary>
		/// <param name="code">An integer value direct mapping to <see cref="ScriptExceptionCode"/> values.</param>
		/// <param name="inner">The user exception that led to this exception object.</param>
		public ScriptException( int code, Exception inner )
			: base( GetMessage( code ), inner )
		{
			this.Code = code;
		}

		/// <summary>
		/// Create an instance of <see cref="ScriptException"/> with an integer code value.
		/// </summary>
		/// <param name="code">An integer value direct mapping to <see cref="ScriptExceptionCode"/> values.</param>
		/// <param name="message">A user message to associate with this exception.</param>
		/// <param name="inner">The user exception that led to this exception object.</param>
		public ScriptException( int code, string message, Exception inner )
			: base( message, inner )
		{
			this.Code = code;
		}

		/// <summary>
		/// Create an instance of <see cref="ScriptException"/> based on an already inherited exception.
		/// </summary>
		/// <param name="inner">The user exception that led to this exception object.</param>
		/// <remarks>It is <b>recommended</b> that this method <b>not</b> be used, as it attempts to <i>guess</i> the type of exception that was thrown.</remarks>
		public ScriptException( Exception inner )
			: base( GetMessage( ScriptExceptionCode.Unknown ), inner )
		{
			if ( inner is ScriptException )
			{
				this.Code = ( inner as ScriptException ).Code;
			}
			else
			{
				this.Code = ScriptExceptionCode.Unknown;
			}
		}
	}
}
