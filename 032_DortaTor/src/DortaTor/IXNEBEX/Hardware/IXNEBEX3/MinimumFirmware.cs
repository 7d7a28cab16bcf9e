/*
 * Exposes one shared, writable date that serves as the minimum firmware version.
 */
namespace DortaTor.IXNEBEX.Hardware.IXNEBEX3
{
  public static class MinimumFirmware
  {
    public static global::System.DateTime MinimumFirmwareVersion = new global::System.DateTime(2013, 11, 6, 0, 0, 0);
  }
}
