/*
 * Adds the validation interceptor to each registered component whose implementation implements
 * IConfigurable and has a public setter marked with ConfigValidateAttribute. The check runs from
 * the kernel's ComponentRegistered event, so it covers only components registered after Init
 * subscribes.
 */
using System.Linq;
using System.Reflection;
using DortaTor.Csa.Config;
using Castle.Core;
using Castle.MicroKernel;
using Castle.MicroKernel.Facilities;

namespace DortaTor.Csa.CastleSupport.Validation
{
    internal class ValidationInterceptionFacility : AbstractFacility
    {
        protected override void Init()
        {
            this.Kernel.ComponentRegistered += (key, handler) =>
            {
                var componentType = handler.ComponentModel.Implementation;

                // Only interfaces and non-abstract, non-sealed classes are considered; abstract
                // and sealed implementations are skipped.
                if (componentType.IsInterface || (componentType.IsClass && !componentType.IsAbstract && !componentType.IsSealed))
                {
                    if (this.MarkedForValidation(componentType))
                    {
                        handler.ComponentModel.Interceptors
                            .Add(new InterceptorReference(typeof(ValidationInterceptor)));
                    }
                }
            };
        }

        /// <summary>
        /// GetSetMethod() returns only public setters, so properties with a non-public setter are
        /// ignored; attributes are also searched on inherited members.
        /// </summary>
        private bool MarkedForValidation(System.Type toCheck)
        {
            if (!typeof(IConfigurable).IsAssignableFrom(toCheck))
            {
                return false;
            }

            // If any method of the write property is marked, return true
            return toCheck.GetProperties()
                .Where(p => p.CanWrite)
                .Select(p => p.GetSetMethod())
                .Where(m => m != null)
                .Any(m => m.GetCustomAttributes(typeof(ConfigValidateAttribute), true).Any());
        }
    }
}
