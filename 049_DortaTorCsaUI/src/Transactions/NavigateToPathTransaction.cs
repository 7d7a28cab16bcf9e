namespace DortaTor.Csa.UI.Transactions
{
    using DortaTor.Csa.Objects;
    using DortaTor.Csa.Transactions;
    using DortaTor.Csa.UI.Navigation;

    /// <summary>
    /// Shows the work view of the object at a path ("navigate.topath").
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "NavigateToPath", UpdatesHardware = false, UpdatesDevice = false, HelpText = "Shows the view of the object at the given path.")]
    public class NavigateToPathTransaction : Transaction
    {
        private readonly NavigationService navigationService;
        private readonly ObjectStore objectStore;

        public NavigateToPathTransaction(NavigationService navigationService, ObjectStore objectStore)
        {
            navigationService.AssertNotNull(nameof(navigationService));
            objectStore.AssertNotNull(nameof(objectStore));
            this.navigationService = navigationService;
            this.objectStore = objectStore;
        }

        /// <summary>
        /// Gets or sets the path of the object to show, e.g. "Root::System".
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, HelpText = "The path of the object to show.")]
        public string Path { get; set; }

        /// <summary>
        /// Gets or sets the object to show: the object at <see cref="Path"/>.
        /// </summary>
        public IObjectNode Context
        {
            get => this.Path != null && this.objectStore.TryGetObject(this.Path, out var node) ? node : null;
            set => this.Path = value?.GetPath();
        }

        protected override void DoInvoke()
        {
            this.navigationService.NavigateTo(this.Path, NavigationMode.NewTab);
        }
    }
}
