using DortaTor.IXNEBEX.Interfaces;
using DortaTor.Vector.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DortaTor.Csa.Numerics;

namespace DortaTor.IXNEBEX.EvalBoard.AD9172
{
	public class VectorSelectionArray : UserControl
	{
		IDataVector[] dataVectors = new IDataVector[0];
		List<VectorSelectionBox> vectorSelectionBoxes = new List<VectorSelectionBox>();
		List<Label> labels = new List<Label>();

		List<int> selectedDisplayIndexes;

		int resolution = 16;
		String ixnebexEdition = "?";

		private System.ComponentModel.IContainer components = null;
		private GroupBox groupBox1;
		private TableLayoutPanel tableLayoutPanel1;

		public VectorSelectionArray()
		{
			InitializeComponent();

			if (this.DesignMode)
			{
				this.FirstChanChar = 'q';
				this.VectorSelectionCount = 3;
			}
		}

		private void vsb_VectorChangeCommitted(IDataVector newSelectedVector)
		{
			if (VectorChangeCommitted != null)
				VectorChangeCommitted(this, new EventArgs());
		}

		public event EventHandler VectorChangeCommitted;

		[Browsable(true)]
		public string Title
		{
			get
			{
				return groupBox1.Text;
			}

			set
			{
				groupBox1.Text = value;
			}
		}

		[Browsable(true)]
		public char FirstChanChar
		{
			get;
			set;
		}

		public int VectorSelectionCount
		{
			get
			{
				return this.vectorSelectionBoxes.Count;
			}
			set
			{
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("VectorSelectionCount must be greater than or equal to 0");
                }

				// Do we need to add controls?
				if (value > vectorSelectionBoxes.Count)
				{
					for (int i = vectorSelectionBoxes.Count; i < value; i++)
					{
						VectorSelectionBox vsb = new VectorSelectionBox();
						vsb.Anchor = AnchorStyles.Left | AnchorStyles.Right;
						vsb.Resolution = this.resolution;
						vsb.VectorLengthDivisor = 2;
						
						vsb.VectorChangeCommitted += new VectorSelectionBox.dVectorChangeCommitted(this.vsb_VectorChangeCommitted);
						vsb.Initialize(this.ixnebexEdition);
						vsb.DataVectors = this.dataVectors;
						this.vectorSelectionBoxes.Add(vsb);

						Label label = new Label();
						label.Text = "CH " + (char)(this.FirstChanChar + i);
						label.AutoSize = true;
						label.Anchor = AnchorStyles.None;
						this.labels.Add(label);
						
						this.tableLayoutPanel1.Controls.Add(label, 0, i);
						this.tableLayoutPanel1.Controls.Add(vsb, 1, i);

						groupBox1.Dock = DockStyle.Fill;
						tableLayoutPanel1.Dock = DockStyle.Fill;
						
					}
				}
				else
				{
					for (int i = vectorSelectionBoxes.Count - 1; i >= value; i--)
					{
						this.tableLayoutPanel1.Controls.Remove(this.vectorSelectionBoxes[i]);
						this.vectorSelectionBoxes[i].Dispose();
						this.vectorSelectionBoxes.Remove(this.vectorSelectionBoxes[i]);

						this.tableLayoutPanel1.Controls.Remove(this.labels[i]);
						this.labels[i].Dispose();
						this.labels.Remove(this.labels[i]);
					}
				}
			}
		}

		[Browsable(false)]
		public IDataVector[] DataVectors
		{
			set
			{
				this.dataVectors = value;
				foreach (VectorSelectionBox vsb in this.vectorSelectionBoxes)
				{
					vsb.DataVectors = this.dataVectors;
				}
			}
		}

		[Browsable(false)]
		public IDataVector[] SelectedDataVectors
		{
			get
			{
				List<IDataVector> ret = new List<IDataVector>();
				foreach (VectorSelectionBox vsb in this.vectorSelectionBoxes)
				{
					ret.Add(vsb.SelectedVector);
				}
				return ret.ToArray();
			}

			set
			{
				int i = 0;
				foreach (VectorSelectionBox vsb in this.vectorSelectionBoxes)
				{
					if (i < value.Length)
					{
						vsb.SelectedVector = value[i];
						i++;
					}
				}
			}
		}

		public int NumActiveChans  
		{
			set
			{
				for (int i = 0; i < value; i++)
				{
					vectorSelectionBoxes[i].Enabled = true;
				}
				for (int i = value; i < this.VectorSelectionCount; i++)
				{
					vectorSelectionBoxes[i].Enabled = false;
				}
			}
		}

		public void Initialize(string ixnebexEdition)
		{
			this.ixnebexEdition = ixnebexEdition;
		}

		public void SelectByDisplayIndex(int vsbIndex, int displayIndex)
		{
			if (vsbIndex >= this.VectorSelectionCount)
				return;

			VectorSelectionBox vsb = this.vectorSelectionBoxes[vsbIndex];
			IDataVector foundVector = vsb.DataVectors.FirstOrDefault(t => t.DisplayIndex == displayIndex);
			if (foundVector == null)
			{
				return;
			}
			else
			{
				vsb.SelectedVector = foundVector;
			}
		}
		
		public void CheckForPadWarning(int maxVectorLength)
		{
			int length = maxVectorLength;
			foreach (var vsb in this.vectorSelectionBoxes)
			{
				vsb.VectorLengthPaddUpTo = length;
			}
		}

		public int[] SaveCurrentSelections()
		{
			this.selectedDisplayIndexes = new List<int>();
			foreach (IDataVector dataVector in this.SelectedDataVectors)
			{
				this.selectedDisplayIndexes.Add(dataVector.DisplayIndex);
			}

			return this.selectedDisplayIndexes.ToArray(this.selectedDisplayIndexes.Count);
		}

		public void RestoreCurrentSelections(int[] displayIndexes)
		{
			int i = 0;
			foreach (int displayIndex in this.selectedDisplayIndexes)
			{
				this.SelectByDisplayIndex(i, displayIndex);
				i++;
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
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.groupBox1.Controls.Add(this.tableLayoutPanel1);
			this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBox1.Location = new System.Drawing.Point(0, 0);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(463, 129);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "DAC 0";
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel1.AutoSize = true;
			this.tableLayoutPanel1.ColumnCount = 2;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 45F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Location = new System.Drawing.Point(7, 20);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 3;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33332F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33334F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33334F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(444, 100);
			this.tableLayoutPanel1.TabIndex = 0;
			// 
			// VectorSelectionArray
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.Controls.Add(this.groupBox1);
			this.Name = "VectorSelectionArray";
			this.Size = new System.Drawing.Size(463, 129);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
