/*
 * Enumerates the two scaling modes, fixing their underlying values at zero and one.
 */
namespace DortaTor.Vector.Generator.Tones
{
    public enum ScalingModes
    {
        Fractional = 0,
        Resolution = 1
    }
}
