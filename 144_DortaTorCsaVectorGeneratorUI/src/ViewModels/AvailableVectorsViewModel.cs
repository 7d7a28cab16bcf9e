namespace DortaTor.Csa.VectorGenerator.UI.ViewModels
{
    using DortaTor.Csa.Evaluation;
    using DortaTor.Csa.Events;
    using DortaTor.Csa.Exceptions;
    using DortaTor.Csa.VectorGenerator.Interfaces;
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Threading;

    /// <summary>
    /// Represents the view model for an available vector collection.
    /// </summary>
    public class AvailableVectorsViewModel : ViewModelBase, IEventMediatorProvider
    {
        private IVectorRepository repo = null;
        private ObservableCollection<VectorItemsGroupViewModel> vectorItemsGroups = new ObservableCollection<VectorItemsGroupViewModel>();
        private bool isCollapsed = false;
        private string searchedVector = string.Empty;
        private bool isSearchedVectorInstalled = true;
        private DispatcherTimer refreshTimer;
        private int vectorCollectionChangeIndicator = 0;
        private object syncObj = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="AvailableVectorsViewModel"/> class.
        /// </summary>
        /// <param name="repo">The repository that provides available vector descriptions.</param>
        public AvailableVectorsViewModel(IVectorRepository repo, EventMediator mediator)
        {
            ExceptionHelpers.AssertParameterNotNull(repo, nameof(repo));
            ExceptionHelpers.AssertParameterNotNull(mediator, nameof(mediator));
            this.repo = repo;
            this.Mediator = mediator;
            this.repo.VectorCollectionChanged += OnVectorCollectionChange;
            // This DispatcherTimer constructor starts the timer at once, so one refresh runs about
            // a second after construction. Each tick stops it again. It ticks on the application
            // dispatcher, or on the current thread's dispatcher when no application exists.
            this.refreshTimer = new DispatcherTimer(TimeSpan.FromSeconds(1), DispatcherPriority.Background, new EventHandler(this.RefreshVectorItems), Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher);
            // Groups use the part of ComponentId before the first dot, e.g. "A.B.C" and "A.D"
            // share group "A". An id without a dot forms its own group.
            this.repo.VectorInfoCollection.GroupBy(i => i.ComponentId.Split('.').First()).ForEach(info => this.vectorItemsGroups.Add(new VectorItemsGroupViewModel(info, this.Mediator)));
        }

        /// <summary>
        /// Gets the Mediator that is broadcasting events.
        /// </summary>
        public EventMediator Mediator { get; private set; }

        /// <summary>
        /// Gets the available vector item view models.
        /// </summary>
        public ReadOnlyObservableCollection<VectorItemsGroupViewModel> VectorItemsGroups => new ReadOnlyObservableCollection<VectorItemsGroupViewModel>(this.vectorItemsGroups);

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
        /// Gets or sets a string that allows searching for an vector that may not be installed.
        /// </summary>
        public string SearchedVector
        {
            get
            {
                return this.searchedVector;
            }

            set
            {
                if (this.searchedVector != value)
                {
                    this.searchedVector = value;
                    // The search runs before the change notification, so visibility flags are
                    // already updated when bindings react.
                    this.DoSearchForVector();
                    this.OnPropertyChanged(nameof(this.SearchedVector));
                }
            }
        }

        /// <summary>
        /// Gets or sets a boolean indicating whether the search string matched an installed vector or not.
        /// </summary>
        public bool IsSearchedVectorInstalled
        {
            get
            {
                return this.isSearchedVectorInstalled;
            }

            set
            {
                if (this.isSearchedVectorInstalled != value)
                {
                    this.isSearchedVectorInstalled = value;
                    this.OnPropertyChanged(nameof(this.IsSearchedVectorInstalled));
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
                // Unsubscribing before the groups are disposed stops further repository changes
                // from reaching this instance.
                this.repo.VectorCollectionChanged -= OnVectorCollectionChange;
                this.refreshTimer.Stop();
                this.Mediator = null;

                this.vectorItemsGroups.ForEach(i => i.Dispose());
                this.vectorItemsGroups.Clear();
            }

            base.Dispose(disposing);
        }

        private void DoSearchForVector()
        {
            // With no groups nothing is touched, and IsSearchedVectorInstalled keeps its previous
            // value.
            if (this.vectorItemsGroups.Any())
            {
                // Every vector's visibility is recomputed on each search, so earlier filters do
                // not accumulate.
                this.vectorItemsGroups.SelectMany(g => g.VectorItems)
                    .ForEach(v => v.IsVisible = v.VectorTypeName.Contains(this.SearchedVector, true));

                this.IsSearchedVectorInstalled = this.vectorItemsGroups.SelectMany(g => g.VectorItems).Any(v => v.IsVisible);

                // A group is shown and expanded only when at least one of its vectors is visible;
                // otherwise it is hidden and collapsed.
                this.vectorItemsGroups.ForEach(g => g.IsVectorGroupExpanded = g.IsVisible = g.VectorItems.Any(v => v.IsVisible));
            }
        }

        private async void OnVectorCollectionChange(object sender, EventArgs args)
        {
            // Debounce: each change increments the counter, waits one second, then decrements it.
            // Only the change that brings the counter back to zero starts the timer. For example,
            // changes at 0, 0.5 and 0.9 s decrement at 1.0, 1.5 and 1.9 s, and only the last one
            // starts the refresh.
            Interlocked.Increment(ref this.vectorCollectionChangeIndicator);
            // The continuation may resume off the UI thread, so the rebuild itself is left to the
            // timer, which ticks on its own dispatcher.
            await Task.Delay(1000).ConfigureAwait(false);
            if (Interlocked.Decrement(ref this.vectorCollectionChangeIndicator) == 0 && this.Mediator != null)
            {
                this.refreshTimer.Start();
            }
        }

        private void RefreshVectorItems(object sender, EventArgs args)
        {
            // Stopping first makes each start produce exactly one rebuild.
            this.refreshTimer.Stop();
            lock (this.syncObj)
            {
                // Old group view models are disposed before the list is cleared, and then the
                // groups are rebuilt from the repository's current contents.
                this.vectorItemsGroups.ForEach(i => i.Dispose());
                this.vectorItemsGroups.Clear();

                this.repo.VectorInfoCollection.GroupBy(i => i.ComponentId.Split('.').First()).ForEach(info => this.vectorItemsGroups.Add(new VectorItemsGroupViewModel(info, this.Mediator)));

                if (!string.IsNullOrEmpty(this.SearchedVector))
                {
                    this.DoSearchForVector();
                }
            }
        }
    }
}
