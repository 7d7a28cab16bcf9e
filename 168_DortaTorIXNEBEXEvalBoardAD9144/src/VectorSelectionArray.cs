/*
 * Lays out one row per DAC, each made of a label, a vector selection box and a numeric DC offset
 * box, stacked top to bottom. VectorSelectionCount adds or removes rows and keeps three parallel
 * lists aligned by index. The resolution and the data vector array are stored and pushed to every
 * existing box, and new boxes copy them when created. Initialize only stores the edition for rows
 * created later, so the row the constructor makes receives the empty edition. When any box commits
 * a vector change, every box is padded to the longest selected vector and the control raises its
 * own VectorChangeCommitted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using DortaTor.IXNEBEX.Interfaces;
using DortaTor.Vector.Common;
using DortaTor.Csa;

namespace DortaTor.IXNEBEX.EvalBoard.AD9144
{
    public partial class VectorSelectionArray : UserControl
    {
        public VectorSelectionArray()
        {
            InitializeComponent();

            // One row is created at once, using the field defaults: resolution 16, the empty
            // edition and the empty vector array.
            VectorSelectionCount = 1;
        }

        /// <summary>
        /// Item i in selectionBoxes, dc_offsets and labels always belongs to the same row, so
        /// adding and removing must touch all three together.
        /// </summary>
        List<IXNEBEX.Interfaces.VectorSelectionBox> selectionBoxes = new List<IXNEBEX.Interfaces.VectorSelectionBox>();
        List<NumericUpDown> dc_offsets = new List<NumericUpDown>();
        List<Label> labels = new List<Label>();

        int resolution = 16;
        string ixnebex_edition = string.Empty;

        private void VectorSelectionArray_Load(object sender, EventArgs e)
        {

        }

        public void Initialize(string ixnebex_edition)
        {
            this.ixnebex_edition = ixnebex_edition;
        }

        [DefaultValue(1), Browsable(true)]
        public int VectorSelectionCount
        {
            get { return selectionBoxes.Count; }
            set
            {
                // A negative count throws, while zero removes every row.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("VectorSelectionCount must be greater than or equal to 0");
                }

                if (value > selectionBoxes.Count)
                {
                    // Increase count
                    for (int i = selectionBoxes.Count; i < value; i++)
                    {
                        // DC Offset control
                        NumericUpDown ctrl = new NumericUpDown();
                        ctrl.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                        ctrl.Width = 50;
                        // The offset box sits 3 px from the right edge and is anchored right, so
                        // it stays there when the control is resized.
                        ctrl.Left = this.Width - ctrl.Width - 3;
                        // The range is -32768 to 32768, which fits in int, so the cast in
                        // DCOffsets cannot overflow.
                        ctrl.Minimum = -32768;
                        ctrl.Maximum = 32768;

                        dc_offsets.Add(ctrl);

                        // Data vector selection box
                        VectorSelectionBox vsb = new VectorSelectionBox();

                        if (selectionBoxes.Count > 0)
                        {
                            // Each new row goes 6 px below the previous box, and the first row
                            // starts at 3 px.
                            vsb.Top = selectionBoxes[selectionBoxes.Count - 1].Bottom + 6;
                        }
                        else
                        {
                            vsb.Top = 3;
                        }

                        vsb.Left = 56;
                        // The box spans from the 56 px label column to the left edge of the offset
                        // box, and its right anchor lets it stretch with the control.
                        vsb.Width = ctrl.Left - vsb.Left;
                        vsb.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                        vsb.Resolution = resolution;
                        vsb.VectorLengthDivisor = 2;

                        vsb.VectorChangeCommitted += new VectorSelectionBox.dVectorChangeCommitted(vsb_VectorChangeCommitted);

                        vsb.Initialize(ixnebex_edition);
                        // New boxes take the current array, so rows added after DataVectors was
                        // set still see the vectors.
                        vsb.DataVectors = data_vectors;

                        selectionBoxes.Add(vsb);

                        // Label control
                        Label lbl = new Label();
                        // The number is taken after the box is added, so the first row reads "DAC
                        // 0:".
                        lbl.Text = "DAC " + (selectionBoxes.Count - 1) + ":";
                        lbl.Left = 3;
                        lbl.Top = vsb.Top + 1;

                        labels.Add(lbl);

                        ctrl.Top = vsb.Top;

                        this.Controls.Add(vsb);
                        this.Controls.Add(lbl);
                        this.Controls.Add(ctrl);
                    }
                }
                else
                {
                    // Decrease count
                    for (int i = selectionBoxes.Count - 1; i >= value; i--)
                    {
                        this.Controls.Remove(selectionBoxes[i]);
                        selectionBoxes[i].Dispose();
                        selectionBoxes.Remove(selectionBoxes[i]);

                        this.Controls.Remove(labels[i]);
                        labels[i].Dispose();
                        labels.Remove(labels[i]);

                        this.Controls.Remove(dc_offsets[i]);
                        dc_offsets[i].Dispose();
                        dc_offsets.Remove(dc_offsets[i]);
                    }
                }
            }
        }

        [Browsable(false)]
        public VectorSelectionBox[] VectorSelectionBoxes
        {
            // This returns a new array, so changing it does not change the set of rows.
            get { return selectionBoxes.ToArray(); }
        }

        [DefaultValue(16), Browsable(true)]
        public int ConverterResolution
        {
            get { return resolution; }
            set
            {
                // The value applies to the existing boxes here and to later boxes in
                // VectorSelectionCount.
                resolution = value;

                foreach (VectorSelectionBox vs in selectionBoxes)
                {
                    vs.Resolution = resolution;
                }
            }
        }

        [Browsable(false)]
        public bool AtLeastOneVectorSelected
        {
            get
            {
                foreach (VectorSelectionBox vsb in selectionBoxes)
                {
                    // Returns true as soon as one box has a real selection, and false when there
                    // are no rows.
                    if (!vsb.NoneVectorSelected) { return true; }
                }

                return false;
            }
        }

        /// <summary>
        /// The array starts empty rather than null, so boxes created before DataVectors is set
        /// still get an array.
        /// </summary>
        IDataVector[] data_vectors = new IDataVector[] { };
        [Browsable(false)]
        public IDataVector[] DataVectors
        {
            set
            {
                data_vectors = value;

                foreach (VectorSelectionBox vsb in selectionBoxes)
                {
                    vsb.DataVectors = data_vectors;
                }
            }
        }

        [Browsable(false)]
        public int[] DCOffsets
        {
            get
            {
                int[] ary = new int[dc_offsets.Count];

                for (int i = 0; i < dc_offsets.Count; i++)
                {
                    // The decimal Value is converted to int, dropping any fraction.
                    ary[i] = (int)dc_offsets[i].Value;
                }

                return ary;
            }
        }

        void vsb_VectorChangeCommitted(IDataVector NewSelectedVector)
        {
            // The maximum is computed once before the loop; e.g. selected lengths 100 and 256 pad
            // both boxes up to 256.
            int max_vector_length = this.MaxVectorLength;

            foreach (VectorSelectionBox vsb in selectionBoxes)
            {
                vsb.VectorLengthPaddUpTo = max_vector_length;
            }

            // The event is raised after padding, so handlers see every box already padded.
            if (VectorChangeCommitted != null)
            {
                VectorChangeCommitted(this, new EventArgs());
            }
        }

        public event EventHandler VectorChangeCommitted;

        public int MaxVectorLength
        {
            get
            {
                int maximum = 0;

                foreach (VectorSelectionBox vsb in selectionBoxes)
                {
                    // Count() is the LINQ count over the selected vector. With no rows the result
                    // is 0.
                    int vector_length = vsb.SelectedVector.Count();

                    if (vector_length > maximum) { maximum = vector_length; }
                }

                return maximum;
            }
        }
    }
}
