/*
 * Contract for writing device initialization code under a given variable name, and for producing a
 * signature element string for that device.
 */
using System.Text;
using DortaTor.Rosetta.Grafoi;

namespace DortaTor.Rosetta.Core
{
    public interface IDeviceContextInitializationProvider
    {

        void InitializeDevice(StringBuilder builder, object contextObject, string deviceVariableName);
        string GetSignatureElementForDevice(GrafeasBase grafeas, object contextObject, string deviceVariableName);

    }

}
