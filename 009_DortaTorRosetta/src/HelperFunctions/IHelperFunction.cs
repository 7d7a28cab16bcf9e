/*
 * Contract for a helper function that reports its name and its code snippet.
 */
using DortaTor.Rosetta.Core;
using DortaTor.Rosetta.CodeBuilderTypes;

namespace DortaTor.Rosetta.HelperFunctions
{
    public interface IHelperFunction
    {

        string FunctionName();

        HelperFunctionCodeSnippet Function();

    }

}
