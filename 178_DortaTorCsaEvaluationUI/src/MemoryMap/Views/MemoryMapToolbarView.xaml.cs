using System;
using System.Windows.Controls;
using DortaTor.Csa.Evaluation.UI.MemoryMap.ViewModels;

namespace DortaTor.Csa.Evaluation.UI.MemoryMap.Views
{
    /// <summary>
    /// Toolbar of the memory map view: the register and device commands of its view model.
    /// </summary>
    public partial class MemoryMapToolbarView : UserControl, IDisposable
    {
        public MemoryMapToolbarView(MemoryMapViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        public void Dispose()
        {
            // Detaches the bindings from the view model, which the memory map view disposes.
            DataContext = null;
        }
    }
}
