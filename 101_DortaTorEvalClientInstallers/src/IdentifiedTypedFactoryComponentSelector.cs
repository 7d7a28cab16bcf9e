using System.Reflection;
using Castle.Facilities.TypedFactory;

namespace DortaTor.EvalClient.Installers
{
    /// <summary>
    /// Provides a factory-component selector capable of resolving a component from both the component type and a component ID (aka name/key).
    /// </summary>
    public sealed class IdentifiedTypedFactoryComponentSelector : DefaultTypedFactoryComponentSelector
    {
        /// <summary>
        /// Resolves a component from both the component type and a component ID (aka name/key).
        /// </summary>
        /// <param name="method">The method information of the generated Client factory.</param>
        /// <param name="arguments">The arguments passed into the generated Client factory.</param>
        /// <returns>A string containing the ID of the resolved component.</returns>
        protected override string GetComponentName(MethodInfo method, object[] arguments)
        {
            // Only a method named GetById whose first argument is a string is resolved by
            // identifier; every other factory method keeps the default name selection, such as
            // resolving by type.
            if (method.Name == "GetById" && arguments.Length > 0 && arguments[0] is string)
            {
                return (string)arguments[0];
            }
            
            return base.GetComponentName(method, arguments);
        }
    }
}
