/*
 * Gives the name of a featureset interface's method enumeration.
 */
namespace DortaTor.Rosetta.Core
{
    using System;

    public interface IMethodEnumerationProvider
    {
        string MethodEnumerationName(Type featuresetInterfaceType);
    }
}
