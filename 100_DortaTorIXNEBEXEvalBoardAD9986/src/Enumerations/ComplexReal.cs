/*
 * Chooses real samples, complex samples, or both.
 */
namespace DortaTor.IXNEBEX.EvalBoard.AD9986.Enumerations
{
    public enum ComplexReal
    {
        REAL,
        COMPLEX,
        BOTH
    };
}
