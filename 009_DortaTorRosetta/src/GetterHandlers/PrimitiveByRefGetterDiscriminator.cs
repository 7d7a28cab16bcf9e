/*
 * Treats a parameter as a getter output when it is passed by reference and its referenced type is
 * not a class, such as out int.
 */
using DortaTor.Rosetta.Core;
using System.Reflection;

namespace DortaTor.Rosetta.GetterHandlers
{
    public class PrimitiveByRefGetterDiscriminator : IGetterDiscriminator
    {
        public bool IsGetter(MethodInfo method, ParameterInfo parameter)
        {
            return parameter.ParameterType.IsByRef && parameter.ParameterType.HasElementType && !parameter.ParameterType.GetElementType().IsClass;
        }
    }
}
