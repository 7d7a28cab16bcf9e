/*
 * Three enums; Pairing starts at AB = 1, so default(Pairing) is 0 and names no member.
 */
namespace Chip.AD9694
{
	public enum Pairing
	{
		AB = 1,
		CD,
		MA,
		FPGA
	}

	public enum SysRefMode
	{
		Disabled,
		Continuous,
		NShot
	}

	public enum SystemSetting
	{
		Master,
		AB,
		CD,
		Dual
	}
}
