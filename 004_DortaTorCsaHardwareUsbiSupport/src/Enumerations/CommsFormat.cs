/*
 * Identifies a serial bus format: I2C (0) or SPI (1).
 */
namespace DortaTor.Csa.Hardware.UsbiSupport.Enumerations
{
	public enum CommsFormat : ushort 
	{
		I2C = 0,
		SPI
	}
}
