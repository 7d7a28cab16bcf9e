using System;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Objects;

namespace DortaTor.Csa.Hardware.Interfaces
{
    /// <summary>
    /// Represents a controller component (motherboard or daughterboard).
    /// </summary>
    /// <seealso cref="DortaTor.Csa.Evaluation.IEvalComponent" />
    /// <seealso cref="DortaTor.Csa.Objects.IObjectNode" />
    /// <seealso cref="System.Collections.Specialized.INotifyCollectionChanged" />
    /// <seealso cref="DortaTor.Csa.Evaluation.IComponentInfoProvider" />
    /// <seealso cref="System.IDisposable" />
    /// <seealso cref="DortaTor.Csa.Evaluation.IEvalSystemInfoProvider" />
    public interface IControllerComponent : IEvalComponent, IObjectNode, INotifyCollectionChanged, IComponentInfoProvider, IDisposable, IEvalSystemInfoProvider // Also represents 16bit and 32bit abstract controllers
    {
        /// <summary>
        /// Gets the controller.
        /// </summary>
        /// <value>The controller.</value>
        IController Controller { get; }

        /// <summary>
        /// Gets the acquirer.
        /// </summary>
        /// <value>The acquirer.</value>
        IControllerAcquirer Acquirer { get; }
    }

    /// <summary>
    /// Internal contract for the repository that builds controller components. The builder holds
    /// the ControllerManager it belongs to, which is settable so it can be assigned after
    /// construction.
    /// </summary>
    interface IControllerComponentBuilder : IEvalComponentRepository
    {
        ControllerManager Manager { get; set; }
    }
}
