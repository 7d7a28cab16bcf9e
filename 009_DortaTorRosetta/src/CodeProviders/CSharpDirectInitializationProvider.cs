/*
 * Direct-initialization provider built on C# snippets. Its signature element is the grafeas type
 * name, a space and the variable name, for example "T device0".
 */
using DortaTor.Rosetta.Core;
using DortaTor.Rosetta.Grafoi;

namespace DortaTor.Rosetta.CodeProviders
{
    public class CSharpDirectInitializationProvider : DirectInitializationProviderBase
    {
        public CSharpDirectInitializationProvider() : base(new CSharpSnippetProvider()) { }

        public override string GetSignatureElementForDevice(GrafeasBase grafeas, object contextObject, string deviceVariableName) {
            return grafeas.TypeName(contextObject.GetType())
                + " "
                + deviceVariableName;
        }
    }
}
