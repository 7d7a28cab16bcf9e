namespace DortaTor.Csa.VectorGenerator.UI.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows.Input;
    using DortaTor.Csa.Dialogs;
    using DortaTor.Csa.Evaluation.Devices.Parameters;
    using DortaTor.Csa.Evaluation.Devices.ViewModels;
    using DortaTor.Csa.Events;
    using DortaTor.Csa.Exceptions;
    using DortaTor.Csa.UI.Controls;
    using DortaTor.Csa.VectorGenerator.Interfaces;

    /// <summary>
    /// View model of one generated vector: its parameters, its build error, and the remove, copy and
    /// preview requests that its block hands on to <see cref="GeneratedVectorsViewModel"/>.
    /// </summary>
    public class VectorBlockViewModel : ViewModelBase, IVectorBlock, IEventMediatorProvider
    {
        private readonly ObservableCollection<DeviceParameterViewModel> parameters = new ObservableCollection<DeviceParameterViewModel>();

        /// <summary>
        /// Initializes a new instance of the <see cref="VectorBlockViewModel"/> class.
        /// </summary>
        /// <param name="vector">The vector builder shown by the block.</param>
        /// <param name="mediator">The event mediator.</param>
        /// <param name="fileDialogService">The file dialog service (for the export, which this commit does not hold).</param>
        /// <param name="messageBoxService">The message box service.</param>
        public VectorBlockViewModel(IVectorBuilder vector, EventMediator mediator, IFileDialogService fileDialogService, IMessageBoxService messageBoxService)
        {
            ExceptionHelpers.AssertParameterNotNull(vector, nameof(vector));
            ExceptionHelpers.AssertParameterNotNull(mediator, nameof(mediator));

            this.Vector = vector;
            this.Mediator = mediator;

            this.RemoveVectorCommand = new Command(o => true, o => new VectorGeneratorEventArgs(this.Vector).Raise(this, ref this.VectorRemoved));
            this.CopyVectorCommand = new Command(this, o => this.CanCopy, o => new VectorGeneratorEventArgs(this.Vector).Raise(this, ref this.VectorCopied));
            this.PreviewVectorCommand = new Command(this, o => this.CanPreview, o => new VectorGeneratorEventArgs(this.Vector).Raise(this, ref this.VectorPreviewed));

            this.CreateParameters();
            this.Vector.VectorChanged += this.OnVectorChanged;
            this.Vector.ParameterCollectionChanged += this.OnParameterCollectionChanged;
        }

        /// <summary>
        /// Occurs when the user asks to remove the vector.
        /// </summary>
        public event EventHandler<VectorGeneratorEventArgs> VectorRemoved;

        /// <summary>
        /// Occurs when the user asks to copy the vector.
        /// </summary>
        public event EventHandler<VectorGeneratorEventArgs> VectorCopied;

        /// <summary>
        /// Occurs when the user asks to preview the vector.
        /// </summary>
        public event EventHandler<VectorGeneratorEventArgs> VectorPreviewed;

        /// <summary>
        /// Gets the vector builder of this block.
        /// </summary>
        public IVectorBuilder Vector { get; }

        /// <summary>
        /// Gets the event mediator.
        /// </summary>
        public EventMediator Mediator { get; private set; }

        /// <summary>
        /// Gets the name of the vector.
        /// </summary>
        public string Name => this.Vector.Name;

        /// <summary>
        /// Gets the view models of the vector's parameters.
        /// </summary>
        public ReadOnlyObservableCollection<DeviceParameterViewModel> Parameters => new ReadOnlyObservableCollection<DeviceParameterViewModel>(this.parameters);

        /// <summary>
        /// Gets a value indicating whether the last build of the vector failed.
        /// </summary>
        public bool HasBuildError => this.Vector.HasBuildError;

        /// <summary>
        /// Gets the message shown when the build failed.
        /// </summary>
        public string BuildErrorMessage => this.Vector.BuildErrorMessage;

        /// <summary>
        /// Gets a value indicating whether the vector can be previewed.
        /// </summary>
        public bool CanPreview => this.Vector.CanPreview && !this.Vector.HasBuildError;

        /// <summary>
        /// Gets a value indicating whether the vector can be copied.
        /// </summary>
        public bool CanCopy => this.Vector.CanCopy;

        /// <summary>
        /// Gets the command that removes the vector.
        /// </summary>
        public ICommand RemoveVectorCommand { get; private set; }

        /// <summary>
        /// Gets the command that copies the vector.
        /// </summary>
        public ICommand CopyVectorCommand { get; private set; }

        /// <summary>
        /// Gets the command that previews the vector.
        /// </summary>
        public ICommand PreviewVectorCommand { get; private set; }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Vector.VectorChanged -= this.OnVectorChanged;
                this.Vector.ParameterCollectionChanged -= this.OnParameterCollectionChanged;
                this.parameters.ForEach(p => p.Dispose());
                this.parameters.Clear();
                this.Mediator = null;
            }

            base.Dispose(disposing);
        }

        private void CreateParameters()
        {
            this.parameters.ForEach(p => p.Dispose());
            this.parameters.Clear();
            this.Vector.Parameters.ForEach(p => this.parameters.Add(DeviceParameterVmFactory.CreateDeviceParameterViewModel(this.Vector, p, this.Mediator)));
        }

        private void OnParameterCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => this.CreateParameters();

        private void OnVectorChanged(object sender, EventArgs e)
        {
            this.OnPropertyChanged(nameof(this.HasBuildError));
            this.OnPropertyChanged(nameof(this.BuildErrorMessage));
            this.OnPropertyChanged(nameof(this.CanPreview));
        }
    }
}
