/*
 * A user control for picking a data vector from a drop-down list that, once filled, always ends
 * with a None entry, and for flagging vectors that do not suit the part. The owner sets the
 * constraints: length divisor, minimum, maximum, padding length, resolution, number format and
 * sample frequency. The owner also sets the vector list, optionally after Initialize has applied
 * an edition's length rules and stored a client check callback. Each owner-drawn row gets a status
 * icon from these checks. When the selected row is drawn or committed, updateIcon shows a tooltip
 * icon for the first failing check, and double-clicking that icon tries to adapt the vector's
 * format or resolution.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DortaTor.Vector.Common;

namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// Encapsulates all of the information needed for the parts
    /// to make the right decisions 
    /// </summary>
    public partial class VectorSelectionBox : UserControl
    {
        /// <summary>
        /// Holds the vectors from the last DataVectors assignment followed by the noneFile
        /// sentinel; the combo box items are filled from a copy of this list.
        /// </summary>
        List<IDataVector> availableVectors = new List<IDataVector>();
        /// <summary>
        /// Sentinel for the None entry, compared by reference in the getter, NoneVectorSelected and
        /// the padding checks.
        /// </summary>
        IDataVector noneFile = new NullVector();

        /// <summary>
        /// Length that shorter vectors will be padded up to; the default 0 turns the padding notice
        /// off.
        /// </summary>
        int vectorLengthPadUpTo;
        /// <summary>
        /// The minimum and maximum are checked only in updateIcon; row drawing does not use them.
        /// </summary>
        private int vectorLengthMinimum = 128;
        private int vectorLengthMaximum = 1073741824;

        /// <summary>
        /// A length that is not a multiple of this is flagged. For example, with 128 a 300-sample
        /// vector leaves 300 % 128 = 44 and gets a warning. The value must not be 0, because the
        /// modulo would then throw.
        /// </summary>
        public int VectorLengthDivisor { get; set; } = 128;

        /// <summary>
        /// Highest resolution the part accepts; vectors above it get a resolution warning.
        /// </summary>
        public int Resolution { get; set; } = 16;

        /// <summary>
        /// While this is Unknown, the number format check is skipped.
        /// </summary>
        public DataVectorNumberFormat NumberFormat { get; set; } = DataVectorNumberFormat.Unknown;


        public VectorSelectionBox()
        {
            this.InitializeComponent();
        }


        public delegate void dVectorChangeCommitted(IDataVector newSelectedVector);
        /// <summary>
        /// Raised with the new selection only when the user commits a change in the list, not when
        /// code sets the selection.
        /// </summary>
        public event dVectorChangeCommitted VectorChangeCommitted;
        /// <summary>
        /// Raised on the same user commits, after VectorChangeCommitted, together with the Ctrl and
        /// Shift state.
        /// </summary>
        public event System.EventHandler<VectorSelectionChnagedEventArgs> VectorSelectionChanged;

        public IDataVector[] DataVectors
        {
            get
            {
                // Fewer than two entries means only the sentinel is present, or nothing at all
                // before the first set, so an empty array comes back.
                if (availableVectors.Count < 2)
                {
                    return new IDataVector[0];
                }

                // It's the length of the list minus the 'None' option
                var thedatavectors = new IDataVector[availableVectors.Count - 1];
                var counter = 0;

                // Copies every entry except the sentinel, in order; the array size assumes the
                // sentinel appears once, as the setter adds it.
                foreach (var v in availableVectors.Where(v => v != noneFile))
                {
                    thedatavectors[counter++] = v;
                }

                return thedatavectors;
            }
            set
            {
                // Remember the selection by reference so it can be restored after the items are
                // rebuilt.
                IDataVector current_selection = null;
                if (this.comboBox_dataVector.SelectedItem != null)
                {
                    current_selection = (IDataVector)this.comboBox_dataVector.SelectedItem;
                }

                this.availableVectors.Clear();
                // A null value makes AddRange throw after the list has already been cleared.
                this.availableVectors.AddRange(value);
                // The sentinel is added last, so None is always the final entry.
                this.availableVectors.Add(noneFile);

                this.comboBox_dataVector.Items.Clear();
                this.comboBox_dataVector.Items.AddRange(this.availableVectors.ToArray());

                // Selecting from code here fires neither change event, because
                // SelectionChangeCommitted is raised only for user changes. The icon is refreshed
                // the next time the selected row is drawn.
                if (current_selection != null)
                {
                    bool found_match = false;
                    // See if the current selection is in the list of new vectors
                    foreach (IDataVector dv in this.comboBox_dataVector.Items)
                    {
                        // This is reference equality: an equal but distinct vector object counts
                        // as no match, and the selection falls back to None.
                        if (dv == current_selection)
                        {
                            found_match = true;
                            this.comboBox_dataVector.SelectedItem = dv;
                            break;
                        }
                    }

                    if (!found_match)
                    {
                        // Set it to NONE
                        this.comboBox_dataVector.SelectedItem = this.noneFile;
                    }
                }
                else
                {
                    this.comboBox_dataVector.SelectedItem = this.noneFile;
                }
            }
        }

        public IDataVector SelectedVector
        {
            get
            {
                // Null when nothing is selected, for example before DataVectors is first set.
                return (IDataVector)this.comboBox_dataVector.SelectedItem;
            }
            set
            {
                this.comboBox_dataVector.SelectedItem = value;
            }
        }

        public bool NoneVectorSelected
        {
            get
            {
                // True only while the sentinel itself is selected; an empty selection gives false.
                return this.comboBox_dataVector.SelectedItem == this.noneFile;
            }
        }

        public bool FixedVector
        {
            get { return this.textBox_fixedVector.Visible; }
            // Shows exactly one of the two controls: the read-only text box or the drop-down list.
            set
            {
                this.textBox_fixedVector.Visible = value;
                this.comboBox_dataVector.Visible = !value;
            }
        }

        public string FixedVectorText
        {
            get { return this.textBox_fixedVector.Text; }
            set { this.textBox_fixedVector.Text = value; }
        }

        public int VectorLengthMinimum
        {
            get 
            {
                return this.vectorLengthMinimum;
            }
            // Accepts 0 or more and throws on negatives; the minimum and maximum are not checked
            // against each other.
            set
            {
                if (value > -1)
                {
                    this.vectorLengthMinimum = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException("VectorLengthMinimum must be greater than or equal to 0");
                }
            } 
        }

        public int VectorLengthMaximum
        {
            get 
            { 
                return this.vectorLengthMaximum; 
            }
            set 
            {
                if (value > -1)
                {
                    this.vectorLengthMaximum = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException("vectorLengthMaximum must be greater than or equal to 0");
                }
            } 
        }

        public int VectorLengthPaddUpTo
        {
            get 
            { 
                return this.vectorLengthPadUpTo; 
            }
            // Setting this reruns updateIcon without client data, so the padding notice appears or
            // clears at once.
            set
            {
                if (value > -1)
                {
                    this.vectorLengthPadUpTo = value;
                    this.updateIcon(null);
                }
                else
                {
                    throw new ArgumentOutOfRangeException("VectorLengthPaddUpTo must be greater than or equal to 0");
                }
            } 
        }

        double samplefrequency;
        /// <summary>
        /// A value of 0 or NaN turns the sample rate check off. Setting it invalidates the list, so
        /// rows redraw with fresh icons.
        /// </summary>
        public double SampleFrequency
        {
            get { return this.samplefrequency; }
            set 
            {
                this.samplefrequency = value;
                this.comboBox_dataVector.Invalidate();
            }
        }
        /// <summary>
        /// Fractional tolerance around SampleFrequency. With 100e6 and 0.05, rates from 95e6 to
        /// 105e6 pass, and 110e6 raises the notice.
        /// </summary>
        public double SampleFrequencyTolerance { get; set; }


        // Indicates an alert regarding the currently selected vector
        enum IconReason
        {
            /// <summary>
            /// Records which check last showed the icon, so the double-click handler knows what it
            /// may adjust.
            /// </summary>
            ResolutionWarning,
            NumberFormatWarning,
            VectorLengthWarning,
            VectorLengthPaddingNotice
        }

        /// <summary>
        /// Optional callback run for every drawn row. A non-OK result overrides all built-in checks
        /// for that row's icon and, for the selected row, for the tooltip.
        /// </summary>
        Func<VectorSelectionBox, IDataVector, string, ClientData> clientCheck;

        public void Initialize(string ixnebexEdition, Func<VectorSelectionBox, IDataVector, string, ClientData> clientCheck)
        {
            // The callback is stored before the edition rules are applied.
            this.clientCheck = clientCheck;

            this.Initialize(ixnebexEdition);
        }

        /// <summary>
        /// An exact match on the first name or a substring match on the second allows any length
        /// (divisor 1) from 64 up. The third needs multiples of 256 between 256 and 67108864. Other
        /// editions keep the current settings. The minimum is written straight to the field,
        /// bypassing the property's check, and a null edition throws at Contains.
        /// </summary>
        public void Initialize(string ixnebexEdition)
        {
            if (ixnebexEdition == "IXNEBEX3")
            {
                this.VectorLengthDivisor = 1;
                this.vectorLengthMinimum = 64;
                this.VectorLengthMaximum = 1073741824;
            }
            else if (ixnebexEdition.Contains("ADS7"))
            {
                this.VectorLengthDivisor = 1;
                this.vectorLengthMinimum = 64;
                this.VectorLengthMaximum = 1073741824;
            }
            else if (ixnebexEdition == "SDPH1")
            {
                this.VectorLengthDivisor = 256;
                this.vectorLengthMinimum = 256;
                this.VectorLengthMaximum = 67108864;
            }
        }

        private void comboBox_dataVector_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // updateIcon runs here without client data, so a client result affects the tooltip
            // only when the selected row is next drawn.
            this.updateIcon(null);
            if (this.VectorChangeCommitted != null)
            {
                this.VectorChangeCommitted(this.SelectedVector);
            }

            if (this.VectorSelectionChanged != null)
            {
                // ModifierKeys must equal the key exactly, so holding Ctrl and Shift together
                // reports both flags as false.
                var control_key_down = Control.ModifierKeys == Keys.Control;
                var shift_key_down = Control.ModifierKeys == Keys.Shift;

                this.VectorSelectionChanged(this, new VectorSelectionChnagedEventArgs{DataVector = this.SelectedVector, IsCtrlKeyDown = control_key_down, IsShiftKeyDown = shift_key_down});
            }
        }
        /// <summary>
        /// Set by every branch of updateIcon that shows the icon, and left unchanged when the icon
        /// is hidden.
        /// </summary>
        IconReason iconReason;
        /// <summary>
        /// Shows the icon with the tooltip of the first failing check, or hides it. A failing
        /// client result wins. Otherwise the checks run in this order: divisibility, minimum,
        /// maximum, resolution, number format, sample rate, padding. Only the first hit is
        /// reported. For example, with divisor 1 and minimum 64, a 40-sample vector fails the
        /// minimum check, so no padding notice is shown for it.
        /// </summary>
        private void updateIcon(ClientData clientData)
        {
            IDataVector vector = (IDataVector)this.comboBox_dataVector.SelectedItem;

            if (clientData != null && !clientData.IsOK)
            {
                var message = clientData.Text;

                this.toolTip1.ToolTipIcon = clientData.ToolTipIcon;
                this.toolTip1.ToolTipTitle = clientData.Title;
                this.toolTip1.SetToolTip(this.pictureBox1, message);
                this.pictureBox1.Visible = true;
                // A client failure is recorded as a length warning, so double-clicking its icon
                // changes nothing.
                this.iconReason = IconReason.VectorLengthWarning;
            }
            else if (vector != null)
            {
                // Divisibility is checked first, so a vector that is both oddly sized and too long
                // reports only divisibility.
                if (vector.Count() % this.VectorLengthDivisor > 0)
                {
                    var message = "The selected vector's length is not divisible by " + this.VectorLengthDivisor +
                               ". The data may not play correctly. Select a vector with the appropriate length to resolve this warning.";
                    this.toolTip1.ToolTipIcon = ToolTipIcon.Warning;
                    this.toolTip1.ToolTipTitle = "Vector Length Warning";
                    this.toolTip1.SetToolTip(this.pictureBox1, message);
                    this.pictureBox1.Visible = true;
                    this.iconReason = IconReason.VectorLengthWarning;
                }
                else if (vector.Count() < this.vectorLengthMinimum && !(vector is NullVector))
                {
                    this.toolTip1.ToolTipIcon = ToolTipIcon.Warning;
                    this.toolTip1.ToolTipTitle = "Vector Length Warning";
                    this.toolTip1.SetToolTip(this.pictureBox1, "The selected vector's length is less than the minimum length of  " +
                                this.vectorLengthMinimum + ". The data may not play correctly. Select a vector with the appropriate length to resolve this warning.");
                    this.pictureBox1.Visible = true;
                    this.iconReason = IconReason.VectorLengthWarning;
                }
                else if (vector.Count() > this.vectorLengthMaximum)
                {
                    this.toolTip1.ToolTipIcon = ToolTipIcon.Warning;
                    this.toolTip1.ToolTipTitle = "Vector Length Warning";
                    this.toolTip1.SetToolTip(this.pictureBox1, "The selected vector's length is greater than the maximum length of  " +
                            this.vectorLengthMaximum + ". The data may not play correctly. Select a vector with the appropriate length to resolve this warning.");
                    this.pictureBox1.Visible = true;
                    this.iconReason = IconReason.VectorLengthWarning;
                }
                else if (vector.Resolution != int.MaxValue && vector.Resolution > this.Resolution)
                {
                    this.pictureBox1.Visible = true;
                    this.toolTip1.ToolTipIcon = ToolTipIcon.Warning;
                    this.toolTip1.ToolTipTitle = "Resolution Warning";
                    this.toolTip1.SetToolTip(this.pictureBox1,
                                 "The selected vector is higher resolution than this part can accept. Consider lowering the resolution on the source vector to resolve this warning.");
                    this.iconReason = IconReason.ResolutionWarning;
                }
                else if (vector.NumberFormat != DataVectorNumberFormat.Unknown && this.NumberFormat != DataVectorNumberFormat.Unknown && vector.NumberFormat != this.NumberFormat)
                {
                    this.toolTip1.ToolTipIcon = ToolTipIcon.Warning;
                    this.toolTip1.ToolTipTitle = "Number Format Warning";
                    this.toolTip1.SetToolTip(this.pictureBox1, "The selected vector is in a different number format than this part. Consider changing the number format (signed/unsigned) of the source vector to resolve this warning.");
                    this.pictureBox1.Visible = true;
                    this.iconReason = IconReason.NumberFormatWarning;
                }
                else if (!double.IsNaN(this.samplefrequency) && this.samplefrequency != 0 &&
                        (vector.SampleRate > this.samplefrequency * (1+this.SampleFrequencyTolerance) ||
                         vector.SampleRate < this.samplefrequency * (1 - this.SampleFrequencyTolerance)))
                {
                    this.toolTip1.ToolTipIcon = ToolTipIcon.Info;
                    this.toolTip1.ToolTipTitle = "Sample Rate Notice";
                    this.toolTip1.SetToolTip(this.pictureBox1, "The selected vector is setup for a significantly different sample rate than this part is currently receiving. Consider changing the sample rate on the vector, or changing the clock rate on the hardware.");
                    this.pictureBox1.Visible = true;
                    this.iconReason = IconReason.NumberFormatWarning;
                }
                else if (this.vectorLengthPadUpTo > 0 && 
                        (vector != noneFile) /*Don't warn about vector length when NONE is selected, including the length is too short*/ &&
                        vector.Count() < this.vectorLengthPadUpTo                        /*Length is too short*/)
                {
                    this.toolTip1.ToolTipIcon = ToolTipIcon.Info;
                    this.toolTip1.ToolTipTitle = "Vector Length Notice";
                    this.toolTip1.SetToolTip(this.pictureBox1, "The selected vector has fewer points than the longest vector that is selected in another selection box." + '\n' +
                                                                 "All vectors will be padded with zeros to bring their length up to the length of the longest vector.");
                    this.pictureBox1.Visible = true;
                    this.iconReason = IconReason.VectorLengthPaddingNotice;
                }
                else
                {
                    // No check failed, so the icon is hidden; its last tooltip text stays set but
                    // cannot show.
                    this.pictureBox1.Visible = false;
                }
            }
            else
            {
                // Nothing is selected, so the icon is hidden.
                this.pictureBox1.Visible = false;
            }
        }

        /// <summary>
        /// Owner-draw handler for each list row: it draws a status icon, then the text, and for the
        /// selected row it updates the tooltip icon. The icon checks follow updateIcon but leave
        /// out the minimum and maximum length checks. Serious marks divisibility, sample rate and
        /// padding, Warn marks resolution and format, and Check marks the rest.
        /// </summary>
        private void comboBox_dataVector_DrawItem(object sender, DrawItemEventArgs e)
        {
            // An index of -1 is passed when there is no item to draw, such as with an empty list.
            if (e.Index == -1)
            {
                return;
            }

            var vector = (IDataVector)this.comboBox_dataVector.Items[e.Index];
            // Disabled rows keep the default background.
            if ((e.State & DrawItemState.Disabled) != DrawItemState.Disabled)
            {
                e.DrawBackground();
            }
            
            ClientData clientData = null;
            if (this.clientCheck != null)
            {
                // The client check runs for every row drawn, so it may be called many times per
                // repaint.
                clientData = this.clientCheck(this, vector, "Let me know if something is ari");
            }

            if (clientData != null && !clientData.IsOK)
            {
                // The client Level is used as an image key and must be one of the names set on
                // imageList1, such as Warn or Serious.
                e.Graphics.DrawImage(this.imageList1.Images[clientData.Level], e.Bounds.X, e.Bounds.Y, e.Bounds.Height - 1, e.Bounds.Height - 1);
            }
            else if (vector.Count() % this.VectorLengthDivisor > 0)
            {
                e.Graphics.DrawImage(this.imageList1.Images["Serious"], e.Bounds.X, e.Bounds.Y, e.Bounds.Height - 1, e.Bounds.Height - 1);
            }
            else if (vector.Resolution != int.MaxValue && vector.Resolution > this.Resolution)
            {
                e.Graphics.DrawImage(this.imageList1.Images["Warn"], e.Bounds.X, e.Bounds.Y, e.Bounds.Height - 1, e.Bounds.Height - 1);
            }
            else if (vector.NumberFormat != DataVectorNumberFormat.Unknown && this.NumberFormat != DataVectorNumberFormat.Unknown && vector.NumberFormat != this.NumberFormat)
            {
                e.Graphics.DrawImage(this.imageList1.Images["Warn"], e.Bounds.X, e.Bounds.Y, e.Bounds.Height - 1, e.Bounds.Height - 1);
            }
            else if (!double.IsNaN(this.samplefrequency) && this.samplefrequency != 0 &&
                    (vector.SampleRate > this.samplefrequency * (1+this.SampleFrequencyTolerance) ||
                    vector.SampleRate < this.samplefrequency * (1-this.SampleFrequencyTolerance)) )
            {
                e.Graphics.DrawImage(this.imageList1.Images["Serious"], e.Bounds.X, e.Bounds.Y, e.Bounds.Height - 1, e.Bounds.Height - 1);
            }
            else if (this.vectorLengthPadUpTo > 0 && (vector != noneFile) && vector.Count() < this.vectorLengthPadUpTo)
            {
                e.Graphics.DrawImage(this.imageList1.Images["Serious"], e.Bounds.X, e.Bounds.Y, e.Bounds.Height - 1, e.Bounds.Height - 1);
            }
            else
            {
                // The Check icon is drawn at full row height; warning icons are drawn one pixel
                // smaller.
                e.Graphics.DrawImage(this.imageList1.Images["Check"], e.Bounds.X, e.Bounds.Y, e.Bounds.Height, e.Bounds.Height);
            }
            // This font is created on every draw and disposed when the draw ends.
            using var font = new System.Drawing.Font("Microsoft Sans Serif", 8.0F, System.Drawing.FontStyle.Regular);
            // Text starts 14 pixels right of the row edge to clear the icon. It is gray when
            // disabled, white when highlighted or selected, and black otherwise.
            if ((e.State & DrawItemState.Disabled) == DrawItemState.Disabled)
            {
                e.Graphics.DrawString(vector.ToString(), font, System.Drawing.Brushes.DimGray, new System.Drawing.RectangleF(e.Bounds.X + 14, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height));
            }
            else if ((e.State & DrawItemState.HotLight) == DrawItemState.HotLight || (e.State & DrawItemState.Selected) == DrawItemState.Selected)
            {
                e.Graphics.DrawString(vector.ToString(), font, System.Drawing.Brushes.White, new System.Drawing.RectangleF(e.Bounds.X + 14, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height));
            }
            else
            {
                e.Graphics.DrawString(vector.ToString(), font, System.Drawing.Brushes.Black, new System.Drawing.RectangleF(e.Bounds.X + 14, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height));
            }

            e.DrawFocusRectangle();

            // Only the selected item's client result decides the tooltip.
            if (e.Index == this.comboBox_dataVector.SelectedIndex)
            {
                // Passing the row's own client result lets a failing client check set the tooltip;
                // a passing or absent one falls back to the built-in checks.
                this.updateIcon(clientData);
            }
        }

        private void VectorSelectionBox_Load(object sender, EventArgs e)
        {
            // This load event is sent after the parent form loads. This gives the control draw order problem (in our favor.)
            this.comboBox_dataVector.Visible = false;
            this.comboBox_dataVector.Visible = true;
        }

        /// <summary>
        /// Hides the tooltip, then tries to make the selected vector match the part. The format and
        /// resolution reasons copy the part's value onto the vector and swallow any exception,
        /// including one from an empty selection. The length and padding reasons do nothing.
        /// </summary>
        private void pictureBox1_DoubleClick(object sender, EventArgs e)
        {
            this.toolTip1.Hide(this.pictureBox1);
            switch (this.iconReason)
            {
                case IconReason.NumberFormatWarning:
                    try
                    {
                        this.SelectedVector.NumberFormat = this.NumberFormat;
                    }
                    catch (Exception)
                    { 
                    }
                    // Jumps to the length case, which only breaks; the icon is not refreshed after
                    // the change.
                    goto case IconReason.VectorLengthWarning;
                case IconReason.ResolutionWarning:
                    try
                    {
                        this.SelectedVector.Resolution = this.Resolution;
                    }
                    catch(Exception)
                    { 
                    }
                    goto case IconReason.VectorLengthWarning;
                case IconReason.VectorLengthWarning:
                    //Cannot change length of vector
                    break;
            }
        }

        private void comboBox_dataVector_DropDown(object sender, EventArgs e)
        {
            //Gui doesn't get redawn properly somehow. Added this hack.
            this.comboBox_dataVector.Invalidate(true);
            // Invalidate(true) also marks child controls, and Refresh repaints at once, so rows
            // redraw with current icons when the list opens.
            this.comboBox_dataVector.Refresh();
        }
    }

    /// <summary>
    /// Event data for VectorSelectionChanged: the selected vector, plus whether exactly Ctrl or
    /// exactly Shift was held.
    /// </summary>
    public class VectorSelectionChnagedEventArgs : EventArgs
    {
        public IDataVector DataVector { get; set; }
        public bool IsCtrlKeyDown { get; set; }
        public bool IsShiftKeyDown { get; set; }
    }
}
