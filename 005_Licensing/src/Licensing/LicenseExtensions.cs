/*
 * Converts between StateFlags values and unsigned or integer values, picking the rule by which
 * single OptionFlags value is given, after a license check. The two extension methods share no
 * state.
 */
using Licensing2;
using System.ComponentModel;

namespace Licensing
{
	[LicenseProvider(typeof(TrialLicenseProvider))]
	internal static class LicenseExtensions
	{
		static LicenseExtensions()
		{
			// LicenseManager.Validate throws LicenseException when no valid license is granted, so
			// the type initializer fails and no extension method can be called.
			LicenseManager.Validate(typeof(LicenseExtensions));
		}

		internal static uint ToUnsignedFlags(this StateFlags mode, OptionFlags channelMask)
		{
			// Listed masks pass the raw enum value through; any other mask collapses it to 0 for
			// None and 1 otherwise.
			switch (channelMask)
			{
				case OptionFlags.Bit10:
				case OptionFlags.Bit12:
				case OptionFlags.Bit13:
				case OptionFlags.Bit15:
				case OptionFlags.Bit16:
				case OptionFlags.Bit17:
				case OptionFlags.Bit18:
				case OptionFlags.Bit19:
				case OptionFlags.Bit21:
					return (uint)mode;

				default:
					if (mode == StateFlags.None)
					{
						return 0u;
					}
					return 1u;
			}
		}

		internal static StateFlags ToStateFlags(this StateFlags mode, OptionFlags channelMask, int val)
		{
			// Mostly zero maps to None and nonzero to a fixed flag, but Bit10 and the Bit13 group
			// map zero to a flag, and Bit12 ignores val.
			switch (channelMask)
			{
				case OptionFlags.Bit3:
				case OptionFlags.Bit14:
					if (val == 0)
					{
						return StateFlags.None;
					}
					return StateFlags.Bit12;

				case OptionFlags.Bit4:
					if (val == 0)
					{
						return StateFlags.None;
					}
					return StateFlags.Bit4;

				case OptionFlags.Bit8:
				case OptionFlags.Bit9:
					if (val == 0)
					{
						return StateFlags.None;
					}
					return StateFlags.Bit2;

				case OptionFlags.Bit10:
					if (val == 0)
					{
						return StateFlags.Bit2;
					}
					return StateFlags.Bit3;

				case OptionFlags.Bit12:
					return StateFlags.Bit2;

				case OptionFlags.Bit13:
				case OptionFlags.Bit15:
				case OptionFlags.Bit16:
				case OptionFlags.Bit17:
				case OptionFlags.Bit18:
				case OptionFlags.Bit21:
					if (val == 0)
					{
						return StateFlags.Bit5;
					}
					return StateFlags.Bit12;

				case OptionFlags.Bit19:
					if (val == 0)
					{
						return StateFlags.None;
					}
					return StateFlags.Bit6;
			}
			// Unlisted masks cast val directly, so 5 becomes (StateFlags)5.
			return (StateFlags)val;
		}
	}
}
