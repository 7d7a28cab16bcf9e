/*
 * Creates a designer window and a toolbar window that share one view model, the first time an
 * extension id is requested. The pair is kept in a static table keyed by that id, so later calls
 * for it return the same windows. Every method runs its work through OnUiThread, so callers on
 * other threads are handed to the WPF dispatcher and wait for the result.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using DeviceViewDesigner.Communication;
using DeviceViewDesigner.DataObjects;
using DeviceViewDesigner.ViewModels;
using DeviceViewDesigner.Views;

namespace DeviceViewDesigner
{
    /// <summary>
    /// Makes the designer and toolbar windows of a device (one pair an extension id) for the host that embeds
    /// them, and carries out the host's requests on them, on the application's UI thread.
    /// </summary>
    public class WindowFactory : IWindowFactory
    {
        /// <summary>
        /// Static, so the static Show, SetDevice and GetDeviceDiagramXml find windows made by any
        /// factory instance; keys ignore case, so "Abc" and "ABC" share one pair.
        /// </summary>
        private static readonly Dictionary<string, WindowInformation> Windows = new Dictionary<string, WindowInformation>(StringComparer.OrdinalIgnoreCase);
        private readonly Func<DeviceViewDesignerViewModel> createViewModel;

        public WindowFactory(Func<DeviceViewDesignerViewModel> createViewModel)
        {
            this.createViewModel = createViewModel;
        }

        public WindowHandles GetWindows(string path, string extensionId, bool showFileSection)
        {
            return OnUiThread(() =>
            {
                // A repeated call for an id that already has windows returns the existing handles
                // and ignores path and showFileSection.
                if (!Windows.TryGetValue(extensionId, out var info))
                {
                    var viewModel = createViewModel();
                    // The device is selected before OpenFile, so a file given by path replaces the
                    // device view that the device's extension supplied.
                    viewModel.SelectDevice(extensionId);
                    var designerWindow = new EmbeddableWindow { Title = "Device View Designer", Content = new DesignerView(viewModel) };
                    var toolbarWindow = new EmbeddableWindow { Title = "Toolbar", SizeToContent = SizeToContent.WidthAndHeight, Content = new ToolbarView(viewModel) };
                    if (!string.IsNullOrEmpty(path))
                    {
                        viewModel.OpenFile(path);
                    }

                    info = new WindowInformation(path, designerWindow, toolbarWindow, viewModel);
                    Windows[extensionId] = info;
                }

                return new WindowHandles(((EmbeddableWindow)info.DvdWindow).Handle, ((EmbeddableWindow)info.ToolbarWindow).Handle);
            });
        }

        public static void Show(string extensionId, WindowTypeEnum windowType)
        {
            OnUiThread(() =>
            {
                if (Windows.TryGetValue(extensionId, out var info))
                {
                    (windowType == WindowTypeEnum.MainWindow ? info.DvdWindow : info.ToolbarWindow).Show();
                }

                return true;
            });
        }

        /// <summary>
        /// Gets the device view designed in the windows of <paramref name="extensionId"/> (a DeviceModel element).
        /// </summary>
        public static string GetDeviceDiagramXml(string extensionId)
        {
            // An id with no windows yields a plain message instead of XML, so the caller gets text
            // either way.
            return OnUiThread(() => Windows.TryGetValue(extensionId, out var info) ? info.ViewModel.GetDeviceDiagramXml() : $"No designer is open for {extensionId}");
        }

        public static void SetDevice(string extensionId)
        {
            OnUiThread(() =>
            {
                if (Windows.TryGetValue(extensionId, out var info))
                {
                    info.ViewModel.SelectDevice(extensionId);
                }

                return true;
            });
        }

        private static T OnUiThread<T>(Func<T> action)
        {
            var dispatcher = Application.Current?.Dispatcher;
            // With no running Application, or when already on the UI thread, the action runs
            // inline; otherwise Invoke blocks until the dispatcher has run it.
            return dispatcher == null || dispatcher.CheckAccess() ? action() : dispatcher.Invoke(action);
        }
    }
}
