/*
 * Redirects property accessors on a configurable target to its configuration store: for known
 * property names, setters call Configure and getters read GetConfigurationValue instead of running
 * the accessor, and unknown names fall through to the real method.
 */
using System.Linq;
using System.Reflection;
using DortaTor.Csa.Config;
using Castle.DynamicProxy;

namespace DortaTor.Csa.CastleSupport.Threadsafe
{
    public class SafeConfigurableInterceptor : IInterceptor
    {
        public void Intercept(IInvocation invocation)
        {
            var configurable = (IConfigurable)invocation.InvocationTarget;
            PropertyInfo prop;
            // Strips the four-character accessor prefix, so set_Timeout gives Timeout.
            var name = invocation.Method.Name.Substring(4);
            if (configurable.TryGetProperty(name, out prop))
            {
                if (invocation.Arguments.Any()) // setter
                {
                    configurable.Configure(name, invocation.Arguments.First());
                }
                else // getter
                {
                    invocation.ReturnValue = configurable.GetConfigurationValue(name);
                }
            }
            else
            {
                invocation.Proceed();
            }
        }
    }
}
