/*
 * Discriminator that never classifies any method or parameter as a getter.
 */
using DortaTor.Rosetta.Core;
using System.Reflection;

namespace DortaTor.Rosetta.GetterHandlers
{
    public sealed class TrivialGetterDiscriminator : IGetterDiscriminator
    {
        public bool IsGetter(MethodInfo method, ParameterInfo parameter) => false;
    }
}
