/*
 * Maps eval board display names to the device-mode classes that describe them, and builds a new
 * mode object on request. One shared instance is created on the first GetInstance call. Every
 * method reads the same static name table.
 */
using DortaTor.Csa;
using System;
using System.Collections.Generic;

namespace DortaTor.IXNEBEX.EvalBoard.AD9172
{
	public class EvalBoardDeviceModesFactory
	{
		private static EvalBoardDeviceModesFactory instance = null;

		/// <summary>
		/// Several names share one class: AD80382 and DRFv2 both get the AD9172 modes. Keys use the
		/// default case-sensitive comparer, so callers must pass the exact spelling, such as
		/// "DRFv2".
		/// </summary>
		private static Dictionary<string, Type> deviceModes = new Dictionary<string, Type>()
		{
			{ "AD9171", typeof(EvalBoardDeviceModesAD9171) },
			{ "AD9172", typeof(EvalBoardDeviceModesAD9172) },
            { "AD80382", typeof(EvalBoardDeviceModesAD9172) },
            { "DRFv2", typeof(EvalBoardDeviceModesAD9172) },
			{ "AD9173", typeof(EvalBoardDeviceModesAD9173) },
			{ "AD9174", typeof(EvalBoardDeviceModesAD9174) },
			{ "AD9175", typeof(EvalBoardDeviceModesAD9175) },
			{ "AD9176", typeof(EvalBoardDeviceModes_AD9176) },
		};
        
        private EvalBoardDeviceModesFactory()
		{ }

		// Singleton pattern as the internal state might be required by any client
		public static EvalBoardDeviceModesFactory GetInstance()
		{
			if (instance == null)
			{
				instance = new EvalBoardDeviceModesFactory();
			}

			return instance;
		}

		public EvalBoardDeviceModes CreateEvalBoardDeviceModes(string evalBoardDisplayName)
		{
			// Drops one leading "*", so "*AD9172" (the unconnected board's name) resolves like
			// "AD9172". A lone "*" is kept because of the length check, and it then fails the
			// lookup.
			if ((evalBoardDisplayName.Length > 1) && evalBoardDisplayName.StartsWithOrdinal("*", true))
			{
				evalBoardDisplayName = evalBoardDisplayName.Substring(1);
			}

			Type t;
			if (deviceModes.TryGetValue(evalBoardDisplayName, out t))
			{
				// Each call returns a fresh object; nothing is cached.
				return (EvalBoardDeviceModes)Activator.CreateInstance(t);
			}

			// Any name not in the table throws, including null-free but misspelled or wrongly
			// cased names.
			throw new ArgumentException("Unknown eval board: " + evalBoardDisplayName);
		}
	}
}
