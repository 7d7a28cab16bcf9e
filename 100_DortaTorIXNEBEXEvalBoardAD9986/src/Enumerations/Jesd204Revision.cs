/*
 * Names the two JESD204 revisions offered here, B and C.
 */
namespace DortaTor.IXNEBEX.EvalBoard.AD9986.Enumerations
{
    public enum Jesd204Revision
    {
        B,
        C
    };
}
