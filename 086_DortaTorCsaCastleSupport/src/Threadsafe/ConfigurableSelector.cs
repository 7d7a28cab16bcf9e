/*
 * Chooses which interceptors run on each proxied method: property accessors keep the full list,
 * while every other method has the thread-safe configuration interceptor removed, so that
 * interceptor only sees get_ and set_ calls.
 */
using System;
using System.Linq;
using System.Reflection;
using DortaTor.Csa.Config;
using Castle.DynamicProxy;

namespace DortaTor.Csa.CastleSupport.Threadsafe
{
    class ConfigurableSelector : IInterceptorSelector
    {
        public IInterceptor[] SelectInterceptors(System.Type type, MethodInfo method, IInterceptor[] interceptors)
        {
            // Both the special-name flag and the prefix are needed, so an ordinary method declared
            // as get_x still gets the filtered list.
            if (method.IsSpecialName && (method.Name.StartsWithOrdinal("get_", ignoreCase: true) ||
                method.Name.StartsWithOrdinal("set_", ignoreCase: true)))
            {
                return interceptors;
            }
            return interceptors.Where(i => !(i is SafeConfigurableInterceptor)).ToArray();
        }

        /// <summary>
        /// Treats a method with exactly one parameter as a setter, and one with any other parameter
        /// count that returns a value as a getter; one-parameter methods with a return value and
        /// void methods with no parameter are rejected. The accessor is then matched against the
        /// target type's public instance properties, and the result is whether that property
        /// carries ConfigValidateAttribute, including inherited ones.
        /// </summary>
        private static bool MarkedForValidation(IInvocation invocation, out bool isSetter)
        {
            var method = invocation.MethodInvocationTarget;
            var isPropSetterSignature = method.GetParameters().Length == 1;
            bool isPropGetterSignature = method.ReturnType != typeof(void);
            isSetter = false;
            if ((isPropSetterSignature && isPropGetterSignature) || 
                (!isPropSetterSignature && !isPropGetterSignature))
            {
                return false;
            }

            PropertyInfo prop;
            var props = invocation.TargetType.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy);

            if (isPropSetterSignature)
            {
                prop = props.FirstOrDefault(p => p.GetSetMethod() == method);
                isSetter = true;
            }
            else
            {
                prop = props.FirstOrDefault(p => p.GetGetMethod() == method);
            }

            return prop != null && 
                Attribute.GetCustomAttributes(prop, true).OfType<ConfigValidateAttribute>().Any();
        }
    }
}
