namespace DortaTor.Csa.Numerics
{
  public static class IntegerExtensions
  {
    /// <summary>
    ///   Inverts the bits between the highPosition and lowPosition whether they are set (1) or clear (0)
    /// </summary>
    /// <param name="original"></param>
    /// <param name="highPosition">0-based high bit position to invert</param>
    /// <param name="lowPosition">0-based low bit position to invert</param>
    /// <returns></returns>
    public static ulong InvertBits(this ulong original, int highPosition, int lowPosition)
    {
      // The mask holds (high − low + 1) ones, shifted up to low. For example, high 5 and low 2
      // give 0b111100. The ones are taken from the top of an all-ones value, so a span of 64 bits
      // yields a full mask.
      return original ^ (ulong.MaxValue >> (63 - (highPosition - lowPosition))) << lowPosition;
    }

    public static bool IsBitSet(this ulong original, int position)
    {
      // Position is taken modulo 64 by the shift, so out-of-range positions test a wrapped bit
      // rather than throwing.
      return ((original >> position) & 1UL) != 0;
    }

    /// <summary>
    ///   Inverts the bits between the highPosition and lowPosition whether they are set (1) or clear (0)
    /// </summary>
    /// <param name="original"></param>
    /// <param name="highPosition">0-based high bit position to invert</param>
    /// <param name="lowPosition">0-based low bit position to invert</param>
    /// <returns></returns>
    public static ulong InvertBits(this uint original, int highPosition, int lowPosition)
    {
      // The mask is taken from the top of an all-ones uint, and the result is widened to ulong. A
      // span of 32 bits gives a full mask.
      return (original ^ (uint.MaxValue >> (31 - (highPosition - lowPosition))) << lowPosition);
    }

    public static bool IsBitSet(this uint original, int position)
    {
      return ((original >> position) & 1U) != 0;
    }
  }
}
