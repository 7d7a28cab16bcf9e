using System.Reflection;
using Castle.Core;
using Castle.Facilities.TypedFactory;
using Castle.MicroKernel;

namespace DortaTor.Csa.CastleSupport.Factories
{
    public class TypedFactoryNamedComponentSelector : DefaultTypedFactoryComponentSelector
    {
        /// <summary>
        /// A method named GetById with a string first argument resolves the component registered
        /// under that name. All other calls use the default naming.
        /// </summary>
        protected override string GetComponentName(MethodInfo method, object[] arguments)
        {
            // The GetById(string name) method will include a the name as the first argument
            if (method.Name == "GetById" && arguments[0] is string)
            {
                return (string) arguments[0];
            }
            return base.GetComponentName(method, arguments);
        }
    }
}
