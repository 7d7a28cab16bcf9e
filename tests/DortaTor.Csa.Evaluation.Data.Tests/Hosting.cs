using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Castle.MicroKernel.Resolvers.SpecializedResolvers;
using Castle.Windsor;
using DortaTor.Csa.App.Installers;
using DortaTor.Csa.CastleSupport;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Tests;

namespace DortaTor.Csa.Evaluation.Data.Tests
{
    /// <summary>
    /// The program's container with the data file formats and data-store transactions that the evaluation installer
    /// registers; transactions come through a transaction broker over it, as scripts get them.
    /// </summary>
    internal sealed class Container
    {
        public static readonly Container Instance = new Container();

        private readonly TransactionBroker broker;

        private Container()
        {
            var container = new WindsorContainer().InitializeTypeFactory();
            container.Kernel.Resolver.AddSubResolver(new CollectionResolver(container.Kernel, true));
            EvaluationInstaller.InstallCapture(container);
            Formatters = container.Resolve<FileFormatterFactory>();
            broker = new TransactionBroker(container.Resolve<IGenericFactory>(), null, new TransactionPropertyParser());
            new TransactionManager(broker, new NoPolling());
        }

        /// <summary>Creates a transaction as a script asks for it, through the broker.</summary>
        public static T Transaction<T>() where T : Transaction => Instance.broker.Create<T>();

        public FileFormatterFactory Formatters { get; }
    }

    /// <summary>The board a capture's data store hangs under; the export names it in the data set file.</summary>
    internal sealed class BoardNode : ObjectNode<IObjectNode, IObjectNode>, IComponentInfoProvider
    {
        public BoardNode(IObjectNode child)
        {
            SetName("Board");
            AddChild(child);
        }

        public IComponentInfo Info { get; } = new CustomObjectInfo("EVAL-TEST-EBZ", "Test board", "Board holding the data store");
    }

    /// <summary>A tree node that holds captured data sets, as the analysis node does in the program.</summary>
    internal sealed class StoreNode : ObjectNode<IObjectNode, IObjectNode>, IDataStore
    {
        private readonly DataStore store = new DataStore();

        public StoreNode()
        {
            SetName("Analysis");
        }

        public event EventHandler<DataChangeEventArgs> ActiveDataChanged
        {
            add => store.ActiveDataChanged += value;
            remove => store.ActiveDataChanged -= value;
        }

        public event EventHandler<DataChangeEventArgs> HistoryChanged
        {
            add => store.HistoryChanged += value;
            remove => store.HistoryChanged -= value;
        }

        public DataSet ActiveData { get => store.ActiveData; set => store.ActiveData = value; }

        public IEnumerable<DataSet> History => store.History;

        public void ClearHistory() => store.ClearHistory();

        public void Add(DataSet historyItem) => store.Add(historyItem);

        public void Add(DataSet historyItem, bool replace) => store.Add(historyItem, replace);

        public void Replace(DataSet oldItem, DataSet updated) => store.Replace(oldItem, updated);

        public void Remove(DataSet historyItem) => store.Remove(historyItem);
    }

    internal sealed class TempFolder : IDisposable
    {
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "evaldata-" + Guid.NewGuid().ToString("N"));

        public TempFolder() => Directory.CreateDirectory(Path);

        public void Dispose() => Directory.Delete(Path, true);
    }
}
