using DortaTor.Rosetta.CodeBuilderTypes;
using DortaTor.Rosetta.Core;

namespace DortaTor.Rosetta
{
    /// <summary>
    /// Something that takes helper-function snippets for the code it generates.
    /// </summary>
    public interface IAssociateHelperFunctionToCodeBuilder
    {

        void AddCodeSnippet(HelperFunctionCodeSnippet codeSnippet);

    }

}
