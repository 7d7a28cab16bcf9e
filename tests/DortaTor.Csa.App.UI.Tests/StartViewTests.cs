/*
 * A Windsor container is registered with a notes session element, the session manager, message box
 * and file dialog services, the session transactions, and the session commands under their names.
 * A typed factory hands the commands out. The message box answer and the dialog path are set
 * before each command runs, and they decide its course. The helper at the end opens a new session,
 * writes notes into it and saves it in a fresh test folder. A usage logger over a recorder
 * collects the metrics that the save test checks.
 */
using System;
using System.IO;
using System.Linq;
using Castle.Facilities.TypedFactory;
using DortaTor.Csa.CastleSupport;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.Resolvers.SpecializedResolvers;
using Castle.Windsor;
using DortaTor.Csa.App.Profiling.Metrics;
using DortaTor.Csa.App.UI.Commands;
using DortaTor.Csa.App.UI.Services;
using DortaTor.Csa.App.UI.ViewModels;
using DortaTor.Csa.CastleSupport.Factories;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Usage;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.IOSupport;
using DortaTor.Csa.Sessions;
using DortaTor.Csa.Sessions.Transactions;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Commands;
using Xunit;
using DortaTor.Csa.Tests;

namespace DortaTor.Csa.App.UI.Tests
{
    /// <summary>
    /// The start page's session list and its new, open and remove commands, registered and handed out by name
    /// as the program's installers do.
    /// </summary>
    public sealed class StartViewTests : IDisposable
    {
        private readonly string folder = TestFolders.File("start-" + Guid.NewGuid().ToString("N"));
        private readonly NotesSessionElement notes = new NotesSessionElement();
        private readonly MessageBoxes messageBoxes = new MessageBoxes();
        private readonly FileDialogs fileDialogs = new FileDialogs();
        private readonly UsageRecorder usage = new UsageRecorder();
        private readonly UsageLogger usageLogger;
        private readonly WindsorContainer container = new WindsorContainer();
        private readonly ISessionManager manager;

        public StartViewTests()
        {
            Directory.CreateDirectory(this.folder);
            // Created before any command runs, so save metrics reach the recorder; it is disposed
            // in Dispose.
            this.usageLogger = new UsageLogger(this.usage);

            // The container and transaction manager as the application core sets them up.
            this.container.InitializeTypeFactory();
            // Lets components receive every registered implementation of a service as a
            // collection, and allows an empty one.
            this.container.Kernel.Resolver.AddSubResolver(new CollectionResolver(this.container.Kernel, true));
            // Built before the registrations; the instance is not kept, so only what its
            // constructor does matters.
            new TransactionManager(new TransactionBroker(this.container.Resolve<IGenericFactory>(), null, new TransactionPropertyParser()), new NoPolling());
            // StartSessionViewModel is transient, so each resolve builds a new one; the other
            // components keep Windsor's default singleton lifestyle.
            this.container.Register(
                Component.For<ISessionElement>().Instance(this.notes),
                Component.For<SessionRootElement>(),
                Component.For<ISessionManager>().ImplementedBy<SessionManager>(),
                Component.For<IMessageBoxService>().Instance(this.messageBoxes),
                Component.For<IFileDialogService>().Instance(this.fileDialogs),
                Component.For<IFileStreamProvider>().ImplementedBy<FileStreamProvider>(),
                Component.For<EvalSystemManager, IEvalSystemManager>().ImplementedBy<EvalSystemManager>(),
                Component.For<IFeedbackService>().ImplementedBy<MailFeedbackService>(),
                Component.For<IFeedbackService>().ImplementedBy<ZipFeedbackService>(),
                Component.For<CreateNewSessionTransaction>(),
                Component.For<CloseSessionTransaction>(),
                Component.For<SaveSessionTransaction>(),
                Component.For<SaveSessionAsTransaction>(),
                Component.For<ReplaceSessionTransaction>(),
                Component.For<CloseSessionCommand>().Named("Sessions.CloseSessionCommand"),
                Component.For<NewSessionCommand>().Named("Sessions.NewSessionCommand"),
                Component.For<OpenSessionCommand>().Named("Sessions.OpenSessionCommand"),
                Component.For<SaveSessionAsCommand>().Named("Sessions.SaveSessionAsCommand"),
                Component.For<SaveSessionCommand>().Named("Sessions.SaveSessionCommand"),
                Component.For<SaveChangedSessionCommand>().Named("Sessions.SaveChangedSessionCommand"),
                Component.For<SaveChangedSessionAsCommand>().Named("Sessions.SaveChangedSessionAsCommand"),
                Component.For<RemoveRecentSessionCommand>().Named("Sessions.RemoveRecentSessionCommand"),
                Component.For<ITypeFactory<CommandBase>>().AsFactory(c => c.SelectedWith<TypedFactoryNamedComponentSelector>()),
                Component.For<CommandManager>(),
                Component.For<StartSessionViewModel>().LifestyleTransient());
            // Under the default singleton lifestyle this is the same manager that the commands and
            // the view model get.
            this.manager = this.container.Resolve<ISessionManager>();
        }

        public void Dispose()
        {
            this.usageLogger.Dispose();
            this.container.Dispose();
            Directory.Delete(this.folder, true);
        }

        [Fact]
        public void StartPageListsTheRecentSessionsHandsOutItsCommandsAndRemovesAnEntryByItsPath()
        {
            // Saved in this order, so the expected list below has the later file first.
            var first = this.SaveSession("first.acesession", "first notes");
            var second = this.SaveSession("second.acesession", "second notes");
            var start = this.container.Resolve<StartSessionViewModel>();

            // Recent sessions are listed newest first, by full path.
            Assert.Equal(new[] { second, first }, start.RecentSessions.Select(s => s.FilePath));
            Assert.IsType<NewSessionCommand>(start.NewSessionCommand);
            Assert.IsType<OpenSessionCommand>(start.OpenSessionCommand);
            Assert.True(start.NewSessionCommand.CanExecute(null));

            // A path from the list matches its entry whatever its case; an unknown path changes nothing.
            start.RemoveRecentSessionCommand.Execute(second.ToUpperInvariant());
            start.RemoveRecentSessionCommand.Execute(Path.Combine(this.folder, "other.acesession"));

            Assert.Equal(new[] { first }, start.RecentSessions.Select(s => s.FilePath));
        }

        [Fact]
        public void ChangedSessionIsSavedToItsFileOnYesAndNoOrCancelStopsTheNextStep()
        {
            var path = this.SaveSession("kept.acesession", "saved notes");
            var saveChanged = this.container.Resolve<SaveChangedSessionCommand>();

            this.notes.Write("changed notes");
            // Cancel sets Abort so a caller stops its next step, and the file keeps the saved
            // notes.
            this.messageBoxes.Answer = MessageBoxResult.Cancel;
            saveChanged.Execute(null);
            Assert.True(saveChanged.Abort);
            Assert.DoesNotContain("changed notes", File.ReadAllText(path));

            // Yes saves to the file the session was last saved as.
            this.messageBoxes.Answer = MessageBoxResult.Yes;
            saveChanged.Execute(null);

            Assert.False(saveChanged.Abort);
            Assert.Contains("changed notes", File.ReadAllText(path));
            Assert.False(this.manager.ActiveSession.HasChanged);
            // Only the first box shown is checked; it offered Yes, No and Cancel.
            Assert.Equal(MessageBoxButton.YesNoCancel, this.messageBoxes.Shown[0].Buttons);
            // Exactly one custom metric, with Action SaveSession, so the cancelled attempt
            // recorded none.
            Assert.Equal(new[] { "SaveSession" }, this.usage.Metrics.OfType<CustomMetric>().Select(m => m.Data.Single(d => d.Name == "Action").Value));
        }

        [Fact]
        public void SaveAsWritesTheChangedSessionToTheChosenFileAndCancelIsNoFailure()
        {
            // A fresh session that has never been saved, so it has no file of its own.
            this.manager.OpenSession();
            this.container.Resolve<EvalSystemManager>().System = new EvalSystem();
            this.notes.Write("unsaved notes");
            var saveAs = this.container.Resolve<SaveSessionAsCommand>();

            // A null path means the dialog was cancelled: Abort stays false and the session stays
            // changed.
            this.fileDialogs.Path = null;
            saveAs.Execute(null);
            Assert.False(saveAs.Abort);
            Assert.True(this.manager.ActiveSession.HasChanged);

            this.fileDialogs.Path = Path.Combine(this.folder, "saved.acesession");
            // After saving, the session takes the chosen path as its FilePath and is no longer
            // changed.
            saveAs.Execute(null);

            Assert.False(saveAs.Abort);
            Assert.False(this.manager.ActiveSession.HasChanged);
            Assert.Equal(this.fileDialogs.Path, this.manager.ActiveSession.FilePath);
            Assert.Contains("unsaved notes", File.ReadAllText(this.fileDialogs.Path));
        }

        [Fact]
        public void ChangedSessionWithoutAFileStopsTheNextStepWhenYesIsFollowedByACancelledSaveDialog()
        {
            this.manager.OpenSession();
            this.container.Resolve<EvalSystemManager>().System = new EvalSystem();
            this.notes.Write("unsaved notes");
            var saveChanged = this.container.Resolve<SaveChangedSessionCommand>();

            this.messageBoxes.Answer = MessageBoxResult.Yes;
            this.fileDialogs.Path = null;
            // Yes needs a file because the session has none; cancelling that dialog sets Abort and
            // keeps the changes.
            saveChanged.Execute(null);

            Assert.True(saveChanged.Abort);
            Assert.True(this.manager.ActiveSession.HasChanged);
        }

        /// <summary>
        /// Each call opens a new session, so earlier notes are replaced; it returns the full path,
        /// the form the recent list and FilePath are compared in.
        /// </summary>
        private string SaveSession(string name, string text)
        {
            var path = Path.Combine(this.folder, name);
            this.manager.OpenSession();
            this.notes.Write(text);
            this.manager.SaveActiveSessionAs(path);
            return Path.GetFullPath(path);
        }
    }
}
