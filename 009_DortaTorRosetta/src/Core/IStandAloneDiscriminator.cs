/*
 * Contract deciding, for a grafeas, a type and an object, whether the object is stand-alone.
 */
using System;
using DortaTor.Rosetta.Grafoi;

namespace DortaTor.Rosetta.Core
{

    public interface IStandAloneDiscriminator
    {

        bool IsStandAlone(GrafeasBase grafeas, Type type, object obj);

    }

}
