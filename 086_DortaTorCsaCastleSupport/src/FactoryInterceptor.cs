/*
 * Wraps every call made through a factory proxy: missing-file and component-activation failures
 * are only traced, while any other exception is recorded as a plugin validation error and rethrown
 * wrapped.
 */
using System;
using System.IO;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Validation;
using Castle.DynamicProxy;
using Castle.MicroKernel.ComponentActivator;

namespace DortaTor.Csa.CastleSupport
{
    public class FactoryInterceptor : IInterceptor
    {
        public void Intercept(IInvocation invocation)
        {
            try
            {
                invocation.Proceed();
            }
            catch (FileNotFoundException ex)
            {
                // The exception is swallowed here, so no return value is set and the caller gets
                // no instance instead of an error.
                TraceLogger.WriteLine(ex.ToString());
            }
            catch (ComponentActivatorException ex)
            {
                TraceLogger.WriteLine(ex.ToString());
            }
            catch (Exception ex)
            {
                LoadPluginValidationProvider.AddMessage("FactoryInterceptor.Intercept::" + invocation.Method.Name, "Invocation of method failed.", ex, null, ValidationMessageType.Error, ValidationMessageCode.FactoryInstance);
                // The original exception is kept as the inner exception.
                throw new Exception<FactoryExceptionArgs>(new FactoryExceptionArgs(), ex.Message, ex);
            }
        }
    }
}
