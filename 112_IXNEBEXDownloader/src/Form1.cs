/*
 * Hosts the main window: it finds the hardware plug-ins, feeds device arrivals and departures into
 * a connection queue, and serves the jobs the queue's processor runs through IMainIxnebexPanel.
 * Each public callback checks InvokeRequired and, off the UI thread, re-runs itself through the
 * synchronous Invoke, so a job's calls happen one after another on the UI thread. Shown units are
 * tracked in the static ConnectedControllers list, and paths the queue reports as present are kept
 * in a separate locked list. Each unit panel also receives the loader's vectors whenever the panel
 * is shown or the vectors change.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DortaTor.IXNEBEX.HardwareControl;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.PluginFinder;
using DortaTor.IXNEBEX.UI;
using IXNEBEXDownloader.AddRemovePanels;
using IXNEBEXDownloader.DeviceConnections;

namespace IXNEBEXDownloader
{
    /// <summary>
    /// Main window: one panel per connected IXNEBEX unit, beside the vector loader whose vectors
    /// every unit panel offers to its board. Connect and disconnect events go into a
    /// queue that a background processor turns into jobs, which call back through
    /// IMainIxnebexPanel; every such call is carried over to the UI thread.
    /// </summary>
    public partial class Form1 : Form, IMainIxnebexPanel
    {
        /// <summary>
        /// Units shown, in the order they connected; the remote service drives the first one.
        /// </summary>
        public static List<ConnectedController> ConnectedControllers = new List<ConnectedController>();

        /// <summary>
        /// Filled once at load; it stays empty when the plug-in finder throws. Jobs get this list
        /// itself through GetHardwareInterfaces.
        /// </summary>
        private readonly List<IHardwareInterface> hardwareInterfaces = new List<IHardwareInterface>();
        /// <summary>
        /// Paths the queue has reported as added and not yet removed, each held at most once. The
        /// queue's event handler and RefreshEvalBoards share it, so both take a lock on the list
        /// itself.
        /// </summary>
        private readonly List<string> connectedDevicePaths = new List<string>();
        private readonly IDeviceConnectionEventQueue connectionEventQueue = new DeviceConnectionEventQueue();
        private DeviceConnectionProcessor connectionProcessor;
        private IIndividualUnitControlManager unitControlManager;
        /// <summary>
        /// Null unless plug-in loading failed; when set, the status line shows it in place of the
        /// counts.
        /// </summary>
        private string pluginError;

        public Form1()
        {
            InitializeComponent();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // The manager must exist before the processor starts below, since ShowDevicePanel adds
            // panels through it.
            unitControlManager = new IndividualUnitControlManager(panel_units);

            try
            {
                hardwareInterfaces.AddRange(new HardwarePluginFinder().FindPlugins());
            }
            catch (Exception ex)
            {
                // The inner exception's message is used when there is one, otherwise the
                // exception's own; the form still opens with no plug-ins.
                pluginError = (ex.InnerException ?? ex).Message;
                Trace.WriteLine("No hardware plug-ins loaded: " + pluginError);
            }

            // The handler is attached before the processor starts and before any path is queued,
            // so the path list sees every change that follows.
            connectionEventQueue.DeviceConnectionChanged += ConnectionEventQueue_DeviceConnectionChanged;
            connectionProcessor = new DeviceConnectionProcessor(connectionEventQueue, DeviceConnectionJobFactory.GetInstance(), this);
            connectionProcessor.Start();

            // Init runs before the events are subscribed and before the boards are listed.
            DeviceController.Init();
            DeviceController.DeviceConnected += DeviceController_DeviceConnected;
            DeviceController.DeviceDisconnected += DeviceController_DeviceDisconnected;

            // Devices plugged in before the start arrive like any other.
            foreach (string path in DeviceController.ListControllerBoards().Concat(DeviceController.ListEvalBoards()))
            {
                connectionEventQueue.AddArrivedPath(path);
            }

            UpdateStatus();
        }

        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            // These are static events, so removing the handlers stops them reaching the closed
            // form and keeping it referenced.
            DeviceController.DeviceConnected -= DeviceController_DeviceConnected;
            DeviceController.DeviceDisconnected -= DeviceController_DeviceDisconnected;
        }

        private void DeviceController_DeviceConnected(string devPath, SupportedController controllerType)
        {
            // The controller type is not used; each path is queued the same way.
            connectionEventQueue.AddArrivedPath(devPath);
        }

        private void DeviceController_DeviceDisconnected(string devPath, SupportedController controllerType)
        {
            connectionEventQueue.AddDepartPath(devPath);
        }

        /// <summary>
        /// An ADD for a path already held is ignored. A REMOVE for an absent path does nothing, and
        /// other operation types change nothing.
        /// </summary>
        private void ConnectionEventQueue_DeviceConnectionChanged(object sender, DeviceConnectionChangedEventArgs e)
        {
            lock (connectedDevicePaths)
            {
                if (e.ConnectionType == DeviceConnectionOperationType.ADD && !connectedDevicePaths.Contains(e.DevicePath))
                {
                    connectedDevicePaths.Add(e.DevicePath);
                }
                else if (e.ConnectionType == DeviceConnectionOperationType.REMOVE)
                {
                    connectedDevicePaths.Remove(e.DevicePath);
                }
            }
        }

        public void ShowDevicePanel(IControllerDevice device)
        {
            if (InvokeRequired)
            {
                // Invoke blocks the job's thread until the UI thread has finished, so the job's
                // next call sees this one done.
                Invoke(new Action(() => ShowDevicePanel(device)));
                return;
            }

            IndividualUnitControl control = device.UnitControl();
            // The unit is recorded before its panel is added, so RefreshEvalBoards and vector
            // changes can already find it.
            ConnectedControllers.Add(new ConnectedController { Control = control, Device = device });
            unitControlManager.AddPanel(control);
            // A new panel gets the loader's current vectors at once rather than waiting for the
            // next change.
            HandVectorsTo(control);
            UpdateStatus();
        }

        public void RemoveDevicePanel(IControllerDevice device)
        {
            if (InvokeRequired)
            {
                Invoke(new Action(() => RemoveDevicePanel(device)));
                return;
            }

            // Devices are matched by reference; a device with no panel is ignored.
            int index = ConnectedControllers.FindIndex(c => c.Device == device);
            if (index < 0)
            {
                return;
            }

            IndividualUnitControl control = ConnectedControllers[index].Control;
            ConnectedControllers.RemoveAt(index);
            unitControlManager.RemovePanel(control);
            // The control is disposed only after the manager has removed it.
            control.Dispose();
            UpdateStatus();
        }

        public void RefreshEvalBoards(IControllerDevice device, string path)
        {
            if (InvokeRequired)
            {
                Invoke(new Action(() => RefreshEvalBoards(device, path)));
                return;
            }

            int index = ConnectedControllers.FindIndex(c => c.Device == device);
            if (index < 0)
            {
                return;
            }

            string[] paths;
            lock (connectedDevicePaths)
            {
                // A copy is taken under the lock so that the panel's refresh below runs without
                // holding it.
                paths = connectedDevicePaths.ToArray();
            }
            ConnectedControllers[index].Control.RefreshEvalBoards(paths);
        }

        private void dataFileLoader_VectorsChanged(object sender, EventArgs e)
        {
            foreach (ConnectedController connected in ConnectedControllers)
            {
                HandVectorsTo(connected.Control);
            }
        }

        /// <summary>
        /// Every vector of the loader is offered for both I and Q; the unit panel hands them on to
        /// its board's panel.
        /// </summary>
        private void HandVectorsTo(IndividualUnitControl control)
        {
            control.DataFilesI = dataFileLoader.LoadedFiles;
            control.DataFilesQ = dataFileLoader.LoadedFiles;
        }

        public IEnumerable<IHardwareInterface> GetHardwareInterfaces()
        {
            return hardwareInterfaces;
        }

        public void UpdateFirmware(IFirmwareUpdater device)
        {
            if (InvokeRequired)
            {
                Invoke(new Action(() => UpdateFirmware(device)));
                return;
            }

            using (FirmwareUpdateForm firmwareUpdateForm = new FirmwareUpdateForm(device))
            {
                // The modal dialog holds the job's Invoke until it closes, so in an arrival job
                // the unit's panel appears only after the update.
                firmwareUpdateForm.ShowDialog(this);
            }
        }

        private void UpdateStatus()
        {
            // Both controls fill the same area; exactly one of them is visible.
            label_noDevices.Visible = ConnectedControllers.Count == 0;
            panel_units.Visible = ConnectedControllers.Count > 0;
            // With plug-ins named A and B and one unit, this reads "2 hardware plug-in(s) A, B; 1
            // unit(s) connected".
            toolStripStatusLabel1.Text = pluginError != null
                ? "Hardware plug-ins not loaded: " + pluginError
                : hardwareInterfaces.Count + " hardware plug-in(s) " + string.Join(", ", hardwareInterfaces.Select(h => h.FriendlyName))
                  + "; " + ConnectedControllers.Count + " unit(s) connected";
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowAboutBox();
        }

        /// <summary>
        /// Lists this program and the DortaTor assemblies it has loaded, each with its version;
        /// an assembly that holds an IDllLicenseInfo can be opened to show its licence text.
        /// </summary>
        private void ShowAboutBox()
        {
            using (Form aboutBox = new Form())
            {
                aboutBox.Text = "About IXNEBEX";
                aboutBox.StartPosition = FormStartPosition.CenterParent;
                aboutBox.ClientSize = new System.Drawing.Size(320, 320);
                aboutBox.MinimizeBox = false;
                aboutBox.MaximizeBox = false;
                aboutBox.ShowInTaskbar = false;

                FlowLayoutPanel list = new FlowLayoutPanel
                {
                    Dock = DockStyle.Fill,
                    FlowDirection = FlowDirection.TopDown,
                    WrapContents = false,
                    AutoScroll = true
                };
                aboutBox.Controls.Add(list);

                Assembly program = typeof(Form1).Assembly;
                // Only loaded assemblies whose names start with "DortaTor" (ordinal) are taken,
                // sorted by name, and the program itself is put first.
                IEnumerable<Assembly> assemblies = AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => a != program && a.GetName().Name.StartsWith("DortaTor", StringComparison.Ordinal))
                    .OrderBy(a => a.GetName().Name);
                foreach (Assembly assembly in new[] { program }.Concat(assemblies))
                {
                    AboutBoxItem item = new AboutBoxItem();
                    // This keeps each item clear of the vertical scroll bar. With a 17-pixel bar
                    // and 3-pixel side margins it is 320 − 17 − 6 = 297.
                    item.Width = aboutBox.ClientSize.Width - SystemInformation.VerticalScrollBarWidth - item.Margin.Horizontal;
                    item.AssemblyName.Text = assembly.GetName().Name;
                    item.AssemblyVersion.Text = assembly.GetName().Version.ToString();
                    string licenseText = GetLicenseText(assembly);
                    if (licenseText != null)
                    {
                        // The item shows RTF; a plain licence text is converted first.
                        item.LicenseText = licenseText.StartsWith(@"{\rtf", StringComparison.Ordinal)
                            ? licenseText
                            : new RichTextBox { Text = licenseText }.Rtf;
                    }
                    // Only an item that has a licence text can be dropped down.
                    item.DropDownAble = licenseText != null;
                    list.Controls.Add(item);
                }

                aboutBox.ShowDialog(this);
            }
        }

        private static string GetLicenseText(Assembly assembly)
        {
            try
            {
                // This takes the first concrete type implementing IDllLicenseInfo that has a
                // public parameterless constructor, which Activator.CreateInstance below needs.
                Type licenseInfoType = assembly.GetTypes().FirstOrDefault(t => typeof(IDllLicenseInfo).IsAssignableFrom(t)
                    && !t.IsAbstract && !t.IsInterface && t.GetConstructor(Type.EmptyTypes) != null);
                return licenseInfoType == null ? null : ((IDllLicenseInfo)Activator.CreateInstance(licenseInfoType)).LicenseText;
            }
            catch (Exception ex)
            {
                // Any failure, such as types that cannot load, leaves the assembly listed without
                // a licence instead of breaking the about box.
                Trace.WriteLine("No licence text for " + assembly.GetName().Name + ": " + ex.Message);
                return null;
            }
        }
    }
}
