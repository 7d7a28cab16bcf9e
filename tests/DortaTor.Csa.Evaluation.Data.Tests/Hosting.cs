using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Data.Exporters;
using DortaTor.Csa.Evaluation.Data.Importers;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Tests;

namespace DortaTor.Csa.Evaluation.Data.Tests
{
    /// <summary>
    /// Stands for the program's container: resolves the core file formatters by component name (every request
    /// gets a new formatter with its own settings) and creates transactions with the formatter factory they ask for.
    /// </summary>
    internal sealed class Container : IGenericFactory
    {
        public static readonly Container Instance = new Container();

        private readonly List<Func<IFileFormatter>> makers = new List<Func<IFileFormatter>>
        {
            () => new SampleDataExporter(new FileExporterSettings()),
            () => new DataSetExporter(new DataSetExporterSettings()),
            () => new SampleDataImporter(new SampleDataImporterSettings()),
            () => new GenericSampleDataImporter(new SampleDataImporterSettings()),
        };

        private Container()
        {
            Formatters = new FileFormatterFactory(this, makers.Select(m => m()).ToList());
            broker = new TransactionBroker(this, null, new TransactionPropertyParser());
            new TransactionManager(broker, new NoPolling());
        }

        private readonly TransactionBroker broker;

        /// <summary>Creates a transaction as a script asks for it, through the broker.</summary>
        public static T Transaction<T>() where T : Transaction => Instance.broker.Create<T>();

        public FileFormatterFactory Formatters { get; }

        public TService Create<TService>()
        {
            var ctor = typeof(TService).GetConstructor(new[] { typeof(FileFormatterFactory) });
            return (TService)(ctor?.Invoke(new object[] { Formatters }) ?? Activator.CreateInstance(typeof(TService)));
        }

        public TService GetById<TService>(string id) =>
            (TService)this.makers.Select(m => m()).First(f => f.GetType().ComponentName().EqualsIgnoreCase(id));

        public void Release<TService>(TService instance)
        {
        }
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
