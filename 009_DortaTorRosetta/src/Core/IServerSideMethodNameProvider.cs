/*
 * Maps a featureset interface type and method id to a server-side name.
 */
namespace DortaTor.Rosetta.Core
{
    using System;

    public interface IServerSideMethodNameProvider
    {
        string ServerSideMethodName(Type featuresetInterfaceType, uint methodId);
    }
}
