/*
 * Wraps any exception in the framework's hardware exception type. The original becomes the inner
 * exception, and the attached arguments classify the error as remote with no automatic recovery.
 */
using System;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware.Exceptions;

namespace DortaTor.Csa.Hardware.HsdacSupport
{
	internal static class HsdacExceptionExtensions
	{
		public static Exception<HardwareExceptionArgs> Wrap(this Exception ex, string outerMessage)
		{
			return new Csa.Exceptions.Exception<HardwareExceptionArgs>(new HsdacHardwareExceptionArgs(ex), outerMessage, ex);
		}
	}

	[Serializable]
	public class HsdacHardwareExceptionArgs : HardwareExceptionArgs
	{
		#region Constructors

		public HsdacHardwareExceptionArgs(Exception ex)
		{
			InitHardwareException(
				  Hardware.Enumerations.HardwareExceptionSource.RemoteException,
				  Hardware.Enumerations.HardwareErrorRecoveryAction.NoAutomaticRecovery, -1);
		}

		#endregion Constructors
	}
}
