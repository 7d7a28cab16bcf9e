/*
 * Contract reporting whether a parameter is treated as an input and whether it is treated as an
 * output.
 */
using System.Reflection;

namespace DortaTor.Rosetta.Core
{

    public interface IParameterDirectionProvider
    {

        bool IsInParameter(ParameterInfo parameterInfo);
        bool IsOutParameter(ParameterInfo parameterInfo);

    }

}
