using DortaTor.IXNEBEX.Hardware.ADS9.UI;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.UI;
using DortaTor.Vector.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace DortaTor.IXNEBEX.Hardware.ADS9
{
    public class IndividualUnitPlugin : IndividualUnitControl
    {
        /// <summary>
        /// Provides register IO, the load state of the FPGA image, and the eval board combo-box
        /// items.
        /// </summary>
        private Ads9SeriesDevice device;
        private IAttachedEvalBoardFinder[] attachedEvalBoardFinders;
        private EvalBoardDeviceUserControl evalBoardUserControl;
        /// <summary>
        /// Created in the Load handler and not in the constructor, so it is null until Load has
        /// run; RefreshEvalBoards and SetActiveEvalBoard dereference it.
        /// </summary>
        private DeviceControllerUI deviceControllerView;
        private IConfigurableEvalBoardInterface activeEvalBoardInterface;

        /// <summary>
        /// Parent width seen at the last resize, never below initialParentWidth; Parent_Resize
        /// grows or shrinks the layout by the difference.
        /// </summary>
        private int previousParentWidth;
        /// <summary>
        /// Parent width when the board was selected; it acts as a floor, so shrinking the parent
        /// below it does not shrink the layout further.
        /// </summary>
        private int initialParentWidth;
        /// <summary>
        /// Owned copies of the data files; the getters hand out new arrays, so callers cannot
        /// change these lists.
        /// </summary>
        private List<IDataVector> availableFilesI = new List<IDataVector>();
        private List<IDataVector> availableFilesQ = new List<IDataVector>();

        private string strAppDir;

        private System.ComponentModel.IContainer components;
        private GroupBox groupBox_controller;
        private SplitContainer splitContainer1;
        private CheckBox checkBox_devModeEnable;
        private Label label_noEvalBoardsFound;
        private FlowLayoutPanel flowLayoutPanel1;
        private Panel panel_separator;

        public IndividualUnitPlugin(Ads9SeriesDevice device, IAttachedEvalBoardFinder[] attachedEvalBoardFinders)
        {
            this.device = device;
            this.attachedEvalBoardFinders = attachedEvalBoardFinders;
            InitializeComponent();
        }

        private void DeviceControllerView_FpgaConfigCompleted(object sender, FpgaConfigEventArgs e)
        {
            // After a failed load the board panel keeps its disabled state.
            if (!e.IsFpgaImageLoadOk) return;
            if (activeEvalBoardInterface != null)
            {
                // Reassigned here because the device's image state has changed since selection, so
                // the IO may go from null to the device's register IO.
                AssignIoTypes(activeEvalBoardInterface);
                // The version is only updated once a board has been selected.
                deviceControllerView.FpgaConfigurationVersion = activeEvalBoardInterface.FpgaConfigurationVersion;
            }
            if (evalBoardUserControl != null)
            {
                evalBoardUserControl.InitializePanelAfterFpgaImageIsLoaded();
                evalBoardUserControl.Enabled = true;
            }
        }

        /// <summary>
        /// Only the "axi" connection type is accepted, and only while an image is loaded; without
        /// an image the IO is set to null rather than left pointing at the device's register IO.
        /// </summary>
        private void AssignIoTypes(IConfigurableEvalBoardInterface configurableEvalBoardInterface)
        {
            if (device.IsFpgaImageLoaded)
            {
                if (configurableEvalBoardInterface.DeviceConnectionType == "axi")
                {
                    configurableEvalBoardInterface.FpgaRegisterIo = device.FpgaRegisterIo;
                }
                else
                {
                    throw new Exception("Unknown device connection type " + configurableEvalBoardInterface.DeviceConnectionType);
                }
            }
            else
            {
                configurableEvalBoardInterface.FpgaRegisterIo = null;
            }
        }

        private void DeviceControllerView_EvalBoardSelectionChanged(object sender, EvalBoardSelectionEventArgs e)
        {
            SetActiveEvalBoard(e.SelectedEvalBoardComboBoxItem);
        }

        public override void RefreshEvalBoards()
        {
            // When called off the UI thread, the call is re-run on the UI thread, and the return
            // keeps the work from running twice.
            if (InvokeRequired)
            {
                Invoke(new Action(() => { this.RefreshEvalBoards(); }));
                return;
            }
            // Names from all finders are flattened in finder order; duplicates are kept.
            List<String> list = new List<string>();
            foreach (var item in attachedEvalBoardFinders)
            {
                foreach (var attachedEvalBoard in item.AttachedEvalBoards)   // Create a list to be used with GetEvalBoardComoBoxItems.
                {
                    list.Add(attachedEvalBoard);
                }
            }
            EvalBoardComboBoxItem[] evalBoardComboBoxItems = device.GetEvalBoardComoBoxItems(list.ToArray());

            deviceControllerView.EvalBoardComboBoxItems = evalBoardComboBoxItems;
            // if only one eval board available, select it and enable the uploading of an FPGA image to be enabled
            if (evalBoardComboBoxItems.Length == 1)
            {
                // With several boards the user must pick one from the combo box; with none,
                // nothing is selected and the "no boards" label stays visible.
                deviceControllerView.FpgaDownloadEnable = true;
                SetActiveEvalBoard(evalBoardComboBoxItems[0]);
            }
        }

        private void SetActiveEvalBoard(EvalBoardComboBoxItem ebci)
        {
            // The previous panel is removed, disposed and unhooked from the parent's Resize before
            // the new one is built.
            if (evalBoardUserControl != null)
            {
                splitContainer1.Panel2.Controls.Remove(evalBoardUserControl);
                evalBoardUserControl.Dispose();
                evalBoardUserControl = null;
                activeEvalBoardInterface = null;
                Parent.Resize -= Parent_Resize;
            }

            // Parent must be non-null here; the handler is attached after the interface check, so
            // a throw below leaves it detached.
            activeEvalBoardInterface = ebci.Interface as IConfigurableEvalBoardInterface;
            if (activeEvalBoardInterface == null)
            {
                throw new InvalidOperationException("Unecpected evalboard interface!");
            }
            // Removing before adding keeps exactly one subscription when a board is selected
            // again.
            Parent.Resize -= Parent_Resize;
            Parent.Resize += Parent_Resize;
            this.label_noEvalBoardsFound.Visible = false;
            evalBoardUserControl = activeEvalBoardInterface.GenerateUI(ebci.Device, this);
            evalBoardUserControl.SizeChanged += EvalBoardUserControl_SizeChanged;
            // The panel's Enabled flag is the only gate; it is set true only at the end of this
            // method or in DeviceControllerView_FpgaConfigCompleted.
            evalBoardUserControl.Enabled = false; // Disable the GUI to prevent actions without Fpga Image uploaded
            evalBoardUserControl.DataFilesI = this.DataFilesI;
            evalBoardUserControl.DataFilesQ = this.DataFilesQ;
            evalBoardUserControl.Padding = new Padding(5, 0, 5, 0);
            evalBoardUserControl.Dock = DockStyle.None;

            // Split width is both panels plus 10 px of slack; e.g. a 700 px board with the 274 px
            // controller gives 984. The controller's width is taken before the split container's resize
            // scales its panels.
            int controllerWidth = deviceControllerView.Width;
            splitContainer1.Width = evalBoardUserControl.Width + controllerWidth + 10;
            splitContainer1.Height = evalBoardUserControl.Height;
            // With the 274 px controller the splitter lands at 264.
            splitContainer1.SplitterDistance = controllerWidth - 10;
            
            splitContainer1.Panel2.Controls.Add(evalBoardUserControl);
            // The control is never made narrower than its parent.
            Width = Math.Max(splitContainer1.Width, Parent.Width);
            // The computed size becomes the floor, so later layout passes cannot shrink the split
            // container below it.
            splitContainer1.MinimumSize = splitContainer1.Size;

            // Both widths start from the current parent width; Parent_Resize then measures changes
            // against them.
            previousParentWidth = Parent.Width;
            initialParentWidth = Parent.Width;

            AssignIoTypes(activeEvalBoardInterface);

            string config = activeEvalBoardInterface.Configuration;
            deviceControllerView.FpgaConfiguration = config;
            deviceControllerView.FpgaConfigurationVersion = activeEvalBoardInterface.FpgaConfigurationVersion;
            evalBoardUserControl.DevModeEnabled = false;
            // If the board's configuration is already on the FPGA, the panel is enabled at once
            // and no Configure press is needed.
            if (activeEvalBoardInterface.IsSupportedFpgaConfigLoaded)
            {
                evalBoardUserControl.InitializePanelAfterFpgaImageIsLoaded();
                evalBoardUserControl.Enabled = true;
            }
        }

        private void EvalBoardUserControl_SizeChanged(object sender, EventArgs e)
        {
            // Only the height follows the board panel; width changes come from Parent_Resize.
            splitContainer1.Height = evalBoardUserControl.Height;
        }

        private void Parent_Resize(object sender, EventArgs e)
        {
            if (Parent == null)
                return;
            // E.g. initial 1000, previous 1000, parent grows to 1200: delta +200; shrinking to 900
            // then gives Max(900,1000) - 1200 = -200, and any further shrink gives 0.
            var delta = Math.Max(Parent.Width, initialParentWidth) - previousParentWidth;
            if (delta != 0)
            {
                splitContainer1.Width += delta;
                // The panel is sized after the split container has been widened, so it fills the
                // new Panel2 width.
                evalBoardUserControl.Width = splitContainer1.Panel2.Width;
                Width += delta;
            }
            previousParentWidth = Math.Max(Parent.Width, initialParentWidth);
        }

        public override IDataVector[] DataFilesI
        {
            get
            {
                return availableFilesI.ToArray();
            }

            set
            {
                // A null value throws in the foreach after the list has already been cleared.
                availableFilesI.Clear();
                foreach (var item in value)
                {
                    availableFilesI.Add(item);
                }
                if (evalBoardUserControl != null)
                {
                    evalBoardUserControl.DataFilesI = availableFilesI.ToArray(); // Update EvalBoardUserControl when available files changed.
                }
            }
        }

        public override IDataVector[] DataFilesQ
        {
            get
            {
                return availableFilesQ.ToArray();
            }

            set
            {
                availableFilesQ.Clear();
                foreach (var item in value)
                {
                    availableFilesQ.Add(item);
                }
                if (evalBoardUserControl != null)
                {
                    evalBoardUserControl.DataFilesQ = availableFilesQ.ToArray();
                }
            }
        }

        private void IndividualUnitPlugin_ControlAdded(object sender, ControlEventArgs e)
        {
            // The control's height tracks its children: each added control adds its height plus
            // its vertical margin, and ControlRemoved subtracts the same amount.
            Height += (e.Control.Height + e.Control.Margin.Vertical);
        }

        private void IndividualUnitPlugin_ControlRemoved(object sender, ControlEventArgs e)
        {
            Height -= (e.Control.Height + e.Control.Margin.Vertical);
        }
        private void checkBox_devModeEnable_CheckedChanged(object sender, EventArgs e)
        {
            // The handler is detached while the panel is updated, so any CheckedChanged raised
            // during that update does not re-enter this method.
            checkBox_devModeEnable.CheckedChanged -= checkBox_devModeEnable_CheckedChanged;
            if (evalBoardUserControl != null)
            {
                evalBoardUserControl.DevModeEnabled = checkBox_devModeEnable.Checked;
            }
            checkBox_devModeEnable.CheckedChanged += checkBox_devModeEnable_CheckedChanged;
        }

        private void IndividualUnitPlugin_Load(object sender, EventArgs e)
        {
            // Docked at the top of Panel1, above the Dev Mode check box that the designer placed
            // there.
            deviceControllerView = new DeviceControllerUI(device)
            {
                Dock = DockStyle.Top,
                Name = "deviceControllerView",
            };
            this.splitContainer1.Panel1.Controls.Add(deviceControllerView);
            // The unit number is the device index plus one, e.g. index 0 is titled "Unit 1".
            this.groupBox_controller.Text = device.FriendlyName + " Unit " + (device.DeviceIndex + 1);
            deviceControllerView.EvalBoardSelectionChanged += DeviceControllerView_EvalBoardSelectionChanged;            
            deviceControllerView.FpgaConfigCompleted += DeviceControllerView_FpgaConfigCompleted;

            strAppDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        protected override void Dispose(bool disposing)
        {
            // Unhooks from the parent's Resize so the parent no longer calls into this disposed
            // control.
            if (disposing && Parent != null)
            {
                Parent.Resize -= Parent_Resize;
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: a group box holds a top-down flow panel with the split container;
        /// Panel1 has the Dev Mode check box and Panel2 has the separator and the "no boards"
        /// label.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox_controller = new System.Windows.Forms.GroupBox();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.checkBox_devModeEnable = new System.Windows.Forms.CheckBox();
            this.panel_separator = new System.Windows.Forms.Panel();
            this.label_noEvalBoardsFound = new System.Windows.Forms.Label();
            this.groupBox_controller.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox_controller
            // 
            this.groupBox_controller.AutoSize = true;
            this.groupBox_controller.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.groupBox_controller.Controls.Add(this.flowLayoutPanel1);
            this.groupBox_controller.Location = new System.Drawing.Point(3, 3);
            this.groupBox_controller.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.groupBox_controller.Name = "groupBox_controller";
            this.groupBox_controller.Padding = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.groupBox_controller.Size = new System.Drawing.Size(1031, 235);
            this.groupBox_controller.TabIndex = 22;
            this.groupBox_controller.TabStop = false;
            this.groupBox_controller.Text = "ADS9-Vx";
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoSize = true;
            this.flowLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel1.Controls.Add(this.splitContainer1);
            this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(3, 16);
            this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(1022, 206);
            this.flowLayoutPanel1.TabIndex = 24;
            this.flowLayoutPanel1.WrapContents = false;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Location = new System.Drawing.Point(3, 3);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.checkBox_devModeEnable);
            this.splitContainer1.Panel1MinSize = 0;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.panel_separator);
            this.splitContainer1.Panel2.Controls.Add(this.label_noEvalBoardsFound);
            this.splitContainer1.Size = new System.Drawing.Size(1016, 200);
            this.splitContainer1.SplitterDistance = 229;
            this.splitContainer1.SplitterWidth = 5;
            this.splitContainer1.TabIndex = 23;
            // 
            // checkBox_devModeEnable
            // 
            this.checkBox_devModeEnable.AutoSize = true;
            this.checkBox_devModeEnable.Location = new System.Drawing.Point(3, 184);
            this.checkBox_devModeEnable.Name = "checkBox_devModeEnable";
            this.checkBox_devModeEnable.Size = new System.Drawing.Size(76, 17);
            this.checkBox_devModeEnable.TabIndex = 1;
            this.checkBox_devModeEnable.Text = "Dev Mode";
            this.checkBox_devModeEnable.UseVisualStyleBackColor = true;
            this.checkBox_devModeEnable.CheckedChanged += new System.EventHandler(this.checkBox_devModeEnable_CheckedChanged);
            // 
            // panel_separator
            // 
            this.panel_separator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.panel_separator.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panel_separator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel_separator.Location = new System.Drawing.Point(0, 0);
            this.panel_separator.Name = "panel_separator";
            this.panel_separator.Size = new System.Drawing.Size(3, 147);
            this.panel_separator.TabIndex = 1;
            // 
            // label_noEvalBoardsFound
            // 
            this.label_noEvalBoardsFound.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label_noEvalBoardsFound.Location = new System.Drawing.Point(0, 0);
            this.label_noEvalBoardsFound.Name = "label_noEvalBoardsFound";
            this.label_noEvalBoardsFound.Size = new System.Drawing.Size(782, 200);
            this.label_noEvalBoardsFound.TabIndex = 0;
            this.label_noEvalBoardsFound.Text = "No compatible evaluation boards are connected to this ADS9. Please connect a compatible evaluation board to the FMC connector.";
            this.label_noEvalBoardsFound.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // IndividualUnitPlugin
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.groupBox_controller);
            this.Name = "IndividualUnitPlugin";
            this.Size = new System.Drawing.Size(1037, 238);
            this.Load += new System.EventHandler(this.IndividualUnitPlugin_Load);
            this.ControlAdded += new System.Windows.Forms.ControlEventHandler(this.IndividualUnitPlugin_ControlAdded);
            this.ControlRemoved += new System.Windows.Forms.ControlEventHandler(this.IndividualUnitPlugin_ControlRemoved);
            this.groupBox_controller.ResumeLayout(false);
            this.groupBox_controller.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
