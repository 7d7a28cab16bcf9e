/*
 * Elements a variable name can include; the values are powers of two, except ParameterName, which
 * is 0.
 */
namespace DortaTor.Rosetta.Grafoi
{
    public enum VariableNameElements
    {

        ParameterName = 0,
        Indexer = 1,
        TaskName = 2,
        MethodName = 4,
        EnumParameterValues = 8,
        DeclaringTypeSuffix = 16

    }

}
