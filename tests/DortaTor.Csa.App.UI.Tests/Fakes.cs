using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using DortaTor.Csa.App.Profiling.Interfaces;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Sessions;
using DortaTor.Csa.Transactions;
using Xunit;
using DortaTor.Csa.Tests;

namespace DortaTor.Csa.App.UI.Tests
{
    /// <summary>
    /// Points the program's data folders (LocalAppData) at a folder of the tests before anything reads them.
    /// </summary>
    internal static class TestFolders
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "appuitests-" + Guid.NewGuid().ToString("N"));

        static TestFolders()
        {
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("LocalAppData", Root);
            AppDomain.CurrentDomain.DomainUnload += (s, e) => Directory.Delete(Root, true);
        }

        /// <summary>The program's folder, where it keeps the privacy statement.</summary>
        public static string ProgramFolder => ApplicationDataPathSettings.ExecutableFolderPath;

        public static string File(string name) => Path.Combine(Root, name);
    }

    /// <summary>A session element holding one text, as the program's parts add theirs.</summary>
    internal sealed class NotesSessionElement : SessionElementBase
    {
        public NotesSessionElement() : base("Notes", 0)
        {
        }

        public string Text { get; private set; }

        public void Write(string text)
        {
            this.Text = text;
            this.HasChanged = true;
        }

        protected override void DoClose() => this.Text = null;

        protected override void DoNew() => this.Text = string.Empty;

        protected override void DoOpen(XElement element) => this.Text = element.Value;

        protected override void DoSave(XElement element) => element.Value = this.Text;
    }

    /// <summary>The user's answers to message boxes; every box shown is kept.</summary>
    internal sealed class MessageBoxes : IMessageBoxService
    {
        public List<MessageBoxParameters> Shown { get; } = new List<MessageBoxParameters>();

        public MessageBoxResult Answer { get; set; } = MessageBoxResult.No;

        public MessageBoxResult ShowMessageBox(MessageBoxParameters parameters)
        {
            this.Shown.Add(parameters);
            return this.Answer;
        }
    }

    /// <summary>The user's choice in the file dialogs: a path, or null to cancel.</summary>
    internal sealed class FileDialogs : IFileDialogService
    {
        public string Path { get; set; }

        public bool ShowOpenFileDialog(OpenFileDialogParameters parameters) => this.Choose(parameters);

        public bool ShowSaveFileDialog(SaveFileDialogParameters parameters) => this.Choose(parameters);

        public bool ShowFolderBrowserDialog(FolderBrowserDialogParameters parameters) => throw new NotSupportedException();

        private bool Choose(FileDialogParameters parameters)
        {
            parameters.FilePath = this.Path;
            return this.Path != null;
        }
    }

    /// <summary>A usage-logging provider that keeps what it is given.</summary>
    internal sealed class UsageRecorder : IUsageLoggingProvider
    {
        public event EventHandler<EventArgs<IUsageMetric>> UsageMetricSent;

        public event EventHandler<EventArgs<IUsageMetric>> UsageMetricSendFailed;

        public event EventHandler<EventArgs<IEnumerable<IUsageMetric>>> UsageMetricsSent;

        public event EventHandler<EventArgs<IEnumerable<IUsageMetric>>> UsageMetricsSendFailed;

        public List<IUsageMetric> Metrics { get; } = new List<IUsageMetric>();

        public bool Enabled => true;

        public void LogUsage(IUsageMetric metric) => this.Metrics.Add(metric);
    }
}
