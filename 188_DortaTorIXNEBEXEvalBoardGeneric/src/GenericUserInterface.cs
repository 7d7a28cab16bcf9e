/*
 * Connects an IXNEBEX2 device to a WinForms panel for downloading I/Q data vectors and controlling
 * their playback. The constructor casts the device and subscribes to its download and
 * synchronization events. Setting Enabled to true reloads every control from the device. Each user
 * edit is then written straight to the matching device property. A download disables most controls
 * and starts an asynchronous transfer. The completion or error event, which may arrive off the UI
 * thread, enables them again through Invoke. The synchronization mode decides which of Play,
 * Pause, Stop and the slave status panel are shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

using DortaTor.IXNEBEX.Hardware.IXNEBEX2;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.Interfaces.HardwareDeviceTypes;
using DortaTor.Vector.Common;

namespace DortaTor.IXNEBEX.EvalBoard.Generic
{
    internal partial class GenericUserInterface : IEvalBoardDevice
    {

        #region Device Specific Members

            /// <summary>
            /// The concrete device, set once in the constructor. Every handler reads or writes its
            /// settings here. The designer part's Dispose detaches the same four event handlers
            /// from this field.
            /// </summary>
            private IXNEBEX2Device device;

            #region private fields

                /// <summary>Synchronization mode. Single, Master, Slave</summary>
                private SynchronizationModeE localSynchronizationMode = 0;                

                /// <summary>
                /// Reference to the IndividualUnitControl that owns this device control.
                /// Some specific control members may need acccess to the parent control class.
                /// </summary>
                private UI.IndividualUnitControl parent_control;

                /// <summary>Flag for IsEnabled</summary>
                private Boolean isFixedSource = false;

                private List<DataVector> available_filesI = new List<DataVector>();
                private List<DataVector> available_filesQ = new List<DataVector>();
                private DataVector NoneFile = new NullVector();

            #endregion
        #endregion

        internal delegate void dDataChanged();

        /// <summary>Creates the user interface for the given hardware device</summary>
        public GenericUserInterface(IHardwareDevice device, UI.IndividualUnitControl parent)
        {
            // Must run first: it creates the vector selection boxes and timers that the lines
            // below and the device event handlers use.
            InitializeComponent();
            parent_control = parent;
            // A plain cast, so passing any IHardwareDevice that is not an IXNEBEX2Device throws
            // InvalidCastException before any event is hooked.
            this.device = (IXNEBEX2Device)device;
            // The events are attached through the parameter, which is the same object stored in
            // the field, so Dispose can detach them through the field. Completion, status and
            // error may be raised on a device thread, which is why those handlers marshal to the
            // UI thread.
            device.DownloadDataVectorAsyncCompleted += new DownloadDataVectorCompletedEventHandler(device_DownloadDataVectorAsyncCompleted);
            device.DownloadDataVectorStatusUpdate += new DownloadDataVectorStatusUpdateEventHandler(device_DownloadDataVectorStatusUpdate);
            device.DownloadDataVectorError += new DownloadDataVectorErrorEventHandler(device_DownloadDataVectorError);
            device.SynchronizationModeChanged += new SynchronizationModeEventHandler(device_SynchronizationModeChanged);
            // Both boxes are initialized with the device's FriendlyName before the control is
            // shown.
            vectorSelectionBoxI.Initialize(device.FriendlyName);
            vectorSelectionBoxQ.Initialize(device.FriendlyName);
        }



        #region Overridden properties
            public override string UID
            {
                // A fixed identifier, the same for every instance.
                get { return "Generic"; }
            }

            /// <summary>
            /// This method identifies if the device will implement the blink command
            /// </summary>
            /// <remarks>
            /// This flag will be used in conjunction with the DataVector selection.
            /// When blinking is not allowed the user can never use the BIST vector.
            /// </remarks>
            public override Boolean CanBlink
            {
                get { return false; }
            }


            /// <summary>
            /// Operations related to hardware port configuration
            /// </summary>
            /// <remarks>
            /// This device is the Generic device that can be used to load a custom syle.
            /// In order to support this, we pass a PortConfiguration with blank filename
            /// </remarks>
            public override PortConfiguration[] ValidPortConfigurations
            {
                get
                {
                    // Builds a new array on every read: eight fixed configurations plus a
                    // "Browse..." entry whose FileName is empty. The DisplayName suffix matters
                    // later: the three entries ending in "(SMA)" take the SMA branch of the
                    // LoadedConfiguration setter, and the others, including "LVDS (DCO) Standard"
                    // and "Browse...", take the DCO branch.
                    return new PortConfiguration[]
                    {
                        new PortConfiguration() { FileName = "LVDS (DCO)", DisplayName = "LVDS (DCO)" },
                        new PortConfiguration() { FileName = "LVDS (DCO) Std", DisplayName = "LVDS (DCO) Standard" },
                        new PortConfiguration() { FileName = "LVCMOS-3.3V (SMA)", DisplayName = "LVCMOS-3.3V (SMA)" },
                        new PortConfiguration() { FileName = "LVCMOS-2.5V (SMA)", DisplayName = "LVCMOS-2.5V (SMA)" },
                        new PortConfiguration() { FileName = "LVCMOS-1.8V (SMA)", DisplayName = "LVCMOS-1.8V (SMA)" },
                        new PortConfiguration() { FileName = "LVCMOS-3.3V (DCO)", DisplayName = "LVCMOS-3.3V (DCO)" },
                        new PortConfiguration() { FileName = "LVCMOS-2.5V (DCO)", DisplayName = "LVCMOS-2.5V (DCO)" },
                        new PortConfiguration() { FileName = "LVCMOS-1.8V (DCO)", DisplayName = "LVCMOS-1.8V (DCO)" },
                        new PortConfiguration() { FileName = "", DisplayName = "Browse..." }
                    };
                }
            }


            /// <summary>When the control becomes enabled, its settings are reloaded from the device</summary>
            public override Boolean Enabled
            {
                get { return base.Enabled; }
                set
                {
                    // The base value is set first. The device is re-read only on a change to true;
                    // disabling leaves the device untouched.
                    base.Enabled = value;
                    if (value)
                    {
                        // nowEnabled touches many controls, so a call from another thread is
                        // marshalled with Invoke, which blocks until the reload finishes.
                        if (InvokeRequired)
                            Invoke(new MethodInvoker(() => nowEnabled()));
                        else
                            nowEnabled();
                    }
                }
            }


            /// <summary>
            /// Copies the device state into the controls. Setting a NumericUpDown Value raises
            /// ValueChanged when the value differs, and those handlers write the same value back to
            /// the device. Setting SelectedIndex in code does not raise SelectionChangeCommitted,
            /// so the combo handlers stay quiet here.
            /// </summary>
            private void nowEnabled()
            {
                // Cleared first so that repeated enables do not add the enum names again.
                comboBox_multiBoardSync.Items.Clear();                
                foreach (string name in Enum.GetNames(typeof(SynchronizationModeE)))
                    comboBox_multiBoardSync.Items.Add(name);                

                // Any exception from a device read or a control assignment jumps to the catch,
                // which applies defaults. NumericUpDown throws ArgumentOutOfRangeException outside
                // its range: the data width allows 0 to 16 and the offset and count allow 0 to
                // 4294967296 (2^32). A device DataWidth of 20 therefore lands in the catch, and so
                // does a PlayCount of 5000000000.
                try
                {
                    //load local properties from device                
                    numericUpDown_dataWidth.Value = device.DataWidth;
                    // Uses the enum's integer value as the item index: 0 shows "MSB Justified" and
                    // 1 shows "LSB Justified". Any other value throws and falls through to the
                    // catch.
                    comboBox_dataAlignment.SelectedIndex = (int)device.DataAlignment;
                    // Loop maps to item 0 with the count editor greyed. Any other play mode shows
                    // "Count" (item 1) and enables the editor.
                    if ((PlayModeE)device.PlayMode == PlayModeE.Loop)
                    {
                        comboBox_playMode.SelectedIndex = 0;
                        label_playModeCount.Enabled = false;
                        numericUpDown_playModeCount.Enabled = false;
                    }
                    else
                    {
                        comboBox_playMode.SelectedIndex = 1;
                        label_playModeCount.Enabled = true;
                        numericUpDown_playModeCount.Enabled = true;
                    }
                    // Converted to decimal for the editor. A value above 2^32 throws here.
                    numericUpDown_playModeCount.Value = (decimal)device.PlayCount;                                                                                                                                            
                    // Shown in hexadecimal by the editor, with the same 2^32 limit as the count.
                    numericUpDown_startOffset.Value = device.PlayStartAddress;

                    // Selects by enum name. If the name is not in the list, IndexOf returns -1 and
                    // the combo is left with no selection.
                    comboBox_multiBoardSync.SelectedIndex = comboBox_multiBoardSync.Items.IndexOf(((SynchronizationModeE)device.SynchronizationMode).ToString());
                    comboBox_dataAlignment.Enabled = true;
                    numericUpDown_dataWidth.Enabled = true;
                    comboBox_framesync_mode.Enabled = true;
                    // Maps each frame-sync value to its position in the designer's item list, the
                    // inverse of comboBox_framesync_mode_SelectionChangeCommitted. For example,
                    // FrameSync_DCI_8 selects item 3, "DCI / 8". A value with no case leaves the
                    // selection unchanged.
                    switch (device.FrameSyncMode)
                    {
                        case eFrameSyncMode.FrameSync_DCI_2:
                            comboBox_framesync_mode.SelectedIndex = 1;
                            break;
                        case eFrameSyncMode.FrameSync_DCI_4:
                            comboBox_framesync_mode.SelectedIndex = 2;
                            break;                        
                        case eFrameSyncMode.FrameSync_DCI_8:
                            comboBox_framesync_mode.SelectedIndex = 3;
                            break;
                        case eFrameSyncMode.FrameSync_DCI_16:
                            comboBox_framesync_mode.SelectedIndex = 4;
                            break;
                        case eFrameSyncMode.FrameSync_DCI_32:
                            comboBox_framesync_mode.SelectedIndex = 5;
                            break;
                        case eFrameSyncMode.FrameSync_DCI_64:
                            comboBox_framesync_mode.SelectedIndex = 6;
                            break;
                        case eFrameSyncMode.FrameSync_OS_1:
                            comboBox_framesync_mode.SelectedIndex = 7;
                            break;
                        case eFrameSyncMode.FrameSync_OS_2:
                            comboBox_framesync_mode.SelectedIndex = 8;
                            break;
                        case eFrameSyncMode.FrameSync_OS_3:
                            comboBox_framesync_mode.SelectedIndex = 9;
                            break;
                        case eFrameSyncMode.FrameSync_OS_4:
                            comboBox_framesync_mode.SelectedIndex = 10;
                            break;
                        case eFrameSyncMode.FrameSync_OS_5:
                            comboBox_framesync_mode.SelectedIndex = 11;
                            break;
                        case eFrameSyncMode.FrameSync_OS_6:
                            comboBox_framesync_mode.SelectedIndex = 12;
                            break;
                        case eFrameSyncMode.FrameSync_OS_7:
                            comboBox_framesync_mode.SelectedIndex = 13;
                            break;
                        case eFrameSyncMode.FrameSync_None:
                            comboBox_framesync_mode.SelectedIndex = 0;
                            break;
                    }
                    // The designer sets this timer to tick every 1000 ms.
                    timer_dcoDetect.Enabled = true;                    
                    // Called directly rather than waiting for the device event, so the button
                    // visibility matches the mode that was just read.
                    device_SynchronizationModeChanged(device.SynchronizationMode);
                }
                catch (Exception)
                {                    
                    // Fallback state: Loop mode, zero count and offset, the first sync entry and
                    // frame-sync "None". Zeroing the two editors fires their ValueChanged
                    // handlers, so the device also receives 0 for PlayCount and PlayStartAddress
                    // whenever the old value differed.
                    comboBox_playMode.SelectedIndex = 0;
                    label_playModeCount.Enabled = false;
                    numericUpDown_playModeCount.Enabled = false;
                    numericUpDown_playModeCount.Value = 0;              
                    numericUpDown_startOffset.Value = 0;

                    comboBox_multiBoardSync.SelectedIndex = 0;                    
                    comboBox_dataAlignment.Enabled = true;
                    numericUpDown_dataWidth.Enabled = true;
                    comboBox_framesync_mode.Enabled = true;
                    comboBox_framesync_mode.SelectedIndex = 0;
                    timer_dcoDetect.Enabled = true;
                }
                finally
                {
                    // Both boxes are made visible whether the reads succeeded or not.
                    vectorSelectionBoxQ.Visible = true;
                    vectorSelectionBoxI.Visible = true;
                }
            }


            /// <summary>
            /// Wired to Load by the designer; no work happens at load time.
            /// </summary>
            private void GenericUserInterface_Load(object sender, EventArgs e)
            {
            }





            /// <summary>
            /// Write-only override. The base receives the value first. Only the DisplayName suffix
            /// then picks the branch, and a null value throws at DisplayName.
            /// </summary>
            public override PortConfiguration LoadedConfiguration
            {
                set
                {
                    base.LoadedConfiguration = value;

                    // For example, "LVCMOS-2.5V (SMA)" clears and locks the sync-input option and
                    // offers the CMOS delay option. "LVDS (DCO)" restores sync input from the
                    // device and switches the delay off. Setting Checked fires the checkbox
                    // handlers, so those writes also reach the device when the state changes.
                    if (value.DisplayName.EndsWith("(SMA)"))
                    {
                        checkBox_enableSyncIn.Enabled = false;
                        checkBox_enableSyncIn.Checked = false;
                        checkBox_enableCMOSdelay.Enabled = true;
                    }
                    else
                    {
                        checkBox_enableSyncIn.Enabled = true;
                        checkBox_enableSyncIn.Checked = device.EnableSyncInput;
                        checkBox_enableCMOSdelay.Enabled = false;
                        label1.Enabled = false;
                        numericEdit_CMOSdelay.Enabled = false;
                        // Unchecking here runs checkBox_enableCMOSdelay_CheckedChanged when it was
                        // checked, which writes a CMOSDelay of 0.
                        checkBox_enableCMOSdelay.Checked = false;
                    }
                }
            }



            /// <summary>
            /// Receives the percentage from the device. The progress bar keeps its default 0 to 100
            /// range, so a value outside it would throw ArgumentOutOfRangeException. The assignment
            /// is marshalled when the event comes from another thread.
            /// </summary>
            private void device_DownloadDataVectorStatusUpdate( Int32 percentComplete)
            {
                if (progressBar_downloadProgress.InvokeRequired)
                    progressBar_downloadProgress.Invoke(new MethodInvoker(() => progressBar_downloadProgress.Value = percentComplete));
                else
                    progressBar_downloadProgress.Value = percentComplete;
            }

            

            /// <summary>
            /// Runs when a download finishes, so it must leave the panel usable in every case. It can
            /// run on a device thread, which is why each control is touched through Invoke when
            /// InvokeRequired.
            /// </summary>
            private void device_DownloadDataVectorAsyncCompleted()
            {
                //if in slave mode, start playback
                if (device.SynchronizationMode == SynchronizationModeE.Slave)
                {
                    // In slave mode playback is started here instead of from the Play button,
                    // which is hidden in that mode. Without a data clock, only a warning is shown and
                    // the controls are still re-enabled below.
                    if (device.DataClockDetected)
                    {
                        // Only TimeoutException is caught. Any other exception from StartPlayback
                        // leaves this handler before the controls below are enabled again.
                        try
                        {
                            device.StartPlayback();
                            // The Timer is a component, not a control, so the form's own Invoke is
                            // used to switch it on from a device thread.
                            if (this.InvokeRequired)
                                this.Invoke(new MethodInvoker(() => timer_pollPlaybackDone.Enabled = true));
                            else
                                timer_pollPlaybackDone.Enabled = true;
                        }
                        catch (TimeoutException tOutEx)
                        {
                            // Shown from whichever thread raised the completion event.
                            MessageBox.Show("A timeout error occurred while attempting to enter slave mode!\n\n" + tOutEx.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    else
                    {
                        MessageBox.Show("No Data Clock was detected. Slave download cannot finish.", "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }

                }

                // Turns back on what button_download_Click turned off, with two exceptions: Pause
                // and Stop stay disabled until Play is pressed, and playback has already been
                // started above in slave mode.
                if (button_play.InvokeRequired)
                    button_play.Invoke(new MethodInvoker(() => button_play.Enabled = true));
                else
                    button_play.Enabled = true;

                if (button_download.InvokeRequired)
                    button_download.Invoke(new MethodInvoker(() => button_download.Enabled = true));
                else
                    button_download.Enabled = true;

                if (vectorSelectionBoxI.InvokeRequired)
                    vectorSelectionBoxI.Invoke(new MethodInvoker(() => vectorSelectionBoxI.Enabled = true));
                else
                    vectorSelectionBoxI.Enabled = true;

                if (vectorSelectionBoxQ.InvokeRequired)
                    vectorSelectionBoxQ.Invoke(new MethodInvoker(() => vectorSelectionBoxQ.Enabled = true));
                else
                    vectorSelectionBoxQ.Enabled = true;
                
                if (numericUpDown_startOffset.InvokeRequired)
                    numericUpDown_startOffset.Invoke(new MethodInvoker(() => numericUpDown_startOffset.Enabled = true));
                else
                    numericUpDown_startOffset.Enabled = true;

                // Resets the bar to its Minimum, 0 by default, ready for the next download.
                if (progressBar_downloadProgress.InvokeRequired)
                    progressBar_downloadProgress.Invoke(new MethodInvoker(() => progressBar_downloadProgress.Value = (int)progressBar_downloadProgress.Minimum));
                else
                    progressBar_downloadProgress.Value = (int)progressBar_downloadProgress.Minimum;

                if (comboBox_playMode.InvokeRequired)
                    comboBox_playMode.Invoke(new MethodInvoker(() => comboBox_playMode.Enabled = true));
                else
                    comboBox_playMode.Enabled = true;

                if (comboBox_multiBoardSync.InvokeRequired)
                    comboBox_multiBoardSync.Invoke(new MethodInvoker(() => comboBox_multiBoardSync.Enabled = true));
                else
                    comboBox_multiBoardSync.Enabled = true;
                
                if (button_idlePattern.InvokeRequired)
                    button_idlePattern.Invoke(new MethodInvoker(() => button_idlePattern.Enabled = true));
                else
                    button_idlePattern.Enabled = true;

                if (numericUpDown_dataWidth.InvokeRequired)
                    numericUpDown_dataWidth.Invoke(new MethodInvoker(() => numericUpDown_dataWidth.Enabled = true));
                else
                    numericUpDown_dataWidth.Enabled = true;

                if (comboBox_dataAlignment.InvokeRequired)
                    comboBox_dataAlignment.Invoke(new MethodInvoker(() => comboBox_dataAlignment.Enabled = true));
                else
                    comboBox_dataAlignment.Enabled = true;

                // Restarts the data clock check that the download had stopped.
                if (this.InvokeRequired)
                    this.Invoke(new MethodInvoker(() => timer_dcoDetect.Enabled = true));
                else
                    timer_dcoDetect.Enabled = true;

                if (comboBox_framesync_mode.InvokeRequired)
                    comboBox_framesync_mode.Invoke(new MethodInvoker(() => comboBox_framesync_mode.Enabled = true));
                else
                    comboBox_framesync_mode.Enabled = true;

                // panel1 holds the whole Data Playback group, so enabling it re-enables every
                // child in the group at once.
                if (panel1.InvokeRequired)
                    panel1.Invoke(new MethodInvoker(() => panel1.Enabled = true));
                else
                    panel1.Enabled = true;
                

            }



            /// <summary>
            /// Shows the device's message together with recovery hints, then restores the controls.
            /// It may run on a device thread.
            /// </summary>
            private void device_DownloadDataVectorError( Exception ex)
            {
                MessageBox.Show("An error occurred while attempting to download the data vector:\n\n" + ex.Message + "\n\n" + "Many errors can be resolved by re-selecting the Port Configuration of the IXNEBEX, or by power-cycling the IXNEBEX.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // The controls disabled by the download are enabled again after an error, without
                // starting playback.
                RestoreControlsAfterFailedDownload();
            }

            /// <summary>
            /// Enables the same controls as the completion handler, but never starts playback. A
            /// call from another thread re-invokes this method on the UI thread and returns, so the
            /// body runs only on the UI thread.
            /// </summary>
            private void RestoreControlsAfterFailedDownload()
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new MethodInvoker(RestoreControlsAfterFailedDownload));
                    return;
                }
                button_play.Enabled = true;
                button_download.Enabled = true;
                vectorSelectionBoxI.Enabled = true;
                vectorSelectionBoxQ.Enabled = true;
                numericUpDown_startOffset.Enabled = true;
                progressBar_downloadProgress.Value = (int)progressBar_downloadProgress.Minimum;
                comboBox_playMode.Enabled = true;
                comboBox_multiBoardSync.Enabled = true;
                button_idlePattern.Enabled = true;
                numericUpDown_dataWidth.Enabled = true;
                comboBox_dataAlignment.Enabled = true;
                timer_dcoDetect.Enabled = true;
                comboBox_framesync_mode.Enabled = true;
                panel1.Enabled = true;
            }

            /// <summary>
            /// Reached from the device event and directly from nowEnabled. The new mode is stored
            /// in localSynchronizationMode.
            /// </summary>
            private void device_SynchronizationModeChanged( SynchronizationModeE NewMode)
            {
                localSynchronizationMode = NewMode;

                // Slave hides all three playback buttons. The status panel, which the designer
                // places at the same position as Play, takes their place. Playback in this mode
                // starts from the download completion handler.
                if (NewMode == SynchronizationModeE.Slave)
                {
                    button_play.Visible = false;
                    button_pause.Visible = false;
                    button_stop.Visible = false;
                    panel_slaveStatus.Visible = true;

                }
                else if (NewMode == SynchronizationModeE.Master)
                {
                    // Master offers Play and Stop but not Pause.
                    button_play.Visible = true;
                    button_pause.Visible = false;
                    button_stop.Visible = true;
                    panel_slaveStatus.Visible = false;
                }
                else //SynchronizationModeE.NotSynchronized:
                {
                    // Any mode other than Slave or Master shows all three buttons.
                    button_play.Visible = true;
                    button_pause.Visible = true;
                    button_stop.Visible = true;
                    panel_slaveStatus.Visible = false;
                }
            }

            private void comboBox_multiBoardSync_SelectionChangeCommitted(object sender, EventArgs e)
            {
                // The cases match the names listed from SynchronizationModeE in nowEnabled; any
                // other name changes nothing. Here Master hides Pause, as
                // device_SynchronizationModeChanged does for Master.
                switch (comboBox_multiBoardSync.SelectedItem.ToString())
                {
                    // SelectionChangeCommitted fires only for a user's pick from the list, so
                    // SelectedItem holds one of the enum names here.
                    case "Master":
                        device.SynchronizationMode = SynchronizationModeE.Master;
                        button_play.Visible = true;
                        button_pause.Visible = false;
                        button_stop.Visible = true;
                        break;
                    case "Slave":
                        device.SynchronizationMode = SynchronizationModeE.Slave;                        
                        button_play.Visible = false;
                        button_pause.Visible = false;
                        button_stop.Visible = false;
                        break;
                    case "Single":
                    case "NotSynchronized":
                        device.SynchronizationMode = SynchronizationModeE.NotSynchronized;
                        button_play.Visible = true;
                        button_pause.Visible = true;
                        button_stop.Visible = true;
                        break;
                }
            }

            /// <summary>
            /// Maps the display text back to the enum. The case strings must match the designer's
            /// item texts exactly, and any text that does not match falls to default and leaves the
            /// device unchanged.
            /// </summary>
            private void comboBox_framesync_mode_SelectionChangeCommitted(object sender, EventArgs e)
            {
                switch (comboBox_framesync_mode.SelectedItem.ToString())
                {
                    case "None":
                        device.FrameSyncMode = eFrameSyncMode.FrameSync_None;
                        break;
                    case "DCI / 2":
                        device.FrameSyncMode = eFrameSyncMode.FrameSync_DCI_2;
                        break;
                    case "DCI / 4":
                        device.FrameSyncMode = eFrameSyncMode.FrameSync_DCI_4;
                        break;
                    case "DCI / 8":
                        device.FrameSyncMode = eFrameSyncMode.FrameSync_DCI_8;
                        break;
                    case "DCI / 16":
                        device.FrameSyncMode = eFrameSyncMode.FrameSync_DCI_16;
                        break;
                    case "DCI / 32":
                        device.FrameSyncMode = eFrameSyncMode.FrameSync_DCI_32;
                        break;
                    case "DCI / 64":
                        device.FrameSyncMode = eFrameSyncMode.FrameSync_DCI_64;
                        break;
                    case "One-Shot, 1 DCI cycles wide":
                        device.FrameSyncMode = eFrameSyncMode.FrameSync_OS_1;
                        break;
                    case "One-Shot, 2 DCI cycles wide":
                        device.FrameSyncMode = eFrameSyncMode.FrameSync_OS_2;
                        break;
                    case "One-Shot, 3 DCI cycles wide":
                        device.FrameSyncMode = eFrameSyncMode.FrameSync_OS_3;
                        break;
                    case "One-Shot, 4 DCI cycles wide":
                        device.FrameSyncMode = eFrameSyncMode.FrameSync_OS_4;
                        break;
                    case "One-Shot, 5 DCI cycles wide":
                        device.FrameSyncMode = eFrameSyncMode.FrameSync_OS_5;
                        break;
                    case "One-Shot, 6 DCI cycles wide":
                        device.FrameSyncMode = eFrameSyncMode.FrameSync_OS_6;
                        break;
                    case "One-Shot, 7 DCI cycles wide":
                        device.FrameSyncMode = eFrameSyncMode.FrameSync_OS_7;
                        break;
                    default:
                        break;
                        
                }
            }

            private void button_idlePattern_Click(object sender, EventArgs e)
            {
                // Shown modally with this control as owner. The using block disposes the form
                // after it closes.
                using (Form_idlePattern form_idlePattern = new Form_idlePattern(device))
                {
                    form_idlePattern.ShowDialog(this);
                }
            }

            /// <summary>
            /// Both radio buttons raise CheckedChanged on every switch, once when checked and once
            /// when unchecked, so each handler acts only when its own button becomes checked.
            /// </summary>
            private void radioButton_indepVectors_CheckedChanged(object sender, EventArgs e)
            {
                if (radioButton_indepVectors.Checked)
                {
                    label_Idatavector.Text = "I Data Vector:";
                    label_qdatavector.Text = "Q Data Vector:";
                    label_Idatavector.Visible = true;
                    label_qdatavector.Visible = true;

                    vectorSelectionBoxQ.Visible = true;
                    vectorSelectionBoxQ.FixedVector = vectorSelectionBoxI.FixedVector;
                }
            }

            private void radioButton_interleavedVect_CheckedChanged(object sender, EventArgs e)
            {
                if (radioButton_interleavedVect.Checked)
                {
                    label_Idatavector.Text = "Data Vector:";
                    label_Idatavector.Visible = true;
                    label_qdatavector.Visible = false;
                    vectorSelectionBoxQ.Visible = false;
                }
            }

            /// <summary>
            /// Any text other than "Loop" counts as Count mode. The count editor is enabled only in
            /// that mode.
            /// </summary>
            private void comboBox_playMode_SelectionChangeCommitted(object sender, EventArgs e)
            {
                if (comboBox_playMode.SelectedItem.ToString() == "Loop")
                {
                    label_playModeCount.Enabled = false;
                    numericUpDown_playModeCount.Enabled = false;
                    device.PlayMode = PlayModeE.Loop;
                }
                else
                {
                    label_playModeCount.Enabled = true;
                    numericUpDown_playModeCount.Enabled = true;
                    device.PlayMode = PlayModeE.Count;
                }
            }

            private void numericUpDown_playModeCount_ValueChanged(object sender, EventArgs e)
            {
                // The editor's range of 0 to 2^32 always fits in UInt64. This also fires when
                // nowEnabled or its fallback changes the value in code.
                device.PlayCount = (UInt64)numericUpDown_playModeCount.Value;
            }

            private void numericUpDown_startOffset_ValueChanged(object sender, EventArgs e)
            {
                // Written on every change; button_download_Click writes it once more after
                // starting a download.
                device.PlayStartAddress = (UInt64)numericUpDown_startOffset.Value;
            }

            private void numericUpDown_dataWidth_ValueChanged(object sender, EventArgs e)
            {
                // The editor limits the width to 0 to 16 bits.
                device.DataWidth = (int)numericUpDown_dataWidth.Value;
            }

            private void comboBox_dataAlignment_SelectionChangeCommitted(object sender, EventArgs e)
            {
                // Any selection other than "LSB Justified" maps to MSB justification.
                if (comboBox_dataAlignment.SelectedItem.ToString() == "LSB Justified")
                    device.DataAlignment = DataAlignmentE.LSBJustify;
                else
                    device.DataAlignment = DataAlignmentE.MSBJustify;
            }


            #region playback-buttons click events

            /// <summary>
            /// Validates the selection, then locks the settings controls while an asynchronous
            /// download runs. The controls are enabled again by
            /// device_DownloadDataVectorAsyncCompleted, by device_DownloadDataVectorError, or by
            /// the catch below if the call itself throws.
            /// </summary>
            private void button_download_Click(object sender, EventArgs e)
            {
                this.Cursor = Cursors.WaitCursor;
                if (vectorSelectionBoxI.SelectedVector.Count() == 0 && vectorSelectionBoxQ.SelectedVector.Count() == 0)
                {
                    MessageBox.Show("Please select at least one valid data vector to download", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // With nothing to send, the button stays disabled until
                    // vectorSelectionBox_VectorChangeCommitted enables it again.
                    button_download.Enabled = false;
                    this.Cursor = Cursors.Default;
                    return;
                }
                // The data clock check is paused for the whole transfer, and both end handlers
                // restart it.
                timer_dcoDetect.Enabled = false;
                button_pause.Enabled = false;
                button_play.Enabled = false;
                button_stop.Enabled = false;
                button_download.Enabled = false;
                vectorSelectionBoxI.Enabled = false;
                vectorSelectionBoxQ.Enabled = false;
                numericUpDown_startOffset.Enabled = false;
                button_idlePattern.Enabled = false;
                comboBox_playMode.Enabled = false;
                comboBox_multiBoardSync.Enabled = false;
                numericUpDown_dataWidth.Enabled = false;
                comboBox_dataAlignment.Enabled = false;
                comboBox_framesync_mode.Enabled = false;
                panel1.Enabled = false;
                textBox_dcoFreq.Select(0, 0);
                // Repaints at once, so the disabled state appears before the download call starts.
                this.Refresh();
                textBox_dcoFreq.Select(0, 0);//clear any highlighted selections. 
                this.Cursor = Cursors.Default;
                try
                {
                    if(radioButton_interleavedVect.Checked)
                    {
                        device.DownloadInterleavedVectorAsync(vectorSelectionBoxI.SelectedVector, 2);
                    }
                    else
                    {
                        device.DownloadDataVectorAsync(vectorSelectionBoxI.SelectedVector, vectorSelectionBoxQ.SelectedVector);
                    }
                    // Written after the download starts, so the device uses the offset currently
                    // in the editor.
                    device.PlayStartAddress = (UInt64)this.numericUpDown_startOffset.Value;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred while attempting to download vectors into the IXNEBEX:\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // If the asynchronous download cannot be started, no completion event follows,
                    // so the controls are re-enabled here, without starting playback.
                    this.RestoreControlsAfterFailedDownload();
                }
            }



            /// <summary>
            /// Playback starts only with a data clock present. Play and Download are locked during
            /// the synchronous StartPlayback. On success, Pause, Stop and the poll timer are
            /// enabled. On a timeout, Play is enabled again. Download and the cursor are restored
            /// in every case by the finally block.
            /// </summary>
            private void button_play_Click(object sender, EventArgs e)
            {
                if (device.DataClockDetected)
                {
                    try
                    {
                        button_play.Enabled = false;
                        button_download.Enabled = false;
                        this.Cursor = Cursors.WaitCursor;

                        device.StartPlayback();

                        timer_pollPlaybackDone.Enabled = true;
                        button_pause.Enabled = true;
                        button_stop.Enabled = true;
                    }
                    catch (TimeoutException tOutEx)
                    {
                        MessageBox.Show("A timeout error occured while attempting to start playback!\n\n" + tOutEx.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        button_play.Enabled = true;
                    }
                    finally
                    {
                        button_download.Enabled = true;
                        this.Cursor = Cursors.Default;
                    }
                }
                else
                    MessageBox.Show("No Data Clock was detected. Playback cannot start.", "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

            }



            private void button_pause_Click(object sender, EventArgs e)
            {
                // After a pause, Play resumes and Stop ends playback. Pause stays unavailable
                // until Play is pressed again.
                device.PausePlayback();
                button_play.Enabled = true;
                button_stop.Enabled = true;
                button_pause.Enabled = false;
            }



            private void button_stop_Click(object sender, EventArgs e)
            {
                // After a stop, only Play is offered again.
                device.StopPlayback();
                button_pause.Enabled = false;
                button_play.Enabled = true;
                button_stop.Enabled = false;
            }
            #endregion

            #region data-loading stuff, determining whether settings have changed, etc

                

                /// <summary>
                /// Reads and writes the control's own BackColor.
                /// </summary>
                public Color BackgroundColor
                {
                    get
                    {
                        return BackColor;
                    }
                    set
                    {
                        BackColor = value;
                    }
                }

                /// <summary>Fixed Vector implementation of both vector selection boxes</summary>
                /// <remarks>Since this control is the "USER" control, it can control FixedVector implementation</remarks>
                public override Boolean FixedVectorSource
                {
                    // The value is stored and pushed to both selection boxes at once.
                    set
                    {
                        isFixedSource = value;
                        vectorSelectionBoxI.FixedVector = isFixedSource;
                        vectorSelectionBoxQ.FixedVector = isFixedSource;
                    }
                    get { return isFixedSource; }
                }

                /// <summary>Sets the label that will be displayed when placed in FixedVector mode</summary>
                public override String FixedVectorSourceILabel
                {
                    set { vectorSelectionBoxI.FixedVectorText = value;}
                    get { return vectorSelectionBoxI.FixedVectorText; }
                }

                /// <summary>Sets the label that will be displayed when placed in FixedVector mode</summary>
                public override String FixedVectorSourceQLabel
                {
                    // Passes straight through to the Q box.
                    set { vectorSelectionBoxQ.FixedVectorText = value; }
                    get { return vectorSelectionBoxQ.FixedVectorText; }
                }

                /// <summary>The collection of DataVector Select on Data Vector Select Full List</summary>
                public override DataVector[] DataFilesI
                {
                    get { return vectorSelectionBoxI.DataVectors; }
                    set { vectorSelectionBoxI.DataVectors = value; }
                }

                /// <summary>The collection of DataVector Select on Data Vector Select Full List</summary>
                public override DataVector[] DataFilesQ
                {
                    get { return vectorSelectionBoxQ.DataVectors; }
                    set { vectorSelectionBoxQ.DataVectors = value; }
                }

                /// <summary>Enables/Disables the display of the Play/Pause/Stop buttons</summary>
                public override Boolean PlayControlsVisible
                {
                    // The getter reports only Play's visibility. The setter shows or hides all
                    // three buttons, and a later synchronization mode change can override that
                    // choice.
                    get { return button_play.Visible; }
                    set
                    {
                        button_play.Visible = value;
                        button_pause.Visible = value;
                        button_stop.Visible = value;
                    }
                }

                /// <summary>Enables/Disables the display of the Download button</summary>
                public override Boolean DownloadButtonVisible
                {
                    // Passes straight through to the Download button's Visible property.
                    get { return button_download.Visible; }
                    set { button_download.Visible = value; }
                }


                /// <summary>Specifies the Number of Data Channels output by the UInterface</summary>
                public override Int32 NumberOfChannels
                {
                    get
                    {
                        if (radioButton_indepVectors.Checked)
                            return 2;
                        else if (radioButton_interleavedVect.Checked)
                            return 1;
                        else
                            return 0; //default
                    }

                    // Only 1 and 2 are acted on, and any other value is ignored. Checking a radio
                    // button runs its CheckedChanged handler, which updates the labels and the Q
                    // box.
                    set
                    {
                        if (value == 1)
                        {
                            radioButton_interleavedVect.Checked = true;
                            radioButton_indepVectors.Checked = false;
                        }
                        else if (value == 2)
                        {
                            radioButton_indepVectors.Checked = true;
                            radioButton_interleavedVect.Checked = false;
                        }
                    }
                }

                public override Double[,] Data
                {
                    get
                    {
                        Double[] i_data = vectorSelectionBoxI.SelectedVector.Data;
                        Double[] q_data = vectorSelectionBoxQ.SelectedVector.Data;
                        int maxlen = Math.Max(i_data.Length, q_data.Length);

                        Double[,] rv = new Double[2, maxlen];

                        // Each index writes both rows, using 0 wherever a vector has run out of
                        // samples.
                        for (int i = 0; i < maxlen; i++)
                        {
                            if (i_data.Length > i)
                                rv[0, i] = i_data[i];
                            else
                                rv[0, i] = 0;

                            if (q_data.Length > i)
                                rv[1, i] = q_data[i];
                            else
                                rv[1, i] = 0;
                        }

                        return rv;
                    }
                }                

                #region Misc Combo Events

                        /// <summary>
                        /// Same rule as vectorSelectionBox_VectorChangeCommitted: Download is
                        /// enabled unless both boxes show the None vector.
                        /// </summary>
                        private void comboBox_dataVector_SelectionChangeCommitted(object sender, EventArgs e)
                        {
                            

                            if (vectorSelectionBoxI.NoneVectorSelected && vectorSelectionBoxQ.NoneVectorSelected)
                                button_download.Enabled = false;
                            else
                                button_download.Enabled = true;
                        }

                        

                        private void timer_pollPlaybackDone_Tick(object sender, EventArgs e)
                        {

                        }

                        /// <summary>
                        /// Owner-draws a combo item that holds a DataVector. An index of -1 means
                        /// there is no item to draw, so the method returns. Any other item type
                        /// makes the cast throw.
                        /// </summary>
                        private void comboBox_dataVector_DrawItem(object sender, DrawItemEventArgs e)
                        {
                            // Get the Item to be Drawn as DataVector
                            if (e.Index == -1)
                                return;

                            ComboBox cb = (ComboBox)sender;
                            DataVector dv = (DataVector)cb.Items[e.Index];


                            // Draws the background of the ListBox control for each item.
                            if (!e.State.HasFlag(DrawItemState.Disabled))
                                e.DrawBackground();

                            // Draws a line indicating if the vector is corrductly sized to match a sample clock
                            if ((dv.Count() % 256) == 0)
                            {
                                // Each pen is disposed by its using block once its two lines are
                                // drawn.
                                using (Pen pen = new Pen(Color.LimeGreen, 2))
                                {
                                    e.Graphics.DrawLine(pen, 1, e.Bounds.Top + 8, 6, e.Bounds.Top + 14);
                                    e.Graphics.DrawLine(pen, 6, e.Bounds.Top + 14, 12, e.Bounds.Top + 1);
                                }
                            }
                            else
                            {
                                using (Pen pen = new Pen(Color.Red, 2))
                                {
                                    e.Graphics.DrawLine(pen, 2, e.Bounds.Top + 1, 12, e.Bounds.Top + 14);
                                    e.Graphics.DrawLine(pen, 2, e.Bounds.Top + 14, 12, e.Bounds.Top + 1);
                                }
                            }

                            // Fonts to use for the drawing text.
                            Font myFont = new Font("Microsoft Sans Serif", 8, FontStyle.Regular);

                            // Draws the text for this item.
                            if (e.State.HasFlag(DrawItemState.HotLight) || e.State.HasFlag(DrawItemState.Selected))
                                e.Graphics.DrawString(dv.ToString(), myFont, Brushes.White, new RectangleF(e.Bounds.X + 14, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height));
                            else
                                e.Graphics.DrawString(dv.ToString(), myFont, Brushes.Black, new RectangleF(e.Bounds.X + 14, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height));

                            // If the ListBox has focus, draw a focus rectangle around the selected item.
                            myFont.Dispose();
                            // Draws a focus rectangle only when the item's state calls for one.
                            e.DrawFocusRectangle();

                        }

                        private void comboBox_dataVectorI_DropDown(object sender, EventArgs e)
                        {

                        }

                        private void comboBox_dataVectorI_MouseHover(object sender, EventArgs e)
                        {
                        }
                       
                        private void toolTip_IQcombo_Popup(object sender, PopupEventArgs e)
                        {

                        }
                #endregion



                #region Configure and Control Option Controls
                //checks

                private void checkBox_enableSyncIn_CheckedChanged(object sender, EventArgs e)
                {
                    // Written straight through. This also runs when the LoadedConfiguration setter
                    // changes Checked.
                    device.EnableSyncInput = checkBox_enableSyncIn.Checked;
                }
                private void checkBox_enableCMOSdelay_CheckedChanged(object sender, EventArgs e)
                {
                    // The label and the delay editor follow the checkbox. Checking it sends the
                    // editor's current value, and unchecking it sends 0, so a device delay of 0
                    // means the delay is off.
                    label1.Enabled = checkBox_enableCMOSdelay.Checked;
                    numericEdit_CMOSdelay.Enabled = checkBox_enableCMOSdelay.Checked;
                    if (checkBox_enableCMOSdelay.Checked)
                        device.CMOSDelay = numericEdit_CMOSdelay.Value;
                    else
                        device.CMOSDelay = 0;
                }
                //text

                private void numericEdit_CMOSdelay_AfterChangeValue(object sender, NationalInstruments.UI.AfterChangeNumericValueEventArgs e)
                {
                    // The designer limits the editor to 2.2e-9 through 1.243e-8 seconds, snapped
                    // to 1e-11 steps counted from 2.2e-9. For example, 5e-9 is 280 steps from the
                    // base, and an entry of 1e-9 is raised to 2.2e-9. The editor is enabled only
                    // while the delay checkbox is checked.
                    device.CMOSDelay = numericEdit_CMOSdelay.Value;
                }
                #endregion


                /// <summary>
                /// Shared by both selection boxes. The decision is based on both boxes' current
                /// state rather than the passed vector: Download stays off only while both show the
                /// None vector.
                /// </summary>
                private void vectorSelectionBox_VectorChangeCommitted( DataVector NewSelectedVector)
                {
                    if (vectorSelectionBoxI.NoneVectorSelected && vectorSelectionBoxQ.NoneVectorSelected)
                        button_download.Enabled = false;
                    else
                        button_download.Enabled = true;
                }


        #endregion

        #endregion
    }
}
