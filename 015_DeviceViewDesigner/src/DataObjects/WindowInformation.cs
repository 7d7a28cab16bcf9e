/*
 * Groups a path with its main designer window, toolbar window and view model; all four are set
 * once in the constructor and not validated, so any may be null.
 */
using System.Windows;
using DeviceViewDesigner.ViewModels;

namespace DeviceViewDesigner.DataObjects
{
    public class WindowInformation
    {
        public WindowInformation(string path, Window dvdWindow, Window toolbarWindow, DeviceViewDesignerViewModel viewModel)
        {
            Path = path;
            DvdWindow = dvdWindow;
            ToolbarWindow = toolbarWindow;
            ViewModel = viewModel;
        }

        public string Path { get; private set; }
        public DeviceViewDesignerViewModel ViewModel { get; private set; }
        public Window ToolbarWindow { get; private set; }
        public Window DvdWindow { get; private set; }

    }
}
