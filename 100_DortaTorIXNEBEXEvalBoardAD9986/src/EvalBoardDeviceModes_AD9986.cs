/*
 * Fills the AD9986 mode set at construction with fifty-one AddMode calls in a fixed order:
 * fourteen B-suffixed modes, then thirty-seven C-suffixed ones.
 */
using DortaTor.IXNEBEX.Hardware;

namespace DortaTor.IXNEBEX.EvalBoard.AD9986
{
  public class EvalBoardDeviceModes_AD9986 : EvalBoardDeviceModes
  {
    public EvalBoardDeviceModes_AD9986()
    {
      // The B series has gaps: it runs from 4 to 18 but skips 7, 11 and 13, then jumps to 62 and
      // 63.
      AddMode(mode4B);
      AddMode(mode5B);
      AddMode(mode6B);
      AddMode(mode8B);
      AddMode(mode9B);
      AddMode(mode10B);
      AddMode(mode12B);
      AddMode(mode14B);
      AddMode(mode15B);
      AddMode(mode16B);
      AddMode(mode17B);
      AddMode(mode18B);
      AddMode(mode62B);
      AddMode(mode63B);
      // The C series has no gaps, running from 0C to 36C.
      AddMode(mode0C);
      AddMode(mode1C);
      AddMode(mode2C);
      AddMode(mode3C);
      AddMode(mode4C);
      AddMode(mode5C);
      AddMode(mode6C);
      AddMode(mode7C);
      AddMode(mode8C);
      AddMode(mode9C);
      AddMode(mode10C);
      AddMode(mode11C);
      AddMode(mode12C);
      AddMode(mode13C);
      AddMode(mode14C);
      AddMode(mode15C);
      AddMode(mode16C);
      AddMode(mode17C);
      AddMode(mode18C);
      AddMode(mode19C);
      AddMode(mode20C);
      AddMode(mode21C);
      AddMode(mode22C);
      AddMode(mode23C);
      AddMode(mode24C);
      AddMode(mode25C);
      AddMode(mode26C);
      AddMode(mode27C);
      AddMode(mode28C);
      AddMode(mode29C);
      AddMode(mode30C);
      AddMode(mode31C);
      AddMode(mode32C);
      AddMode(mode33C);
      AddMode(mode34C);
      AddMode(mode35C);
      AddMode(mode36C);
    }
  }
}
