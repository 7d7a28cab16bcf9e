/*
 * Base for providers that emit code constructing a device directly from a context variable. The
 * snippet provider passed to the constructor picks the language, and subclasses supply the
 * signature element.
 */
using DortaTor.Rosetta.Core;
using DortaTor.Rosetta.Grafoi;
using System.Text;

namespace DortaTor.Rosetta.CodeProviders {
    public abstract class DirectInitializationProviderBase : IDeviceContextInitializationProvider {
        protected readonly SnippetProvider _snippetProvider;

        public abstract string GetSignatureElementForDevice(GrafeasBase grafeas, object contextObject, string deviceVariableName);

        protected DirectInitializationProviderBase(SnippetProvider snippetProvider) {
            this._snippetProvider = snippetProvider;
        }

        public virtual void InitializeDevice(StringBuilder builder, object contextObject, string deviceVariableName) {
            // For device0 of type T, C# gives "var device0 = new T(context);" and Python gives
            // "device0 = T(context)". The emitted code expects a variable named context to exist
            // where it runs.
            builder.AppendLine(
                _snippetProvider._declaration
                + deviceVariableName
                + " = "
                + _snippetProvider._new
                + contextObject.GetType().Name
                + "(context)"
                + _snippetProvider._suffix
             );
        }
    }
}
