// Written for this build: the panel's column of vector boxes, which no file of this part held; the same control as
// the AD9172 board's (109), with the members this panel uses: a box per channel ("CH <n>"), the channels in use, the
// selections kept across list changes, and a box's selection change (with its Shift/Ctrl state) passed on, which the
// panel copies to the other column.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.Vector.Common;

namespace DortaTor.IXNEBEX.EvalBoard.AD9986
{
    public class VectorSelectionArray : UserControl
    {
        private readonly GroupBox groupBox = new GroupBox { Dock = DockStyle.Fill, Text = "DAC 0" };
        private readonly TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoSize = true };
        private readonly List<VectorSelectionBox> boxes = new List<VectorSelectionBox>();
        private readonly List<Label> labels = new List<Label>();
        private IDataVector[] dataVectors = new IDataVector[0];
        private int numActiveChans;
        private int[] selectedDisplayIndexes = new int[0];

        public VectorSelectionArray()
        {
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 45F));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            groupBox.Controls.Add(table);
            Controls.Add(groupBox);
            AutoSize = true;
        }

        /// <summary>A box's selection changed, with the keys held while choosing.</summary>
        public event EventHandler<VectorSelectionChnagedEventArgs> VectorSelectionChanged;

        [Browsable(true)]
        public string Title
        {
            get { return groupBox.Text; }
            set { groupBox.Text = value; }
        }

        [Browsable(true)]
        public char FirstChanChar { get; set; }

        public int VectorSelectionCount
        {
            get { return boxes.Count; }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException(nameof(value), "VectorSelectionCount must be greater than or equal to 0");
                for (int i = boxes.Count; i < value; i++)
                {
                    var box = new VectorSelectionBox { Anchor = AnchorStyles.Left | AnchorStyles.Right, DataVectors = dataVectors };
                    box.VectorSelectionChanged += (s, e) => VectorSelectionChanged?.Invoke(this, e);
                    var label = new Label { Text = "CH " + (char)(FirstChanChar + i), AutoSize = true, Anchor = AnchorStyles.None };
                    boxes.Add(box);
                    labels.Add(label);
                    table.Controls.Add(label, 0, i);
                    table.Controls.Add(box, 1, i);
                }
                for (int i = boxes.Count - 1; i >= value; i--)
                {
                    table.Controls.Remove(boxes[i]);
                    table.Controls.Remove(labels[i]);
                    boxes[i].Dispose();
                    labels[i].Dispose();
                    boxes.RemoveAt(i);
                    labels.RemoveAt(i);
                }
                NumActiveChans = numActiveChans;
            }
        }

        /// <summary>The first so many boxes are enabled, the others not.</summary>
        public int NumActiveChans
        {
            get { return numActiveChans; }
            set
            {
                numActiveChans = value;
                for (int i = 0; i < boxes.Count; i++)
                    boxes[i].Enabled = i < value;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IDataVector[] DataVectors
        {
            get { return dataVectors; }
            set
            {
                dataVectors = value;
                foreach (var box in boxes)
                    box.DataVectors = value;
            }
        }

        public IDataVector[] SelectedDataVectors
        {
            get { return boxes.Select(b => b.SelectedVector).ToArray(); }
            set
            {
                for (int i = 0; i < boxes.Count && i < value.Length; i++)
                    boxes[i].SelectedVector = value[i];
            }
        }

        /// <summary>Selects the vector in each box of this column (a selection copied from the other column).</summary>
        public void DuplicateVectorSelection(IDataVector dataVector)
        {
            foreach (var box in boxes.Where(b => b.Enabled))
            {
                var found = box.DataVectors.FirstOrDefault(v => v.DisplayIndex == dataVector.DisplayIndex);
                if (found != null)
                    box.SelectedVector = found;
            }
        }

        public int[] SaveCurrentSelections()
        {
            selectedDisplayIndexes = SelectedDataVectors.Select(v => v.DisplayIndex).ToArray();
            return selectedDisplayIndexes;
        }

        /// <summary>Selects again, box by box, the vectors of the display indexes saved last.</summary>
        public void RestoreCurrentSelections(int[] displayIndexes)
        {
            for (int i = 0; i < boxes.Count && i < displayIndexes.Length; i++)
            {
                var found = boxes[i].DataVectors.FirstOrDefault(v => v.DisplayIndex == displayIndexes[i]);
                if (found != null)
                    boxes[i].SelectedVector = found;
            }
        }
    }
}
