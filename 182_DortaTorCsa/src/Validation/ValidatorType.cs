/*
 * Kinds of validator; Action and File are alias names that share the values of Function (4) and
 * FilePath (3).
 */
namespace DortaTor.Csa.Validation
{
    public enum ValidatorType
    {
        None,
        Range,
        Enumeration, 
        FilePath,
        Function,
        InputRange,
        Action = Function,
        File = FilePath,
    }
}
