/*
 * A tool view that shows the hardware state monitor and hands its Context straight to a
 * HardwareMonitorViewModel, which is also its DataContext. Header and ViewId return fixed
 * constants, and Open and Close do nothing.
 */
using System.Windows.Controls;
using DortaTor.Csa.Hardware.UI.ViewModels;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.UI.Management;

namespace DortaTor.Csa.Hardware.UI.Views
{
    /// <summary>
    /// Interaction logic for HardwareMonitorToolbar.xaml
    /// </summary>
    public partial class HardwareMonitorToolbar : UserControl, IToolView, IContextAware
    {
        public const string ViewName = "Hardware State Monitor";
        public const string ViewIdentifier = "tool.hardwaremonitor";
        /// <summary>
        /// Set by either constructor and read by Context; the model-taking constructor does not
        /// check it for null.
        /// </summary>
        private HardwareMonitorViewModel monitorModel;

        public HardwareMonitorToolbar(HardwareMonitorViewModel model)
        {
            InitializeComponent();
            DataContext = model;
            monitorModel = model;
        }

        public HardwareMonitorToolbar() //Needed for designer
        {
            InitializeComponent();
            // The parameterless constructor builds its own view model, so the control works
            // without an injected one.
            monitorModel = new HardwareMonitorViewModel();
            DataContext = monitorModel;
        }

        /// <summary>
        /// Reads and writes go straight to the view model, so the view itself holds no context.
        /// </summary>
        public IObjectNode Context
        {
            get
            {
                return monitorModel.Context;
            }

            set
            {
                monitorModel.Context = value;
            }
        }

        public string Header
        {
            get
            {
                return ViewName;
            }
        }

        public string ViewId
        {
            get
            {
                return ViewIdentifier;
            }
        }

        public void Open()
        {
        }

        public void Close()
        {
        }
    }
}
