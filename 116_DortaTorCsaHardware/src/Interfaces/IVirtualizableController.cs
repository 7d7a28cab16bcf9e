/*
 * Combines controller, evaluation system info and resource locking, with two ways to set a virtual
 * interface: a factory and type, or a concrete instance.
 */
using System;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Factories;

namespace DortaTor.Csa.Hardware.Interfaces
{
    public interface IVirtualizableController : IController, IEvalSystemInfoProvider, IResourceLocker
    {
        void SetVirtualInterface(IGenericFactory factory, Type type);

        void SetVirtualInterface<T>(T concrete) where T : class;
    }
}
