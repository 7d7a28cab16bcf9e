using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Importers;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Transactions;
using Support.Transactions.AnalysisComparisonTransactions;
using DortaTor.Csa.Tests;

namespace DortaTor.Csa.Evaluation.Data.UI.Tests
{
    /// <summary>
    /// Stands for the program's container: one comparison manager, the file formatters, and the comparison
    /// transactions of Support.Transactions found by the script names the tool asks for.
    /// </summary>
    internal sealed class Host : IGenericFactory
    {
        public static readonly Host Instance = new Host();

        private readonly TransactionBroker broker;

        private Host()
        {
            Formatters = new FileFormatterFactory(this, new IFileFormatter[] { new GenericSampleDataImporter(new SampleDataImporterSettings()) });
            broker = new TransactionBroker(this, null, new TransactionPropertyParser());
            new TransactionManager(broker, new NoPolling());
        }

        public ComparisonManager Comparison { get; } = new ComparisonManager();

        public FileFormatterFactory Formatters { get; }

        public TService Create<TService>()
        {
            var ctor = typeof(TService).GetConstructors().Single();
            var services = new object[] { Comparison, Formatters };
            return (TService)ctor.Invoke(ctor.GetParameters().Select(p => services.First(p.ParameterType.IsInstanceOfType)).ToArray());
        }

        public TService GetById<TService>(string id)
        {
            var byName = new Dictionary<string, Func<object>>(StringComparer.OrdinalIgnoreCase)
            {
                ["Support.Transactions.ImportGenericDataToComparison"] = () => new ImportGenericDataToComparisonTransaction(Comparison),
                ["Support.Transactions.ClearDataSetComparison"] = () => new ClearDataSetComparisonTransaction(Comparison),
            };
            return byName.TryGetValue(id, out var make)
                ? (TService)make()
                : (TService)(object)new GenericSampleDataImporter(new SampleDataImporterSettings());
        }

        public void Release<TService>(TService instance)
        {
        }
    }

    /// <summary>Dialogs nobody answers: the comparison jobs tested open none.</summary>
    internal sealed class NoDialogs : IFileDialogService, IMessageBoxService
    {
        public readonly List<MessageBoxParameters> Messages = new List<MessageBoxParameters>();

        public bool ShowOpenFileDialog(OpenFileDialogParameters parameters) => false;

        public bool ShowSaveFileDialog(SaveFileDialogParameters parameters) => false;

        public bool ShowFolderBrowserDialog(FolderBrowserDialogParameters parameters) => false;

        public MessageBoxResult ShowMessageBox(MessageBoxParameters parameters)
        {
            Messages.Add(parameters);
            return MessageBoxResult.OK;
        }
    }
}
