/*
 * Maps an evaluation board's display name to the device modes that board supports, handing out one
 * shared factory through GetInstance. A leading asterisk is stripped first, then the five listed
 * part names all get the same AD9986 mode set and any other name throws.
 */
using System;


namespace DortaTor.IXNEBEX.EvalBoard.AD9986
{
  public class EvalBoardDeviceModesFactory
  {
    private static EvalBoardDeviceModesFactory instance;

    public static EvalBoardDeviceModesFactory GetInstance()
    {
      if (instance == null)
      {
        instance = new EvalBoardDeviceModesFactory();
      }
      return instance;
    }

    private EvalBoardDeviceModesFactory()
    {
    }

    /// <summary>
    /// This return eval board modes from the Display Name of evalboard.
    /// </summary>
    /// <param name="evalBoardDisplayName"> DisplayName of evalboard</param>
    public EvalBoardDeviceModes CreateEvalBoardDeviceModes(string evalBoardDisplayName)
    {
      // Requiring a length above one leaves a lone "*" unchanged; "*AD9082" becomes "AD9082". A
      // null name fails here on Length.
      if ((evalBoardDisplayName.Length > 1) && (evalBoardDisplayName.StartsWith("*", StringComparison.OrdinalIgnoreCase)))
      {
        evalBoardDisplayName = evalBoardDisplayName.Substring(1);
      }
      // After stripping, the comparison is exact and case-sensitive, so "ad9081" throws.
      if (evalBoardDisplayName == "AD9081" || evalBoardDisplayName == "AD9082" || evalBoardDisplayName == "AD9986" || evalBoardDisplayName == "AD9988" || evalBoardDisplayName == "AD80435")
      {
        // Each call builds a new mode set rather than sharing one.
        return new EvalBoardDeviceModes_AD9986();
      }
      else
      {
        throw new ArgumentException("Unknown eval board: " + evalBoardDisplayName);
      }
    }
  }
}
