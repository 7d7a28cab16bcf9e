/*
 * Describes a disposable object node that carries component info, raises collection changes and
 * exposes its connectors.
 */
using DortaTor.Csa.Objects;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace DortaTor.Csa.Evaluation
{
    public interface IEvalComponent : IObjectNode,
        INotifyCollectionChanged, IComponentInfoProvider, IDisposable
    {
        IEnumerable<IEvalConnector> Connectors { get; }
    }
}
