using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using DortaTor.Csa.Numerics;
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.EvalBoard.AD9146
{
	/// <summary>
	/// The panel members that the TX ENABLE designer reads and sets: the I and Q vector boxes and the TX ENABLE vector.
	/// </summary>
	public interface ITxEnablePanel
	{
		VectorSelectionBox vectorSelectionBoxI { get; }
		VectorSelectionBox vectorSelectionBoxQ { get; }
		List<double> TxEnableVector { get; }
	}

	/// <summary>
	/// Summary description for Form_txenable.
	/// </summary>
	public class TxEnable : Form
	{
		private ITxEnablePanel parent;
		/// <summary>
		/// Its length bounds the auto-detect and rebuild loops, which assume TxEnableVector holds
		/// at least as many entries.
		/// </summary>
		double[] dataI;
		private System.ComponentModel.IContainer components = null;
		private NationalInstruments.UI.WindowsForms.WaveformGraph waveformGraph1;
		private NationalInstruments.UI.WaveformPlot waveformPlot_i;
		private NationalInstruments.UI.XAxis xAxis1;
		private NationalInstruments.UI.YAxis yAxis_data;
		private NationalInstruments.UI.WaveformPlot waveformPlot_q;
		private NationalInstruments.UI.WaveformPlot waveformPlot_txe;
		private NationalInstruments.UI.YAxis yAxis_txe;
		private System.Windows.Forms.Button button_auto;
		private System.Windows.Forms.DataGridView dataGridView1;
		private System.Windows.Forms.DataGridViewTextBoxColumn transitions;
		private Label label1;

		public TxEnable(ITxEnablePanel parent)
		{
			InitializeComponent();
			  
			this.parent = parent;
		}

		#region Event Handling

		private void Form_txenable_Load(object sender, EventArgs e)
		{
			dataI = parent.vectorSelectionBoxI.SelectedVector.Data;
			waveformPlot_i.PlotY(dataI);
			waveformPlot_q.PlotY(parent.vectorSelectionBoxQ.SelectedVector.Data);
			waveformPlot_txe.PlotY(parent.TxEnableVector.ToArray(parent.TxEnableVector.Count));
			refreshTable();
		}

		/// <summary>
		/// Adds a row for each index whose value differs from the previous one, starting from 0.
		/// For example, [0,0,1,1,0] gives rows 2 and 4, and a vector that starts at 1 gets a row at
		/// 0.
		/// </summary>
		private void refreshTable()
		{
			dataGridView1.Rows.Clear();
			int changeto=0;
			int rowcount=0;
			for (int i=0;i<parent.TxEnableVector.Count;i++)
			{
				if (parent.TxEnableVector[i]!=changeto)
				{
					dataGridView1.Rows.Add();
					dataGridView1.Rows[rowcount].Cells[0].Value=i;
					rowcount++;
					changeto=(int)parent.TxEnableVector[i];
				}
			}
		}

		/// <summary>
		/// A sample is set to 0 only when it and both neighbours hold one of the three codes, and a
		/// missing neighbour at either end counts as matching. Any other sample is set to 1, so a
		/// lone matching sample stays 1.
		/// </summary>
		private void button_auto_Click(object sender, EventArgs e)
		{
			for(int i=0;i<dataI.Length;i++)
			{
				if ((int)dataI[i]==0 || (int)dataI[i]==32768 || (int)dataI[i]==8192)
				{
					if (i==dataI.Length-1 || (int)dataI[i+1]==0 || (int)dataI[i+1]==32768 || (int)dataI[i+1]==8192)
					{
						if (i==0 || (int)dataI[i-1]==0 || (int)dataI[i-1]==32768 || (int)dataI[i-1]==8192)
						{
							parent.TxEnableVector[i]=0;
							continue;
						}
					}
				}
				parent.TxEnableVector[i]=1;
			}
			waveformPlot_txe.PlotY(parent.TxEnableVector.ToArray(parent.TxEnableVector.Count));
			refreshTable();
		}

		private void dataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			RebuildList();
		}

		/// <summary>
		/// Grid rows 2 and 4 rebuild to 0,0,1,1,0,...: the value flips at each listed index in
		/// ascending order and holds until the next one.
		/// </summary>
		private void RebuildList()
		{
			try
			{
				TransistionsSorter mySorter = new TransistionsSorter();
				dataGridView1.Sort(mySorter);
				int changeto=0;
				int row=0;
				for(int i=0;i<dataI.Length;i++)
				{
					// The row-count test keeps the grid's final row from being read as a
					// transition.
					if (dataGridView1.Rows.Count>row+1 && i==Convert.ToInt32(dataGridView1.Rows[row].Cells[0].Value))
					{
						if(changeto==0)
						{
							changeto=1;
						}
						else
						{
							changeto=0;
						}
						row++;
					}
					parent.TxEnableVector[i]=changeto;
				}
				waveformPlot_txe.PlotY(parent.TxEnableVector.ToArray(parent.TxEnableVector.Count));
			}
				// handle the case the user backed into a new row, and the sorting failed...
			catch(InvalidOperationException){}
		}

		private void dataGridView1_KeyDown(object sender, KeyEventArgs e)
		{
			if(e.KeyCode==Keys.Delete && dataGridView1.SelectedRows.Count>0)
			{
				// Removing rows shrinks SelectedRows, so walk it from the end.
				for(int i=dataGridView1.SelectedRows.Count-1;i>=0;i--)
				{
					dataGridView1.Rows.Remove(dataGridView1.SelectedRows[i]);
				}
			}
			// This runs after any key, not just Delete, so the vector is rebuilt from the grid
			// each time.
			RebuildList();
		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			NationalInstruments.UI.AxisCustomDivision axisCustomDivision1 = new NationalInstruments.UI.AxisCustomDivision();
			NationalInstruments.UI.AxisCustomDivision axisCustomDivision2 = new NationalInstruments.UI.AxisCustomDivision();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TxEnable));
			this.waveformGraph1 = new NationalInstruments.UI.WindowsForms.WaveformGraph();
			this.waveformPlot_q = new NationalInstruments.UI.WaveformPlot();
			this.xAxis1 = new NationalInstruments.UI.XAxis();
			this.yAxis_data = new NationalInstruments.UI.YAxis();
			this.waveformPlot_i = new NationalInstruments.UI.WaveformPlot();
			this.waveformPlot_txe = new NationalInstruments.UI.WaveformPlot();
			this.yAxis_txe = new NationalInstruments.UI.YAxis();
			this.button_auto = new System.Windows.Forms.Button();
			this.dataGridView1 = new System.Windows.Forms.DataGridView();
			this.transitions = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.label1 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.waveformGraph1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
			this.SuspendLayout();
			// 
			// waveformGraph1
			// 
			this.waveformGraph1.Border = NationalInstruments.UI.Border.None;
			this.waveformGraph1.Location = new System.Drawing.Point(241, 12);
			this.waveformGraph1.Name = "waveformGraph1";
			this.waveformGraph1.Plots.AddRange(new NationalInstruments.UI.WaveformPlot[] {
            this.waveformPlot_q,
            this.waveformPlot_i,
            this.waveformPlot_txe});
			this.waveformGraph1.Size = new System.Drawing.Size(612, 265);
			this.waveformGraph1.TabIndex = 0;
			this.waveformGraph1.XAxes.AddRange(new NationalInstruments.UI.XAxis[] {
            this.xAxis1});
			this.waveformGraph1.YAxes.AddRange(new NationalInstruments.UI.YAxis[] {
            this.yAxis_data,
            this.yAxis_txe});
			// 
			// waveformPlot_q
			// 
			this.waveformPlot_q.LineColor = System.Drawing.Color.DodgerBlue;
			this.waveformPlot_q.XAxis = this.xAxis1;
			this.waveformPlot_q.YAxis = this.yAxis_data;
			// 
			// xAxis1
			// 
			this.xAxis1.Caption = "Sample Number";
			this.xAxis1.EditRangeNumericFormatMode = NationalInstruments.UI.NumericFormatMode.CreateSimpleDoubleMode(0);
			this.xAxis1.Mode = NationalInstruments.UI.AxisMode.AutoScaleExact;
			// 
			// yAxis_data
			// 
			this.yAxis_data.Caption = "Digital Code";
			this.yAxis_data.EditRangeNumericFormatMode = NationalInstruments.UI.NumericFormatMode.CreateSimpleDoubleMode(0);
			this.yAxis_data.Mode = NationalInstruments.UI.AxisMode.AutoScaleExact;
			// 
			// waveformPlot_i
			// 
			this.waveformPlot_i.XAxis = this.xAxis1;
			this.waveformPlot_i.YAxis = this.yAxis_data;
			// 
			// waveformPlot_txe
			// 
			this.waveformPlot_txe.LineColor = System.Drawing.Color.Red;
			this.waveformPlot_txe.LineWidth = 2F;
			this.waveformPlot_txe.XAxis = this.xAxis1;
			this.waveformPlot_txe.YAxis = this.yAxis_txe;
			// 
			// yAxis_txe
			// 
			axisCustomDivision1.LineWidth = 2F;
			axisCustomDivision1.Text = "Enabled";
			axisCustomDivision1.Value = 1D;
			axisCustomDivision2.LineWidth = 2F;
			axisCustomDivision2.Text = "Disabled";
			this.yAxis_txe.CustomDivisions.AddRange(new NationalInstruments.UI.AxisCustomDivision[] {
            axisCustomDivision1,
            axisCustomDivision2});
			this.yAxis_txe.InteractionMode = NationalInstruments.UI.ScaleInteractionMode.None;
			this.yAxis_txe.MajorDivisions.LabelVisible = false;
			this.yAxis_txe.MajorDivisions.TickVisible = false;
			this.yAxis_txe.Mode = NationalInstruments.UI.AxisMode.Fixed;
			this.yAxis_txe.Position = NationalInstruments.UI.YAxisPosition.Right;
			this.yAxis_txe.Range = new NationalInstruments.UI.Range(-1D, 2D);
			// 
			// button_auto
			// 
			this.button_auto.Location = new System.Drawing.Point(12, 295);
			this.button_auto.Name = "button_auto";
			this.button_auto.Size = new System.Drawing.Size(75, 23);
			this.button_auto.TabIndex = 1;
			this.button_auto.Text = "Auto-Detect";
			this.button_auto.UseVisualStyleBackColor = true;
			this.button_auto.Click += new System.EventHandler(this.button_auto_Click);
			// 
			// dataGridView1
			// 
			this.dataGridView1.AllowUserToResizeColumns = false;
			this.dataGridView1.AllowUserToResizeRows = false;
			this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.transitions});
			this.dataGridView1.Location = new System.Drawing.Point(12, 12);
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.Size = new System.Drawing.Size(223, 265);
			this.dataGridView1.TabIndex = 2;
			this.dataGridView1.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellEndEdit);
			this.dataGridView1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataGridView1_KeyDown);
			// 
			// transitions
			// 
			this.transitions.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.transitions.HeaderText = "Transition Sample Number";
			this.transitions.Name = "transitions";
			this.transitions.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(93, 295);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(760, 67);
			this.label1.TabIndex = 3;
			this.label1.Text = resources.GetString("label1.Text");
			// 
			// TxEnable
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(865, 369);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.dataGridView1);
			this.Controls.Add(this.button_auto);
			this.Controls.Add(this.waveformGraph1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Form_txenable";
			this.Text = "TX ENABLE Designer";
			this.Load += new System.EventHandler(this.Form_txenable_Load);
			((System.ComponentModel.ISupportInitialize)(this.waveformGraph1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
		
	/// <summary>
	/// Compares rows by the integer in their first cell, so typed text such as "10" sorts after
	/// "9".
	/// </summary>
	class TransistionsSorter : IComparer 
    {
        public int Compare(Object x, Object y) 
        {
            int i = Convert.ToInt32(((DataGridViewRow)x).Cells[0].Value);
            int j = Convert.ToInt32(((DataGridViewRow)y).Cells[0].Value);
            if (i < j) return -1;
            if (i == j) return 0;
            return 1;
        }
    }
}
