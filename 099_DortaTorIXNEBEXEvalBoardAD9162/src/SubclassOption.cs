/*
 * Defines two subclass choices, with explicit numeric values 0 and 1.
 */
namespace DortaTor.IXNEBEX.EvalBoard.AD9162
{
    public enum SubclassOption
    {
        Subclass0 = 0,
        Subclass1 = 1
    }
}
