namespace DortaTor.Rosetta.CodeProviders
{
    using System;
    using System.Text;
    using System.Diagnostics.Contracts;
    using DortaTor.EvalClient;
    using DortaTor.Rosetta.Core;

    /// <summary>
    /// Emits a C pointer declaration for a device context; each subclass supplies only the
    /// right-hand side.
    /// </summary>
    public abstract class CInitializationProviderBase : IDeviceContextInitializationProvider
    {
        abstract protected string Constructor(string contextVariableType);

        public void InitializeDevice(StringBuilder builder, object contextObject, string deviceVariableName)
        {
            var contextVariableType = ContextVariableType(contextObject);
            // Writes two newlines so that a blank line follows each declaration, e.g. "\tFoo * dev
            // = NULL;" followed by an empty line.
            builder.AppendFormat("\t{0} * {1} = {2};{3}",
                contextVariableType,
                deviceVariableName,
                Constructor(contextVariableType),
                Environment.NewLine + Environment.NewLine);
        }

        /// <summary>
        /// A device gives its own context type; a context with no device above it (the server
        /// interface a platform or board calls through) is typed as the C writers type a class.
        /// </summary>
        private static string ContextVariableType(object contextObject) => (contextObject as BaseDevice)?.ContextVariableType ?? "raldaren_" + contextObject.GetType().Name;

        /// <summary>
        /// A task function takes each device as a pointer to its context type.
        /// </summary>
        public string GetSignatureElementForDevice(Grafoi.GrafeasBase grafeas, object contextObject, string deviceVariableName)
        {
            return ContextVariableType(contextObject) + " * " + deviceVariableName;
        }
    }

    public class AssignNullInitializationProvider : CInitializationProviderBase
    {
        override protected string Constructor(string contextVariableType)
        {
            return "NULL";
        }
    }

    public class CallocInitializationProvider : CInitializationProviderBase
    {
        override protected string Constructor(string contextVariableType)
        {
            // Zero-fills one struct instance, e.g. "(Foo *) calloc(1, sizeof(Foo))" for the type
            // Foo.
            return string.Format("({0} *) calloc(1, sizeof({0}))", contextVariableType);
        }
    }
}
