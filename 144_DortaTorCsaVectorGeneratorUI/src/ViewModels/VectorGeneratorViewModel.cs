namespace DortaTor.Csa.VectorGenerator.UI.ViewModels
{
    using DortaTor.Csa.Dialogs;
    using DortaTor.Csa.Evaluation.Data;
    using DortaTor.Csa.Events;
    using DortaTor.Csa.Exceptions;
    using DortaTor.Csa.Objects;

    /// <summary>
    /// View model of the Vector Generator tab: the vector types that can be added, the generated
    /// vectors with their parameters, and the graphs of the previewed vector and its FFT.
    /// </summary>
    public class VectorGeneratorViewModel : ViewModelBase, IEventMediatorProvider
    {
        private VectorGeneratorSubSystem subSystem;

        /// <summary>
        /// Initializes a new instance of the <see cref="VectorGeneratorViewModel"/> class.
        /// </summary>
        /// <param name="subSystem">The vector generator shown by the tab.</param>
        /// <param name="fileDialogService">The file dialog service.</param>
        /// <param name="messageBoxService">The message box service.</param>
        public VectorGeneratorViewModel(VectorGeneratorSubSystem subSystem, IFileDialogService fileDialogService, IMessageBoxService messageBoxService)
        {
            ExceptionHelpers.AssertParameterNotNull(subSystem, nameof(subSystem));

            this.subSystem = subSystem;
            this.Mediator = new EventMediator();

            this.AvailableVectors = new AvailableVectorsViewModel(subSystem.Repository, this.Mediator);
            this.GeneratedVectors = new GeneratedVectorsViewModel(subSystem, this.Mediator, fileDialogService, messageBoxService);
            this.VectorGraph = new VectorGraphViewModel(subSystem, this.Mediator);

            this.GeneratedVectors.VectorPreviewed += this.OnVectorPreviewed;

            // A vector stores its series again after every rebuild, so the graphs follow parameter changes.
            this.subSystem.ActiveData.SeriesItemsChanged += this.OnSeriesItemsChanged;
        }

        /// <summary>
        /// Gets the event mediator shared by the tab's view models.
        /// </summary>
        public EventMediator Mediator { get; private set; }

        /// <summary>
        /// Gets the view model of the available vector types.
        /// </summary>
        public AvailableVectorsViewModel AvailableVectors { get; private set; }

        /// <summary>
        /// Gets the view model of the generated vectors.
        /// </summary>
        public GeneratedVectorsViewModel GeneratedVectors { get; private set; }

        /// <summary>
        /// Gets the view model of the waveform and FFT graphs.
        /// </summary>
        public VectorGraphViewModel VectorGraph { get; private set; }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.subSystem.ActiveData.SeriesItemsChanged -= this.OnSeriesItemsChanged;
                this.GeneratedVectors.VectorPreviewed -= this.OnVectorPreviewed;

                this.AvailableVectors.Dispose();
                this.GeneratedVectors.Dispose();
                this.VectorGraph.Dispose();
                this.subSystem = null;
                this.Mediator = null;
            }

            base.Dispose(disposing);
        }

        private void OnVectorPreviewed(object sender, VectorGeneratorEventArgs e) => this.VectorGraph.PreviewSeries(e.VectorBuilder.GetPath());

        private void OnSeriesItemsChanged(object sender, SeriesItemChangeEventArgs e) => this.VectorGraph.RedrawGraph();
    }
}
