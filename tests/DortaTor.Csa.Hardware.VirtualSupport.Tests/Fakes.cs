/*
 * Provides what VirtualFinder needs in tests: a factory that creates types by registered name, a
 * repository backed by a plain list of BoardInfo, a board component built from such an entry, and
 * a finder subclass that exposes the controller lookup. Tests fill BoardList, refresh the finder,
 * then call Acquire to get the controller behind a listed hardware id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Hardware.Extensions;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Tests;

namespace DortaTor.Csa.Hardware.VirtualSupport.Tests
{
    /// <summary>
    /// Creates components by the names the program's container registers them under.
    /// </summary>
    internal sealed class NamedFactory : IGenericFactory
    {
        /// <summary>
        /// Names compare case-insensitively, and Add with a name already present replaces its type.
        /// </summary>
        private readonly Dictionary<string, Type> types = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        public NamedFactory Add(string name, Type type)
        {
            this.types[name] = type;
            return this;
        }

        public TService Create<TService>() => (TService)Activator.CreateInstance(typeof(TService));

        /// <summary>
        /// Each call makes a new instance through the parameterless constructor; an unregistered id
        /// throws KeyNotFoundException from the dictionary.
        /// </summary>
        public TService GetById<TService>(string id) => (TService)Activator.CreateInstance(this.types[id]);

        public void Release<TService>(TService instance)
        {
        }
    }

    /// <summary>
    /// A controller board as the repository hands it out.
    /// </summary>
    internal sealed class ControllerBoard : EvalComponentBase, IControllerComponent, IEvalComponentLoader
    {
        public ControllerBoard(IComponentInfo info)
            : base(info)
        {
            this.SetName(info.Name);
        }

        public event EventHandler SystemInfoChanged;

        public IController Controller => null;

        public IControllerAcquirer Acquirer => null;

        public IEvalSystemComparer SystemComparer => new SimpleEvalSystemComparer();

        public IEvalSystemInfo SystemInfo => new SimpleEvalSystemInfo();

        /// <summary>
        /// Clone and Load both return this same board, so nothing is copied or loaded.
        /// </summary>
        public IEvalComponentLoader Clone() => this;

        public IEvalComponent Load() => this;

        public void RefreshSystemInfo() => this.SystemInfoChanged?.Invoke(this, EventArgs.Empty);

        protected override void InitializeParameters()
        {
        }

        protected override void GenerateWizards()
        {
        }
    }

    /// <summary>
    /// The installed boards, as the board manifests list them.
    /// </summary>
    internal sealed class BoardList : IEvalComponentRepository
    {
        public List<BoardInfo> Boards { get; } = new List<BoardInfo>();

        public IEnumerable<IComponentInfo> ComponentInfoCollection => this.Boards;

        /// <summary>
        /// Each call builds a new board object; an id not in the list makes First throw
        /// InvalidOperationException.
        /// </summary>
        public IEvalComponentLoader GetComponent(string componentId) => new ControllerBoard(this.Boards.First(b => b.ComponentId == componentId));
    }

    /// <summary>
    /// The finder, with the lookup of the real controller behind a listed one (what an acquirer gets).
    /// </summary>
    internal sealed class AcquiringFinder : VirtualFinder
    {
        public AcquiringFinder(IEvalComponentRepository repo, ITransactionBroker handlerBroker, VirtualizerExtensionPoint virtualizers)
            : base(repo, handlerBroker, virtualizers)
        {
        }

        /// <summary>
        /// Returns null instead of throwing when the id has no controller.
        /// </summary>
        public IController Acquire(string hardwareId) =>
            this.TryLookupController(hardwareId, out IController controller) ? controller : null;
    }
}
