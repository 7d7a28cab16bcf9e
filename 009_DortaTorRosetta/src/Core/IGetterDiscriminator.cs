/*
 * Contract deciding whether a method's parameter is treated as a getter.
 */
using System.Reflection;

namespace DortaTor.Rosetta.Core
{

    public interface IGetterDiscriminator
    {

        bool IsGetter(MethodInfo method, ParameterInfo parameter);

    }

}
