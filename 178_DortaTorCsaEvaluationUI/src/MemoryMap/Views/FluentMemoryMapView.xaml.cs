/*
 * Shows the memory map of an object node: setting ObjectNode builds a MemoryMapViewModel when the
 * node is an IMemoryMap, passes it to the paging section, register grid and bit-field grid and to
 * DataContext, creates a matching toolbar, then raises ContextChanged. Every new node first
 * releases the previous view model and toolbar, so no more than one pair is alive at a time.
 * Dispose runs the same release once and clears DataContext.
 */
using System;
using System.Windows;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.UI.MemoryMap.ViewModels;
using DortaTor.Csa.Objects;
using DortaTor.Csa.UI.Commands;
using DortaTor.Csa.UI.Management;
using DortaTor.Csa.UI.Management.Interfaces;

#pragma warning disable 67

namespace DortaTor.Csa.Evaluation.UI.MemoryMap.Views
{
    public sealed partial class FluentMemoryMapView : IObjectNodeView, IToolbarProvider, IDisposable
    {
        private readonly IMessageBoxService messageBox;
        /// <summary>
        /// Stays null when the one-argument constructor is used, and is then passed to the view
        /// model as null.
        /// </summary>
        private readonly MemoryMapConfiguration configuration;
        private readonly CommandManager commandManager;
        private IObjectNode objectNode;
        private MemoryMapViewModel viewModel;
        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="FluentMemoryMapView"/> class.
        /// </summary>
        /// <param name="messageBox">The message box pop up.</param>
        public FluentMemoryMapView(IMessageBoxService messageBox)
        {
            InitializeComponent();
            this.messageBox = messageBox;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FluentMemoryMapView"/> class.
        /// </summary>
        /// <param name="messageBox">The message box pop up.</param>
        /// <param name="configuration">The memory map configuration settings.</param>
        /// <param name="commandManager">The command manager.</param>
        public FluentMemoryMapView(
            IMessageBoxService messageBox,
            MemoryMapConfiguration configuration,
            CommandManager commandManager)
            : this(messageBox)
        {
            this.configuration = configuration;
            this.commandManager = commandManager;
        }

        public event EventHandler<EventArgs> ContextChanged;

        public IObjectNode ObjectNode
        {
            get => objectNode;
            // The view model is rebuilt on every assignment, even of the same node, and
            // ContextChanged is raised only afterwards, so handlers see the new Toolbar.
            set
            {
                objectNode = value;
                InitializeViewModel(objectNode as IMemoryMap);
                this.OnContextChanged(EventArgs.Empty);
            }
        }

        public UIElement Toolbar { get; private set; }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void InitializeViewModel(IMemoryMap memoryMap)
        {
            ReleaseViewModel();

            if (memoryMap != null)
            {
                // ObjectNode already returns the new node here, because the setter assigns
                // objectNode before calling this method.
                viewModel = new MemoryMapViewModel(memoryMap, ObjectNode.GetMediator(), messageBox, configuration, commandManager);
                Toolbar = new MemoryMapToolbarView(viewModel);
                this.PagingSection.ViewModel = viewModel;
                this.RegisterGrid.ViewModel = viewModel;
                this.BitFieldsGrid.ViewModel = viewModel;
            }
            else
            {
                // A node that is not an IMemoryMap leaves the view with no view model, no toolbar
                // and a null DataContext.
                viewModel = null;
            }

            this.DataContext = viewModel;
        }

        private void OnContextChanged(EventArgs e)
        {
            e.Raise(this, ref this.ContextChanged);
        }

        private void Dispose(bool disposing)
        {
            try
            {
                if (disposing && !this.disposed)
                {
                    this.ReleaseViewModel();
                    this.DataContext = null;
                }
            }
            finally
            {
                // Setting the flag in finally means a release that throws is not tried again by a
                // later Dispose; with disposing false only the flag is set.
                this.disposed = true;
            }
        }

        private void ReleaseViewModel()
        {
            // The toolbar is disposed first because it was built on the view model released below.
            if (Toolbar is MemoryMapToolbarView toolbarView)
            {
                toolbarView.Dispose();
                Toolbar = null;
            }

            if (viewModel != null)
            {
                // The child views are detached before the view model is disposed, so none of them
                // keeps a reference to a disposed instance.
                this.PagingSection.ViewModel = null;
                this.RegisterGrid.ViewModel = null;
                this.BitFieldsGrid.ViewModel = null;
                viewModel.Dispose();
                viewModel = null;
            }
        }
    }
}
