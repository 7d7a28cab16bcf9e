using System;
using System.Windows.Controls;
using System.Windows.Navigation;
using DortaTor.Csa.Evaluation.UI.ViewModels;
using DortaTor.Csa.UI.Management;
using System.Diagnostics;

namespace DortaTor.Csa.Evaluation.UI.Views
{
    /// <summary>
    ///     Interaction logic for HelpToolView.xaml
    /// </summary>
    public partial class HelpToolView : UserControl, IToolView, IDisposable
    {
        public const string ViewName = "ACE Help";
        public const string ViewIdentifier = "tool.acehelp";

        /// <summary>
        ///     Initialize the HelpToolView instance.
        /// </summary>
        /// <param name="helpToolViewModel">The view model for the HelpToolView.</param>
        /// <exception cref="ArgumentNullException">Thrown when helpToolViewModel is null.</exception>
        public HelpToolView(HelpToolViewModel helpToolViewModel)
        {
            // Fails at once on a null view model, before the XAML is built.
            ValidationExtensions.AssertNotNull(helpToolViewModel, nameof(helpToolViewModel));
            InitializeComponent();
            DataContext = helpToolViewModel;
        }

        /// <summary>
        ///     The title of the tool view in the Main Window.
        /// </summary>
        public string Header
        {
            get { return ViewName; }
        }

        /// <summary>
        ///     The unique identifier of the tool view.
        /// </summary>
        public string ViewId
        {
            get { return ViewIdentifier; }
        }

        /// <summary>
        ///     Operation to be performed upon closing this view.
        /// </summary>
        public void Close()
        {
        }

        /// <summary>
        ///     Operation to be performed upon opening/activating this view.
        /// </summary>
        public void Open()
        {
        }

        /// <summary>
        /// Standard dispose pattern. Dispose(bool) has nothing to release yet, but subclasses can
        /// override it.
        /// </summary>
        public void Dispose()

        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)

        {
        }

        /// <summary>
        /// Shared by every credit hyperlink. A WPF Hyperlink outside a navigation host does not
        /// open its target on its own, so the URI is handed to the shell to open in the default
        /// handler.
        /// </summary>
        private void XRefUri_RequestNavigate(object sender, RequestNavigateEventArgs e)

        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));

            // Marks the event handled so WPF does not also try to navigate.
            e.Handled = true;
        }
    }
}
