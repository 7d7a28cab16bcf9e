/*
 * Replaces calls to setters marked with ConfigValidateAttribute by a Configure call on the target;
 * other calls proceed unchanged. If the target is not IConfigurable, a marked setter does nothing.
 */
using System.Linq;
using DortaTor.Csa.Config;
using Castle.DynamicProxy;

namespace DortaTor.Csa.CastleSupport.Validation
{
    public class ValidationInterceptor : IInterceptor
    {
        public void Intercept(IInvocation invocation)
        {
            if (this.MarkedForValidation(invocation))
            {
                var configurable = invocation.InvocationTarget as IConfigurable;

                if (configurable != null)
                {
                    // Replace drops every "set_", so set_Timeout(30) becomes Configure("Timeout",
                    // 30).
                    configurable.Configure(invocation.Method.Name.Replace("set_", string.Empty),
                        invocation.Arguments.FirstOrDefault());
                }
            }
            else
            {
                invocation.Proceed();
            }
        }

        private bool MarkedForValidation(IInvocation invocation)
        {
            return invocation.MethodInvocationTarget.GetCustomAttributes(typeof(ConfigValidateAttribute), true).Any();
        }
    }
}
