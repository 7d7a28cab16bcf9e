/*
 * Abstract base for devices that run in a child execution context and take a context variable name
 * and a type name from their class name.
 */
namespace DortaTor.EvalClient
{
	using System;
	using System.Text.RegularExpressions;

	using DortaTor.Peitho;

	public abstract class BaseDevice : ChildExecutionContext
	{
		public BaseDevice(ExecutionContextBase executionContext) : base(executionContext)
		{
		}

		public abstract string Version();

		/// <summary>
		/// Every "Device" in the class name is removed before lowercasing, so a class named
		/// PowerDevice yields "power" and the type name "raldaren_power_Device_t".
		/// </summary>
		public virtual string ContextVariableName => Regex.Replace(this.GetType().Name, "Device", string.Empty).ToLower();
		public virtual string ContextVariableType => "raldaren_" + this.ContextVariableName + "_Device_t";
	}
}
