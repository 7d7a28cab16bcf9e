/*
 * Controls bindings: disable, enable and refresh them, or suspend them through a returned
 * IDisposable handle.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Interfaces
{
    public interface IBindingsManager
    {
        void DisableBindings();

        void EnableBindings();

        void RefreshBindings();

        IDisposable SuspendBindings();
    }
}
