using DortaTor.Rosetta.CodeBuilderTypes;

namespace DortaTor.Rosetta
{
    /// <summary>
    /// Interface for components which might indicate that their use means
    /// that a helper function must also be included in the product code.
    /// </summary>
    public interface IAssociateHelperFunctionToCodeBuilder
    {
        /// <summary>
        /// If the component might indicate that their use means
        /// that a helper function must also be included in a code builder, add
        /// those here.
        /// 
        /// This won't actually trigger the selection of the helper function
        /// iself, but will trigger its code to be included in the final
        /// source code when outputted.
        /// </summary>
        void AddCodeSnippet(HelperFunctionCodeSnippet codeSnippet);
    }
}
