/*
 * Hosts the settings screen that builds a point-to-point test vector: bandwidth, roll-off (alpha)
 * and interpolation set the symbol rate and the data rate, and a tree view holds the carriers. All
 * carrier and screen settings are written as one XML string, which is passed to a Python function
 * loaded at construction. The I/Q arrays that come back are cached, scaled to the chosen digital
 * backoff and returned as ComplexData. Every edit goes through VectorHasChanged, which sets
 * vectorNeedsRegen so the next Generate calls Python again instead of reusing the cache. The same
 * XML layout is used for saving, and LoadXML reads it back.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Xml;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;

using NationalInstruments.UI;
using NationalInstruments.UI.WindowsForms;

using DortaTor.Vector.Scripting.Python;
using DortaTor.Vector.Common;
using DortaTor.Vector.AdvancedVectorGenerator.CIFR;

namespace DortaTor.Vector.AdvancedVectorGenerator.Point_to_Point
{
    public class VectorGeneratorUI_PtP : VectorGeneratorScreen, IVectorGeneratorUI
    {
        /// <summary>
        /// Signature of MouseClicked; it passes the modifier keys held at the time of the click.
        /// </summary>
        public delegate void dClicked(Keys modiferKeys);
        /// <summary>
        /// Signature of VectorChanged, raised by VectorHasChanged after any setting or carrier
        /// edit.
        /// </summary>
        public delegate void dVectorChanged();

        /// <summary>
        /// Output sample format; the OutputFormat setter shows the resolution and number-format
        /// panels only for Binary.
        /// </summary>
        public enum eOutputFormat
        {
            Double = 0,
            Binary = 1,
        }

        /// <summary>
        /// Raised after every change that makes the cached vector stale.
        /// </summary>
        public event dVectorChanged VectorChanged;
        /// <summary>
        /// Raised by clicks on most child controls and when the tree view gets focus.
        /// </summary>
        public event dClicked MouseClicked;

        /// <summary>
        /// Backing field for OutputFormat; assigning it directly does not change panel visibility.
        /// </summary>
        eOutputFormat output_format = eOutputFormat.Binary;
        /// <summary>
        /// Set by VectorHasChanged and cleared once the Python call succeeds; while it is false and
        /// a cache exists, Generate reuses cached_I and cached_Q.
        /// </summary>
        bool vectorNeedsRegen = true;
        long overall_length = 256;
        /// <summary>
        /// Unscaled copy of the last Python output; Generate scales only clones, so the cached
        /// values keep their original magnitude.
        /// </summary>
        double[] cached_I;
        double[] cached_Q;

        /// <summary>
        /// Modulation name given to newly added carriers;
        /// comboBox_standard_SelectionChangeCommitted replaces it and pushes it to existing
        /// carriers.
        /// </summary>
        string DefaultMT = "64QAM";

        /// <summary>
        /// Culture used for every number written to or parsed from XML, so values such as
        /// "400000000.0" keep a '.' decimal separator whatever the machine locale.
        /// </summary>
        System.IFormatProvider USNumberFormat = System.Globalization.CultureInfo.CreateSpecificCulture("en");

        /// <summary>
        /// Position of the last single click in the tree view, read by the double-click handler to
        /// decide which column was hit.
        /// </summary>
        Point last_mouse_click;
        /// <summary>
        /// Inline editor created by a double-click on a column; it is removed and disposed on the
        /// next mouse down or when Enter is pressed.
        /// </summary>
        NumericEdit numericEdit_doubleClickEdit;

        PyModule pyModule_IXNEBEXWrappers;
        PyMethod pyMethod_BuildTxSystem;
        PyMethod pyMethod_GetProperties;
        PythonInterpreter PyInterpreter;

        public VectorGeneratorUI_PtP(IVectorGeneratorParent parent)
            : this()
        {
            // The lambdas read SampleRate, Resolution and GenerateComplex each time they run, so
            // the parent always sees the current control values rather than those at construction.
            Join(parent, "Point to Point", Generate, () => SampleRate, () => Resolution, () => GenerateComplex);
            MouseClicked += Clicked;
            VectorChanged += Changed;
        }

        public VectorGeneratorUI_PtP()
        {
            InitializeComponent();
            // Setting SelectedItem in code does not raise SelectionChangeCommitted, so this
            // selects interpolation 1 without recomputing the data rate.
            numericEdit_L.SelectedItem = "1";

            string path = string.Empty;
            try
            {
                // Fills path with the interpreter's install location; the module path below is
                // built from it, so this call must come first.
                PyInterpreter = Common.FindAcceptableFenviRa(new Version(2, 6), new Version(2, 6), ref path);
            }
            catch (Exception e)
            {
                throw new Exception("Unable to open interpreter.", e);
            }
            try
            {
                // The interpreter must be initialized before any module can be imported from it.
                PyInterpreter.Initialize(PythonInterpreter.PackageOptions.None);
            }
            catch (Exception e)
            {
                throw new Exception("Unable to initialize interpreter.", e);
            }

            try
            {
                // Imports the wrapper script from the interpreter's site-packages folder; both
                // Python methods below come from this module.
                pyModule_IXNEBEXWrappers = PyInterpreter.ImportPyModule(path + "\\Lib\\site-packages\\RALDAREN_Comms\\VectorGenerator_wrappers.py");
            }
            catch (PyAPIException e)
            {
                // PyAPIException carries the Python-side stack trace, which goes into the message
                // here; other failures fall to the next catch, which reports the path instead.
                throw new Exception("FenviRa Exception: " + e.PyStackTrace.ToString(), e);
            }
            catch (Exception e)
            {
                throw new Exception("Unable to Import Module VectorGenerator_wrappers (path=" + path + ")", e);
            }
            try
            {
                pyMethod_BuildTxSystem = pyModule_IXNEBEXWrappers.GetMethod("VG_build_Tx_system");
            }
            catch (PyAPIException e)
            {
                throw new Exception("pyModule_IXNEBEXWrappers.GetMethod(\"VG_build_Tx_system\") Exception: " + e.PyStackTrace.ToString(), e);
            }
            catch (Exception e)
            {
                throw new Exception("Unable to get method VG_build_Tx_system", e);
            }

            // Runs the Python method from the script's own folder, so anything the script opens by
            // relative path resolves there.
            pyMethod_BuildTxSystem.RunDirectory = Path.GetDirectoryName(pyModule_IXNEBEXWrappers.FileName);

            try
            {
                pyMethod_GetProperties = pyModule_IXNEBEXWrappers.GetMethod("Get_Properties");
            }
            catch (Exception e)
            {
                throw new Exception("Unabe to get method Get_Properties", e);
            }
            // These fields are assigned only after InitializeComponent has run, so
            // CalculateLengths does nothing until this point.
            pyMethod_GetProperties.RunDirectory = Path.GetDirectoryName(pyModule_IXNEBEXWrappers.FileName);
        }

        //////////////////////////////////////////////////////////////////////////////////
        // Exposed Properties

        #region public properties

        [Browsable(true)]
        [DefaultValue(eOutputFormat.Binary)]
        public eOutputFormat OutputFormat
        {
            get { return output_format; }
            set
            {
                output_format = value;
                // Binary output needs a resolution and a signed or unsigned choice; Double output
                // hides both panels.
                if (output_format == eOutputFormat.Binary)
                {
                    panel_resolution.Visible = true;
                    panel_dataFormat.Visible = true;
                }
                else if (output_format == eOutputFormat.Double)
                {
                    panel_resolution.Visible = false;
                    panel_dataFormat.Visible = false;
                }
            }
        }

        [Browsable(true)]
        [DefaultValue(true)]
        public bool GeneratePanelVisible
        {
            get { return panel_generate.Visible; }
            set
            {
                panel_generate.Visible = value;
                // Calls the layout handler directly so the Add Channels group moves to match
                // whether the generate panel is shown; the handler ignores its arguments.
                flowLayoutPanel_addCarrier_SizeChanged(null, null);
            }
        }

        [Browsable(true)]
        [DefaultValue(true)]
        public bool ComplexSelectionVisible
        {
            get { return panel_complex.Visible; }
            set { panel_complex.Visible = value; }
        }

        [Browsable(true)]
        [DefaultValue(true)]
        public bool GenerateComplex
        {
            get { return checkBox_generateComplex.Checked; }
            set { checkBox_generateComplex.Checked = value; }
        }

        [Browsable(false)]
        public double SampleRate
        {
            get { return numericEdit_clockFreq.Value; }
        }

        [Browsable(false)]
        public int Resolution
        {
            get { return (int)numericEdit_dacResolution.Value; }
            set { numericEdit_dacResolution.Value = value; }
        }

        [Browsable(true)]
        [DefaultValue(true)]
        public bool UnsignedData
        {
            // True only when "Unsigned" is selected (any case); "2's Complement" or no selection
            // gives false.
            get { return comboBox_unsigned.SelectedItem != null && comboBox_unsigned.SelectedItem.ToString().Equals("Unsigned", StringComparison.OrdinalIgnoreCase); }
            set
            {
                if (value)
                {
                    comboBox_unsigned.SelectedItem = "Unsigned";
                }
                else
                {
                    comboBox_unsigned.SelectedItem = "2's Complement";
                }
            }
        }

        [Browsable(false)]
        public long VectorLength
        {
            get { return overall_length; }
        }

        /// <summary>
        /// Shows or hides the resolution and number-format panels together, which is the same pair
        /// that OutputFormat switches.
        /// </summary>
        [Browsable(true)]
        public override bool ShowResolutionControl
        {
            get { return panel_resolution.Visible; }
            set
            {
                panel_resolution.Visible = value;
                panel_dataFormat.Visible = value;
            }
        }

        #endregion

        //////////////////////////////////////////////////////////////////////////////////
        // Generate (IVectorGeneratorUI)

        #region generate

        public ComplexData Generate()
        {
            // The screen is covered with a grayscale picture of itself for the duration of a call
            // that may block. Python runs only when settings changed or nothing is cached. The
            // result is scaled to the backoff, its PAR is shown, and the UI is restored in the
            // finally block even after an error.
            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;

            // The overlay is a separate PictureBox sized to the whole control, so the live
            // controls stay below it while the UI is blocked.
            System.Windows.Forms.PictureBox pb = new System.Windows.Forms.PictureBox();

            double[] gen_I = null;
            double[] gen_Q = null;

            try
            {
                //
                // Set the image to be shown during generation
                pb.Left = 0;
                pb.Top = 0;
                pb.Width = this.Width;
                pb.Height = this.Height;

                // Invalidate and Refresh repaint the control with the empty picture box on it
                // before the screen is captured.
                this.Controls.Add(pb);
                Invalidate();
                Refresh();

                Size sz = new Size(this.Width, this.Height);
                // CopyFromScreen copies the pixels now shown at this control's screen position
                // into bmp.
                using (Bitmap bmp = new Bitmap(this.Width, this.Height))
                {
                    using (Graphics g = Graphics.FromImage(bmp))
                        g.CopyFromScreen(this.PointToScreen(new System.Drawing.Point(0, 0)), new System.Drawing.Point(0, 0), sz);

                    // MakeGrayscale returns a new bitmap, so bmp can be disposed when the using
                    // block ends while the picture box keeps the gray copy.
                    pb.Image = MakeGrayscale(bmp);
                }
                pb.BringToFront();
                Refresh();

                //
                // This is the procedure that the user is supposed to redefine
                if (vectorNeedsRegen || cached_I == null)
                {
                    // With no carriers, generation stops here, before any XML is built or Python
                    // is called.
                    if (treeView_carriers.Nodes.Count == 0)
                        throw new Exception("There was no data in the resulting vector. Add carriers to the vector and try again");

                    string xmlstr = GenerateXML();

                    PyTuple retTupleObj = null;
                    PyString pyXMLstring = null;
                    PyTuple args = null;
                    PyArray pyArrayI = null;
                    PyArray pyArrayQ = null;

                    try
                    {
                        pyXMLstring = PyInterpreter.CreatePyString(xmlstr);
                        args = PyInterpreter.CreatePyTuple(new PyObject[] { pyXMLstring });

                        retTupleObj = pyMethod_BuildTxSystem.Invoke(args);

                        // Cleared as soon as the call returns, before its result is read.
                        vectorNeedsRegen = false;
                    }
                    catch (Exception e)
                    {
                        // Shows the message, releases the two Python objects made so far, and
                        // rethrows; the outer finally still removes the overlay.
                        MessageBox.Show("An external library call failed while attempting to generate the vector:\n\n" + e.Message + "\n\nThis application will need to be restarted to continue.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        if (args != null) args.Dispose();
                        if (pyXMLstring != null) pyXMLstring.Dispose();
                        throw;
                    }
                    
                    try
                    {
                        // The Python call succeeded above, so retTupleObj is set. A failure to
                        // read the result here is reported by the catch below as an empty vector.
                        pyArrayI = retTupleObj[0] as PyArray;
                        pyArrayQ = retTupleObj[1] as PyArray;

                        // ToArray returns an object that is cast to double[]; a result that is not
                        // a PyArray leaves pyArrayI null, and the exception that follows ends up
                        // in the catch below.
                        gen_I = (double[])pyArrayI.ToArray();
                        gen_Q = (double[])pyArrayQ.ToArray();
                        // The cache keeps its own copies, because gen_I and gen_Q are scaled in
                        // place further down.
                        cached_I = (double[])gen_I.Clone();
                        cached_Q = (double[])gen_Q.Clone();

                        // Each Python object is disposed and set to null here, so the finally
                        // below disposes only the objects left over when an exception cut this
                        // block short.
                        retTupleObj.Dispose();
                        retTupleObj = null;
                        pyArrayI.Dispose();
                        pyArrayI = null;
                        pyArrayQ.Dispose();
                        pyArrayQ = null;
                        args.Dispose();
                        args = null;
                        pyXMLstring.Dispose();
                        pyXMLstring = null;
                    }
                    catch 
                    { 
                        // No carriers in frame

                        throw new Exception("There was no data in the resulting vector. Add carriers to the vector and try again");
                    }
                    finally
                    {
                        if (retTupleObj != null) retTupleObj.Dispose();
                        if (pyArrayI != null) pyArrayI.Dispose();
                        if (pyArrayQ != null) pyArrayQ.Dispose();
                        if (args != null) args.Dispose();
                        if (pyXMLstring != null) pyXMLstring.Dispose();
                    }
                }
                else
                {
                    // Clones are needed here too; scaling the cached arrays directly would
                    // compound the scale on each reuse.
                    gen_I = (double[])cached_I.Clone();
                    gen_Q = (double[])cached_Q.Clone();
                }

                //
                // Must return normalized I and Q
                try
                {
                    double max = Math.Max(gen_I.Max(), gen_Q.Max());
                    double min = Math.Min(gen_I.Min(), gen_Q.Min());
                    double scale_data = 1.0;

                    // Converts the backoff from dB to a linear peak: with -6 dB the target is
                    // 10^(-0.3) ≈ 0.501, and a peak of 2.0 gives scale ≈ 0.2506. An empty array
                    // makes Max throw, which is reported below; an all-zero vector divides by zero
                    // and produces NaN values, not an exception.
                    scale_data = Math.Pow(10.0, numericEdit_peakAmplitude.Value / 20.0) / Math.Max(max, Math.Abs(min));

                    // Apply normalized peak scale
                    for (int i = 0; i < gen_I.Length; i++)
                    {
                        gen_I[i] = gen_I[i] * scale_data;
                    }
                    for (int i = 0; i < gen_Q.Length; i++)
                    {
                        gen_Q[i] = gen_Q[i] * scale_data;
                    }
                }
                catch (Exception)
                {
                    throw new Exception("There was an error scaling the data vector.");
                }

                //
                // Calculate and show PAR
                try
                {
                    // The PAR is computed on the scaled vectors and printed with two decimals.
                    label_par.Text = "Peak-to-Average Ratio of last generated vector: " + Common.CalculatePAR(gen_I, gen_Q).ToString("F2") + " dB";
                }
                catch (Exception)
                {
                    throw new Exception("There was an error calculating the peak-to-average ratio");
                }
            }
            finally
            {
                //
                // Restore the UI as before generation process
                this.Controls.Remove(pb);
                // The grayscale bitmap is owned by the picture box and is disposed separately from
                // it.
                if (pb.Image != null)
                    pb.Image.Dispose();
                pb.Dispose();
                this.Refresh();
                this.Cursor = System.Windows.Forms.Cursors.Default;
                if (gen_I != null && gen_Q != null)
                    overall_length = gen_I.Length + gen_Q.Length;
            }

            return new ComplexData() { I = gen_I, Q = gen_Q };
        }

        #endregion

        //////////////////////////////////////////////////////////////////////////////////
        // XML loading and saving

        #region Load/Save

        public void SaveXML(XmlWriter xml)
        {
            // Writes the same XML that Generate sends to Python, so a saved file matches what
            // would be generated.
            GenerateXML(xml);
            return;
        }

        public void LoadXML(XmlReader xmltxt)
        {
            //
            // Clear out old settings
            xmltxt.ReadToFollowing("RALDAREN_Comms");

            // A section with any other Type is ignored, and the current carriers and settings are
            // left untouched.
            if (xmltxt.GetAttribute("Type") != "PtP")
                return;

            // Existing carriers are cleared only after the Type check has passed.
            treeView_carriers.Nodes.Clear();
            label_nochannels.Visible = true;

            // Reads attributes while still positioned on the start tag, before ReadStartElement
            // moves past it.
            numericEdit_clockFreq.Value = Common.ParseXMLfrequency(xmltxt.GetAttribute("Fsamp"), USNumberFormat);
            numericEdit_dacResolution.Value = Convert.ToInt16(xmltxt.GetAttribute("Resolution"), USNumberFormat);
            numericEdit_peakAmplitude.Value = Convert.ToDouble(xmltxt.GetAttribute("Backoff"), USNumberFormat);
            // The saved text must be exactly "Unsigned" or "2's Complement" to match a combo box
            // item.
            comboBox_unsigned.SelectedItem = xmltxt.GetAttribute("Unsigned");

            xmltxt.ReadStartElement("RALDAREN_Comms");
            xmltxt.ReadStartElement("Carriers");

            // Each child element of Carriers is handed over as its own subtree; ReadEndElement
            // then consumes that child's end tag so the loop can move to the next sibling.
            while (xmltxt.IsStartElement())
            {
                ProcessXMLCarrier(xmltxt.ReadSubtree(), numericEdit_clockFreq.Value);
                xmltxt.ReadEndElement();
            }

            // Consumes the Carriers end tag; the lengths are then recomputed for the newly loaded
            // carriers.
            xmltxt.ReadEndElement();
            CalculateLengths();
            VectorHasChanged();
        }

        void ProcessXMLCarrier(XmlReader xmltxt, double fsamp)
        {
            // The subtree reader starts before its first node, so one Read is needed to reach the
            // carrier element and its attributes.
            xmltxt.Read();
            string name = xmltxt.GetAttribute("Name");

            // Elements with any other name are skipped; a PtP element adds one tree node built
            // from its own subtree.
            if (xmltxt.Name == "PtP")
            {
                treeView_carriers.Nodes.Add(PtPChannel.CreateFromXML(xmltxt.ReadSubtree(), fsamp, USNumberFormat));
                label_nochannels.Visible = false;
                xmltxt.ReadEndElement();
            }
        }

        #endregion

        //////////////////////////////////////////////////////////////////////////////////
        // Other operations

        void VectorHasChanged()
        {
            // Marking the cache stale is the only effect that Generate depends on; subscribers are
            // notified afterwards.
            vectorNeedsRegen = true;

            if (VectorChanged != null)
                VectorChanged();
        }

        //////////////////////////////////////////////////////////////////////////////////
        // UI Evennts

        #region UI Events

        static Bitmap MakeGrayscale(Bitmap original)
        {
            // Draws the original through a color matrix into a new bitmap and leaves the original
            // unchanged.
            Bitmap newBitmap = new Bitmap(original.Width, original.Height);
            Graphics g = Graphics.FromImage(newBitmap);

            // Each output R, G and B becomes 0.3·R + 0.59·G + 0.11·B of the input, and alpha is
            // scaled by 0.4, so the overlay is gray and partly transparent.
            ColorMatrix colorMatrix = new ColorMatrix(
                new float[][]
                {
                    new float[] {.3f, .3f, .3f, 0, 0},
                    new float[] {.59f, .59f, .59f, 0, 0},
                    new float[] {.11f, .11f, .11f, 0, 0},
                    new float[] {0, 0, 0, .4f, 0},
                    new float[] {0, 0, 0, 0, 1}
                });

            ImageAttributes attributes = new ImageAttributes();

            attributes.SetColorMatrix(colorMatrix);

            g.DrawImage(original, new Rectangle(0, 0, original.Width, original.Height),
                        0, 0, original.Width, original.Height, GraphicsUnit.Pixel, attributes);

            g.Dispose();

            return newBitmap;
        }

        private void button_addcarriers_Click(object sender, EventArgs e)
        {
            // "Point to Point" is the only item the designer puts in this combo box; the Load
            // handler selects it.
            if (comboBox_addcarrier_standard.SelectedItem.ToString() == "Point to Point")
            {
                for (int i = 0; i < numericEdit_addcarrier_numberofcarriers.Value; i++)
                {
                    // Carrier i is centred at start + i·spacing, so 108 MHz with 6 MHz spacing and
                    // three channels gives 108, 114 and 120 MHz; Nodes.Count grows during the
                    // loop, so each new carrier receives the next index.
                    treeView_carriers.Nodes.Add(new PtPChannel(numericEdit_clockFreq.Value, numericEdit_addcarrier_centerfreq.Value + i * numericEdit_addcarrier_carrierspacing.Value, numericEdit_addcarrier_amplitude.Value, treeView_carriers.Nodes.Count, numericEdit_Bandwidth.Value, numericEdit_modrate.Value, Convert.ToInt32(numericEdit_L.SelectedItem), DefaultMT, numericEdit_alpha.Value));
                    label_nochannels.Visible = false;
                }
            }

            CalculateLengths();
            VectorHasChanged();
        }

        private void treeView_carriers_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            // Nodes with empty bounds are not on screen, so nothing is drawn for them.
            if (e.Node.Bounds.IsEmpty)
                return;

            Brush current_brush = Brushes.Black;

            // Selected rows are filled across the full client width, not only behind the text, and
            // drawn in white.
            if (e.Node.IsSelected)
            {
                current_brush = Brushes.White;
                using (SolidBrush highlightBrush = new SolidBrush(Color.FromName("Highlight")))
                    e.Graphics.FillRectangle(highlightBrush, 0, e.Node.Bounds.Y, treeView_carriers.ClientRectangle.Width, e.Node.Bounds.Height);
            }

            // Cast the node type
            SingleChannel sc = (SingleChannel)e.Node;

            // The name sits at the left, and later columns begin at fixed offsets of 80, 350 and
            // 470 pixels; the double-click handler hit-tests against these same positions.
            int next_left = e.Bounds.Left;

            // Draw standard name
            using (Font boldFont = new Font(treeView_carriers.Font, FontStyle.Bold))
                next_left = DrawStringAndShift(e.Graphics, sc.StandardName, boldFont, current_brush, next_left, e.Bounds.Top);

            // Draw other information
            next_left = DrawStringAndShift(e.Graphics, "Center: " + String.Format(NationalInstruments.EngineeringFormatInfo.Default, "{0:S6'Hz'}", sc.CenterFrequency), treeView_carriers.Font, current_brush, e.Bounds.Left + 80, e.Bounds.Top);
            next_left = DrawStringAndShift(e.Graphics, "Actual: " + String.Format(NationalInstruments.EngineeringFormatInfo.Default, "{0:S6'Hz'}", sc.ActualCenterFrequency), treeView_carriers.Font, Brushes.DarkGray, next_left, e.Bounds.Top);
            next_left = DrawStringAndShift(e.Graphics, "Amplitude: " + sc.PowerLevel.ToString("F2") + " dB", treeView_carriers.Font, current_brush, e.Bounds.Left + 350, e.Bounds.Top);

            // Length and theoretical power are drawn only when they hold a value, meaning a
            // positive length and a power above negative infinity.
            next_left = e.Bounds.Left + 470;
            if (sc.Length > 0)
                next_left = DrawStringAndShift(e.Graphics, sc.Length.ToString() + " points", treeView_carriers.Font, Brushes.DarkGray, next_left, e.Bounds.Top) + 10;
            if (sc.ChannelPower > Double.NegativeInfinity)
                next_left = DrawStringAndShift(e.Graphics, sc.ChannelPower.ToString("F3") + " dBFS (Theoretical)", treeView_carriers.Font, Brushes.DarkGray, next_left, e.Bounds.Top) + 10;
        }

        private int DrawStringAndShift(Graphics graphics, string text, Font textFont, Brush textBrush, int left, int top)
        {
            graphics.DrawString(text, textFont, textBrush, left, top);
            
            // Returns the x position just past the text, rounded up, so consecutive fields do not
            // overlap; the width is measured with the control's own font.
            return left + (int)Math.Ceiling(graphics.MeasureString(text, this.Font).Width);
        }

        private void treeView_carriers_SizeChanged(object sender, EventArgs e)
        {
            // Keeps the "no channels" label inside the tree view with a 6-pixel margin on each
            // side.
            label_nochannels.Left = treeView_carriers.Left + 6;
            label_nochannels.Width = treeView_carriers.Width - 12;
            treeView_carriers.Invalidate();
        }

        private void button_moveUp_Click(object sender, EventArgs e)
        {
            TreeNode node = treeView_carriers.SelectedNode;
            if (node != null)
            {
                // The node is removed and reinserted one place earlier, then reselected so the
                // arrow buttons can be pressed repeatedly; carrier order changes the XML Frame, so
                // the vector is marked stale.
                int index = node.Index;
                treeView_carriers.Nodes.Remove(node);
                treeView_carriers.Nodes.Insert(index - 1, node);
                treeView_carriers.SelectedNode = node;
                VectorHasChanged();
            }
        }

        private void button_moveDown_Click(object sender, EventArgs e)
        {
            TreeNode node = treeView_carriers.SelectedNode;
            if (node != null)
            {
                // Same as move up, one position later.
                int index = node.Index;
                treeView_carriers.Nodes.Remove(node);
                treeView_carriers.Nodes.Insert(index + 1, node);
                treeView_carriers.SelectedNode = node;
                VectorHasChanged();
            }
        }

        private void treeView_carriers_MouseDown(object sender, MouseEventArgs e)
        {
            // Any open inline editor is closed before the click is processed, so only one editor
            // exists at a time.
            if (numericEdit_doubleClickEdit != null && numericEdit_doubleClickEdit.Visible)
            {
                treeView_carriers.Controls.Remove(numericEdit_doubleClickEdit);
                numericEdit_doubleClickEdit.Dispose();
                numericEdit_doubleClickEdit = null;
            }

            // Selects the node under the pointer, or clears the selection when there is none, so
            // the context menu and the Delete key act on the row that was clicked.
            TreeNode nodeAt = treeView_carriers.GetNodeAt(e.X, e.Y);

            treeView_carriers.SelectedNode = nodeAt;

            // If it's the right mouse button, show context menu
            if (e.Button == MouseButtons.Right)
                contextMenuStrip_carriers.Show(treeView_carriers, e.X, e.Y);
        }

        private void treeView_carriers_KeyDown(object sender, KeyEventArgs e)
        {
            // Removes the selected carrier; the "no channels" label returns when the last one is
            // gone.
            if (e.KeyCode == Keys.Delete)
            {
                if (treeView_carriers.SelectedNode != null)
                {
                    treeView_carriers.Nodes.Remove(treeView_carriers.SelectedNode);
                    VectorHasChanged();
                }

                if (treeView_carriers.Nodes.Count == 0)
                {
                    label_nochannels.Visible = true;
                }
            }
        }

        /// <summary>
        /// Context-menu delete, with the same effect as the Delete key.
        /// </summary>
        private void deletToolStripMenuItem_carrierDelete_Click(object sender, EventArgs e)
        {
            if (treeView_carriers.SelectedNode != null)
            {
                treeView_carriers.Nodes.Remove(treeView_carriers.SelectedNode);
                VectorHasChanged();

                if (treeView_carriers.Nodes.Count == 0)
                {
                    label_nochannels.Visible = true;
                }
            }
        }

        void ShowCarrierProperties(SingleChannel carrier)
        {
            // Call standard options dialog
            carrier.ShowAdvancedProperties(this);

            // The dialog may change settings that length depends on, so lengths are recalculated,
            // which also marks the vector stale.
            CalculateLengths();

            treeView_carriers.Refresh(); // Update the list boxes
        }

        private void toolStripMenuItem_carrierProperties_Click(object sender, EventArgs e)
        {
            if (treeView_carriers.SelectedNode != null)
            {
                // The Properties action applies only to SingleChannel nodes; other node types are
                // ignored.
                if(treeView_carriers.SelectedNode is SingleChannel)
                    ShowCarrierProperties(treeView_carriers.SelectedNode as SingleChannel);
            }
        }

        private void treeView_carriers_DoubleClick(object sender, EventArgs e)
        {
            if (treeView_carriers.SelectedNode == null)
                return;

            // last_mouse_click holds the position of the first click of the double-click. X
            // between 90 and 210 falls on the Center column drawn at 80, and X between 360 and 480
            // falls on the Amplitude column drawn at 350; anywhere else opens the full properties
            // dialog.
            if (last_mouse_click.X > 90 && last_mouse_click.X < 210)
            {
                // The inline editor works on the selected carrier's property and reports back
                // through EnterKeyDown and RefreshNeeded.
                numericEdit_doubleClickEdit = new CarrierNumericEdit(treeView_carriers.SelectedNode as SingleChannel, PropertyType.CenterFrequency);
                (numericEdit_doubleClickEdit as CarrierNumericEdit).EnterKeyDown += numericEdit_doubleClickEdit_EnterKeyDown;
                (numericEdit_doubleClickEdit as CarrierNumericEdit).RefreshNeeded += VectorGeneratorUI_RefreshNeeded;
                treeView_carriers.Controls.Add(numericEdit_doubleClickEdit);
            }
            else if (last_mouse_click.X > 360 && last_mouse_click.X < 480)
            {
                numericEdit_doubleClickEdit = new CarrierNumericEdit(treeView_carriers.SelectedNode as SingleChannel, PropertyType.PowerLevel);
                (numericEdit_doubleClickEdit as CarrierNumericEdit).EnterKeyDown += numericEdit_doubleClickEdit_EnterKeyDown;
                (numericEdit_doubleClickEdit as CarrierNumericEdit).RefreshNeeded += VectorGeneratorUI_RefreshNeeded;
                treeView_carriers.Controls.Add(numericEdit_doubleClickEdit);
            }
            else
            {
                ShowCarrierProperties(treeView_carriers.SelectedNode as SingleChannel);
            }
        }

        private void VectorGeneratorUI_RefreshNeeded()
        {
            // Raised by the inline editor after it changes a carrier, so the row is redrawn and
            // the vector marked stale.
            treeView_carriers.Refresh();
            VectorHasChanged();
        }

        private void numericEdit_doubleClickEdit_EnterKeyDown()
        {
            treeView_carriers.Controls.Remove(numericEdit_doubleClickEdit);
            // Dispose is queued with BeginInvoke because this handler runs from the editor's own
            // key event; the field is cleared at once so MouseDown does not remove the editor a
            // second time.
            BeginInvoke(new MethodInvoker(numericEdit_doubleClickEdit.Dispose));
            numericEdit_doubleClickEdit = null;
        }

        private void contextMenuStrip_carriers_Opening(object sender, CancelEventArgs e)
        {
            // Cancelling here stops the menu from opening when no row is selected.
            if (treeView_carriers.SelectedNode == null)
            {
                e.Cancel = true;
                return;
            }

            if (treeView_carriers.SelectedNode is SingleChannel)
            {
                toolStripMenuItem_carrierProperties.Enabled = true;
            }
            else
            {
                toolStripMenuItem_carrierProperties.Enabled = false;
            }
        }

        private void VectorGeneratorUI_Load(object sender, EventArgs e)
        {
            // Selects the first item of each combo box; before this, UnsignedData reads false and
            // the add-carrier button has no standard to match.
            comboBox_unsigned.SelectedIndex = 0;
            comboBox_addcarrier_standard.SelectedIndex = 0;
            comboBox_standard.SelectedIndex = 0;

            // Sets the lower bound of the data rate from the current symbol rate.
            updateClockFreqInterval();

            // Keeps the existing lower bound but raises the upper bound from the designer's 0 dB
            // to Double.MaxValue, so positive backoff values are accepted.
            numericEdit_peakAmplitude.Range = new Range(numericEdit_peakAmplitude.Range.Minimum, Double.MaxValue);
        }

        private void treeView_carriers_MouseClick(object sender, MouseEventArgs e)
        {
            // The position is stored before the DoubleClick event, which has no coordinates of its
            // own.
            last_mouse_click = e.Location;

            if (MouseClicked != null)
                MouseClicked(Control.ModifierKeys);
        }

        private void flowLayoutPanel1_SizeChanged(object sender, EventArgs e)
        {
            resize_mainpanel();
        }

        private void flowLayoutPanel_addCarrier_SizeChanged(object sender, EventArgs e)
        {
            // The group box is 19 pixels taller than its flow panel. It sits directly above the
            // generate panel, or 8 pixels from the bottom when that panel is hidden.
            groupBox_addCarrier.Height = flowLayoutPanel_addCarrier.Height + 19;
            if (panel_generate.Visible == true)
                groupBox_addCarrier.Top = panel_generate.Top - groupBox_addCarrier.Height;
            else
                groupBox_addCarrier.Top = this.Height - groupBox_addCarrier.Height - 8;

            resize_mainpanel();
        }

        private void resize_mainpanel()
        {
            // The main panel fills the space between the top settings panel and the Add Channels
            // group, across the full width.
            panel_main.Top = flowLayoutPanel1.Top + flowLayoutPanel1.Height;
            panel_main.Height = groupBox_addCarrier.Top - panel_main.Top;

            panel_main.Left = 0;
            panel_main.Width = this.Width;
        }

        private void VectorGeneratorUI_SizeChanged(object sender, EventArgs e)
        {
            resize_mainpanel();
        }

        private void numericEdit_addcarrier_numberofcarriers_ValueChanged(object sender, EventArgs e)
        {
            // Spacing matters only when more than one channel is added, so the spacing panel is
            // enabled only then.
            if (numericEdit_addcarrier_numberofcarriers.Value > 1)
            {
                panel_addcarrier_carrierSpacing.Enabled = true;
            }
            else
            {
                panel_addcarrier_carrierSpacing.Enabled = false;
            }
        }

        #endregion

        //////////////////////////////////////////////////////////////////////////////////
        // XML Generating

        #region xml generating

        string GenerateXML()
        {
            // The writer is closed before the stream is read, so all buffered output is in mem;
            // ASCII has no preamble, so no byte-order mark is added.
            MemoryStream mem = new MemoryStream();
            XmlWriter xml = new XmlTextWriter(mem, Encoding.ASCII);
            GenerateXML(xml);
            xml.Close();

            return System.Text.ASCIIEncoding.ASCII.GetString(mem.ToArray());
        }

        void GenerateXML(XmlWriter xmltxt)
        {
            // Root element; its attributes carry the screen-wide settings that LoadXML reads back.
            xmltxt.WriteStartElement("RALDAREN_Comms");
            xmltxt.WriteAttributeString("Type", "PtP");
            // Frequencies are written with one decimal and a "*Hz" suffix, for example
            // "400000000.0*Hz".
            xmltxt.WriteAttributeString("Fsamp", numericEdit_clockFreq.Value.ToString("F1", USNumberFormat) + "*Hz");
            xmltxt.WriteAttributeString("Resolution", numericEdit_dacResolution.Value.ToString(USNumberFormat));
            xmltxt.WriteAttributeString("Backoff", numericEdit_peakAmplitude.Value.ToString(USNumberFormat));
            // Throws if no number format is selected; the Load handler selects the first item.
            xmltxt.WriteAttributeString("Unsigned", comboBox_unsigned.SelectedItem.ToString());

            // Write Tx Channel Portion
            xmltxt.WriteStartElement("Carriers");

            // With no carriers, Carriers and the root are closed empty, so the document stays well
            // formed.
            if (treeView_carriers.Nodes.Count == 0)
            {
                xmltxt.WriteEndElement();
                xmltxt.WriteEndElement();
                return;
            }

            // Rate, symbol count, power level and Rx settings are all taken from the first carrier
            // alone, so they are written only when at least one carrier exists.
            xmltxt.WriteStartElement("PtP");
            xmltxt.WriteAttributeString("Name", "C0");
            // These values are read from the first node with an as-cast to PtPChannel.
            xmltxt.WriteAttributeString("Nsym", (treeView_carriers.Nodes[0] as PtPChannel).nsym.ToString());
            xmltxt.WriteAttributeString("Baud", (treeView_carriers.Nodes[0] as PtPChannel).baud.ToString("F1", USNumberFormat) + "*Hz");
            xmltxt.WriteAttributeString("Bandwidth", numericEdit_Bandwidth.Value.ToString("F1", USNumberFormat) + "*Hz");

            xmltxt.WriteStartElement("Tx");
            // Tx frequency is always written as "0", and L is the integer from the interpolation
            // combo box.
            xmltxt.WriteAttributeString("Freq", "0");
            xmltxt.WriteAttributeString("L", Convert.ToInt32(numericEdit_L.SelectedItem).ToString());
            xmltxt.WriteAttributeString("PL", (treeView_carriers.Nodes[0] as PtPChannel).PowerLevel.ToString(USNumberFormat));
            xmltxt.WriteAttributeString("Alpha", numericEdit_alpha.Value.ToString(USNumberFormat));
            xmltxt.WriteEndElement();

            // The Rx element is written only when the first carrier has generateRx set.
            if ((treeView_carriers.Nodes[0] as PtPChannel).generateRx)
            {
                xmltxt.WriteStartElement("Rx");
                xmltxt.WriteAttributeString("RFn", (treeView_carriers.Nodes[0] as PtPChannel).rx_rfn);
                xmltxt.WriteAttributeString("Users", (treeView_carriers.Nodes[0] as PtPChannel).rx_users.ToString());
                xmltxt.WriteAttributeString("Tune", (treeView_carriers.Nodes[0] as PtPChannel).rx_tune.ToString("F1", USNumberFormat) + "*Hz");
                xmltxt.WriteAttributeString("DE", (treeView_carriers.Nodes[0] as PtPChannel).demodulation_enable.ToString());
                xmltxt.WriteEndElement();
            }

            xmltxt.WriteStartElement("Frame");
            // Each carrier writes its own element inside Frame, in tree order, which is why moving
            // a carrier marks the vector stale.
            foreach (TreeNode node in treeView_carriers.Nodes)
            {
                (node as SingleChannel).GenerateXML(xmltxt);
            }
            xmltxt.WriteEndElement();

            // These three closes end Carriers, RALDAREN_Comms and a third open element. Their number
            // must match the start elements written above.
            xmltxt.WriteEndElement();
            xmltxt.WriteEndElement();
            xmltxt.WriteEndElement();
        }

        void CalculateLengths()
        {
            // The Python methods are assigned only at the end of the constructor, after
            // InitializeComponent; until then this guard makes length updates do nothing.
            if (pyMethod_GetProperties == null)
                return;

            // Updates baud and Interpolation first, because the lengths below are computed from
            // them.
            ModifyL();

            for (int i = 0; i < treeView_carriers.Nodes.Count; i++)
            {
                var item = treeView_carriers.Nodes[i] as SingleChannel;
                if (item is PtPChannel)
                {
                    // Points per carrier are symbols times interpolation, for example 1000 symbols
                    // at interpolation 8 give 8000 points.
                    item.Length = (item as PtPChannel).nsym * (item as PtPChannel).Interpolation;
                }
            }
            treeView_carriers.Refresh();
            VectorHasChanged();
        }

        void ModifyL()
        {
            double sampling_rate =  numericEdit_Bandwidth.Value / (1 + numericEdit_alpha.Value); // RALDAREN_Comms uses floats instead of integers for some operations, assumes symbols per seconds instead of bps

            // With the defaults of 56 MHz bandwidth and alpha 0.12, baud is 56e6 / 1.12 = 50 MHz,
            // and a 400 MHz data rate gives interpolation 8; the int cast truncates, so 100 MHz
            // over 30 MHz gives 3.
            foreach (var item in treeView_carriers.Nodes)
            {
                if (item is PtPChannel)
                {
                    (item as PtPChannel).baud = sampling_rate;
                    (item as PtPChannel).Interpolation = (int)(numericEdit_clockFreq.Value / sampling_rate);  
                }
            }
        }

        #endregion

        
        private void numericEdit_clockFreq_ValueChanged(object sender, EventArgs e)
        {
            // The range is refreshed before the new rate is pushed to each carrier as its sample
            // frequency.
            updateClockFreqInterval();
                        
            // Every node is cast to SingleChannel.
            foreach (var item in treeView_carriers.Nodes)
            {
                (item as SingleChannel).SampleFrequency = numericEdit_clockFreq.Value;
            }

            CalculateLengths();
            VectorHasChanged();
        }

        private void numericEdit_clockFreq_AfterChangeValue(object sender, AfterChangeNumericValueEventArgs e)
        {
            // Recomputes lengths after the control has committed its value.
            CalculateLengths();
        }

        private void comboBox_addcarrier_standard_SelectionChangeCommitted(object sender, EventArgs e)
        {
        }

        private void numericEdit_peakAmplitude_ValueChanged(object sender, EventArgs e)
        {
            // Only scaling depends on backoff, but marking the vector stale still makes the next
            // Generate call Python again.
            VectorHasChanged();
        }

        private void updateModRate()
        {
            // The symbol rate is bandwidth / (1 + alpha), for example 56 MHz / 1.12 = 50 MHz.
            // Setting numericEdit_modrate raises its own ValueChanged handler, which updates the
            // range and lengths.
            double currBW = numericEdit_Bandwidth.Value;
            double currAlpha = numericEdit_alpha.Value;

            numericEdit_modrate.Value = currBW / (1 + currAlpha);
            // The range must be updated to the new symbol rate before the data rate is set below.
            updateClockFreqInterval();

            // The data rate becomes symbol rate times L, for example 50 MHz × 4 = 200 MHz; this
            // raises the clock handler, which updates the carriers.
            numericEdit_clockFreq.Value = numericEdit_modrate.Value * Convert.ToInt32(numericEdit_L.SelectedItem);
            CalculateLengths();
        }


        private void updateClockFreqInterval()
        {
            // The data rate is not allowed below the symbol rate; a rate of 0 is replaced by 1, so
            // the lower bound is at least 1 Hz.
            double valueTemp = numericEdit_modrate.Value;

            if (valueTemp == 0)
                valueTemp = 1;

            numericEdit_clockFreq.Range = new Range(valueTemp, Double.PositiveInfinity);
            // Interval coercion is counted from 0 rather than from the new minimum.
            numericEdit_clockFreq.CoercionIntervalBase = 0;
        }

        private void numericEdit_alpha_ValueChanged(object sender, EventArgs e)
        {
            // Alpha changes the symbol rate and, through it, the data rate.
            updateModRate();
            VectorHasChanged();
        }

        private void numericEdit_L_ValueChanged(object sender, EventArgs e)
        {
            // Wired to the combo box's SelectionChangeCommitted, so it runs only on user
            // selection; the clock's change handler then recomputes interpolation, for example 200
            // MHz / 50 MHz = 4.
            numericEdit_clockFreq.Value = numericEdit_modrate.Value * Convert.ToInt32(numericEdit_L.SelectedItem);
            VectorHasChanged();
        }

        private void numericEdit_Bandwidth_ValueChanged(object sender, EventArgs e)
        {
            // CalculateLengths, reached through updateModRate, already marks the vector stale.
            updateModRate();
        }

        private void numericEdit_modrate_ValueChanged(object sender, EventArgs e)
        {
            // The symbol-rate control is disabled in the designer, so it changes only when
            // updateModRate sets it.
            updateClockFreqInterval();
            CalculateLengths();
        }

        private void numericEdit_modrate_AfterChangeValue(object sender, AfterChangeNumericValueEventArgs e)
        {
            CalculateLengths();
        }

        private void control_MouseClick(object sender, MouseEventArgs e)
        {
            // Clicks on labels, panels and buttons are all forwarded as MouseClicked with the
            // current modifier keys.
            if (MouseClicked != null)
                MouseClicked(Control.ModifierKeys);
        }

        private void treeView_carriers_Click(object sender, EventArgs e)
        {
            if (MouseClicked != null)
                MouseClicked(Control.ModifierKeys);
        }

        private void treeView_carriers_Enter(object sender, EventArgs e)
        {
            // Focus entering the tree view counts as a click too.
            if (MouseClicked != null)
                MouseClicked(Control.ModifierKeys);
        }

        private void comboBox_standard_SelectionChangeCommitted(object sender, EventArgs e)
        {
            bool standardKnown = true;

            // Each known standard sets DefaultMT to the same string; any other item leaves
            // DefaultMT and the carriers unchanged.
            switch (comboBox_standard.SelectedItem.ToString())
            {
                case "64QAM":
                    DefaultMT = "64QAM";
                    break;
                case "128QAM":
                    DefaultMT = "128QAM";
                    break;
                case "256QAM":
                    DefaultMT = "256QAM";
                    break;
                case "512QAM":
                    DefaultMT = "512QAM";
                    break;
                case "1024QAM":
                    DefaultMT = "1024QAM";
                    break;
                default:
                    standardKnown = false;
                    break;
            }

            if (standardKnown)
            {
                // Every node is cast to PtPChannel and given the new modulation, so existing
                // carriers follow the standard as well as new ones.
                foreach (var node in treeView_carriers.Nodes)
                {
                    (node as PtPChannel).mt = DefaultMT;
                }
                VectorHasChanged();
            }
        }

        private void numericEdit_modrate_Validating(object sender, CancelEventArgs e)
        {
            // Any manual validation of the symbol rate selects "Custom" in the standard list.
            comboBox_standard.SelectedItem = "Custom";
        }

        private void numericEdit_modrate_Validated(object sender, EventArgs e)
        {
        }

        private void label_nochannels_VisibleChanged(object sender, EventArgs e)
        {
            // Redraws the tree so it does not keep showing the label area after the label is
            // hidden or shown.
            treeView_carriers.Refresh();
        }

        protected override void Dispose(bool disposing)
        {
            // components holds the context menu, which is created with this container.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Builds and lays out the child controls and attaches all the event handlers used above;
        /// it runs before the Python fields are set, so handlers that fire here find
        /// pyMethod_GetProperties still null.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VectorGeneratorUI_PtP));
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.numericEdit_clockFreq = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.panel_resolution = new System.Windows.Forms.Panel();
            this.numericEdit_dacResolution = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.panel_overallAmplitude = new System.Windows.Forms.Panel();
            this.numericEdit_peakAmplitude = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label11 = new System.Windows.Forms.Label();
            this.panel4 = new System.Windows.Forms.Panel();
            this.numericEdit_modrate = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label12 = new System.Windows.Forms.Label();
            this.panel_dataFormat = new System.Windows.Forms.Panel();
            this.label14 = new System.Windows.Forms.Label();
            this.comboBox_unsigned = new System.Windows.Forms.ComboBox();
            this.panel_complex = new System.Windows.Forms.Panel();
            this.checkBox_generateComplex = new System.Windows.Forms.CheckBox();
            this.label16 = new System.Windows.Forms.Label();
            this.numericEdit_alpha = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.panel3 = new System.Windows.Forms.Panel();
            this.numericEdit_Bandwidth = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label13 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.comboBox_standard = new System.Windows.Forms.ComboBox();
            this.label15 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.numericEdit_L = new System.Windows.Forms.ComboBox();
            this.panel_main = new System.Windows.Forms.Panel();
            this.label_nochannels = new System.Windows.Forms.Label();
            this.label_par = new System.Windows.Forms.Label();
            this.button_graph = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.button_moveDown = new System.Windows.Forms.Button();
            this.button_moveUp = new System.Windows.Forms.Button();
            this.treeView_carriers = new System.Windows.Forms.TreeView();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox_addCarrier = new System.Windows.Forms.GroupBox();
            this.flowLayoutPanel_addCarrier = new System.Windows.Forms.FlowLayoutPanel();
            this.panel8 = new System.Windows.Forms.Panel();
            this.numericEdit_addcarrier_centerfreq = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label4 = new System.Windows.Forms.Label();
            this.panel9 = new System.Windows.Forms.Panel();
            this.label7 = new System.Windows.Forms.Label();
            this.numericEdit_addcarrier_amplitude = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.panel10 = new System.Windows.Forms.Panel();
            this.comboBox_addcarrier_standard = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.panel11 = new System.Windows.Forms.Panel();
            this.label9 = new System.Windows.Forms.Label();
            this.numericEdit_addcarrier_numberofcarriers = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.panel_addcarrier_carrierSpacing = new System.Windows.Forms.Panel();
            this.numericEdit_addcarrier_carrierspacing = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label10 = new System.Windows.Forms.Label();
            this.panel13 = new System.Windows.Forms.Panel();
            this.button_addcarriers = new System.Windows.Forms.Button();
            this.panel_generate = new System.Windows.Forms.Panel();
            this.button_generate = new System.Windows.Forms.Button();
            this.label_generateneeded = new System.Windows.Forms.Label();
            this.contextMenuStrip_carriers = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem_carrierProperties = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_carrierDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.flowLayoutPanel1.SuspendLayout();
            this.flowLayoutPanel2.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_clockFreq)).BeginInit();
            this.panel_resolution.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_dacResolution)).BeginInit();
            this.panel_overallAmplitude.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_peakAmplitude)).BeginInit();
            this.panel4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_modrate)).BeginInit();
            this.panel_dataFormat.SuspendLayout();
            this.panel_complex.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_alpha)).BeginInit();
            this.panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_Bandwidth)).BeginInit();
            this.panel1.SuspendLayout();
            this.panel_main.SuspendLayout();
            this.groupBox_addCarrier.SuspendLayout();
            this.flowLayoutPanel_addCarrier.SuspendLayout();
            this.panel8.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_addcarrier_centerfreq)).BeginInit();
            this.panel9.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_addcarrier_amplitude)).BeginInit();
            this.panel10.SuspendLayout();
            this.panel11.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_addcarrier_numberofcarriers)).BeginInit();
            this.panel_addcarrier_carrierSpacing.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_addcarrier_carrierspacing)).BeginInit();
            this.panel13.SuspendLayout();
            this.panel_generate.SuspendLayout();
            this.contextMenuStrip_carriers.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoSize = true;
            this.flowLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel1.BackColor = System.Drawing.Color.White;
            this.flowLayoutPanel1.Controls.Add(this.flowLayoutPanel2);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(1031, 65);
            this.flowLayoutPanel1.TabIndex = 0;
            // 
            // flowLayoutPanel2
            // 
            this.flowLayoutPanel2.AutoSize = true;
            this.flowLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel2.BackColor = System.Drawing.Color.White;
            this.flowLayoutPanel2.Controls.Add(this.panel2);
            this.flowLayoutPanel2.Controls.Add(this.panel_resolution);
            this.flowLayoutPanel2.Controls.Add(this.panel_overallAmplitude);
            this.flowLayoutPanel2.Controls.Add(this.panel4);
            this.flowLayoutPanel2.Controls.Add(this.panel_dataFormat);
            this.flowLayoutPanel2.Controls.Add(this.panel_complex);
            this.flowLayoutPanel2.Controls.Add(this.label16);
            this.flowLayoutPanel2.Controls.Add(this.numericEdit_alpha);
            this.flowLayoutPanel2.Controls.Add(this.panel3);
            this.flowLayoutPanel2.Controls.Add(this.panel1);
            this.flowLayoutPanel2.Controls.Add(this.label17);
            this.flowLayoutPanel2.Controls.Add(this.numericEdit_L);
            this.flowLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.flowLayoutPanel2.Location = new System.Drawing.Point(3, 3);
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";
            this.flowLayoutPanel2.Size = new System.Drawing.Size(997, 59);
            this.flowLayoutPanel2.TabIndex = 80;
            // 
            // panel2
            // 
            this.panel2.AutoSize = true;
            this.panel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panel2.Controls.Add(this.label1);
            this.panel2.Controls.Add(this.numericEdit_clockFreq);
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Margin = new System.Windows.Forms.Padding(0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(191, 26);
            this.panel2.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(59, 13);
            this.label1.TabIndex = 67;
            this.label1.Text = "Data Rate:";
            this.label1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // numericEdit_clockFreq
            // 
            this.numericEdit_clockFreq.CoercionMode = NationalInstruments.UI.NumericCoercionMode.ToInterval;
            this.numericEdit_clockFreq.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S6'Hz'", true);
            this.numericEdit_clockFreq.Location = new System.Drawing.Point(76, 3);
            this.numericEdit_clockFreq.Name = "numericEdit_clockFreq";
            this.numericEdit_clockFreq.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToRange;
            this.numericEdit_clockFreq.Range = new NationalInstruments.UI.Range(0D, double.PositiveInfinity);
            this.numericEdit_clockFreq.Size = new System.Drawing.Size(112, 20);
            this.numericEdit_clockFreq.TabIndex = 75;
            this.numericEdit_clockFreq.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericEdit_clockFreq.Value = 400000000D;
            this.numericEdit_clockFreq.ValueChanged += new System.EventHandler(this.numericEdit_clockFreq_ValueChanged);
            this.numericEdit_clockFreq.AfterChangeValue += new NationalInstruments.UI.AfterChangeNumericValueEventHandler(this.numericEdit_clockFreq_AfterChangeValue);
            this.numericEdit_clockFreq.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // panel_resolution
            // 
            this.panel_resolution.AutoSize = true;
            this.panel_resolution.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panel_resolution.Controls.Add(this.numericEdit_dacResolution);
            this.panel_resolution.Controls.Add(this.label6);
            this.panel_resolution.Controls.Add(this.label5);
            this.panel_resolution.Location = new System.Drawing.Point(191, 0);
            this.panel_resolution.Margin = new System.Windows.Forms.Padding(0);
            this.panel_resolution.Name = "panel_resolution";
            this.panel_resolution.Size = new System.Drawing.Size(131, 26);
            this.panel_resolution.TabIndex = 1;
            this.panel_resolution.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // numericEdit_dacResolution
            // 
            this.numericEdit_dacResolution.CoercionMode = NationalInstruments.UI.NumericCoercionMode.ToInterval;
            this.numericEdit_dacResolution.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateGenericMode("0");
            this.numericEdit_dacResolution.Location = new System.Drawing.Point(65, 3);
            this.numericEdit_dacResolution.Name = "numericEdit_dacResolution";
            this.numericEdit_dacResolution.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToRange;
            this.numericEdit_dacResolution.Range = new NationalInstruments.UI.Range(8D, 16D);
            this.numericEdit_dacResolution.Size = new System.Drawing.Size(42, 20);
            this.numericEdit_dacResolution.TabIndex = 76;
            this.numericEdit_dacResolution.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericEdit_dacResolution.Value = 16D;
            this.numericEdit_dacResolution.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(3, 6);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(60, 13);
            this.label6.TabIndex = 68;
            this.label6.Text = "Resolution:";
            this.label6.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(105, 6);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(23, 13);
            this.label5.TabIndex = 69;
            this.label5.Text = "bits";
            this.label5.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // panel_overallAmplitude
            // 
            this.panel_overallAmplitude.AutoSize = true;
            this.panel_overallAmplitude.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panel_overallAmplitude.Controls.Add(this.numericEdit_peakAmplitude);
            this.panel_overallAmplitude.Controls.Add(this.label11);
            this.panel_overallAmplitude.Location = new System.Drawing.Point(322, 0);
            this.panel_overallAmplitude.Margin = new System.Windows.Forms.Padding(0);
            this.panel_overallAmplitude.Name = "panel_overallAmplitude";
            this.panel_overallAmplitude.Size = new System.Drawing.Size(162, 26);
            this.panel_overallAmplitude.TabIndex = 4;
            this.panel_overallAmplitude.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // numericEdit_peakAmplitude
            // 
            this.numericEdit_peakAmplitude.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.numericEdit_peakAmplitude.CoercionInterval = 0.01D;
            this.numericEdit_peakAmplitude.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateGenericMode("0.00 dB");
            this.numericEdit_peakAmplitude.Location = new System.Drawing.Point(82, 3);
            this.numericEdit_peakAmplitude.Name = "numericEdit_peakAmplitude";
            this.numericEdit_peakAmplitude.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToRange;
            this.numericEdit_peakAmplitude.Range = new NationalInstruments.UI.Range(double.NegativeInfinity, 0D);
            this.numericEdit_peakAmplitude.Size = new System.Drawing.Size(72, 20);
            this.numericEdit_peakAmplitude.TabIndex = 73;
            this.numericEdit_peakAmplitude.ValueChanged += new System.EventHandler(this.numericEdit_peakAmplitude_ValueChanged);
            this.numericEdit_peakAmplitude.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(3, 6);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(79, 13);
            this.label11.TabIndex = 72;
            this.label11.Text = "Digital Backoff:";
            this.label11.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // panel4
            // 
            this.panel4.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panel4.Controls.Add(this.numericEdit_modrate);
            this.panel4.Controls.Add(this.label12);
            this.panel4.Location = new System.Drawing.Point(484, 0);
            this.panel4.Margin = new System.Windows.Forms.Padding(0);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(165, 26);
            this.panel4.TabIndex = 5;
            this.panel4.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // numericEdit_modrate
            // 
            this.numericEdit_modrate.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.numericEdit_modrate.Enabled = false;
            this.numericEdit_modrate.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S6'Hz'", true);
            this.numericEdit_modrate.Location = new System.Drawing.Point(67, 2);
            this.numericEdit_modrate.Name = "numericEdit_modrate";
            this.numericEdit_modrate.Range = new NationalInstruments.UI.Range(0D, double.PositiveInfinity);
            this.numericEdit_modrate.Size = new System.Drawing.Size(97, 20);
            this.numericEdit_modrate.TabIndex = 6;
            this.numericEdit_modrate.Value = 50000000D;
            this.numericEdit_modrate.ValueChanged += new System.EventHandler(this.numericEdit_modrate_ValueChanged);
            this.numericEdit_modrate.AfterChangeValue += new NationalInstruments.UI.AfterChangeNumericValueEventHandler(this.numericEdit_modrate_AfterChangeValue);
            this.numericEdit_modrate.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            this.numericEdit_modrate.Validating += new System.ComponentModel.CancelEventHandler(this.numericEdit_modrate_Validating);
            this.numericEdit_modrate.Validated += new System.EventHandler(this.numericEdit_modrate_Validated);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(0, 6);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(70, 13);
            this.label12.TabIndex = 5;
            this.label12.Text = "Symbol Rate:";
            this.label12.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // panel_dataFormat
            // 
            this.panel_dataFormat.AutoSize = true;
            this.panel_dataFormat.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panel_dataFormat.Controls.Add(this.label14);
            this.panel_dataFormat.Controls.Add(this.comboBox_unsigned);
            this.panel_dataFormat.Location = new System.Drawing.Point(649, 0);
            this.panel_dataFormat.Margin = new System.Windows.Forms.Padding(0);
            this.panel_dataFormat.Name = "panel_dataFormat";
            this.panel_dataFormat.Size = new System.Drawing.Size(165, 25);
            this.panel_dataFormat.TabIndex = 2;
            this.panel_dataFormat.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(1, 6);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(82, 13);
            this.label14.TabIndex = 0;
            this.label14.Text = "Number Format:";
            // 
            // comboBox_unsigned
            // 
            this.comboBox_unsigned.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_unsigned.FormattingEnabled = true;
            this.comboBox_unsigned.Items.AddRange(new object[] {
            "Unsigned",
            "2's Complement"});
            this.comboBox_unsigned.Location = new System.Drawing.Point(83, 1);
            this.comboBox_unsigned.Name = "comboBox_unsigned";
            this.comboBox_unsigned.Size = new System.Drawing.Size(79, 21);
            this.comboBox_unsigned.TabIndex = 1;
            // 
            // panel_complex
            // 
            this.panel_complex.Controls.Add(this.checkBox_generateComplex);
            this.panel_complex.Location = new System.Drawing.Point(817, 3);
            this.panel_complex.Name = "panel_complex";
            this.panel_complex.Size = new System.Drawing.Size(177, 26);
            this.panel_complex.TabIndex = 3;
            this.panel_complex.Visible = false;
            // 
            // checkBox_generateComplex
            // 
            this.checkBox_generateComplex.AutoSize = true;
            this.checkBox_generateComplex.Checked = true;
            this.checkBox_generateComplex.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox_generateComplex.Location = new System.Drawing.Point(3, 5);
            this.checkBox_generateComplex.Name = "checkBox_generateComplex";
            this.checkBox_generateComplex.Size = new System.Drawing.Size(171, 17);
            this.checkBox_generateComplex.TabIndex = 71;
            this.checkBox_generateComplex.Text = "Generate Complex Data (I && Q)";
            this.checkBox_generateComplex.UseVisualStyleBackColor = true;
            // 
            // label16
            // 
            this.label16.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(3, 39);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(37, 13);
            this.label16.TabIndex = 38;
            this.label16.Text = "Alpha:";
            // 
            // numericEdit_alpha
            // 
            this.numericEdit_alpha.CoercionInterval = 0.02D;
            this.numericEdit_alpha.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateSimpleDoubleMode(2);
            this.numericEdit_alpha.Location = new System.Drawing.Point(46, 35);
            this.numericEdit_alpha.Name = "numericEdit_alpha";
            this.numericEdit_alpha.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToRange;
            this.numericEdit_alpha.Range = new NationalInstruments.UI.Range(0.1D, 0.2D);
            this.numericEdit_alpha.Size = new System.Drawing.Size(57, 20);
            this.numericEdit_alpha.TabIndex = 39;
            this.numericEdit_alpha.Value = 0.12D;
            this.numericEdit_alpha.ValueChanged += new System.EventHandler(this.numericEdit_alpha_ValueChanged);
            // 
            // panel3
            // 
            this.panel3.AutoSize = true;
            this.panel3.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panel3.Controls.Add(this.numericEdit_Bandwidth);
            this.panel3.Controls.Add(this.label13);
            this.panel3.Location = new System.Drawing.Point(106, 32);
            this.panel3.Margin = new System.Windows.Forms.Padding(0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(168, 26);
            this.panel3.TabIndex = 6;
            this.panel3.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // numericEdit_Bandwidth
            // 
            this.numericEdit_Bandwidth.CoercionInterval = 7000000D;
            this.numericEdit_Bandwidth.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S6'Hz'", true);
            this.numericEdit_Bandwidth.Location = new System.Drawing.Point(69, 3);
            this.numericEdit_Bandwidth.Name = "numericEdit_Bandwidth";
            this.numericEdit_Bandwidth.Range = new NationalInstruments.UI.Range(7000000D, 1000000000D);
            this.numericEdit_Bandwidth.Size = new System.Drawing.Size(96, 20);
            this.numericEdit_Bandwidth.TabIndex = 1;
            this.numericEdit_Bandwidth.Value = 56000000D;
            this.numericEdit_Bandwidth.ValueChanged += new System.EventHandler(this.numericEdit_Bandwidth_ValueChanged);
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(3, 6);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(60, 13);
            this.label13.TabIndex = 0;
            this.label13.Text = "Bandwidth:";
            this.label13.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // panel1
            // 
            this.panel1.AutoSize = true;
            this.panel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panel1.Controls.Add(this.comboBox_standard);
            this.panel1.Controls.Add(this.label15);
            this.panel1.Location = new System.Drawing.Point(274, 32);
            this.panel1.Margin = new System.Windows.Forms.Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(147, 26);
            this.panel1.TabIndex = 7;
            // 
            // comboBox_standard
            // 
            this.comboBox_standard.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_standard.FormattingEnabled = true;
            this.comboBox_standard.Items.AddRange(new object[] {
            "64QAM",
            "128QAM",
            "256QAM",
            "512QAM",
            "1024QAM"});
            this.comboBox_standard.Location = new System.Drawing.Point(58, 2);
            this.comboBox_standard.Name = "comboBox_standard";
            this.comboBox_standard.Size = new System.Drawing.Size(86, 21);
            this.comboBox_standard.TabIndex = 1;
            this.comboBox_standard.SelectionChangeCommitted += new System.EventHandler(this.comboBox_standard_SelectionChangeCommitted);
            // 
            // label15
            // 
            this.label15.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(3, 7);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(53, 13);
            this.label15.TabIndex = 0;
            this.label15.Text = "Standard:";
            // 
            // label17
            // 
            this.label17.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(424, 39);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(68, 13);
            this.label17.TabIndex = 40;
            this.label17.Text = "Interpolation:";
            // 
            // numericEdit_L
            // 
            this.numericEdit_L.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.numericEdit_L.FormattingEnabled = true;
            this.numericEdit_L.Items.AddRange(new object[] {
            "1",
            "2",
            "4",
            "8"});
            this.numericEdit_L.Location = new System.Drawing.Point(498, 35);
            this.numericEdit_L.Name = "numericEdit_L";
            this.numericEdit_L.Size = new System.Drawing.Size(43, 21);
            this.numericEdit_L.TabIndex = 1;
            this.numericEdit_L.SelectionChangeCommitted += new System.EventHandler(this.numericEdit_L_ValueChanged);
            // 
            // panel_main
            // 
            this.panel_main.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel_main.BackColor = System.Drawing.Color.White;
            this.panel_main.Controls.Add(this.label_nochannels);
            this.panel_main.Controls.Add(this.label_par);
            this.panel_main.Controls.Add(this.button_graph);
            this.panel_main.Controls.Add(this.label3);
            this.panel_main.Controls.Add(this.button_moveDown);
            this.panel_main.Controls.Add(this.button_moveUp);
            this.panel_main.Controls.Add(this.treeView_carriers);
            this.panel_main.Controls.Add(this.label2);
            this.panel_main.Location = new System.Drawing.Point(0, 60);
            this.panel_main.Name = "panel_main";
            this.panel_main.Size = new System.Drawing.Size(1031, 111);
            this.panel_main.TabIndex = 82;
            this.panel_main.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // label_nochannels
            // 
            this.label_nochannels.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_nochannels.ForeColor = System.Drawing.Color.Gray;
            this.label_nochannels.Location = new System.Drawing.Point(264, 29);
            this.label_nochannels.Name = "label_nochannels";
            this.label_nochannels.Size = new System.Drawing.Size(223, 32);
            this.label_nochannels.TabIndex = 84;
            this.label_nochannels.Text = "No channels have been added to this vector!\r\nUse the controls below to add channels.";
            this.label_nochannels.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.label_nochannels.VisibleChanged += new System.EventHandler(this.label_nochannels_VisibleChanged);
            // 
            // label_par
            // 
            this.label_par.AutoSize = true;
            this.label_par.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_par.Location = new System.Drawing.Point(153, 3);
            this.label_par.Name = "label_par";
            this.label_par.Size = new System.Drawing.Size(272, 13);
            this.label_par.TabIndex = 83;
            this.label_par.Text = "Peak-to-Average Ratio of last generated vector: N/A dB";
            this.label_par.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // button_graph
            // 
            this.button_graph.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_graph.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.button_graph.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(255)))));
            this.button_graph.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button_graph.Image = global::DortaTor.Vector.AdvancedVectorGenerator.Properties.Resources.graphhs;
            this.button_graph.Location = new System.Drawing.Point(994, 82);
            this.button_graph.Name = "button_graph";
            this.button_graph.Size = new System.Drawing.Size(28, 23);
            this.button_graph.TabIndex = 82;
            this.button_graph.UseVisualStyleBackColor = true;
            this.button_graph.Visible = false;
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(847, 3);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(141, 13);
            this.label3.TabIndex = 81;
            this.label3.Text = "Double-click Channel to Edit";
            this.label3.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // button_moveDown
            // 
            this.button_moveDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_moveDown.BackColor = System.Drawing.SystemColors.Control;
            this.button_moveDown.Image = global::DortaTor.Vector.AdvancedVectorGenerator.Properties.Resources.BuilderDialog_movedown;
            this.button_moveDown.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.button_moveDown.Location = new System.Drawing.Point(994, 50);
            this.button_moveDown.Name = "button_moveDown";
            this.button_moveDown.Size = new System.Drawing.Size(28, 25);
            this.button_moveDown.TabIndex = 80;
            this.button_moveDown.UseVisualStyleBackColor = false;
            this.button_moveDown.Click += new System.EventHandler(this.button_moveDown_Click);
            this.button_moveDown.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // button_moveUp
            // 
            this.button_moveUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_moveUp.BackColor = System.Drawing.SystemColors.Control;
            this.button_moveUp.Image = ((System.Drawing.Image)(resources.GetObject("button_moveUp.Image")));
            this.button_moveUp.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.button_moveUp.Location = new System.Drawing.Point(994, 19);
            this.button_moveUp.Name = "button_moveUp";
            this.button_moveUp.Size = new System.Drawing.Size(28, 25);
            this.button_moveUp.TabIndex = 79;
            this.button_moveUp.UseVisualStyleBackColor = false;
            this.button_moveUp.Click += new System.EventHandler(this.button_moveUp_Click);
            this.button_moveUp.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // treeView_carriers
            // 
            this.treeView_carriers.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.treeView_carriers.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
            this.treeView_carriers.FullRowSelect = true;
            this.treeView_carriers.Location = new System.Drawing.Point(6, 19);
            this.treeView_carriers.Name = "treeView_carriers";
            this.treeView_carriers.ShowLines = false;
            this.treeView_carriers.Size = new System.Drawing.Size(982, 83);
            this.treeView_carriers.TabIndex = 78;
            this.treeView_carriers.DrawNode += new System.Windows.Forms.DrawTreeNodeEventHandler(this.treeView_carriers_DrawNode);
            this.treeView_carriers.SizeChanged += new System.EventHandler(this.treeView_carriers_SizeChanged);
            this.treeView_carriers.Click += new System.EventHandler(this.treeView_carriers_Click);
            this.treeView_carriers.DoubleClick += new System.EventHandler(this.treeView_carriers_DoubleClick);
            this.treeView_carriers.Enter += new System.EventHandler(this.treeView_carriers_Enter);
            this.treeView_carriers.KeyDown += new System.Windows.Forms.KeyEventHandler(this.treeView_carriers_KeyDown);
            this.treeView_carriers.MouseClick += new System.Windows.Forms.MouseEventHandler(this.treeView_carriers_MouseClick);
            this.treeView_carriers.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeView_carriers_MouseDown);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 3);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(45, 13);
            this.label2.TabIndex = 66;
            this.label2.Text = "Carriers:";
            this.label2.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // groupBox_addCarrier
            // 
            this.groupBox_addCarrier.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_addCarrier.Controls.Add(this.flowLayoutPanel_addCarrier);
            this.groupBox_addCarrier.Location = new System.Drawing.Point(6, 168);
            this.groupBox_addCarrier.Name = "groupBox_addCarrier";
            this.groupBox_addCarrier.Size = new System.Drawing.Size(982, 52);
            this.groupBox_addCarrier.TabIndex = 84;
            this.groupBox_addCarrier.TabStop = false;
            this.groupBox_addCarrier.Text = "Add Channels";
            // 
            // flowLayoutPanel_addCarrier
            // 
            this.flowLayoutPanel_addCarrier.AutoSize = true;
            this.flowLayoutPanel_addCarrier.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel_addCarrier.BackColor = System.Drawing.Color.White;
            this.flowLayoutPanel_addCarrier.Controls.Add(this.panel8);
            this.flowLayoutPanel_addCarrier.Controls.Add(this.panel9);
            this.flowLayoutPanel_addCarrier.Controls.Add(this.panel10);
            this.flowLayoutPanel_addCarrier.Controls.Add(this.panel11);
            this.flowLayoutPanel_addCarrier.Controls.Add(this.panel_addcarrier_carrierSpacing);
            this.flowLayoutPanel_addCarrier.Controls.Add(this.panel13);
            this.flowLayoutPanel_addCarrier.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel_addCarrier.Location = new System.Drawing.Point(3, 16);
            this.flowLayoutPanel_addCarrier.Name = "flowLayoutPanel_addCarrier";
            this.flowLayoutPanel_addCarrier.Size = new System.Drawing.Size(976, 33);
            this.flowLayoutPanel_addCarrier.TabIndex = 82;
            this.flowLayoutPanel_addCarrier.SizeChanged += new System.EventHandler(this.flowLayoutPanel_addCarrier_SizeChanged);
            // 
            // panel8
            // 
            this.panel8.Controls.Add(this.numericEdit_addcarrier_centerfreq);
            this.panel8.Controls.Add(this.label4);
            this.panel8.Location = new System.Drawing.Point(0, 0);
            this.panel8.Margin = new System.Windows.Forms.Padding(0);
            this.panel8.Name = "panel8";
            this.panel8.Size = new System.Drawing.Size(200, 25);
            this.panel8.TabIndex = 1;
            this.panel8.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // numericEdit_addcarrier_centerfreq
            // 
            this.numericEdit_addcarrier_centerfreq.CoercionInterval = 1000000D;
            this.numericEdit_addcarrier_centerfreq.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S'Hz'", true);
            this.numericEdit_addcarrier_centerfreq.Location = new System.Drawing.Point(103, 3);
            this.numericEdit_addcarrier_centerfreq.Name = "numericEdit_addcarrier_centerfreq";
            this.numericEdit_addcarrier_centerfreq.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToRange;
            this.numericEdit_addcarrier_centerfreq.Size = new System.Drawing.Size(94, 20);
            this.numericEdit_addcarrier_centerfreq.TabIndex = 69;
            this.numericEdit_addcarrier_centerfreq.Value = 108000000D;
            this.numericEdit_addcarrier_centerfreq.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(3, 6);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(94, 13);
            this.label4.TabIndex = 68;
            this.label4.Text = "Center Frequency:";
            // 
            // panel9
            // 
            this.panel9.Controls.Add(this.label7);
            this.panel9.Controls.Add(this.numericEdit_addcarrier_amplitude);
            this.panel9.Location = new System.Drawing.Point(200, 0);
            this.panel9.Margin = new System.Windows.Forms.Padding(0);
            this.panel9.Name = "panel9";
            this.panel9.Size = new System.Drawing.Size(169, 25);
            this.panel9.TabIndex = 2;
            this.panel9.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(3, 6);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(98, 13);
            this.label7.TabIndex = 70;
            this.label7.Text = "Relative Amplitude:";
            // 
            // numericEdit_addcarrier_amplitude
            // 
            this.numericEdit_addcarrier_amplitude.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.numericEdit_addcarrier_amplitude.CoercionInterval = 0.01D;
            this.numericEdit_addcarrier_amplitude.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateGenericMode("0.00 \'dB\'");
            this.numericEdit_addcarrier_amplitude.Location = new System.Drawing.Point(101, 3);
            this.numericEdit_addcarrier_amplitude.Name = "numericEdit_addcarrier_amplitude";
            this.numericEdit_addcarrier_amplitude.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToRange;
            this.numericEdit_addcarrier_amplitude.Range = new NationalInstruments.UI.Range(double.NegativeInfinity, 0D);
            this.numericEdit_addcarrier_amplitude.Size = new System.Drawing.Size(65, 20);
            this.numericEdit_addcarrier_amplitude.TabIndex = 71;
            // 
            // panel10
            // 
            this.panel10.Controls.Add(this.comboBox_addcarrier_standard);
            this.panel10.Controls.Add(this.label8);
            this.panel10.Location = new System.Drawing.Point(369, 0);
            this.panel10.Margin = new System.Windows.Forms.Padding(0);
            this.panel10.Name = "panel10";
            this.panel10.Size = new System.Drawing.Size(171, 25);
            this.panel10.TabIndex = 3;
            this.panel10.Visible = false;
            this.panel10.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // comboBox_addcarrier_standard
            // 
            this.comboBox_addcarrier_standard.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox_addcarrier_standard.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_addcarrier_standard.FormattingEnabled = true;
            this.comboBox_addcarrier_standard.Items.AddRange(new object[] {
            "Point to Point"});
            this.comboBox_addcarrier_standard.Location = new System.Drawing.Point(62, 3);
            this.comboBox_addcarrier_standard.Name = "comboBox_addcarrier_standard";
            this.comboBox_addcarrier_standard.Size = new System.Drawing.Size(106, 21);
            this.comboBox_addcarrier_standard.TabIndex = 73;
            this.comboBox_addcarrier_standard.SelectionChangeCommitted += new System.EventHandler(this.comboBox_addcarrier_standard_SelectionChangeCommitted);
            this.comboBox_addcarrier_standard.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(3, 6);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(53, 13);
            this.label8.TabIndex = 72;
            this.label8.Text = "Standard:";
            // 
            // panel11
            // 
            this.panel11.Controls.Add(this.label9);
            this.panel11.Controls.Add(this.numericEdit_addcarrier_numberofcarriers);
            this.panel11.Location = new System.Drawing.Point(540, 0);
            this.panel11.Margin = new System.Windows.Forms.Padding(0);
            this.panel11.Name = "panel11";
            this.panel11.Size = new System.Drawing.Size(155, 25);
            this.panel11.TabIndex = 4;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(3, 6);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(106, 13);
            this.label9.TabIndex = 75;
            this.label9.Text = "Number of Channels:";
            // 
            // numericEdit_addcarrier_numberofcarriers
            // 
            this.numericEdit_addcarrier_numberofcarriers.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.numericEdit_addcarrier_numberofcarriers.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateGenericMode("0");
            this.numericEdit_addcarrier_numberofcarriers.Location = new System.Drawing.Point(109, 3);
            this.numericEdit_addcarrier_numberofcarriers.Name = "numericEdit_addcarrier_numberofcarriers";
            this.numericEdit_addcarrier_numberofcarriers.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToRange;
            this.numericEdit_addcarrier_numberofcarriers.Range = new NationalInstruments.UI.Range(1D, 999D);
            this.numericEdit_addcarrier_numberofcarriers.Size = new System.Drawing.Size(44, 20);
            this.numericEdit_addcarrier_numberofcarriers.TabIndex = 76;
            this.numericEdit_addcarrier_numberofcarriers.Value = 1D;
            this.numericEdit_addcarrier_numberofcarriers.ValueChanged += new System.EventHandler(this.numericEdit_addcarrier_numberofcarriers_ValueChanged);
            this.numericEdit_addcarrier_numberofcarriers.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // panel_addcarrier_carrierSpacing
            // 
            this.panel_addcarrier_carrierSpacing.Controls.Add(this.numericEdit_addcarrier_carrierspacing);
            this.panel_addcarrier_carrierSpacing.Controls.Add(this.label10);
            this.panel_addcarrier_carrierSpacing.Enabled = false;
            this.panel_addcarrier_carrierSpacing.Location = new System.Drawing.Point(695, 0);
            this.panel_addcarrier_carrierSpacing.Margin = new System.Windows.Forms.Padding(0);
            this.panel_addcarrier_carrierSpacing.Name = "panel_addcarrier_carrierSpacing";
            this.panel_addcarrier_carrierSpacing.Size = new System.Drawing.Size(156, 25);
            this.panel_addcarrier_carrierSpacing.TabIndex = 5;
            this.panel_addcarrier_carrierSpacing.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // numericEdit_addcarrier_carrierspacing
            // 
            this.numericEdit_addcarrier_carrierspacing.CoercionInterval = 1000000D;
            this.numericEdit_addcarrier_carrierspacing.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S'Hz'", true);
            this.numericEdit_addcarrier_carrierspacing.Location = new System.Drawing.Point(58, 3);
            this.numericEdit_addcarrier_carrierspacing.Name = "numericEdit_addcarrier_carrierspacing";
            this.numericEdit_addcarrier_carrierspacing.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToRange;
            this.numericEdit_addcarrier_carrierspacing.Range = new NationalInstruments.UI.Range(0D, double.PositiveInfinity);
            this.numericEdit_addcarrier_carrierspacing.Size = new System.Drawing.Size(94, 20);
            this.numericEdit_addcarrier_carrierspacing.TabIndex = 70;
            this.numericEdit_addcarrier_carrierspacing.Value = 6000000D;
            this.numericEdit_addcarrier_carrierspacing.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(3, 6);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(49, 13);
            this.label10.TabIndex = 0;
            this.label10.Text = "Spacing:";
            // 
            // panel13
            // 
            this.panel13.Controls.Add(this.button_addcarriers);
            this.panel13.Location = new System.Drawing.Point(851, 0);
            this.panel13.Margin = new System.Windows.Forms.Padding(0);
            this.panel13.Name = "panel13";
            this.panel13.Size = new System.Drawing.Size(90, 25);
            this.panel13.TabIndex = 6;
            // 
            // button_addcarriers
            // 
            this.button_addcarriers.BackColor = System.Drawing.SystemColors.Control;
            this.button_addcarriers.Location = new System.Drawing.Point(3, 1);
            this.button_addcarriers.Name = "button_addcarriers";
            this.button_addcarriers.Size = new System.Drawing.Size(87, 22);
            this.button_addcarriers.TabIndex = 77;
            this.button_addcarriers.Text = "Add Channels";
            this.button_addcarriers.UseVisualStyleBackColor = false;
            this.button_addcarriers.Click += new System.EventHandler(this.button_addcarriers_Click);
            this.button_addcarriers.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            // 
            // panel_generate
            // 
            this.panel_generate.BackColor = System.Drawing.Color.White;
            this.panel_generate.Controls.Add(this.button_generate);
            this.panel_generate.Controls.Add(this.label_generateneeded);
            this.panel_generate.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel_generate.Location = new System.Drawing.Point(0, 204);
            this.panel_generate.Name = "panel_generate";
            this.panel_generate.Size = new System.Drawing.Size(1031, 28);
            this.panel_generate.TabIndex = 81;
            // 
            // button_generate
            // 
            this.button_generate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_generate.BackColor = System.Drawing.SystemColors.Control;
            this.button_generate.Location = new System.Drawing.Point(954, 3);
            this.button_generate.Name = "button_generate";
            this.button_generate.Size = new System.Drawing.Size(74, 21);
            this.button_generate.TabIndex = 79;
            this.button_generate.Text = "Generate";
            this.button_generate.UseVisualStyleBackColor = false;
            // 
            // label_generateneeded
            // 
            this.label_generateneeded.AutoSize = true;
            this.label_generateneeded.Location = new System.Drawing.Point(6, 7);
            this.label_generateneeded.Name = "label_generateneeded";
            this.label_generateneeded.Size = new System.Drawing.Size(291, 13);
            this.label_generateneeded.TabIndex = 73;
            this.label_generateneeded.Text = "Vector settings changed! Re-generate vector before use  -->";
            this.label_generateneeded.Visible = false;
            // 
            // contextMenuStrip_carriers
            // 
            this.contextMenuStrip_carriers.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_carrierProperties,
            this.ToolStripMenuItem_carrierDelete});
            this.contextMenuStrip_carriers.Name = "contextMenuStrip_carriers";
            this.contextMenuStrip_carriers.Size = new System.Drawing.Size(128, 48);
            this.contextMenuStrip_carriers.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_carriers_Opening);
            // 
            // toolStripMenuItem_carrierProperties
            // 
            this.toolStripMenuItem_carrierProperties.Image = global::DortaTor.Vector.AdvancedVectorGenerator.Properties.Resources.PropertiesHS;
            this.toolStripMenuItem_carrierProperties.Name = "toolStripMenuItem_carrierProperties";
            this.toolStripMenuItem_carrierProperties.Size = new System.Drawing.Size(127, 22);
            this.toolStripMenuItem_carrierProperties.Text = "Properties";
            this.toolStripMenuItem_carrierProperties.Click += new System.EventHandler(this.toolStripMenuItem_carrierProperties_Click);
            // 
            // ToolStripMenuItem_carrierDelete
            // 
            this.ToolStripMenuItem_carrierDelete.Image = global::DortaTor.Vector.AdvancedVectorGenerator.Properties.Resources.DeleteHS;
            this.ToolStripMenuItem_carrierDelete.Name = "ToolStripMenuItem_carrierDelete";
            this.ToolStripMenuItem_carrierDelete.Size = new System.Drawing.Size(127, 22);
            this.ToolStripMenuItem_carrierDelete.Text = "Delete";
            this.ToolStripMenuItem_carrierDelete.Click += new System.EventHandler(this.deletToolStripMenuItem_carrierDelete_Click);
            // 
            // VectorGeneratorUI_PtP
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.panel_generate);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Controls.Add(this.panel_main);
            this.Controls.Add(this.groupBox_addCarrier);
            this.Name = "VectorGeneratorUI_PtP";
            this.Size = new System.Drawing.Size(1031, 232);
            this.Load += new System.EventHandler(this.VectorGeneratorUI_Load);
            this.SizeChanged += new System.EventHandler(this.VectorGeneratorUI_SizeChanged);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.control_MouseClick);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.flowLayoutPanel2.ResumeLayout(false);
            this.flowLayoutPanel2.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_clockFreq)).EndInit();
            this.panel_resolution.ResumeLayout(false);
            this.panel_resolution.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_dacResolution)).EndInit();
            this.panel_overallAmplitude.ResumeLayout(false);
            this.panel_overallAmplitude.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_peakAmplitude)).EndInit();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_modrate)).EndInit();
            this.panel_dataFormat.ResumeLayout(false);
            this.panel_dataFormat.PerformLayout();
            this.panel_complex.ResumeLayout(false);
            this.panel_complex.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_alpha)).EndInit();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_Bandwidth)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel_main.ResumeLayout(false);
            this.panel_main.PerformLayout();
            this.groupBox_addCarrier.ResumeLayout(false);
            this.groupBox_addCarrier.PerformLayout();
            this.flowLayoutPanel_addCarrier.ResumeLayout(false);
            this.panel8.ResumeLayout(false);
            this.panel8.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_addcarrier_centerfreq)).EndInit();
            this.panel9.ResumeLayout(false);
            this.panel9.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_addcarrier_amplitude)).EndInit();
            this.panel10.ResumeLayout(false);
            this.panel10.PerformLayout();
            this.panel11.ResumeLayout(false);
            this.panel11.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_addcarrier_numberofcarriers)).EndInit();
            this.panel_addcarrier_carrierSpacing.ResumeLayout(false);
            this.panel_addcarrier_carrierSpacing.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_addcarrier_carrierspacing)).EndInit();
            this.panel13.ResumeLayout(false);
            this.panel_generate.ResumeLayout(false);
            this.panel_generate.PerformLayout();
            this.contextMenuStrip_carriers.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// Container passed to the context menu strip; it is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel2;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label label1;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_clockFreq;
        private System.Windows.Forms.Panel panel_resolution;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_dacResolution;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Panel panel_overallAmplitude;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_peakAmplitude;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Panel panel4;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_modrate;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Panel panel_dataFormat;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.ComboBox comboBox_unsigned;
        private System.Windows.Forms.Panel panel_complex;
        private System.Windows.Forms.CheckBox checkBox_generateComplex;
        private System.Windows.Forms.Panel panel_main;
        private System.Windows.Forms.Label label_nochannels;
        private System.Windows.Forms.Label label_par;
        private System.Windows.Forms.Button button_graph;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button button_moveDown;
        private System.Windows.Forms.Button button_moveUp;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox groupBox_addCarrier;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel_addCarrier;
        private System.Windows.Forms.Panel panel8;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_addcarrier_centerfreq;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Panel panel9;
        private System.Windows.Forms.Label label7;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_addcarrier_amplitude;
        private System.Windows.Forms.Panel panel10;
        private System.Windows.Forms.ComboBox comboBox_addcarrier_standard;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Panel panel11;
        private System.Windows.Forms.Label label9;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_addcarrier_numberofcarriers;
        private System.Windows.Forms.Panel panel_addcarrier_carrierSpacing;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_addcarrier_carrierspacing;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Panel panel13;
        private System.Windows.Forms.Button button_addcarriers;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_Bandwidth;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ComboBox comboBox_standard;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Panel panel_generate;
        private System.Windows.Forms.Button button_generate;
        private System.Windows.Forms.Label label_generateneeded;
        private System.Windows.Forms.TreeView treeView_carriers;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip_carriers;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_carrierProperties;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_carrierDelete;
        private System.Windows.Forms.Label label16;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_alpha;
        private System.Windows.Forms.Label label17;
        /// <summary>
        /// A ComboBox offering the interpolation factors 1, 2, 4 and 8 as strings, read with
        /// Convert.ToInt32.
        /// </summary>
        private System.Windows.Forms.ComboBox numericEdit_L;
    }
}
