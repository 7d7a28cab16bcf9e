/*
 * Reflection lookups used by the generators. An interface method is found by name, trying an exact
 * match first and then ignoring case, in both a throwing form and a Try form. An enum type is
 * found by its full name across the loaded assemblies.
 */
namespace DortaTor.Rosetta.Core
{
    using System;
    using System.Linq;
    using System.Reflection;

    public class ReflectionMethods
    {
        /// <summary>
        /// Type.GetMethod(string) throws AmbiguousMatchException if the name is overloaded. When
        /// there is no exact match, every public method is compared using current-culture
        /// case-insensitive rules, and the last match found is kept.
        /// </summary>
        private static MethodInfo getClientSideMethodInfoHelper(Type interfaceType, string clientSideMethodName)
        {
            MethodInfo output = interfaceType.GetMethod(clientSideMethodName);

            if (null == output)
            {
                interfaceType.GetMethods().ToList().ForEach(method =>
                {
                    if (string.Equals(method.Name, clientSideMethodName, StringComparison.CurrentCultureIgnoreCase))
                    {
                        output = method;
                    }                    
                });                
            }

            return output;
        }

        public static MethodInfo GetClientSideMethodInfo(Type interfaceType, string clientSideMethodName)
        {
            MethodInfo methodInfo = getClientSideMethodInfoHelper(interfaceType, clientSideMethodName);
            
            if (null == methodInfo)
            {
                throw new Exception(string.Format("Failed to identify client method from interface type {0} and method name {1}.",
                    interfaceType?.Name, clientSideMethodName));
            }

            return methodInfo;
        }

        public static bool TryGetClientSideMethodInfo(Type interfaceType, string clientSideMethodName, out MethodInfo methodInfo)
        {
            methodInfo = getClientSideMethodInfoHelper(interfaceType, clientSideMethodName);

            if (null == methodInfo)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each loaded assembly is asked for the namespace-qualified name in turn. The first match
        /// that is an enum wins, and null is returned if none is found.
        /// </summary>
        public static Type GetEnumType(string enumName)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                var type = assembly.GetType(enumName);
                if (type != null && type.IsEnum)
                {
                    return type;
                }
            }

            return null;
        }
    }
}
