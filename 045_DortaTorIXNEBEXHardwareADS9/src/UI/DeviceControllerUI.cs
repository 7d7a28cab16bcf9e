/*
 * A panel that shows the eval-board choice and the FPGA configuration name and version, with a
 * button that loads that configuration into the device. The owner fills it through four
 * properties, each of which stores the value and then updates its widget through Invoke, which
 * needs the control handle to exist. User actions come back as two events:
 * EvalBoardSelectionChanged when a combo-box choice is committed, and FpgaConfigCompleted after
 * each load attempt, carrying its success flag.
 */
using DortaTor.IXNEBEX.HardwareControl;
using DortaTor.IXNEBEX.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace DortaTor.IXNEBEX.Hardware.ADS9.UI
{
    internal class DeviceControllerUI : UserControl
    {
        private Ads9SeriesDevice device;
        private IEnumerable<EvalBoardComboBoxItem> evalBoardComboBoxItems;
        private string fpgaConfiguration;
        private string fpgaConfigurationVersion;
        private bool fpgaDownloadEnable;

        private System.ComponentModel.IContainer components;
        private Label label_evalBoard;
        private ComboBox comboBox_EvalBoard;
        private Label label_fpgaConfigName;
        private Label label_fpgaVersion;
        private TextBox textBox_fpgaConfig;
        private TextBox textBox_fpgaVersion;
        private Button button_fpgaConfigure;
        private ProgressBar fpgaLoadProgressBar;

        public DeviceControllerUI(Ads9SeriesDevice device)
        {
            this.InitializeComponent();
            this.device = device;
        }

        [SuppressMessage("Microsoft.Design", "CA1009:DeclareEventHandlersCorrectly", Justification = "Must be like that. Acording to the methodology.")]
        public event EventHandler<EvalBoardSelectionEventArgs> EvalBoardSelectionChanged;

        [SuppressMessage("Microsoft.Design", "CA1009:DeclareEventHandlersCorrectly", Justification = "Must be like that. Acording to the methodology.")]
        public event EventHandler<FpgaConfigEventArgs> FpgaConfigCompleted;

        public IEnumerable<EvalBoardComboBoxItem> EvalBoardComboBoxItems
        {
            get
            {
                return this.evalBoardComboBoxItems;
            }

            set
            {
                // The field is set first and the widget is updated through a blocking Invoke on
                // the UI thread.
                this.evalBoardComboBoxItems = value;
                this.Invoke(new Action(() =>
                {
                    this.comboBox_EvalBoard.DataSource = evalBoardComboBoxItems;
                }));
            }
        }

        public string FpgaConfiguration
        {
            get
            {
                return this.fpgaConfiguration;
            }

            set
            {
                this.fpgaConfiguration = value;
                this.Invoke(new Action(() =>
                {
                    // Only the file name without folder or extension is shown; e.g. a path ending
                    // in "cfg.bin" shows "cfg". The full path stays in the field for loading.
                    this.textBox_fpgaConfig.Text = Path.GetFileNameWithoutExtension(fpgaConfiguration);
                }));
            }
        }

        public string FpgaConfigurationVersion
        {
            get
            {
                return this.fpgaConfigurationVersion;
            }

            set
            {
                this.fpgaConfigurationVersion = value;
                this.Invoke(new Action(() =>
                {
                    this.textBox_fpgaVersion.Text = fpgaConfigurationVersion;
                }));
            }
        }

        public bool FpgaDownloadEnable
        {
            get
            {
                return this.fpgaDownloadEnable;
            }
            set
            {
                this.fpgaDownloadEnable = value;
                this.Invoke(new Action(() =>
                {
                    // The button starts disabled in the designer, so loading is possible only once
                    // an owner sets this to true.
                    this.button_fpgaConfigure.Enabled = fpgaDownloadEnable;
                }));
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.fpgaLoadProgressBar.Visible = false;
            this.fpgaLoadProgressBar.Enabled = false;
        }

        protected virtual void OnEvalBoardSelectionChanged(EvalBoardSelectionEventArgs e)
        {
            EvalBoardSelectionChanged?.Invoke(this, e);
        }

        protected virtual void OnFpgaConfigCompleted(FpgaConfigEventArgs e)
        {
            FpgaConfigCompleted?.Invoke(this, e);
        }

        private void comboBox_EvalBoard_SelectionChangeCommitted(object sender, EventArgs e)
        {
            OnEvalBoardSelectionChanged(new EvalBoardSelectionEventArgs()
            {
                SelectedEvalBoardComboBoxItem = comboBox_EvalBoard.SelectedValue as EvalBoardComboBoxItem
            });
        }

        /// <summary>
        /// Throws if no configuration was ever set. The load runs on the thread pool, and the whole
        /// control is disabled meanwhile so no second load can start; a failed load is reported.
        /// </summary>
        private async void button_fpgaConfigure_Click(object sender, EventArgs e)
        {
            // An empty configuration makes the click do nothing; no event is raised.
            if (fpgaConfiguration.Length > 0)
            {
                this.fpgaLoadProgressBar.Visible = true;
                this.Enabled = false;
                this.textBox_fpgaVersion.Text = string.Empty;
                bool success = false;
                try
                {
                    // ConfigureAwait(true) resumes on the UI thread, which the control updates
                    // after the await require.
                    success = await Task.Run(() => this.device.LoadFpgaImage(fpgaConfiguration)).ConfigureAwait(true);                    
                }
                catch (Exception aggregateExceptionResult)
                {
                    // An exception leaves success false, so the error box and a failed completion
                    // event follow as for a false result.
                    System.Diagnostics.Trace.WriteLine("Something went wrong during firmware update:" + Environment.NewLine + aggregateExceptionResult.Message);
                }   
                FpgaConfigEventArgs evtArgs = new FpgaConfigEventArgs()
                {
                    IsFpgaImageLoadOk = success
                };
                if (!success)
                {
                    MessageBox.Show("Error occurred while configuring the FPGA.", "IXNEBEXDownloader", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                this.fpgaLoadProgressBar.Visible = false;
                this.Enabled = true;
                // The event is raised after the control is re-enabled, for success and failure
                // alike.
                this.OnFpgaConfigCompleted(evtArgs);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label_evalBoard = new System.Windows.Forms.Label();
            this.comboBox_EvalBoard = new System.Windows.Forms.ComboBox();
            this.label_fpgaConfigName = new System.Windows.Forms.Label();
            this.label_fpgaVersion = new System.Windows.Forms.Label();
            this.textBox_fpgaConfig = new System.Windows.Forms.TextBox();
            this.textBox_fpgaVersion = new System.Windows.Forms.TextBox();
            this.button_fpgaConfigure = new System.Windows.Forms.Button();
            this.fpgaLoadProgressBar = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // label_evalBoard
            // 
            this.label_evalBoard.AutoSize = true;
            this.label_evalBoard.Location = new System.Drawing.Point(3, 8);
            this.label_evalBoard.Name = "label_evalBoard";
            this.label_evalBoard.Size = new System.Drawing.Size(62, 13);
            this.label_evalBoard.TabIndex = 0;
            this.label_evalBoard.Text = "Eval Board:";
            // 
            // comboBox_EvalBoard
            // 
            this.comboBox_EvalBoard.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox_EvalBoard.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_EvalBoard.FormattingEnabled = true;
            this.comboBox_EvalBoard.Location = new System.Drawing.Point(86, 4);
            this.comboBox_EvalBoard.Name = "comboBox_EvalBoard";
            this.comboBox_EvalBoard.Size = new System.Drawing.Size(185, 21);
            this.comboBox_EvalBoard.TabIndex = 1;
            this.comboBox_EvalBoard.SelectionChangeCommitted += new System.EventHandler(this.comboBox_EvalBoard_SelectionChangeCommitted);
            // 
            // label_fpgaConfigName
            // 
            this.label_fpgaConfigName.AutoSize = true;
            this.label_fpgaConfigName.Location = new System.Drawing.Point(3, 38);
            this.label_fpgaConfigName.Name = "label_fpgaConfigName";
            this.label_fpgaConfigName.Size = new System.Drawing.Size(71, 13);
            this.label_fpgaConfigName.TabIndex = 0;
            this.label_fpgaConfigName.Text = "FPGA Config:";
            // 
            // label_fpgaVersion
            // 
            this.label_fpgaVersion.AutoSize = true;
            this.label_fpgaVersion.Location = new System.Drawing.Point(3, 63);
            this.label_fpgaVersion.Name = "label_fpgaVersion";
            this.label_fpgaVersion.Size = new System.Drawing.Size(76, 13);
            this.label_fpgaVersion.TabIndex = 0;
            this.label_fpgaVersion.Text = "FPGA Version:";
            // 
            // textBox_fpgaConfig
            // 
            this.textBox_fpgaConfig.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_fpgaConfig.Location = new System.Drawing.Point(86, 34);
            this.textBox_fpgaConfig.Name = "textBox_fpgaConfig";
            this.textBox_fpgaConfig.Size = new System.Drawing.Size(185, 20);
            this.textBox_fpgaConfig.TabIndex = 2;
            this.textBox_fpgaConfig.Text = "<fpga configuration name>";
            // 
            // textBox_fpgaVersion
            // 
            this.textBox_fpgaVersion.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_fpgaVersion.Location = new System.Drawing.Point(86, 60);
            this.textBox_fpgaVersion.Name = "textBox_fpgaVersion";
            this.textBox_fpgaVersion.ReadOnly = true;
            this.textBox_fpgaVersion.Size = new System.Drawing.Size(185, 20);
            this.textBox_fpgaVersion.TabIndex = 3;
            this.textBox_fpgaVersion.Text = "<fpga configuration version";
            // 
            // button_fpgaConfigure
            // 
            this.button_fpgaConfigure.Enabled = false;
            this.button_fpgaConfigure.Location = new System.Drawing.Point(86, 87);
            this.button_fpgaConfigure.Name = "button_fpgaConfigure";
            this.button_fpgaConfigure.Size = new System.Drawing.Size(107, 23);
            this.button_fpgaConfigure.TabIndex = 4;
            this.button_fpgaConfigure.Text = "Configure FPGA";
            this.button_fpgaConfigure.UseVisualStyleBackColor = true;
            this.button_fpgaConfigure.Click += new System.EventHandler(this.button_fpgaConfigure_Click);
            // 
            // fpgaLoadProgressBar
            // 
            this.fpgaLoadProgressBar.Location = new System.Drawing.Point(87, 111);
            this.fpgaLoadProgressBar.Name = "fpgaLoadProgressBar";
            this.fpgaLoadProgressBar.Size = new System.Drawing.Size(106, 11);
            this.fpgaLoadProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.fpgaLoadProgressBar.TabIndex = 5;
            this.fpgaLoadProgressBar.Visible = false;
            // 
            // DeviceControllerUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.fpgaLoadProgressBar);
            this.Controls.Add(this.button_fpgaConfigure);
            this.Controls.Add(this.textBox_fpgaVersion);
            this.Controls.Add(this.textBox_fpgaConfig);
            this.Controls.Add(this.comboBox_EvalBoard);
            this.Controls.Add(this.label_fpgaVersion);
            this.Controls.Add(this.label_fpgaConfigName);
            this.Controls.Add(this.label_evalBoard);
            this.Name = "DeviceControllerUI";
            this.Size = new System.Drawing.Size(274, 150);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

    /// <summary>
    /// Holds the same four values as DeviceControllerUI's properties as plain auto-properties, with
    /// no UI updates.
    /// </summary>
    internal class DeviceControllerViewModel
    {
        public IEnumerable<EvalBoardComboBoxItem> EvalBoardComboBoxItems { get; set; }

        public string FpgaConfiguration { get; set; }

        public string FpgaConfigurationVersion { get; set; }

        public bool FpgaDownloadEnable { get; set; }
    }

    /// <summary>
    /// The click handler sets only IsFpgaImageLoadOk; the other two properties stay at their
    /// defaults.
    /// </summary>
    internal class FpgaConfigEventArgs : EventArgs
    {
        public string FpgaConfigName { get; set; }

        public System.ComponentModel.BackgroundWorker BackgroundWorker { get; set; }

        public bool IsFpgaImageLoadOk { get; set; }
    }

    internal class EvalBoardSelectionEventArgs : EventArgs
    {
        /// <summary>
        /// Null when the committed combo-box value was not an EvalBoardComboBoxItem.
        /// </summary>
        public EvalBoardComboBoxItem SelectedEvalBoardComboBoxItem { get; set; }
    }
}
