namespace DortaTor.Csa.Evaluation.UI.Views
{
    using System;
    using System.Windows.Controls;
    using DortaTor.Csa.Evaluation.UI.ViewModels;
    using DortaTor.Csa.UI.Management;

    /// <summary>
    /// Interaction logic for DeveloperLogToolView.xaml
    /// </summary>
    public sealed partial class DeveloperLogToolView : UserControl, IToolView, IDisposable
    {
        public const string ViewName = "Developer Log";
        public const string ViewIdentifier = "tool.developerlog";

        public DeveloperLogToolView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets the Header of the view.
        /// </summary>
        public string Header => ViewName;

        /// <summary>
        /// Gets identifier for view.
        /// </summary>
        public string ViewId => ViewIdentifier;

        /// <summary>
        /// Performs Open operations on the Developer Log Tool view
        /// </summary>
        public void Open()
        {
            // Keeps any existing view model, so reopening without a close does not replace it.
            this.DataContext = this.DataContext ?? new DeveloperLogViewModel();
        }

        /// <summary>
        /// Performs the Close operations on the Developer Log Tool view
        /// </summary>
        public void Close()
        {
            // Disposes the view model only if it implements IDisposable, then drops it so the next
            // Open creates a fresh one.
            this.DataContext.RunIfType<IDisposable>(x => { x.Dispose(); });
            this.DataContext = null;
        }

        /// <summary>
        /// The Dispose method
        /// </summary>
        public void Dispose()
        {
            // Dispose and Close do the same work, and calling either again is harmless because
            // DataContext is already null.
            Close();
        }
   }
}
