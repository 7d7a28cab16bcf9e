/*
 * Maps a featureset interface type and method id to a client-side name.
 */
namespace DortaTor.Rosetta.Core
{
    using System;

    public interface IClientSideMethodNameProvider
    {
        string ClientSideMethodName(Type featuresetInterfaceType, uint methodId);
    }
}
