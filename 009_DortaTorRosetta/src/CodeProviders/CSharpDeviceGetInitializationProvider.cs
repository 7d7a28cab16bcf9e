/*
 * Generates C# that fetches an existing device from the board by type instead of constructing one.
 */
using System;
using DortaTor.Rosetta.Core;
using DortaTor.Rosetta.Grafoi;
using System.Text;
using System.Linq;

namespace DortaTor.Rosetta.CodeProviders
{
    public class CSharpDeviceGetInitializationProvider : IDeviceContextInitializationProvider
    {
        public virtual string GetSignatureElementForDevice(GrafeasBase grafeas, object contextObject, string deviceVariableName) {
            // The signature element is only the grafeas type name, with null turned into empty;
            // the variable name is not used here.
            return grafeas.TypeName(contextObject.GetType()) ?? "";
        }

        public void InitializeDevice(StringBuilder builder, object contextObject, string deviceVariableName) {
            // The argument is the variable name's last character, printed as is. For example,
            // device2 gives board.DeviceGet<T>(2), while a name ending in a letter puts that bare
            // letter in the call.
            builder.AppendLine(String.Format("\t\tvar {0} = board.DeviceGet<{1}>({2});",
                deviceVariableName,
                contextObject.GetType().Name,
                deviceVariableName.Last()
             ));
        }

    }
}
