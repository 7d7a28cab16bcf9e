namespace DortaTor.Rosetta.CodeProviders
{
    using System.Linq;
    using System.Text;
    using System.Diagnostics.Contracts;
    using DortaTor.EvalClient;
    using DortaTor.Rosetta.Core;

    class PythonDeviceGetInitializationProvider : IDeviceContextInitializationProvider
    {
        public void InitializeDevice(StringBuilder builder, object deviceContextObject, string deviceVariableName)
        {
            // A context with no device above it (the server interface a platform or board calls
            // through) is built on the script's context, as its type's constructor takes one.
            if (!(deviceContextObject is BaseDevice))
            {
                builder.AppendLine($"\t{deviceVariableName} = {deviceContextObject.GetType().Name}(context)");
                return;
            }
            // The index passed to DeviceGet is the last character of the variable name. For
            // "device3" this is 3, so the scheme only works for indices 0 to 9.
            builder.AppendLine(string.Format("\t{0} = board.DeviceGet[{1}]({2})",
                deviceVariableName,
                deviceContextObject.GetType().Name,
                deviceVariableName.Last()));
        }

        /// <summary>
        /// Script functions take their devices untyped, by name alone.
        /// </summary>
        public string GetSignatureElementForDevice(Grafoi.GrafeasBase grafeas, object contextObject, string deviceVariableName) => deviceVariableName;
    }

    class MatlabDeviceGetInitializationProvider : IDeviceContextInitializationProvider
    {
        public void InitializeDevice(StringBuilder builder, object deviceContextObject, string deviceVariableName)
        {
            if (!(deviceContextObject is BaseDevice))
            {
                builder.AppendLine($"\t{deviceVariableName} = {deviceContextObject.GetType()}(context);");
                return;
            }
            // The braces are doubled so that literal braces survive string.Format. Unlike the
            // Python form, this uses the full type name, namespace included.
            builder.AppendLine(string.Format("\t{0} = NET.invokeGenericMethod(board, 'DeviceGet', {{ '{1}' }}, {2});",
                deviceVariableName,
                deviceContextObject.GetType(),
                deviceVariableName.Last()));
        }

        /// <summary>
        /// Script functions take their devices untyped, by name alone.
        /// </summary>
        public string GetSignatureElementForDevice(Grafoi.GrafeasBase grafeas, object contextObject, string deviceVariableName) => deviceVariableName;
    }
}
