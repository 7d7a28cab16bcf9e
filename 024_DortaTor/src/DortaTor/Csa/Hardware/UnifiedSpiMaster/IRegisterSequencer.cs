/*
 * Scopes register access in sequences opened by BeginSequence; read data comes back through
 * Result.
 */
using System;

namespace DortaTor.Csa.Hardware.UnifiedSpiMaster
{
    public interface IRegisterSequencer
    {
        bool CanSequence { get; }

        uint[] Result { get; }

        IDisposable BeginSequence();

        void EndSequence();
    }
}
