/*
 * Chooses a single-link setup, a dual-link setup, or both.
 */
namespace DortaTor.IXNEBEX.EvalBoard.AD9986.Enumerations
{
    public enum SingleDualLink
    {
        SINGLE,
        DUAL,
        BOTH
    };
}
