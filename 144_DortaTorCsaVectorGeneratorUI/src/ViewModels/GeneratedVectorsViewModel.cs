namespace DortaTor.Csa.VectorGenerator.UI.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows.Input;
    using DortaTor.Csa.Dialogs;
    using DortaTor.Csa.Events;
    using DortaTor.Csa.Exceptions;
    using DortaTor.Csa.Transactions;
    using DortaTor.Csa.UI.Controls;
    using DortaTor.Csa.UI.Services;
    using DortaTor.Csa.Validation;
    using DortaTor.Csa.VectorGenerator.Interfaces;
    using DortaTor.Csa.VectorGenerator.Transactions;

    /// <summary>
    /// Represents on UI for manipulation vector blocks of vector generator sub-system.
    /// </summary>
    public class GeneratedVectorsViewModel : ViewModelBase, IEventMediatorProvider
    {
        private VectorGeneratorSubSystem subSystem = null;

        private RemoveVectorTransaction removeVectorTransaction = null;
        private CopyVectorTransaction copyVectorTransaction = null;
        private ClearAllVectorsTransaction clearAllVectorsTransaction = null;

        private Command clearAllVectorsCommand = null;

        private ValidationMessageProvider validationMessageProvider;

        private ObservableCollection<VectorBlockViewModel> vectorBlocks = new ObservableCollection<VectorBlockViewModel>();
        private IFileDialogService fileDialogService;
        private IMessageBoxService messageBoxService;
        private bool isCollapsed = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="GeneratedVectorsViewModel" /> class and binds it
        /// to a vector generator sub-system represents a scope of conveyed vector blocks.
        /// </summary>
        /// <param name="subSystem">The vector generator sub-system.</param>
        /// <param name="fileDialogService">The file dialog service.</param>
        public GeneratedVectorsViewModel(VectorGeneratorSubSystem subSystem, EventMediator mediator, IFileDialogService fileDialogService, IMessageBoxService messageBoxService)
        {
            ExceptionHelpers.AssertParameterNotNull(subSystem, nameof(subSystem));
            ExceptionHelpers.AssertParameterNotNull(mediator, nameof(mediator));
            ExceptionHelpers.AssertParameterNotNull(fileDialogService, nameof(fileDialogService));
            ExceptionHelpers.AssertParameterNotNull(messageBoxService, nameof(messageBoxService));

            this.subSystem = subSystem;
            this.Mediator = mediator;
            this.fileDialogService = fileDialogService;
            this.messageBoxService = messageBoxService;

            // Create transactions to be used by this view model.
            this.removeVectorTransaction = TransactionManager.TransactionBroker.Create<RemoveVectorTransaction>();
            // The transactions are created once and reused by every handler, so each handler sets
            // its inputs just before executing.
            this.copyVectorTransaction = TransactionManager.TransactionBroker.Create<CopyVectorTransaction>();
            this.clearAllVectorsTransaction = TransactionManager.TransactionBroker.Create<ClearAllVectorsTransaction>();

            // Create commands to be used by this view model.
            this.clearAllVectorsCommand = new Command(this, o => this.HasVectors, o => this.OnClearAllVectors());

            // Create and open a validation message provider to be used by this view model and its children
            // to report validation messages.
            this.validationMessageProvider = ValidationMessageService.OpenProvider("VectorGenerator");

            // Create view models for the conveyed vector blocks.
            this.subSystem.VectorBuilders.ForEach(v => this.vectorBlocks.Add(new VectorBlockViewModel(v, mediator, this.fileDialogService, this.messageBoxService)));

            // Register for events from the vector blocks.
            this.vectorBlocks.ForEach(b =>
            {
                b.VectorRemoved += this.OnVectorRemovedFromBlock;
                b.VectorCopied += this.OnVectorCopiedFromBlock;
                b.VectorPreviewed += this.OnVectorPreviewedFromBlock;
            });

            // Register for events from the sub-system.
            this.subSystem.VectorAdded += this.OnVectorAddedFromSubSystem;
            this.subSystem.VectorRemoved += this.OnVectorRemovedFromSubSystem;
        }

        /// <summary>
        /// Represents an event that is raised when vector block is preview.
        /// </summary>
        public event EventHandler<VectorGeneratorEventArgs> VectorPreviewed;

        /// <summary>
        /// Gets the Mediator that provides access to events.
        /// </summary>
        public EventMediator Mediator { get; }

        /// <summary>
        /// Gets the command that clears all vectors.
        /// </summary>
        public ICommand ClearAllVectorsCommand => this.clearAllVectorsCommand;

        /// <summary>
        /// Gets a collection of view models for the vector blocks.
        /// </summary>
        public ReadOnlyObservableCollection<VectorBlockViewModel> VectorBlocks => new ReadOnlyObservableCollection<VectorBlockViewModel>(this.vectorBlocks);

        /// <summary>
        /// Gets a value indicating whether this vector generator has vector blocks.
        /// </summary>
        public bool HasVectors => this.vectorBlocks.Any();

        /// <summary>
        /// Gets or sets a boolean indicating whether the panel is collapsed.
        /// </summary>
        public bool IsCollapsed
        {
            get
            {
                return this.isCollapsed;
            }

            set
            {
                if (this.isCollapsed != value)
                {
                    this.isCollapsed = value;
                    this.OnPropertyChanged(nameof(this.IsCollapsed));
                }
            }
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> if the <see cref="Dispose(Boolean)" /> method is being called as part of the normal dispose pattern; <c>false</c> if the <see cref="Dispose(Boolean)" /> method is being called by the garbage collector finalizer.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.removeVectorTransaction = null;
                this.copyVectorTransaction = null;
                this.clearAllVectorsTransaction = null;

                // Handlers are detached before each block is disposed, so nothing the block raises
                // during disposal reaches this instance.
                this.vectorBlocks.ForEach(b =>
                {
                    b.VectorRemoved -= this.OnVectorRemovedFromBlock;
                    b.VectorCopied -= this.OnVectorCopiedFromBlock;
                    b.VectorPreviewed -= this.OnVectorPreviewedFromBlock;

                    b.Dispose();
                });

                this.vectorBlocks.Clear();

                this.subSystem.VectorAdded -= this.OnVectorAddedFromSubSystem;
                this.subSystem.VectorRemoved -= this.OnVectorRemovedFromSubSystem;
                this.subSystem = null;
            }

            base.Dispose(disposing);
        }

        private void OnVectorRemovedFromBlock(object sender, VectorGeneratorEventArgs e)
        {
            // The using block restores the cursor even if the transaction throws.
            using (new WaitCursor())
            {
                // Clear the a validation errors that may already exist.
                this.validationMessageProvider.ClearErrors(this, e.VectorBuilder.Name);

                // The transaction takes the vector name as its input, so the name must be set
                // before Execute.
                this.removeVectorTransaction.VectorName = e.VectorBuilder.Name;
                // This handler never changes vectorBlocks. The list changes only in
                // OnVectorRemovedFromSubSystem.
                this.removeVectorTransaction.Command.Execute(null);

                // Failures are reported through HasException rather than thrown. The user sees a
                // short message keyed by the vector name, and the cause goes only to trace output.
                if (this.removeVectorTransaction.HasException)
                {
                    this.validationMessageProvider.AddError(this, e.VectorBuilder.Name, ValidationMessageCode.None, $"Error removing Vector {e.VectorBuilder.Name}");
                    Trace.WriteLine($"Error removing Vector {e.VectorBuilder.Name}:{Environment.NewLine}{this.removeVectorTransaction.ErrorCause}");
                }
            }
        }

        private void OnVectorCopiedFromBlock(object sender, VectorGeneratorEventArgs e)
        {
            using (new WaitCursor())
            {
                // Clear the a validation errors that may already exist.
                this.validationMessageProvider.ClearErrors(this, e.VectorBuilder.Name);

                // The copy transaction is shared like the remove transaction, so the name must be
                // set before Execute.
                this.copyVectorTransaction.VectorName = e.VectorBuilder.Name;
                this.copyVectorTransaction.Command.Execute(null);

                if (this.copyVectorTransaction.HasException)
                {
                    this.validationMessageProvider.AddError(this, e.VectorBuilder.Name, ValidationMessageCode.None, $"Error copying Vector {e.VectorBuilder.Name}");
                    Trace.WriteLine($"Error copying Vector {e.VectorBuilder.Name}:{Environment.NewLine}{this.copyVectorTransaction.ErrorCause}");
                }
            }
        }

        private void OnVectorRemovedFromSubSystem(object sender, VectorGeneratorEventArgs e)
        {
            // Blocks are matched by builder reference. An unknown builder leaves the list
            // unchanged but still re-raises HasVectors.
            var existingViewModel = this.vectorBlocks.FirstOrDefault(b => b.Vector == e.VectorBuilder);

            if (existingViewModel != null)
            {
                this.vectorBlocks.Remove(existingViewModel);
                // The block is removed from the list before it is disposed, so bindings never see
                // a disposed item.
                existingViewModel.Dispose();
            }

            this.OnPropertyChanged(nameof(this.HasVectors));
        }

        private void OnVectorAddedFromSubSystem(object sender, VectorGeneratorEventArgs e)
        {
            var vectorBlockViewModel = new VectorBlockViewModel(e.VectorBuilder, this.Mediator, this.fileDialogService, this.messageBoxService);

            vectorBlockViewModel.VectorRemoved += this.OnVectorRemovedFromBlock;
            vectorBlockViewModel.VectorCopied += this.OnVectorCopiedFromBlock;
            vectorBlockViewModel.VectorPreviewed += this.OnVectorPreviewedFromBlock;

            this.vectorBlocks.Add(vectorBlockViewModel);
            this.OnPropertyChanged(nameof(this.HasVectors));
        }

        private void OnVectorPreviewedFromBlock(object sender, VectorGeneratorEventArgs e)
        {
            // Re-raises the block's preview event from this view model, passing the originating
            // block as sender.
            e.Raise(sender, ref this.VectorPreviewed);
        }

        private void OnClearAllVectors()
        {
            // The field is null after Dispose, so a late command invocation does nothing.
            if (this.clearAllVectorsTransaction != null)
            {
                using (new WaitCursor())
                {
                    // Clear any existing errors.
                    this.validationMessageProvider.ClearErrors(this, "All vectors");

                    this.clearAllVectorsTransaction.Command.Execute(null);

                    if (this.clearAllVectorsTransaction.HasException)
                    {
                        this.validationMessageProvider.AddError(this, "All vectors", ValidationMessageCode.None, "Error clearing all vectors");
                        Trace.WriteLine($"Error clearing all vectors:{Environment.NewLine}{this.clearAllVectorsTransaction.ErrorCause}");
                    }

                    // HasVectors is re-raised whether or not the transaction failed.
                    this.OnPropertyChanged(nameof(this.HasVectors));
                }
            }
        }
    }
}
