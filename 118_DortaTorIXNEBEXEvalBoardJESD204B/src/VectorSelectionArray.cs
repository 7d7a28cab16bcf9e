/*
 * A control that stacks one row per DAC, each row being a vector selection box with a "DAC n:"
 * label and a numeric DC offset. VectorSelectionCount adds or removes rows at the bottom.
 * Resolution, edition and data vectors are stored here, so that both existing rows and rows added
 * later receive them. When any box commits a change, every box is padded to the longest selected
 * vector and VectorChangeCommitted is raised.
 */
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.Vector.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace DortaTor.IXNEBEX.EvalBoard.JESD204B1 {
	public partial class VectorSelectionArray : UserControl {
		/// <summary>
		/// These three lists are parallel by row index and are grown and shrunk together only in
		/// the VectorSelectionCount setter.
		/// </summary>
		private List<VectorSelectionBox> selectionBoxes = new List<VectorSelectionBox>();
		private List<NumericUpDown> dc_offsets = new List<NumericUpDown>();
		private List<Label> labels = new List<Label>();

		private int resolution = 16;
		private string ixnebex_edition = "";

		private DataVector[] data_vectors = new DataVector[0];

		public VectorSelectionArray() {
			InitializeComponent();
			// The starting row is built before Initialize can run, so it gets an empty edition
			// string.
			this.VectorSelectionCount = 1;
		}
        private void VectorSelectionArray_Load(object sender, EventArgs e) {
        }
		/// <summary>
		/// Only stores the edition for rows created later; boxes that already exist are not
		/// updated.
		/// </summary>
		public void Initialize(string ixnebex_edition) {
			this.ixnebex_edition = ixnebex_edition;
		}

		[DefaultValue(1)]
		[Browsable(true)]
		public int VectorSelectionCount {
			get { return selectionBoxes.Count; }
			set {
				if (value < 0) { throw new ArgumentOutOfRangeException("VectorSelectionCount must be greater than or equal to 0"); }

				// Rows are appended below the last one: the first sits at Top 3, and each next one
				// at the previous Bottom plus 6.
				if (value > selectionBoxes.Count) {
                    for (int ii = selectionBoxes.Count; ii < value; ii++) {
                        NumericUpDown dc = new NumericUpDown();
                        dc.Anchor = AnchorStyles.Right | AnchorStyles.Top;
                        dc.Width = 50;
                        // Placed from the current width and anchored right, so it follows later
                        // resizes.
                        dc.Left = this.Width - dc.Width - 3;
                        dc.Minimum = -32768;
                        dc.Maximum = 32768;
                        dc_offsets.Add(dc);

						VectorSelectionBox vsb = new VectorSelectionBox();
                        if (selectionBoxes.Count > 0) { vsb.Top = selectionBoxes[selectionBoxes.Count - 1].Bottom + 6; }
                        else { vsb.Top = 3; }
                        vsb.Left = 56;
                        // The box spans from x = 56 to the left edge of the offset control.
                        vsb.Width = dc.Left - vsb.Left;
                        vsb.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;

						vsb.Resolution = resolution;
						vsb.VectorLengthDivisor = 2;
						vsb.VectorChangeCommitted += new VectorSelectionBox.dVectorChangeCommitted(vsb_VectorChangeCommitted);
						vsb.Initialize(ixnebex_edition);
                        vsb.DataVectors = data_vectors;
						selectionBoxes.Add(vsb);

                        Label dac = new Label();
                        // Count has already grown by one, so this numbers labels from 0.
                        dac.Text = "DAC " + (selectionBoxes.Count-1).ToString() + ":";
                        dac.Left = 3;
                        dac.Top = vsb.Top + 1;
                        labels.Add(dac);

                        dc.Top = vsb.Top;

						this.Controls.Add(vsb);
                        this.Controls.Add(dac);
                        this.Controls.Add(dc);
					}
				} else {
					// Removes from the end, keeping the three lists in step. A value equal to the
					// current count removes nothing.
					for (int ii = selectionBoxes.Count - 1; ii >= value; ii--) {
						this.Controls.Remove(selectionBoxes[ii]);
						selectionBoxes[ii].Dispose();
						selectionBoxes.Remove(selectionBoxes[ii]);

						this.Controls.Remove(labels[ii]);
						labels[ii].Dispose();
						labels.Remove(labels[ii]);

                        this.Controls.Remove(dc_offsets[ii]);
                        dc_offsets[ii].Dispose();
                        dc_offsets.Remove(dc_offsets[ii]);
                    }
				}
			}
		}

		[Browsable(false)]
		public VectorSelectionBox[] VectorSelectionBoxes {
			// Returns a snapshot array, so adding to it does not add rows.
			get { return selectionBoxes.ToArray(); }
		}

		[DefaultValue(16)]
		[Browsable(true)]
		public int ConverterResolution {
			get { return resolution; }
			set {
				resolution = value;
				foreach (VectorSelectionBox vsb in selectionBoxes) {
					vsb.Resolution = resolution;
				}
			}
		}

		[Browsable(false)]
		public bool AtLeastOneVectorSelected {
			// True as soon as any box reports a selection. False when there are no rows.
			get {
				foreach (VectorSelectionBox vsb in selectionBoxes) {
					if (!vsb.NoneVectorSelected) {
						return true;
					}
				}
				return false;
			}
		}

		[Browsable(false)]
		public DataVector[] DataVectors {
			// Write-only; the array is kept for future rows as well as pushed to current ones.
			set {
				data_vectors = value;
				foreach (VectorSelectionBox vsb in selectionBoxes) {
					vsb.DataVectors = data_vectors;
				}
			}
		}

        [Browsable(false)]
        public int[] DCOffsets {
            get {
                int[] result = new int[dc_offsets.Count];
                for (int ii = 0; ii < dc_offsets.Count; ii++) {
                    // The decimal value is truncated to int within the range -32768 to 32768.
                    result[ii] = (int)dc_offsets[ii].Value;
                }
                return result;
            }
        }

		private void vsb_VectorChangeCommitted( DataVector NewSelectedVector )
		{
			// Computed once before the loop, so every box gets the same padding target.
			int maxVecLen = MaxVectorLength;
			foreach (VectorSelectionBox vsb in selectionBoxes)
			{
				vsb.VectorLengthPaddUpTo = maxVecLen;
			}

			if (VectorChangeCommitted != null) {
				VectorChangeCommitted( this, new EventArgs() );
			}
		}

		public int MaxVectorLength
		{
			get { 
				int mx = 0;
				int x;
				foreach (VectorSelectionBox vsb in selectionBoxes) {
					// An empty selection counts as 0, so with no rows the result is 0.
					x = vsb.SelectedVector.Count();
					if (x > mx) { mx = x; }
				}
				return mx;
			}
		}

		public event EventHandler VectorChangeCommitted;
	}
}
