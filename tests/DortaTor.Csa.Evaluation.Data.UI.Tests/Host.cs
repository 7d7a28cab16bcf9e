using System;
using System.Collections.Generic;
using System.Linq;
using Castle.MicroKernel.Registration;
using DortaTor.Csa;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Importers;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Data.Transactions;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Tests;

namespace DortaTor.Csa.Evaluation.Data.UI.Tests
{
    /// <summary>
    /// The program's container as far as the comparison tool needs it: the comparison manager (UI installer), the
    /// generic file importer, the formatter factory and the generic data import (evaluation installer), and the plug-in Support.Transactions
    /// installed from bin/Plugins, whose transactions the tool creates by their script names through the broker.
    /// </summary>
    internal sealed class Host
    {
        public static readonly Host Instance = new Host();

        private Host()
        {
            var container = PluginContainer.Install(
                "Support.Transactions",
                Component.For<ComparisonManager>().LifestyleSingleton(),
                Component.For<IFileImporterSettings, SampleDataImporterSettings>().ImplementedBy<SampleDataImporterSettings>().LifestyleSingleton(),
                Component.For<IFileFormatter>().ImplementedBy<GenericSampleDataImporter>().Named(typeof(GenericSampleDataImporter).ComponentName()).LifestyleTransient(),
                Component.For<ExtensionPoint, FileFormatterFactory>().ImplementedBy<FileFormatterFactory>().LifestyleSingleton(),
                Component.For<ImportGenericDataTransaction>().Named(typeof(ImportGenericDataTransaction).ComponentName()).LifestyleTransient());
            new TransactionManager(new TransactionBroker(container.Resolve<IGenericFactory>(), null, new TransactionPropertyParser()), new NoPolling());
            this.Comparison = container.Resolve<ComparisonManager>();
        }

        public ComparisonManager Comparison { get; }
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
