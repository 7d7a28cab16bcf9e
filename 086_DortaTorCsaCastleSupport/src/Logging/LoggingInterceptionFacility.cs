/*
 * Attaches a method-logging interceptor to container components and logs the calls that pass
 * through it. The facility reads IMethodLoggingSettings once when it starts. If logging is
 * enabled, it inspects each component registered afterwards and adds LoggingInterceptor when the
 * type or one of its instance methods carries an enabled MethodLoggingAttribute. For each call,
 * the interceptor checks the settings, the thread, the debug level and the attributes again. It
 * then logs an entry line, the elapsed time and, in verbose mode, the arguments and return value.
 * Calls that fail any of these checks simply proceed.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using DortaTor.Csa.Logging;
using Castle.Core;
using Castle.Core.Internal;
using Castle.DynamicProxy;
using Castle.MicroKernel;
using Castle.MicroKernel.Facilities;
using Castle.Core.Logging;
using System.Collections.Generic;
using System.Text;
using System.Collections;

namespace DortaTor.Csa.CastleSupport.Logging
{
    class LoggingInterceptionFacility : AbstractFacility
    {
        protected override void Init()
        {
            // The settings are resolved once here, so turning IsEnabled on later does not attach
            // interceptors. Only registrations raised after this subscription reach the handler.
            if (Kernel.Resolve<IMethodLoggingSettings>().IsEnabled)
            {
                Kernel.ComponentRegistered += new ComponentDataDelegate((key, handler) =>
                    {
                        Type type = handler.ComponentModel.Implementation;

                        // Interfaces and non-abstract, non-sealed classes are inspected; abstract
                        // and sealed implementation types never get the interceptor here.
                        if (type.IsInterface || (type.IsClass && !type.IsAbstract && !type.IsSealed))
                        {
                            // Handle classes decorated with MethodLogging attribute
                            MethodLoggingAttribute classLogging = type.GetCustomAttributes(typeof(MethodLoggingAttribute), true).FirstOrDefault() as MethodLoggingAttribute;
                            // A class attribute with EnableLogging false does not stop the
                            // per-method scan below, so one enabled method still attaches the
                            // interceptor.
                            if (classLogging != null && classLogging.EnableLogging)
                            {
                                handler.ComponentModel.Interceptors.Add(new InterceptorReference(typeof(LoggingInterceptor)));
                                // Returning here keeps the interceptor from being added a second
                                // time by the method scan.
                                return;
                            }

                            // Handle methods decorated with MethodLogging attribute
                            foreach(var method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                            {
                                MethodLoggingAttribute methodLogging = method.GetCustomAttributes(typeof(MethodLoggingAttribute), true).FirstOrDefault() as MethodLoggingAttribute;
                                if (methodLogging != null && methodLogging.EnableLogging)
                                {
                                    handler.ComponentModel.Interceptors.Add(new InterceptorReference(typeof(LoggingInterceptor)));
                                    return;
                                }
                            }
                        }
                    });
            }
        }
    }

    /// <summary>
    /// Method call logger interceptor. To make this optional, it's not a global interceptor.
    /// Instead, it should be selected based on a per-component basis.
    /// </summary>
    public class LoggingInterceptor : IInterceptor
    {
        /// <summary>
        /// Holds the managed thread id of whichever thread constructed this interceptor;
        /// IsLoggingThread compares against it, so calls on any other thread proceed unlogged.
        /// </summary>
        private int threadId;

        /// <summary>
        /// Constructor.
        /// </summary>
        public LoggingInterceptor()
        {
            threadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
        }

        /// <summary>
        /// Logger instance.
        /// </summary>
        public ILogger Logger { get; set; } = NullLogger.Instance;

        /// <summary>
        /// Method logging settings.
        /// </summary>
        public IMethodLoggingSettings MethodLogging { get; set; }

        /// <summary>
        /// Determines whether or not the current thread is the logging thread or not.
        /// </summary>
        bool IsLoggingThread
        {
            get { return System.Threading.Thread.CurrentThread.ManagedThreadId == threadId; }
        }

        /// <summary>
        /// Intercept all method calls to the target component, recording details about it. Timing information uses a hi-res timer. 
        /// </summary>
        /// <param name="invocation"></param>
        public void Intercept(IInvocation invocation)
        {
            // The null check must come before IsActive is read. MarkedForLogging is placed last so
            // its reflection only runs when every cheaper check passes.
            if (MethodLogging == null || 
                !IsLoggingThread || 
                !MethodLogging.IsActive || 
                !Logger.IsDebugEnabled || 
                !MarkedForLogging(invocation))
            {
                invocation.Proceed();
                return;
            }

            try
            {
                string targetType = invocation.TargetType.Name;

                // When the target type has a public parameterless GetScriptableProperties, its
                // result is called dynamically and tagged onto the name. For example, "Pump" with
                // "A1" becomes "Pump[A1]", while a null or empty result adds nothing.
                if (invocation.TargetType.GetMethod("GetScriptableProperties", new Type[0]) != null)
                {
                    dynamic target = invocation.InvocationTarget;
                    var properties = target.GetScriptableProperties();
                    
                    var propertyIdTag = string.IsNullOrEmpty(properties) ? string.Empty : string.Format("[{0}]", properties);

                    targetType += propertyIdTag;
                }

                var methodName = string.Format("{0}.{1}", targetType, invocation.Method.Name);

                string entry = "Calling " + methodName;
                if(MethodLogging.IsVerbose)
                {
                    entry += DumpArguments(invocation);
                }
                Logger.Debug(entry);
                
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();

                invocation.Proceed();

                stopwatch.Stop();
                TimeSpan ticks = stopwatch.Elapsed;

                // Fields are hours, minutes, seconds and milliseconds, with milliseconds padded to
                // six digits. For example, 1.5 seconds prints as "00:00:01.000500".
                Logger.Debug(string.Format("Call to {0} took {1:00}:{2:00}:{3:00}.{4:000000}",
                             methodName,
                             ticks.Hours,
                             ticks.Minutes,
                             ticks.Seconds,
                             ticks.Milliseconds));

                // Void methods and null results produce no return line.
                if(invocation.ReturnValue != null && MethodLogging.IsVerbose)
                {
                    Logger.Debug(methodName + " returned " + DumpArgument(invocation.ReturnValue));
                }
            }
            catch(Exception ex)
            {
                // Exceptions from the target or from the logging itself are logged at error level.
                // The bare throw then rethrows them with their original stack trace.
                if(Logger.IsErrorEnabled)
                {
                    Logger.Error(ex.Message, ex);
                }
                throw;
            }
        }

        /// <summary>
        /// A method attribute decides on its own, even when it disables logging. For example, an
        /// enabled class with a method marked EnableLogging false is not logged for that method.
        /// The class attribute is consulted only when the implementing method has none.
        /// </summary>
        bool MarkedForLogging(IInvocation invocation)
        {
            // First, check to see if the method is decorated with a MethodLogging attribute of some sort
            MethodLoggingAttribute methodAttribute = invocation.MethodInvocationTarget.GetCustomAttributes(typeof(MethodLoggingAttribute), true).FirstOrDefault() as MethodLoggingAttribute;
            if (methodAttribute != null)
            {
                return methodAttribute.EnableLogging;
            }

            // No method attribute found, so see if the component type has one
            MethodLoggingAttribute classAttribute = invocation.TargetType.GetCustomAttributes(typeof(MethodLoggingAttribute), true).FirstOrDefault() as MethodLoggingAttribute;
            return classAttribute != null && classAttribute.EnableLogging;
        }

        /// <summary>
        /// Produces text such as "(id = 5, name = \"x\")". If fewer arguments than parameters are
        /// present, the extra names appear without values.
        /// </summary>
        string DumpArguments(IInvocation invocation)
        {
            var arguments = new StringBuilder("(");

            ParameterInfo[] parameters = invocation.Method.GetParameters();
            for(int i = 0; i < parameters.Length; i++)
            {
                arguments.Append(i > 0 ? ", " : string.Empty);
                arguments.Append(parameters[i].Name);
                if (i < invocation.Arguments.Length)
                {
                    arguments.AppendFormat(" = {0}", DumpArgument(invocation.Arguments[i]));
                }
            }

            return arguments + ")";
        }

        /// <summary>
        /// The string test must precede the IEnumerable test; otherwise a string would be dumped
        /// character by character. Collections recurse element by element, so int[] {1, 2} gives "{
        /// 1, 2 }" and an empty one gives "{  }".
        /// </summary>
        string DumpArgument(object argument)
        {
            if(argument == null)
            {
                return "null";
            }

            var type = argument.GetType();

            // It's either a complex type (requiring a nested serializer)
            // or prinitive scalar type, so string.Format can handle it.
            if(type == typeof(string))
            {
                return string.Format("\"{0}\"", argument);
            }
            if(type.IsPrimitive)
            {
                return argument.ToString();
            }

            IEnumerable enumerable = argument as IEnumerable;
            if(enumerable != null)
            {
                var builder = new StringBuilder();
                foreach(var el in enumerable)
                {
                    builder.AppendFormat("{0}{1}", builder.Length == 0 ? string.Empty : ", ", DumpArgument(el));
                }
                return "{ " + builder + " }";
            }

            // Any other type falls back to its own ToString.
            return argument.ToString();
        }
    }
}
