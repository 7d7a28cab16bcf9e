using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using DortaTor.Vector.Scripting.Python;
using DortaTor.Vector.Common;
using NationalInstruments;
using NationalInstruments.UI.WindowsForms;
using NationalInstruments.UI;
using System.Globalization;
using System.Linq;

namespace DortaTor.Vector.AdvancedVectorGenerator.CIFR
{
    /// <summary>
    /// User control to generate DOCSIS 3.0 signals. Carrier lists are managed through an interal TreeView.
    /// Inherits from System.Windows.Forms.UserControl and implements IVectorGeneratorUI.
    /// </summary>
    public partial class VectorGeneratorUI_CIFR : VectorGeneratorScreen, IVectorGeneratorUI
    {
        /// <summary>
        /// Enumeration to describe the output format of the raw data returned from Generate().
        /// </summary>
        public enum eOutputFormat
        {
            Double,
            Binary
        }

        /// <summary>
        /// Output format ('Double' or 'Binary'). Changing this property causes part of the user interface to be shown or hidden.
        /// </summary>
        private eOutputFormat output_format = eOutputFormat.Binary;

        private Point last_mouse_click;                          // last location of the mouse when a click was made
        private NumericEdit numericEdit_doubleClickEdit = null;  // Used to edit DOCSIS parameters that need a minimum width editor (like the Center Frequency and Amplitude)
        private PyModule pyModule_IXNEBEXWrappers;
        private PyMethod pyMethod_BuildTxSystem;
        private PyMethod pyMethod_GetProperties;
        private PythonInterpreter PyInterpreter;
        private bool vectorNeedsRegen = true;
        private double[] lastI = null;
        private double[] lastQ = null;
        private long overall_length = 256;
        private Form_graph graphing = new Form_graph();
        private int _lastSeed = 0;
        private string DefaultMT = "256QAM";
        private string DefaultSource = "Rand";

        /// <summary>
        /// The "en" culture fixes the decimal separator for reading the XML settings, so a file
        /// parses the same way regardless of the machine's locale.
        /// </summary>
        private IFormatProvider USNumberFormat = System.Globalization.CultureInfo.CreateSpecificCulture("en");

        #region Delegates/Events
        /// <summary>
        /// Delegate describing events fired when control parameters change and a new vector needs to be generated.
        /// </summary>
        public delegate void dVectorChanged();

        /// <summary>
        /// Event fired when control parameters change and a new vector needs to be generated.
        /// </summary>
        public event dVectorChanged VectorChanged;

        /// <summary>
        /// Delegate describing events fired when a mouse click or control key is pressed while the mouse
        /// is focused on this control.
        /// </summary>
        public delegate void dClicked(Keys modiferKeys);

        /// <summary>
        /// Event fired when a mouse click or control key is pressed while the mouse is focused on this control.
        /// </summary>
        public event dClicked MouseClicked;
        #endregion

        #region Constructor/In/Out
        public VectorGeneratorUI_CIFR(IVectorGeneratorParent parent)
            : this()
        {
            Join(parent, "Cable Infrastructure", Generate, () => SampleRate, () => Resolution, () => GenerateComplex);
            MouseClicked += Clicked;
            VectorChanged += Changed;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public VectorGeneratorUI_CIFR()
        {
            InitializeComponent();

            //
            // find python and vector packages needed for generators
            //
            string PythonInstallPath = string.Empty;
            try
            {
                // The same version is passed as both the lower and the upper bound, so only a 2.6
                // interpreter is accepted.
                PyInterpreter = Common.FindAcceptableFenviRa(new Version(2, 6), new Version(2, 6), ref PythonInstallPath);
            }
            catch (Exception e)
            {
                throw new Exception("Unable to open interpreter." , e);
            }

            try
            {
                PyInterpreter.Initialize(PythonInterpreter.PackageOptions.NumPy);
            }
            catch (Exception e)
            {
                throw new Exception("Unable to initialize interpreter.", e);
            }

            try
            {
                // The wrapper script is loaded from a fixed path under the interpreter's
                // site-packages folder, so that package must be installed beside the interpreter
                // that was found.
                pyModule_IXNEBEXWrappers = PyInterpreter.ImportPyModule(PythonInstallPath + @"\Lib\site-packages\RALDAREN_Comms\VectorGenerator_wrappers.py");
            }
            catch (PyAPIException e)
            {
                throw new Exception("FenviRa Exception: " + e.PyStackTrace.ToString() , e);
            }
            catch (Exception err)
            {
                throw new Exception(@"Unable to Import Module VectorGenerator_wrappers (path=" + PythonInstallPath +")", err);
            }

            try
            {
                pyMethod_BuildTxSystem = pyModule_IXNEBEXWrappers.GetMethod("VG_build_Tx_system");
            }
            catch (PyAPIException e)
            {
                throw new Exception("pyModule_IXNEBEXWrappers.GetMethod(\"VG_build_Tx_system\") Exception: " + e.PyStackTrace.ToString(), e);
            }
            catch (Exception err)
            {
                throw new Exception("Unable to get method VG_build_Tx_system", err);
            }
            // Each method runs in the wrapper script's own folder, so the script can find its
            // neighbouring files by relative path.
            pyMethod_BuildTxSystem.RunDirectory = Path.GetDirectoryName(pyModule_IXNEBEXWrappers.FileName);

            try
            {
                pyMethod_GetProperties = pyModule_IXNEBEXWrappers.GetMethod("Get_Properties");
            }
            catch (Exception err)
            {
                throw new Exception("Unabe to get method Get_Properties", err);
            }
            pyMethod_GetProperties.RunDirectory = Path.GetDirectoryName(pyModule_IXNEBEXWrappers.FileName);
        }

        /// <summary>
        /// Type of returned data (Double or Binary).
        /// </summary>
        [Browsable(true), DefaultValue(eOutputFormat.Binary)]
        public eOutputFormat OutputFormat
        {
            get
            {
                return output_format;
            }
            set
            {
                output_format = value;
                // Any enum value other than these two leaves the panels' visibility unchanged.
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

        /// <summary>
        /// Determines whether or not the bar with the 'Generate' button is visible.
        /// </summary>
        [Browsable(true), DefaultValue(true)]
        public bool GeneratePanelVisible
        {
            get
            {
                return panel_generate.Visible;
            }
            set
            {
                panel_generate.Visible = value;
                // Showing or hiding the generate bar changes the space left at the bottom, so the
                // add-carrier box and the main panel are re-laid out.
                this.flowLayoutPanel_addCarrier_SizeChanged(null, null);
            }
        }

        /// <summary>
        /// Determines whether or not the bar with the 'Generate Complex Data (I&&Q)' checkbox is visible.
        /// </summary>
        [Browsable(true), DefaultValue(true)]
        public bool ComplexSelectionVisible
        {
            get
            {
                return panel_complex.Visible;
            }
            set
            {
                panel_complex.Visible = value;
            }
        }

        /// <summary>
        /// Determines the whether or not user has selected the 'Generate Complex Data (I&&Q)' checkbox.
        /// </summary>
        [Browsable(true), DefaultValue(true)]
        public bool GenerateComplex
        {
            get
            {
                return checkBox_generateComplex.Checked;
            }
            set
            {
                checkBox_generateComplex.Checked = value;
            }
        }

        /// <summary>
        /// Clock frequency at which the returned data will be played back.
        /// </summary>
        [Browsable(false)]
        public double SampleRate
        {
            get
            {
                return numericEdit_clockFreq.Value;
            }
        }

        /// <summary>
        /// DAC resolution. Valid values range from 8 to 16. Smaller DAC resolution causes more quantization noise which can be looked at with the simulated instruments.
        /// </summary>
        [Browsable(false)]
        public int Resolution
        {
            get
            {
                return (int)numericEdit_dacResolution.Value;
            }
            set
            {
                numericEdit_dacResolution.Value = value;
            }
        }

        /// <summary>
        /// The frequency that each channel is subtracted off before rendering vector. Use this to shift vector at will in order to fit with target playback hardware.
        /// </summary>
        private double NcoOffset
        {
            get
            {
                // The offset is read only when carriers are added; toggling it later does not move
                // carriers that are already in the list.
                if(checkBox_ncoOffsetEnable.Checked == false)
                {
                    return 0.0;
                }
                else
                {       
                    return numericEdit_ncoOffset.Value;
                }
            }
        }



        /// <summary>
        /// Data format setting for Unsigned (true) or 2's Complement (false)
        /// </summary>
        [Browsable(true), DefaultValue(true)]
        public bool UnsignedData
        {
            get
            {
                // The format is stored as the combo box text, so these strings must match the
                // designer items and the "Unsigned" attribute written to XML.
                return comboBox_unsigned.SelectedItem.ToString() == "Unsigned";
            }
            set
            {
                if (value)
                    comboBox_unsigned.SelectedItem = "Unsigned";
                else
                    comboBox_unsigned.SelectedItem = "2's Complement";
            }
        }

        /// <summary>
        /// Returns the length of the vector that will be generated.
        /// </summary>
        [Browsable(false)]
        public long VectorLength
        {
            get
            {
                return overall_length;
            }
        }

        /// <summary>
        /// Determines whether or not the resolution and number format controls are visible.
        /// </summary>
        [Browsable(true)]
        public override bool ShowResolutionControl
        {
            get
            {
                return panel_resolution.Visible;
            }
            set
            {
                panel_resolution.Visible = value;
                panel_dataFormat.Visible = value;
            }
        }

        /// <summary>
        /// Generates the I and Q vectors.
        /// </summary>
        /// <returns>A ComplexData.</returns>
        public ComplexData Generate()
        {
            // The wait cursor and the grey overlay below are both undone in the finally block, so
            // an exception anywhere in this method still restores the control's normal look.
            Cursor = Cursors.WaitCursor;

            // copy the screen image to grey-scale and overlay with the overlay panel
            PictureBox pb = new PictureBox();

            double[] I = null; ;
            double[] Q = null;
            try
            {
                pb.Left = 0;
                pb.Top = 0;
                pb.Width = Width;
                pb.Height = Height;
                // The picture box is added and the control repainted before the screen copy, so
                // the snapshot shows the current settings rather than a half-drawn frame.
                Controls.Add(pb);
                Invalidate();
                Refresh();
                Size s = new Size(Width, Height);
                Bitmap screen = new Bitmap(Width, Height);
                Graphics graph = Graphics.FromImage(screen);
                Point p = PointToScreen(new Point(0, 0));
                // The snapshot is taken from the screen at the control's own screen position, so
                // anything overlapping the control at that moment is captured too.
                graph.CopyFromScreen(p, new Point(0, 0), s);
                pb.Image = MakeGrayscale(screen);
                graph.Dispose();
                screen.Dispose();
                pb.BringToFront();
                // This second Refresh paints the grey overlay now, because the script call that
                // follows runs on the UI thread and no painting happens until it returns.
                Refresh();

                // When nothing has changed since the last successful run, the script call is
                // skipped and this flag stays false until VectorHasChanged sets it again.
                if (vectorNeedsRegen)
                {
                    if (treeView_carriers.Nodes.Count == 0)
                        throw new Exception("There was no data in the resulting vector. Add carriers to the vector and try again");

                    // build the xml string to send to python
                    string xml = GenerateXML();

                    // generate the vector
                    PyTuple IQ = null;
                    PyString pXmlString = null;
                    PyTuple pParameters = null;
                    PyArray pI = null;
                    PyArray pQ = null;
                    try
                    {
                        pXmlString = PyInterpreter.CreatePyString(xml);
                        pParameters = PyInterpreter.CreatePyTuple(pXmlString);
                        IQ = pyMethod_BuildTxSystem.Invoke(pParameters);
                        // The flag is cleared only after the script call returns, so a failed call
                        // leaves the vector marked for regeneration on the next attempt.
                        vectorNeedsRegen = false;
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show("An external library call failed while attempting to generate the vector:\n\n" + e.Message + "\n\nThis application will need to be restarted to continue.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        if (pParameters != null) pParameters.Dispose();
                        if (pXmlString != null) pXmlString.Dispose();
                        throw;
                    }


                    // convert results to arrays
                    try
                    {
                        // The script call succeeded above, so IQ is set. A failure to read the
                        // result here is reported by the catch below as an empty vector.
                        pI = (PyArray)IQ[0];
                        pQ = (PyArray)IQ[1];
                        I = (double[])pI.ToArray();
                        Q = (double[])pQ.ToArray();
                        lastI = (double[])I.Clone();
                        lastQ = (double[])Q.Clone();
                        // The Python wrapper objects are disposed as soon as their data has been
                        // copied into managed arrays.
                        IQ.Dispose();
                        IQ = null;
                        pI.Dispose();
                        pI = null;
                        pQ.Dispose();
                        pQ = null;
                        pParameters.Dispose();
                        pParameters = null;
                        pXmlString.Dispose();
                        pXmlString = null;
                    }
                    catch
                    {
                        throw new Exception("There was no data in the resulting vector. Add carriers to the vector and try again");
                    }
                    finally
                    {
                        if (IQ != null) IQ.Dispose();
                        if (pI != null) pI.Dispose();
                        if (pQ != null) pQ.Dispose();
                        if (pParameters != null) pParameters.Dispose();
                        if (pXmlString != null) pXmlString.Dispose();
                    }
                }
                else if (lastI != null && lastQ != null)
                {
                    I = (double[])lastI.Clone();
                    Q = (double[])lastQ.Clone();
                }

                try
                {
                    // Calculate current amplitude and find a scale factor needed to meet 'overall' specification
                    double data_max = Math.Max(I.Max(), Q.Max());                                                        // find max
                    double data_min = Math.Min(I.Min(), Q.Min());                                                        // find min
                    double data_scale_factor = 1.0;                                                                      // assume a scale factor of 1 to start
                    // The target peak is 10^(backoff/20), and the larger of the I/Q maximum and
                    // the absolute minimum is scaled to it. For example, a backoff of -6 dB gives
                    // a target of about 0.501, and a data peak of 2.0 then gives a factor of about
                    // 0.2506.
                    data_scale_factor = Math.Pow(10, numericEdit_peakAmplitude.Value / 20.0) / (Math.Max(data_max, Math.Abs(data_min)));   //  now find required scale factor

                    // apply the scale factor
                    for (int x = 0; x < I.Length; x++)
                    {
                        I[x] *= data_scale_factor; // scale
                    }
                    for (int x = 0; x < Q.Length; x++)
                    {
                        Q[x] *= data_scale_factor; // scale
                    }
                }
                catch (Exception)
                {
                    throw new Exception("There was an error scaling the data vector.");
                }


                try
                {
                    // The ratio is computed on the scaled data and is shown with two decimals.
                    label_par.Text = "Peak-to-Average Ratio of last generated vector: " + Common.CalculatePAR(I, Q).ToString("F2") + " dB";
                }
                catch (Exception)
                {
                    throw new Exception("There was an error calculating the peak-to-average ratio");
                }
            }
            finally
            {
                // The overlay is removed here so that it never outlives the call, whether or not
                // the call succeeded.
                Controls.Remove(pb);
                if (pb.Image != null)
                    pb.Image.Dispose();
                pb.Dispose();
                Refresh();
                Cursor = Cursors.Default;
                if (I != null && Q != null)
                {
                    overall_length = I.Length + Q.Length;
                }
            }
            return new ComplexData { I = I, Q = Q };
        }

        /// <summary>
        /// Saves the properties of all channels to the file stream and all the properties of the Vector Generator.
        /// </summary>
        /// <param name="xml">An XmlTextWriter.</param>
        public void SaveXML(XmlWriter xml)
        {
            GenerateXML(xml);
        }

        /// <summary>
        /// Loads the properties from the XmlTextReader provided and configures all the controls accordingly
        /// </summary>
        /// <param name="xmltxt">An XmlTextReader pointing to the top node in the parameters block. Any non-matching elements will
        /// be skipped over until this method is provided one that matches. This allows this method to be used
        /// in the context of a larger XML document containing parameters from many generators.</param>
        public void LoadXML(System.Xml.XmlReader xmltxt)
        {
            // Search for the next matching document type. This will essentially skip over non-interesting
            // content - like moving ports in the hosting CFG file.
            xmltxt.ReadToFollowing("RALDAREN_Comms");

            // check that XML was created for this generator.
            if (xmltxt.GetAttribute("Type") != "CIFR")
            {
                return;
            }

            // Fsamp is written with a "*Hz" suffix, which ParseXMLfrequency is expected to accept.
            numericEdit_clockFreq.Value = Common.ParseXMLfrequency(xmltxt.GetAttribute("Fsamp"), USNumberFormat);
            numericEdit_dacResolution.Value = Convert.ToInt16(xmltxt.GetAttribute("Resolution"), USNumberFormat);
            numericEdit_peakAmplitude.Value = Convert.ToDouble(xmltxt.GetAttribute("Backoff"), USNumberFormat);
            // The stored combo box text must match one of its items exactly.
            this.comboBox_unsigned.SelectedItem = xmltxt.GetAttribute("Unsigned");

            // Parse carrier data
            xmltxt.ReadStartElement("RALDAREN_Comms");

            xmltxt.ReadStartElement("Carriers");
            // After ReadStartElement("Carriers") the reader sits on the first DOCSIS child, and
            // Baud is read from that element, where GenerateXML writes it. A file saved without
            // carriers has no such child.
            if (xmltxt.IsStartElement())
                numericEdit_modrate.Value = Common.ParseXMLfrequency(xmltxt.GetAttribute("Baud"), USNumberFormat);

            treeView_carriers.Nodes.Clear();
            label_nochannels.Visible = true;
            while (xmltxt.IsStartElement())
            {
                // Each child is handed over as its own subtree, and ReadEndElement then moves the
                // outer reader past that child.
                ProcessXMLCarrier(xmltxt.ReadSubtree(), numericEdit_clockFreq.Value);
                xmltxt.ReadEndElement();
            }
            xmltxt.ReadEndElement();

            // The loaded symbol and clock rates are pushed into every carrier and their lengths
            // recomputed before listeners are told the vector changed.
            CalculateLengths();
            VectorHasChanged();
        }

        /// <summary>
        /// Loads properties for DOCSIS channels.  Called by LoadXML for each carrier.
        /// </summary>
        private void ProcessXMLCarrier(System.Xml.XmlReader xmltxt, double fsamp)
        {
            // This is a transition between Block of Carriers and a single carrier, so read_start is not ok
            xmltxt.Read();

            // Ignoring the name attribute
            string name = xmltxt.GetAttribute("Name");

            // Only DOCSIS version 3.0 blocks create carriers; any other element in the subtree is
            // ignored.
            if (xmltxt.Name == "DOCSIS" && xmltxt.GetAttribute("Ver") == "3.0")
            {
                foreach (SingleChannel newChannel in DOCSIS30Channel.CreateFromXML(xmltxt.ReadSubtree(), fsamp, USNumberFormat))
                {
                    treeView_carriers.Nodes.Add(newChannel);
                }

                // likewise not bothered with the Rx
                label_nochannels.Visible = false;

                xmltxt.ReadEndElement();
            }
        }
        #endregion

        #region Inner Workings
        /// <summary>
        /// Sets the flag to cause regeneration of the vector next time the data needs to be generated, and fires a VectorChanged event if there are any listeners registered.
        /// </summary>
        private void VectorHasChanged()
        {
            // The flag is set before the event fires, so a listener that calls Generate always
            // triggers a new script run.
            vectorNeedsRegen = true;
            if (VectorChanged != null)
                VectorChanged();
        }

        /// <summary>
        /// Returns a greyscale version of a given image.
        /// </summary>
        /// <param name="original">The original image to convert to grey scale.</param>
        /// <returns>The grey scale version of the original image.</returns>
        private static Bitmap MakeGrayscale(Bitmap original)
        {
            Bitmap newBitmap = new Bitmap(original.Width, original.Height);
            Graphics g = Graphics.FromImage(newBitmap);
            // The first three rows use the luminance weights 0.30, 0.59 and 0.11 for every output
            // channel, which gives grey; the 0.4 alpha makes the overlay partly see-through.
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
        #endregion

        #region Controls
        /// <summary>
        /// Event handler invoked when the 'Add Channel(s)' button is pressed.
        /// </summary>
        /// <param name="sender">The object calling the event handler.</param>
        /// <param name="e">Additional event information.</param>
        private void button_addcarriers_Click(object sender, EventArgs e)
        {
            if (comboBox_addcarrier_standard.SelectedItem.ToString() == "DOCSIS 3.0")
            {
                for (int x = 0; x < numericEdit_addcarrier_numberofcarriers.Value; x++)
                {
                    // The frequency is the entry value minus the NCO offset plus x times the
                    // spacing. For example, 108 MHz with an NCO of 672 MHz and 6 MHz spacing gives
                    // -564 MHz for x = 0 and -552 MHz for x = 2.
                    treeView_carriers.Nodes.Add(new DOCSIS30Channel(numericEdit_clockFreq.Value,
                        (numericEdit_addcarrier_centerfreq.Value - NcoOffset) + (x * numericEdit_addcarrier_carrierspacing.Value),
                        numericEdit_addcarrier_amplitude.Value,
                        treeView_carriers.Nodes.Count,
                        numericEdit_modrate.Value,
                        (int)(numericEdit_clockFreq.Value / numericEdit_modrate.Value),
                        DefaultMT,
                        DefaultSource,
                        (_lastSeed+x+1).ToString()));
                    label_nochannels.Visible = false;
                }
                // The counter moves on by the number of carriers just added, so the next batch
                // continues the sequence.
                _lastSeed = _lastSeed + (int)numericEdit_addcarrier_numberofcarriers.Value;
            }
            CalculateLengths();
            VectorHasChanged();
        }

        /// <summary>
        /// Custom TreeView drawing.
        /// </summary>
        /// <param name="sender">The object calling the event handler.</param>
        /// <param name="e">Additional event information.</param>
        private void treeView_carriers_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            //-1,-1,0,0 is the invalid bounds of an uninitialized node, we check this to fix the .Net bug that calls this function even when the tree is invisible
            if ( e.Node.Bounds.IsEmpty )
            {
                return;
            }

            Brush foreColorBrush = Brushes.Black;
            if (e.Node.IsSelected)
            {
                foreColorBrush = Brushes.White;
                using (SolidBrush highlightBrush = new SolidBrush(Color.FromName("Highlight")))
                {
                    e.Graphics.FillRectangle(highlightBrush, 0, e.Node.Bounds.Y, treeView_carriers.ClientRectangle.Width, e.Node.Bounds.Height);
                }
            }
            SingleChannel dc = (SingleChannel)e.Node;
            int pos = e.Bounds.Left;
            using (Font boldFont = new Font(treeView_carriers.Font, FontStyle.Bold))
            {
                pos = DrawStringAndShift(e.Graphics, dc.StandardName, boldFont, foreColorBrush, pos, e.Bounds.Top);
            }
            // The fixed offsets of 80, 350 and 470 pixels set the column positions that the
            // double-click handler tests against with its 90–350 and 360–480 ranges.
            pos = DrawStringAndShift(e.Graphics, "Center: " + string.Format(EngineeringFormatInfo.Default, "{0:S6'Hz'}", dc.CenterFrequency), treeView_carriers.Font, foreColorBrush, e.Bounds.Left + 80, e.Bounds.Top);
            pos = DrawStringAndShift(e.Graphics, "Actual: " + string.Format(EngineeringFormatInfo.Default, "{0:S6'Hz'}", dc.ActualCenterFrequency), treeView_carriers.Font, Brushes.DarkGray, pos, e.Bounds.Top);
            pos = DrawStringAndShift(e.Graphics, "Amplitude: " + dc.PowerLevel.ToString("F2") + " dB", treeView_carriers.Font, foreColorBrush, e.Bounds.Left + 350, e.Bounds.Top);
            pos = e.Bounds.Left + 470;
            if (dc.Length > 0)
            {
                // The 10 pixels added after each optional field keep consecutive fields apart.
                pos = DrawStringAndShift(e.Graphics, dc.Length.ToString() + " points", treeView_carriers.Font, Brushes.DarkGray, pos, e.Bounds.Top) + 10;
            }
            // A negative-infinity channel power means the value has not been computed, so nothing
            // is drawn for it.
            if (dc.ChannelPower > Double.NegativeInfinity)
            {
                pos = DrawStringAndShift(e.Graphics, dc.ChannelPower.ToString("F3") + " dBFS (Theoretical)", treeView_carriers.Font, Brushes.DarkGray, pos, e.Bounds.Top) + 10;
            }
        }

        /// <summary>
        /// Method to draw the text on a Node given TreeView information.
        /// </summary>
        /// <param name="graphics">Supplies the graphics control where1 this text is to be drawn.</param>
        /// <param name="text">Supplies the text to be drawn.</param>
        /// <param name="textFont">Supplies the font to use when drawing this text.</param>
        /// <param name="textBrush">Supplies the color of the text.</param>
        /// <param name="left">Supplies all of the width of the node to allow locating the text.</param>
        /// <param name="top">Supplies similar information to 'left'.</param>
        /// <returns>Returns the pixel value of the start of where the next text should be written on the same line.</returns>
        private int DrawStringAndShift(Graphics graphics, string text, Font textFont, Brush textBrush, int left, int top)
        {
            graphics.DrawString(text, textFont, textBrush, left, top);
            // Rounding the width up keeps the next string from overlapping the last pixel of this
            // one.
            return left + (int)Math.Ceiling(graphics.MeasureString(text, Font).Width);
        }

        /// <summary>
        /// Event Handler invoked when the user resizes the tree.
        /// </summary>
        /// <param name="sender">The object calling the event handler.</param>
        /// <param name="e">Additional event information.</param>
        private void treeView_carriers_SizeChanged(object sender, EventArgs e)
        {
            label_nochannels.Left = treeView_carriers.Left + 6;
            label_nochannels.Width = treeView_carriers.Width - 12;
            treeView_carriers.Invalidate();
        }

        /// <summary>
        /// Event Handler invoked when the up arrow button is clicked. Causes a selected
        /// carrier in the tree to move in the list one position toward the start up the list.
        /// </summary>
        /// <param name="sender">The object calling the event handler.</param>
        /// <param name="e">Additional event information.</param>
        private void button_moveUp_Click(object sender, EventArgs e)
        {
            // find out which node is selected
            TreeNode selected_node = treeView_carriers.SelectedNode;
            if (selected_node != null)
            {
                int old_pos = selected_node.Index;
                // The node is removed before it is inserted again, so the insert index counts
                // positions in the list without this node.
                treeView_carriers.Nodes.Remove(selected_node);
                treeView_carriers.Nodes.Insert(old_pos - 1, selected_node);
                // Selection is set again because removing the node clears it.
                treeView_carriers.SelectedNode = selected_node;
                VectorHasChanged();
            }
        }

        /// <summary>
        /// Event Handler invoked when the down arrow button is clicked. Causes a selected
        /// carrier in the tree to move in the list one position toward the end up the list.
        /// </summary>
        /// <param name="sender">The object calling the event handler.</param>
        /// <param name="e">Additional event information.</param>
        private void button_moveDown_Click(object sender, EventArgs e)
        {
            // find out which node is selected
            TreeNode selected_node = treeView_carriers.SelectedNode;
            if (selected_node != null)
            {
                int old_pos = selected_node.Index;
                treeView_carriers.Nodes.Remove(selected_node);
                treeView_carriers.Nodes.Insert(old_pos + 1, selected_node);
                treeView_carriers.SelectedNode = selected_node;
                VectorHasChanged();
            }
        }

        /// <summary>
        /// Event Handler called prior to processing mouse clicks for selecting one of the carriers.
        /// </summary>
        /// <param name="sender">The object calling the event handler.</param>
        /// <param name="e">Additional event information.</param>
        private void treeView_carriers_MouseDown(object sender, MouseEventArgs e)
        {
            //  Do not use MouseClick instead - hides some important events
            if (numericEdit_doubleClickEdit != null && numericEdit_doubleClickEdit.Visible == true)
            {
                treeView_carriers.Controls.Remove(numericEdit_doubleClickEdit);
                numericEdit_doubleClickEdit.Dispose();
                numericEdit_doubleClickEdit = null;
            }

            TreeNode node = treeView_carriers.GetNodeAt(e.X, e.Y);
            // A click on empty space sets the selection to null, which then disables the context
            // menu and the edit actions.
            treeView_carriers.SelectedNode = node;

            if (e.Button == MouseButtons.Right)
            {
                contextMenuStrip_carriers.Show(treeView_carriers, e.X, e.Y);
            }
        }

        /// <summary>
        /// Event Handler invoked when a key is pressed while the TreeView containing carriers has focus.
        /// </summary>
        /// <param name="sender">The object calling the event handler.</param>
        /// <param name="e">Additional event information.</param>
        private void treeView_carriers_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                if (treeView_carriers.SelectedNode != null)
                {
                    treeView_carriers.Nodes.Remove(treeView_carriers.SelectedNode);
                    VectorHasChanged();
                }

                // The empty-list hint is checked even when nothing was selected, so it reappears
                // whenever the list is empty.
                if (treeView_carriers.Nodes.Count == 0)
                {
                    label_nochannels.Visible = true;
                }
            }
        }

        /// <summary>
        /// Event Handler invoked when the delete menu item is clicked while the context menu pops up for a selected carrier in the tree.
        /// </summary>
        /// <param name="sender">The object calling the event handler.</param>
        /// <param name="e">Additional event information.</param>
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

        /// <summary>
        /// Opens the advanced properties window for a given carrier and recalculates the vector length.
        /// </summary>
        private void ShowCarrierProperties(SingleChannel carrier)
        {
            // The dialog may change symbols or oversampling, so lengths are recomputed afterwards.
            carrier.ShowAdvancedProperties(this);
            CalculateLengths();
            treeView_carriers.Refresh();
        }

        /// <summary>
        /// Event Handler invoked when the properties menu item is clicked while the context menu pops up for a selected carrier in the tree.
        /// </summary>
        /// <param name="sender">The object calling the event handler.</param>
        /// <param name="e">Additional event information.</param>
        private void toolStripMenuItem_carrierProperties_Click(object sender, EventArgs e)
        {
            if ((treeView_carriers.SelectedNode != null) && (treeView_carriers.SelectedNode is SingleChannel))
            {
                // must be derived from SingleChannel
                ShowCarrierProperties((SingleChannel)treeView_carriers.SelectedNode);
            }
        }

        /// <summary>
        /// Event Handler invoked when the tree is double-clicked. Determines which column was clicked, and if on of the first two
        /// columns, opens a text editor control to modify the value. 
        /// 
        /// Completion of an edit will be through the the KeyDown and ValueChanged handlers for the text box created (see the comments on these methods).
        /// 
        /// If the user double clicks on anything else, the ShowCarrierProperties dialog is opened.
        /// </summary>
        /// <param name="sender">The object calling the event handler.</param>
        /// <param name="e">Additional event information.</param>
        private void treeView_carriers_DoubleClick(object sender, EventArgs e)
        {
            // find out which node is selected
            if (treeView_carriers.SelectedNode != null)
            {
                // determine which column was clicked
                if (last_mouse_click.X > 90 && last_mouse_click.X < 350)
                {
                    // edit center frequency
                    numericEdit_doubleClickEdit = new CarrierNumericEdit((SingleChannel)treeView_carriers.SelectedNode,PropertyType.CenterFrequency);
                    ((CarrierNumericEdit)numericEdit_doubleClickEdit).EnterKeyDown += new CarrierNumericEdit.dEnterKeyDown(numericEdit_doubleClickEdit_EnterKeyDown);
                    ((CarrierNumericEdit)numericEdit_doubleClickEdit).RefreshNeeded += new dRefreshNeeded(VectorGeneratorUI_RefreshNeeded);
                    // The editor is hosted inside the tree and stays there until Enter is pressed
                    // or the next mouse press on the tree.
                    treeView_carriers.Controls.Add(numericEdit_doubleClickEdit);
                }
                else if (last_mouse_click.X > 360 && last_mouse_click.X < 480)
                {
                    // edit amplitude
                    numericEdit_doubleClickEdit = new CarrierNumericEdit((SingleChannel)treeView_carriers.SelectedNode, PropertyType.PowerLevel);
                    ((CarrierNumericEdit)numericEdit_doubleClickEdit).EnterKeyDown += new CarrierNumericEdit.dEnterKeyDown(numericEdit_doubleClickEdit_EnterKeyDown);
                    ((CarrierNumericEdit)numericEdit_doubleClickEdit).RefreshNeeded += new dRefreshNeeded(VectorGeneratorUI_RefreshNeeded);
                    treeView_carriers.Controls.Add(numericEdit_doubleClickEdit);

                }
                else
                {
                    // open properties window
                    ShowCarrierProperties((SingleChannel)treeView_carriers.SelectedNode);
                }
            }
        }

        /// <summary>
        /// Event Handler that is invoked when a refresh is needed.  This method is provided to avoid a clean 
        /// separation between the CarrierNumericEdit control and the VectorGeneratorUI_CIFR class.
        /// </summary>
        private void VectorGeneratorUI_RefreshNeeded()
        {
            treeView_carriers.Refresh();
            VectorHasChanged();
        }

        /// <summary>
        /// Event Handler invoked when the Enter key is pressed in the embedded editor; removes the editor from the tree.
        /// </summary>
        private void numericEdit_doubleClickEdit_EnterKeyDown()
        {
            treeView_carriers.Controls.Remove(numericEdit_doubleClickEdit);
            BeginInvoke(new MethodInvoker(numericEdit_doubleClickEdit.Dispose));
            numericEdit_doubleClickEdit = null;
        }

        /// <summary>
        /// Event Handler used to set the enabled state of the context menu item 'Properties' when a channel is selected in the tree showing the different channels
        /// </summary>
        /// <param name="sender">The object calling the event handler.</param>
        /// <param name="e">Additional event information.</param>
        private void contextMenuStrip_carriers_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (treeView_carriers.SelectedNode == null)
            {
                // Cancelling stops the menu from opening when the click did not land on a carrier.
                e.Cancel = true;
            }
            else if (treeView_carriers.SelectedNode is SingleChannel)
            {
                // This can't use the TypeOf, because the channel type will be a derived class.
                toolStripMenuItem_carrierProperties.Enabled = true;
            }
            else
            {
                toolStripMenuItem_carrierProperties.Enabled = false;
            }
        }

        /// <summary>
        /// Event Handler used to set the initial selections and the clock frequency interval when the control loads.
        /// </summary>
        /// <param name="sender">The object calling the event handler.</param>
        /// <param name="e">Additional event information.</param>
        private void VectorGeneratorUI_Load(object sender, EventArgs e)
        {
            comboBox_unsigned.SelectedIndex = 0;
            comboBox_addcarrier_standard.SelectedIndex = 0;
            comboBox_standard.SelectedIndex = 1;
            // The clock interval must be set after the standard is chosen, because both the
            // minimum and the step come from the symbol rate.
            updateClockFreqInterval();

            // lift the upper limit of the peak amplitude range
            numericEdit_peakAmplitude.Range = new Range(numericEdit_peakAmplitude.Range.Minimum, Double.MaxValue);
        }

        /// <summary>
        /// Event Handler invoked when the TreeView is clicked.
        /// </summary>
        /// <param name="sender">The object calling the event handler.</param>
        /// <param name="e">Additional event information.</param>
        private void treeView_carriers_MouseClick(object sender, MouseEventArgs e)
        {
            // save off location of mouse so that carrier property dialog
            // can be opened as appropriate if certain carrier attributes are clicked
            last_mouse_click = e.Location;

            // control keys might modify graphs, so fire event
            if (MouseClicked != null)
                MouseClicked(ModifierKeys);
        }

        /// <summary>
        /// Panel just keeps the carrier list form filling the tree.  This event handler ensures that small changes do not
        /// lead the tree to overlap other controls.
        /// </summary>
        /// <param name="sender">The object calling the event handler.</param>
        /// <param name="e">Additional event information.</param>
        private void flowLayoutPanel1_SizeChanged(object sender, EventArgs e)
        {
            resize_mainpanel();
        }

        /// <summary>
        /// Invoked when the user opens the add carrier panel and adds more space.
        /// </summary>
        /// <param name="sender">The object calling the event handler.</param>
        /// <param name="e">Additional event information.</param>
        private void flowLayoutPanel_addCarrier_SizeChanged(object sender, EventArgs e)
        {
            // deal with the height of the add carrier panel being variable
            groupBox_addCarrier.Height = flowLayoutPanel_addCarrier.Height + 19;
            if (panel_generate.Visible)
            {
                groupBox_addCarrier.Top = panel_generate.Top - groupBox_addCarrier.Height;
            }
            else
            {
                // Without the generate bar, the box sits 8 pixels above the bottom edge of the
                // control.
                groupBox_addCarrier.Top = this.Height - groupBox_addCarrier.Height - 8;
            }
            resize_mainpanel();
        }

        /// <summary>
        /// Re-determines the size or location of the different controls in the vector generator when the vector generator is resized.
        /// </summary>
        private void resize_mainpanel()
        {
            panel_main.Top = flowLayoutPanel1.Top + flowLayoutPanel1.Height;
            // The main panel fills the gap between the top settings strip and the add-carrier box.
            panel_main.Height = groupBox_addCarrier.Top - panel_main.Top;
            panel_main.Left = 0;
            panel_main.Width = this.Width;
        }

        /// <summary>
        /// Event Handler invoked when the vector generator control is resized.
        /// </summary>
        /// <param name="sender">The object calling the event handler.</param>
        /// <param name="e">Additional event information.</param>
        private void VectorGeneratorUI_SizeChanged(object sender, EventArgs e)
        {
            resize_mainpanel();
        }

        /// <summary>
        /// Event Handler invoked when the number of carriers to add control is changed in the user interface. Used to
        /// enabled or disable the carrier spacing control, which is not necessary if there is only one carrier added.
        /// </summary>
        /// <param name="sender">The object calling the event handler.</param>
        /// <param name="e">Additional event information.</param>
        private void numericEdit_addcarrier_numberofcarriers_ValueChanged(object sender, EventArgs e)
        {
            // determine if spacing control should now be disabled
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

        #region XML
        /// <summary>
        /// Generates an XML string based on the data contained in this object and its DOCSIS3 channels.
        /// </summary>
        /// <returns>An XML string.</returns>
        private string GenerateXML()
        {
            MemoryStream s = new MemoryStream();
            // The string is built as ASCII, so every attribute value must be plain ASCII text.
            XmlWriter xmltxt = new XmlTextWriter(s, Encoding.ASCII);

            GenerateXML(xmltxt);

            xmltxt.Close();
            return Encoding.ASCII.GetString(s.ToArray());
        }

        /// <summary>
        /// Write the XML that describes this vector generator into the provided XML text stream.
        /// </summary>
        private void GenerateXML(XmlWriter xmltxt)
        {
            xmltxt.WriteStartElement("RALDAREN_Comms");
            xmltxt.WriteAttributeString("Type", "CIFR");
            // Frequencies are written with one decimal and a "*Hz" suffix, which LoadXML parses
            // back with ParseXMLfrequency.
            xmltxt.WriteAttributeString("Fsamp", numericEdit_clockFreq.Value.ToString("F1", USNumberFormat) + "*Hz");
            xmltxt.WriteAttributeString("Resolution", numericEdit_dacResolution.Value.ToString(USNumberFormat));
            xmltxt.WriteAttributeString("Backoff", numericEdit_peakAmplitude.Value.ToString(USNumberFormat));
            xmltxt.WriteAttributeString("Unsigned", comboBox_unsigned.SelectedItem.ToString());
            xmltxt.WriteStartElement("Carriers");

            if (treeView_carriers.Nodes.Count == 0)
            {
                xmltxt.WriteEndElement();
                xmltxt.WriteEndElement();
                return;
            }

            // Carrier Block header
            xmltxt.WriteStartElement("DOCSIS");
            xmltxt.WriteAttributeString("Name", "C0");
            xmltxt.WriteAttributeString("Ver", "3.0");
            // The block header takes nsym, baud, L, power and alpha from the first carrier, so it
            // is written only when a carrier exists; ModifyL gives all carriers the same baud and L.
            xmltxt.WriteAttributeString("Nsym", ((DOCSIS30Channel)treeView_carriers.Nodes[0]).nsym.ToString());
            xmltxt.WriteAttributeString("Baud", ((DOCSIS30Channel)treeView_carriers.Nodes[0]).baud.ToString("F1", USNumberFormat) + "*Hz");

            // Tx header
            xmltxt.WriteStartElement("Tx");
            // The block transmit frequency is written as zero; each carrier's own frequency is
            // written in its Frame entry.
            xmltxt.WriteAttributeString("Freq", "0");
            xmltxt.WriteAttributeString("L", ((DOCSIS30Channel)treeView_carriers.Nodes[0]).tx_l.ToString());
            xmltxt.WriteAttributeString("PL", ((DOCSIS30Channel)treeView_carriers.Nodes[0]).PowerLevel.ToString(USNumberFormat));
            xmltxt.WriteAttributeString("Alpha", ((DOCSIS30Channel)treeView_carriers.Nodes[0]).tx_alpha.ToString(USNumberFormat));
            xmltxt.WriteEndElement();

            // Rx header
            if (((DOCSIS30Channel)treeView_carriers.Nodes[0]).generateRx)
            {
                xmltxt.WriteStartElement("Rx");
                xmltxt.WriteAttributeString("RFn", ((DOCSIS30Channel)treeView_carriers.Nodes[0]).rx_rfn);
                xmltxt.WriteAttributeString("Users", ((DOCSIS30Channel)treeView_carriers.Nodes[0]).rx_users.ToString());
                xmltxt.WriteAttributeString("Tune", ((DOCSIS30Channel)treeView_carriers.Nodes[0]).rx_tune.ToString("F1", USNumberFormat) + "*Hz");
                xmltxt.WriteAttributeString("DE", ((DOCSIS30Channel)treeView_carriers.Nodes[0]).demodulation_enable.ToString());
                xmltxt.WriteEndElement();
            }

            // Frame
            xmltxt.WriteStartElement("Frame");

            // Each Channel's XML
            foreach (TreeNode node in treeView_carriers.Nodes)
            {
                ((SingleChannel)node).GenerateXML(xmltxt);
            }

            // These four end calls close Frame, DOCSIS, Carriers and RALDAREN_Comms in that order;
            // Tx and Rx were already closed.
            xmltxt.WriteEndElement();
            xmltxt.WriteEndElement();
            xmltxt.WriteEndElement();
            xmltxt.WriteEndElement();

        }

        /// <summary>
        /// Determines the length of each carrier and the total vector length.
        /// </summary>
        private void CalculateLengths()
        {
            // This guard covers value-changed events raised by InitializeComponent before the
            // script methods are bound.
            if (pyMethod_GetProperties == null)
                return; // controls might not be loaded yet.

            // Baud and L are refreshed first, because each length below is built from them.
            ModifyL();
            // recalculate the length of each carrier
            for (int x = 0; x < treeView_carriers.Nodes.Count; x++)
            {
                SingleChannel dc = (SingleChannel)treeView_carriers.Nodes[x];
                if (dc is DOCSIS30Channel)
                {
                    // The length is symbols times samples per symbol. For example, 1000 symbols at
                    // L = 244 give 244000 points.
                    dc.Length = ((DOCSIS30Channel)dc).nsym * ((DOCSIS30Channel)dc).tx_l;
                }
            }
            treeView_carriers.Refresh();
            VectorHasChanged();
        }

        /// <summary>
        /// This copies the current symbol rate and the truncated samples-per-symbol to every DOCSIS
        /// 3.0 carrier, so all of them share the same timing.
        /// </summary>
        private void ModifyL()
        {
            double _sym = (double)numericEdit_modrate.Value;
            foreach (var item in treeView_carriers.Nodes)
            {
                if (item is DOCSIS30Channel)
                {
                    ((DOCSIS30Channel)item).baud = _sym;
                    ((DOCSIS30Channel)item).tx_l = (int)(numericEdit_clockFreq.Value / _sym);
                }
            }
        }

        /// <summary>
        /// Event handler invoked when the 'Generate' button is clicked. This method causes the vector to be regenerated by running the python script 'VectorGenerator_wrappers.py'
        /// and passing in an XML string containing the parameters of the vector generator. The data is converted and returned to the caller.
        /// </summary>
        /// <param name="sender">The object calling the event handler.</param>
        /// <param name="e">Additional event information.</param>
        private void button_generate_Click(object sender, EventArgs e)
        {
            // nothing to do here... this will make the parent panel (this control) generate data and pass
            // it up to the top-level control.
            Generate();
        }
        #endregion

        #region Oscillator Sources
        private void numericEdit_clockFreq_ValueChanged(object sender, EventArgs e)
        {
            foreach (SingleChannel dc in treeView_carriers.Nodes)
            {
                // Every carrier gets the new clock at once; the length recalculation waits for
                // AfterChangeValue.
                dc.SampleFrequency = numericEdit_clockFreq.Value;
            }
            VectorHasChanged();
        }
        
        private void numericEdit_clockFreq_AfterChangeValue(object sender, AfterChangeNumericValueEventArgs e)
        {
            CalculateLengths();
        }

        private void comboBox_addcarrier_standard_SelectionChangeCommitted(object sender, EventArgs e)
        {
        }
        #endregion
        #region GUI
        private void numericEdit_peakAmplitude_ValueChanged(object sender, EventArgs e)
        {
            VectorHasChanged();
        }
        #endregion
        #region Clock Rate
        private void updateClockFreqInterval()
        {
            double MINIMUM_CLOCK_FREQUENCY = (double)numericEdit_modrate.Value;
            // The clock may not go below the symbol rate, and values are coerced to whole
            // multiples of it, which keeps the samples-per-symbol ratio an integer.
            numericEdit_clockFreq.Range = new Range(MINIMUM_CLOCK_FREQUENCY, double.PositiveInfinity);
            numericEdit_clockFreq.CoercionIntervalBase = 0;
            numericEdit_clockFreq.CoercionInterval = MINIMUM_CLOCK_FREQUENCY;
        }
        #endregion
        #region Symbol Rate
        private void numericEdit_modrate_ValueChanged(object sender, EventArgs e)
        {
            // The clock limits are reset first, because the clock may be coerced before the
            // lengths are computed.
            updateClockFreqInterval();
            CalculateLengths();
        }

        private void numericEdit_modrate_AfterChangeValue(object sender, AfterChangeNumericValueEventArgs e)
        {
            CalculateLengths();
        }

        private void button_graph_Click(object sender, EventArgs e)
        {
            Generate();
            // The graph window is shown only after Generate has returned.
            graphing.Show();
        }

        private void control_MouseClick(object sender, MouseEventArgs e)
        {
            // control keys might modify graphs, so fire event
            if (MouseClicked != null)
                MouseClicked(ModifierKeys);
        }

        private void treeView_carriers_Click(object sender, EventArgs e)
        {
            // control keys might modify graphs, so fire event
            if (MouseClicked != null)
                MouseClicked(ModifierKeys);
        }
        
        private void treeView_carriers_Enter(object sender, EventArgs e)
        {
            // control keys might modify graphs, so fire event
            if (MouseClicked != null)
                MouseClicked(ModifierKeys);
        }
        #endregion
        #region standards
        private void comboBox_standard_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Only the four named standards set a rate and a modulation; "Custom" leaves both as
            // they are.
            bool updateCarriers = true;
            switch (comboBox_standard.SelectedItem.ToString())
            {
                case "US 64QAM":
                    // These are the symbol rates applied for each standard; the two EU entries
                    // share one rate and differ only in modulation order.
                    numericEdit_modrate.Value = 5.056941e+06;
                    DefaultMT = "64QAM";
                    break;
                case "US 256QAM":
                    numericEdit_modrate.Value = 5.360537e+06;
                    DefaultMT = "256QAM";
                    break;
                case "EU 64QAM":
                    numericEdit_modrate.Value = 6.952e+06;
                    DefaultMT = "64QAM";
                    break;
                case "EU 256QAM":
                    numericEdit_modrate.Value = 6.952e+06;
                    DefaultMT = "256QAM";
                    break;
                default:
                    updateCarriers = false;
                    break;
            }
            if (updateCarriers)
            {
                // The loop casts every node to DOCSIS30Channel, so the list must hold only that
                // type.
                foreach (DOCSIS30Channel dc in treeView_carriers.Nodes)
                {
                    dc.mt = DefaultMT;
                }
                VectorHasChanged();
            }
        }
        #endregion
        #region ...
        private void numericEdit_modrate_Validating(object sender, CancelEventArgs e)
        {
            // if it changes the symbol rate, it is by definition a custom rate
            comboBox_standard.SelectedItem = "Custom";
        }

        private void numericEdit_modrate_Validated(object sender, EventArgs e)
        {
            //// do nothing
        }

        private void label_nochannels_VisibleChanged(object sender, EventArgs e)
        {
            treeView_carriers.Refresh();
        }
        #endregion

        private void checkBox_ncoOffsetEnable_CheckedChanged(object sender, EventArgs e)
        {
            // The offset editor follows the checkbox, and the NcoOffset getter returns zero while
            // it is unchecked.
            numericEdit_ncoOffset.Enabled = checkBox_ncoOffsetEnable.Checked;
        }
    }
}
