using System;
using System.Collections.Generic;
using System.Linq;
using Castle.MicroKernel.Registration;
using DortaTor.Csa.App.Installers;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Tests;

namespace DortaTor.Csa.Evaluation.Data.UI.Tests
{
    /// <summary>
    /// The program's container as far as the comparison tool needs it: the comparison manager, copied from the UI
    /// installer (it names WPF views, so it cannot be installed here), the evaluation installer's capture, data and
    /// analysis services (its InstallCapture), and the plug-in Support.Transactions installed from bin/Plugins, whose
    /// transactions the tool creates by their script names through the broker.
    /// </summary>
    internal sealed class Host
    {
        public static readonly Host Instance = new Host();

        private Host()
        {
            var container = PluginContainer.Install("Support.Transactions", Component.For<ComparisonManager>().LifestyleSingleton());
            EvaluationInstaller.InstallCapture(container);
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
