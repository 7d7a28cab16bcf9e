using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using DortaTor.Vector.Scripting;
using System.Xml;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;

using NationalInstruments.UI.WindowsForms;
using NationalInstruments.UI;

using DortaTor.Vector.Scripting.Python;
using DortaTor.Vector.Common;
using DortaTor.Vector.AdvancedVectorGenerator;
using DortaTor.Vector.AdvancedVectorGenerator.WIFR.CDMA;
using DortaTor.Vector.AdvancedVectorGenerator.WIFR.GSM;
using DortaTor.Vector.AdvancedVectorGenerator.WIFR.LTE;
using DortaTor.Vector.AdvancedVectorGenerator.WIFR.TDSCDMA;
using DortaTor.Vector.AdvancedVectorGenerator.WIFR.WiMAX;

namespace DortaTor.Vector.AdvancedVectorGenerator.WIFR
{
    public partial class VectorGeneratorUI_WIFR : VectorGeneratorScreen, IVectorGeneratorUI
    {
        /// <summary>
        /// Raised by VectorHasChanged whenever the cached vector becomes stale, so a host can react
        /// to edits.
        /// </summary>
        public delegate void dVectorChanged();
        public event dVectorChanged VectorChanged;

        /// <summary>
        /// Raised from most click, enter and button handlers with the modifier keys held at that
        /// moment.
        /// </summary>
        public delegate void dClicked(Keys modiferKeys);
        public event dClicked MouseClicked;

        /// <summary>
        /// Selects between integer DAC output (Binary) and floating-point output (Double); the
        /// OutputFormat setter shows or hides the resolution and number-format panels accordingly.
        /// </summary>
        public enum eOutputFormat : int
        {
            Double = 0,
            Binary = 1,
        }

        #region Class Level Variables

        /// <summary>
        /// Starts as Binary, matching the DefaultValue attribute on OutputFormat.
        /// </summary>
        private eOutputFormat output_format = eOutputFormat.Binary;
        /// <summary>
        /// Starts true so the first Generate always calls Python; Generate clears it only after
        /// both arrays have been converted, and VectorHasChanged sets it again.
        /// </summary>
        private bool vectorNeedsRegen = true;
        /// <summary>
        /// Tree client coordinates of the last MouseClick on the tree;
        /// treeView_carriers_DoubleClick compares its X against fixed column ranges to decide what
        /// to edit.
        /// </summary>
        private Point last_mouse_click = new Point();

        /// <summary>
        /// The single inline editor shown over the tree, or null; it is created by a double-click
        /// and removed either by the next MouseDown on the tree or by its Enter key.
        /// </summary>
        private NumericEdit numericEdit_doubleClickEdit = null;


        /// <summary>
        /// Python handles loaded once in the constructor and reused for every generate and property
        /// query.
        /// </summary>
        private PyModule pyModule_IXNEBEXWrappers;
        private PyMethod pyMethod_BuildTxSystem;
        /// <summary>
        /// Stays null until the constructor's Python setup succeeds; CalculateLengths returns at
        /// once while it is null.
        /// </summary>
        private PyMethod pyMethod_GetProperties;
        private PythonInterpreter PyInterpreter;

        /// <summary>
        /// The carrier with priority 0 as set by reindex_nodes; its symbol rate fixes the clock
        /// coercion and the shared interpolation of carriers of its type.
        /// </summary>
        private SingleCarrierBase PrimaryCarrier = null;
        /// <summary>
        /// The largest "len" reported by Get_Properties over all carriers, or 0 for an empty tree;
        /// exposed through VectorLength.
        /// </summary>
        private long overall_length;

        /// <summary>
        /// Passed to every carrier created afterwards; carriers already in the tree keep the value
        /// they were built with.
        /// </summary>
        private bool showRx = false;

        /// <summary>
        /// Fixed "en" culture so numbers are written and parsed with a '.' decimal point whatever
        /// the system culture is.
        /// </summary>
        private System.IFormatProvider USNumberFormat = System.Globalization.CultureInfo.CreateSpecificCulture("en");

        /// <summary>
        /// Cached output of the last Python build, scaled in place by each Generate; because every
        /// scale is computed from the current peak, repeated Generate calls without a rebuild still
        /// land on the same backoff.
        /// </summary>
        private double[] LastGenI;
        private double[] LastGenQ;


        #endregion


        #region DECLARATIONS

        /// <summary>
        /// Registers this screen with the parent through Join, passing Generate and getters for
        /// rate, resolution and complex mode. It then hooks the inherited Clicked and Changed
        /// handlers to this control's own events.
        /// </summary>
        public VectorGeneratorUI_WIFR(IVectorGeneratorParent parent)
            : this()
        {
            Join(parent, "Wireless Infrastructure", Generate, () => SampleRate, () => Resolution, () => GenerateComplex);
            MouseClicked += Clicked;
            VectorChanged += Changed;
        }

        /// <summary>
        /// Builds the controls first, selects "Unsigned", and then loads Python; any failure aborts
        /// construction, so no instance exists without a working interpreter.
        /// </summary>
        public VectorGeneratorUI_WIFR()
        {
            InitializeComponent();
            comboBox_unsigned.SelectedIndex = 0;

            //Initialize Python
            try
            {
                string py_2_xx = string.Empty;
                // py_2_xx is filled through the ref argument and used below as the root folder for
                // the wrapper module path.
                PyInterpreter = Common.FindAcceptableFenviRa(new Version(2, 6), new Version(int.MaxValue, int.MaxValue), ref py_2_xx);   // Get the overall latest FenviRa version within the 2.x series

                // NumPy support is requested because Generate reads the build result as PyArray
                // objects.
                PyInterpreter.Initialize(PythonInterpreter.PackageOptions.NumPy);
                pyModule_IXNEBEXWrappers = PyInterpreter.ImportPyModule(py_2_xx + @"\Lib\site-packages\RALDAREN_Comms\VectorGenerator_wrappers.py");
                pyMethod_BuildTxSystem = pyModule_IXNEBEXWrappers.GetMethod("VG_build_Tx_system");
                // Both methods run with the module's own folder as working directory, set from the
                // loaded module's file name.
                pyMethod_BuildTxSystem.RunDirectory = Path.GetDirectoryName(pyModule_IXNEBEXWrappers.FileName);
                pyMethod_GetProperties = pyModule_IXNEBEXWrappers.GetMethod("Get_Properties");
                pyMethod_GetProperties.RunDirectory = Path.GetDirectoryName(pyModule_IXNEBEXWrappers.FileName);
            }
            catch (Exception e)
            {
                // Only the message of the inner exception is kept in the new one.
                throw new Exception("Failed to initialize external modules: " + e.Message);
            }
        }

        /// <summary>
        /// Setting Binary shows the resolution and number-format panels and setting Double hides
        /// them; the stored value is returned unchanged.
        /// </summary>
        [Browsable(true)]
        [DefaultValue(eOutputFormat.Binary)]
        public eOutputFormat OutputFormat
        {
            get
            {
                return output_format;
            }
            set
            {
                output_format = value;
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
        /// The setter reruns the add-carrier layout, because the group box is docked above
        /// panel_generate when it is visible and 8 pixels above the bottom edge when it is not.
        /// </summary>
        [Browsable(true)]
        [DefaultValue(true)]
        public bool GeneratePanelVisible
        {
            get
            {
                return panel_generate.Visible;
            }
            set
            {
                panel_generate.Visible = value;
                flowLayoutPanel_addCarrier_SizeChanged(null, null);
            }
        }

        /// <summary>
        /// Only toggles the visibility of the complex checkbox panel; the checked state is
        /// untouched.
        /// </summary>
        [Browsable(true)]
        [DefaultValue(true)]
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
        /// Read by Join through the lambda given in the parent constructor.
        /// </summary>
        [Browsable(true)]
        [DefaultValue(true)]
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
        /// Clock value in Hz from the data-rate control, whose range and coercion are reset by
        /// CalculateLengthsForCarrier for the primary carrier.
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
        /// The cast truncates; the control itself coerces values to the 8 to 16 range.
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
        /// Compares the selected text with "Unsigned"; the setter selects one of the two item
        /// strings from InitializeComponent, so those strings must stay in sync.
        /// </summary>
        [Browsable(true)]
        [DefaultValue(true)]
        public bool UnsignedData
        {
            get
            {
                return comboBox_unsigned.SelectedItem.ToString() == "Unsigned";
            }
            set
            {
                if (value) comboBox_unsigned.SelectedItem = "Unsigned";
                else comboBox_unsigned.SelectedItem = "2's Complement";
            }
        }

        /// <summary>
        /// Updated only by CalculateLengths, so it reflects the last successful property query.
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
        /// Hides or shows the resolution and number-format panels together, the same pair that
        /// OutputFormat toggles.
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
        /// Only stores the flag; it takes effect for carriers created or loaded after it is set.
        /// </summary>
        [Browsable(true)]
        [DefaultValue(false)]
        public bool ShowRxGenerateControls
        {
            get { return showRx; }
            set
            {
                showRx = value;
            }
        }


        #endregion


        #region VECTOR GENERATION/LOADING/SAVING ROUTINES

        /// <summary>
        /// Throws if the tree is empty, covers the control with a gray snapshot while it works,
        /// rebuilds only when needed, then scales to the backoff and reports the peak-to-average
        /// ratio. It returns clones, so callers cannot alter the cached arrays.
        /// </summary>
        public ComplexData Generate()
        {
            if (treeView_carriers.Nodes.Count < 1)
                throw new Exception("Please add at least one carrier to the vector before generating");

            // Restored to the default cursor in the finally block on success and on every
            // exception.
            Cursor = Cursors.WaitCursor;

            // Overlay that shows the grayscale snapshot; removed and disposed in the finally
            // block.
            PictureBox panel = new PictureBox();

            try
            {
                //This is a fun little hack to gray-out the UI while we generate the vector, which might take a while
                panel.Left = 0;
                panel.Top = 0;
                panel.Width = Width;
                panel.Height = Height;

                // Controls.Add puts the new box at the back of the z-order, so the screen copy
                // below still shows the real controls.
                Controls.Add(panel);
                Invalidate();
                Refresh();

                // Snapshot size equals the control's current size.
                Size size = new Size(Width, Height);
                Bitmap bmp = new Bitmap(Width, Height);
                Graphics graphics = Graphics.FromImage(bmp);

                // Copies what is on screen at the control's top-left, converted to screen
                // coordinates by PointToScreen.
                graphics.CopyFromScreen(PointToScreen(new Point(0, 0)), new Point(0, 0), size);
                // MakeGrayscale returns a separate bitmap, so the colour capture and its Graphics
                // can be disposed straight away.
                panel.Image = MakeGrayscale(bmp);
                graphics.Dispose();
                bmp.Dispose();

                // Moved in front and painted before the Python call, since that call blocks the UI
                // thread.
                panel.BringToFront();
                Refresh();

                // When no setting changed since the last build, the cached arrays are rescaled and
                // returned without calling Python.
                if (vectorNeedsRegen)
                {
                    //Generate the vector XML for the driver
                    //--------------------------------------
                    string xml = GenerateXML();


                    //Build the transmit system!
                    //--------------------------
                    PyTuple py_tuple = null;

                    try
                    {
                        py_tuple = pyMethod_BuildTxSystem.Invoke(PyInterpreter.CreatePyTuple(PyInterpreter.CreatePyString(xml)));
                    }
                    catch (PyAPIException e)
                    {
                        // Python errors are rethrown with the Python stack trace in the message
                        // and the original as inner exception.
                        throw new Exception("pyMethod_BuildTxSystem.Invoke() Exception: " + e.PyStackTrace.ToString(), e);
                    }
                    catch (Exception e)
                    {
                        // Any other failure is shown to the user and rethrown as is, leaving
                        // vectorNeedsRegen set.
                        MessageBox.Show("An external library call failed while attempting to generate the vector:\n\n"
                            + e.Message 
                            + "\n\nThis application will need to be restarted to continue.",
                            "Error",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                        throw;
                    }


                    //Move the PyObjects into .NET double array objects!
                    try
                    {
                        // Each item is cast from sequence element to PyArray and its ToArray
                        // result to double[].
                        LastGenI = (double[])((PyArray)((PySequence)py_tuple)[0]).ToArray();
                        LastGenQ = (double[])((PyArray)((PySequence)py_tuple)[1]).ToArray();
                    }
                    catch (PyAPIException e)
                    {
                        throw new Exception("py_tuple[0].ToArray() Exception: " + e.PyStackTrace.ToString(), e);
                    }
                    catch (Exception e)
                    {
                        throw new Exception("Data conversion to double[] failed: " + e.Message);
                    }


                    // Cleared only after both arrays converted, so a failed conversion forces a
                    // rebuild next time.
                    vectorNeedsRegen = false;
                }


                //Scale the vector based on the peak amplitude.
                //---------------------------------------------
                try
                {
                    double max = Enumerable.Max(new double[] { Enumerable.Max(LastGenI), Enumerable.Max(LastGenQ)});
                    double min = Enumerable.Min(new double[] { Enumerable.Min(LastGenI), Enumerable.Min(LastGenQ)});

                    double scale = 1.0;

                    // Converts the backoff in dB to a linear peak and divides by the current peak.
                    // Example: -6 dB gives 10^(-0.3) ≈ 0.501, and a peak of 2.0 gives scale ≈
                    // 0.251, so the -2.0 sample becomes about -0.501.
                    scale = Math.Pow(10, numericEdit_peakAmplitude.Value / 20.0) / Math.Max(max, Math.Abs(min));

                    for (int i = 0; i < LastGenI.Length; i++)
                        LastGenI[i] *= scale;

                    for (int i = 0; i < LastGenQ.Length; i++)
                        LastGenQ[i] *= scale;
                }
                catch (Exception)
                {
                    // Any failure in the peak search or scaling ends up here, and the original
                    // exception is not attached.
                    throw new Exception("There was an error scaling the data vector.");
                }


                try
                {
                    // Shown with two decimals, using the already scaled arrays.
                    label_par.Text = "Peak-to-Average Ratio of last generated vector: "
                        + Common.CalculatePAR(LastGenI, LastGenQ).ToString("F2") + " dB";
                }
                catch (Exception)
                {
                    throw new Exception("There was an error calculating the peak-to-average ratio");
                }

                // Clones keep the cached arrays private, because the next Generate scales them in
                // place again.
                return new ComplexData() { I = (double[])LastGenI.Clone(), Q = (double[])LastGenQ.Clone() };    
            }

            finally
            {
                // Runs on success and on every throw, so the overlay and cursor never stay behind.
                Controls.Remove(panel);
                Refresh();
                Cursor = Cursors.Default;
                if (panel.Image != null) panel.Image.Dispose();
                panel.Dispose();
            }

        }


        /// <summary>
        /// Writes the same XML that is sent to Python; LoadXML reads it back.
        /// </summary>
        public void SaveXML(XmlWriter xml)
        {
            GenerateXML(xml);
        }


        /// <summary>
        /// Reads settings saved by SaveXML. It returns without change if the root Type is not
        /// "WIFR". The loaded carriers replace the nodes already present in the tree.
        /// </summary>
        public void LoadXML(XmlReader xmltxt)
        {
            // Positions the reader on the root element so its attributes can be read before
            // stepping inside.
            xmltxt.ReadToFollowing("RALDAREN_Comms");

            if (xmltxt.GetAttribute("Type") != "WIFR") return;

            // Cleared before the settings are read, so a file with no carriers leaves an empty
            // tree.
            treeView_carriers.Nodes.Clear();
            // Shown again here and hidden as soon as any group or carrier is added below.
            label_nocarriers.Visible = true;

            // GenerateXML writes frequencies as a number followed by "*Hz", and
            // Common.ParseXMLfrequency is given them in that form.
            numericEdit_clockFreq.Value = Common.ParseXMLfrequency(xmltxt.GetAttribute("Fsamp"), USNumberFormat);
            numericEdit_dacResolution.Value = Convert.ToInt16(xmltxt.GetAttribute("Resolution"), USNumberFormat);
            numericEdit_peakAmplitude.Value = Convert.ToDouble(xmltxt.GetAttribute("Backoff"), USNumberFormat);
            comboBox_unsigned.SelectedItem = xmltxt.GetAttribute("Unsigned");

            // Steps inside the root; the code expects CarrierGroups first and Carriers after it.
            xmltxt.ReadStartElement("RALDAREN_Comms");

            //See if we have Carrier Groups
            if (xmltxt.Name == "CarrierGroups" && !xmltxt.IsEmptyElement)
            {
                xmltxt.ReadStartElement("CarrierGroups");

                // Each CarrierGroup element carries only attributes, so ReadStartElement moves
                // past it to the next sibling.
                while (xmltxt.Name == "CarrierGroup")
                {
                    // The group index comes from the name after its first character, so a name
                    // such as G2 gives 2.
                    string group_name = xmltxt.GetAttribute("Name");
                    string standard = xmltxt.GetAttribute("Standard");
                    double cf = Common.ParseXMLfrequency(xmltxt.GetAttribute("CenterFreq"), USNumberFormat);
                    double amp = Convert.ToDouble(xmltxt.GetAttribute("Amplitude"), USNumberFormat);

                    // Matched against the standard text written by the group; an unknown standard
                    // adds no group node, though the element is still consumed.
                    switch (standard)
                    {
                        case "WCDMA":
                            treeView_carriers.Nodes.Add(new CDMACarrierGroup(CDMAType.WCDMA, cf, amp, Convert.ToInt16(group_name.Substring(1))));
                            label_nocarriers.Visible = false;
                            break;
                        case "GSM":
                            treeView_carriers.Nodes.Add(new GSMCarrierGroup(cf, amp, Convert.ToInt16(group_name.Substring(1))));
                            label_nocarriers.Visible = false;
                            break;
                        case "CDMA2k":
                            treeView_carriers.Nodes.Add(new CDMACarrierGroup(CDMAType.CDMA2k, cf, amp, Convert.ToInt16(group_name.Substring(1))));
                            label_nocarriers.Visible = false;
                            break;
                        case "TDSCDMA":
                            treeView_carriers.Nodes.Add(new TDSCDMACarrierGroup(cf, amp, Convert.ToInt16(group_name.Substring(1))));
                            label_nocarriers.Visible = false;
                            break;
                        case "LTE":
                            treeView_carriers.Nodes.Add(new LTECarrierGroup(cf, amp, Convert.ToInt16(group_name.Substring(1))));
                            label_nocarriers.Visible = false;
                            break;
                        case "WiMAX":
                            treeView_carriers.Nodes.Add(new WiMAXCarrierGroup(cf, amp, Convert.ToInt16(group_name.Substring(1))));
                            label_nocarriers.Visible = false;
                            break;
                    }
                    xmltxt.ReadStartElement("CarrierGroup");
                }
                // Consumes the closing CarrierGroups tag.
                xmltxt.ReadEndElement();
            }
            else if (xmltxt.Name == "CarrierGroups")
            {
                xmltxt.ReadStartElement("CarrierGroups");
            }


            // A Carriers element is required here, even when it is empty.
            xmltxt.ReadStartElement("Carriers");

            // Groups were already appended, so standalone carriers are inserted by position.
            // Example: groups give [G0, G1], then a standalone carrier goes to 0, the G0 members
            // move insertPoint to 2, and a later standalone carrier lands between G0 and G1.
            int insertPoint = 0;
            string lastGroup = string.Empty;

            // Each carrier element is passed as its own subtree reader; the ReadEndElement that
            // follows moves the outer reader past that element.
            while (xmltxt.IsStartElement())
            {
                // The freshly loaded clock is used as the sample rate of every restored carrier.
                ProcessXMLCarrier(xmltxt.ReadSubtree(), numericEdit_clockFreq.Value, ref insertPoint, ref lastGroup, USNumberFormat);
                xmltxt.ReadEndElement();
            }

            xmltxt.ReadEndElement();

            // reindex_nodes must run first because CalculateLengths depends on PrimaryCarrier;
            // VectorHasChanged is called again here for the case where CalculateLengths returned
            // early.
            reindex_nodes();
            CalculateLengths();
            VectorHasChanged();
        }


        /// <summary>
        /// Uses the Name attribute to place each carrier. Names starting with C become top-level
        /// carriers at insertPoint, names starting with G are appended to the group named by the
        /// part before '-', and other names add nothing.
        /// </summary>
        private void ProcessXMLCarrier(XmlReader xmltxt, double fsamp, ref int insertPoint, ref string lastGroup, System.IFormatProvider numberFormat)
        {
            // Moves the new subtree reader onto its root element, whose name is the carrier type.
            xmltxt.Read();

            string group_name = xmltxt.GetAttribute("Name");

            // The prefix test ignores case, so "c" and "C" behave the same.
            if (group_name.StartsWith("C", StringComparison.OrdinalIgnoreCase))
            {
                // The element name picks the carrier class; each CreateFromXML receives the inner
                // subtree, the clock, showRx and the number format.
                switch (xmltxt.Name)
                {
                    case "GSM":
                        treeView_carriers.Nodes.Insert(insertPoint, GSMCarrier.CreateFromXML(xmltxt.ReadSubtree(), fsamp, showRx, numberFormat));
                        label_nocarriers.Visible = false;
                        xmltxt.ReadEndElement();
                        break;
                    case "CDMA":
                        treeView_carriers.Nodes.Insert(insertPoint, CDMACarrier.CreateFromXML(xmltxt.ReadSubtree(), fsamp, showRx, numberFormat));
                        label_nocarriers.Visible = false;
                        xmltxt.ReadEndElement();
                        break;
                    case "TDSCDMA":
                        treeView_carriers.Nodes.Insert(insertPoint, TDSCDMACarrier.CreateFromXML(xmltxt.ReadSubtree(), fsamp, showRx, numberFormat));
                        label_nocarriers.Visible = false;
                        xmltxt.ReadEndElement();
                        break;
                    case "LTE":
                        treeView_carriers.Nodes.Insert(insertPoint, LTECarrier.CreateFromXML(xmltxt.ReadSubtree(), fsamp, showRx, numberFormat));
                        label_nocarriers.Visible = false;
                        xmltxt.ReadEndElement();
                        break;
                    case "WIMAX":
                        treeView_carriers.Nodes.Insert(insertPoint, WiMaxCarrier.CreateFromXML(xmltxt.ReadSubtree(), fsamp, showRx, numberFormat));
                        label_nocarriers.Visible = false;
                        xmltxt.ReadEndElement();
                        break;
                }

                // Reset so the next group member, even of a group seen before, advances
                // insertPoint past its group again.
                lastGroup = string.Empty;
                insertPoint = insertPoint + 1;
            }

            else if (group_name.StartsWith("G", StringComparison.OrdinalIgnoreCase))
            {
                // s[0] is the group part of a name such as G0-something and must equal that
                // group's GroupName.
                string[] s = group_name.Split(new char[] { '-' });

                // The first member of each new group advances insertPoint by one, so later
                // standalone carriers go after that group node.
                if (s[0] != lastGroup)
                {
                    insertPoint = insertPoint + 1;
                    lastGroup = s[0];
                }

                switch (xmltxt.Name)
                {
                    case "GSM":
                        // Appends to a top-level group only when both its class and its GroupName
                        // match; without such a group the carrier is not added.
                        foreach (TreeNode n in treeView_carriers.Nodes)
                            if (n is GSMCarrierGroup && ((GSMCarrierGroup)n).GroupName == s[0])
                                ((GSMCarrierGroup)n).Nodes.Add(GSMCarrier.CreateFromXML(xmltxt.ReadSubtree(), fsamp, showRx, numberFormat));
                        xmltxt.ReadEndElement();
                        break;
                    case "CDMA":
                        foreach (TreeNode n in treeView_carriers.Nodes)
                            if (n is CDMACarrierGroup && ((CDMACarrierGroup)n).GroupName == s[0])
                                ((CDMACarrierGroup)n).Nodes.Add(CDMACarrier.CreateFromXML(xmltxt.ReadSubtree(), fsamp, showRx, numberFormat));
                        xmltxt.ReadEndElement();
                        break;
                    case "TDSCDMA":
                        foreach (TreeNode n in treeView_carriers.Nodes)
                            if (n is TDSCDMACarrierGroup && ((TDSCDMACarrierGroup)n).GroupName == s[0])
                                ((TDSCDMACarrierGroup)n).Nodes.Add(TDSCDMACarrier.CreateFromXML(xmltxt.ReadSubtree(), fsamp, showRx, numberFormat));
                        xmltxt.ReadEndElement();
                        break;
                    case "LTE":
                        foreach (TreeNode n in treeView_carriers.Nodes)
                            if (n is LTECarrierGroup && ((LTECarrierGroup)n).GroupName == s[0])
                                ((LTECarrierGroup)n).Nodes.Add(LTECarrier.CreateFromXML(xmltxt.ReadSubtree(), fsamp, showRx, numberFormat));
                        xmltxt.ReadEndElement();
                        break;
                    case "WIMAX":
                        foreach (TreeNode n in treeView_carriers.Nodes)
                            if (n is WiMAXCarrierGroup && ((WiMAXCarrierGroup)n).GroupName == s[0])
                                ((WiMAXCarrierGroup)n).Nodes.Add(WiMaxCarrier.CreateFromXML(xmltxt.ReadSubtree(), fsamp, showRx, numberFormat));
                        xmltxt.ReadEndElement();
                        break;
                }
            }

        }
        #endregion


        #region THE REST OF THE CLASS

        /// <summary>
        /// Marks the cached vector as stale and notifies listeners; it does not touch the tree or
        /// recompute lengths.
        /// </summary>
        private void VectorHasChanged()
        {
            vectorNeedsRegen = true;

            if (VectorChanged != null)
                VectorChanged();
        }


        /// <summary>
        /// Returns a new bitmap that the caller must dispose. The first three rows weight red,
        /// green and blue by 0.3, 0.59 and 0.11 into all three channels, and the 0.4 alpha entry
        /// draws the result 40% opaque on a transparent canvas, so the image shows faded.
        /// </summary>
        private static Bitmap MakeGrayscale(Bitmap original)
        {
            //create a blank bitmap the same size as original
            Bitmap newBitmap = new Bitmap(original.Width, original.Height);

            //get a graphics object from the new image
            Graphics g = Graphics.FromImage(newBitmap);

            //create the grayscale ColorMatrix
            ColorMatrix colorMatrix = new ColorMatrix(
               new float[][] 
              {
                 new float[] {.3f, .3f, .3f, 0, 0},
                 new float[] {.59f, .59f, .59f, 0, 0},
                 new float[] {.11f, .11f, .11f, 0, 0},
                 new float[] {0, 0, 0, .4f, 0},
                 new float[] {0, 0, 0, 0, 1}
              });

            //create some image attributes
            ImageAttributes attributes = new ImageAttributes();

            //set the color matrix attribute
            attributes.SetColorMatrix(colorMatrix);

            //draw the original image on the new image
            //using the grayscale color matrix
            g.DrawImage(original,
                new Rectangle(0, 0, original.Width, original.Height),
                0, 0, original.Width, original.Height,
                GraphicsUnit.Pixel, attributes);

            //dispose the Graphics object
            g.Dispose();

            // The original bitmap is left untouched for the caller to dispose.
            return newBitmap;
        }


        /// <summary>
        /// With a count of 1, adds one carrier at the end of the tree. With a larger count, adds a
        /// group node for the standard and fills it with that many carriers spaced evenly around
        /// the center frequency. Then it reindexes and recalculates.
        /// </summary>
        private void button_addcarriers_Click(object sender, EventArgs e)
        {
            // Listeners are notified before the tree changes.
            if (MouseClicked != null) MouseClicked(Control.ModifierKeys);

            // A count of exactly one makes a standalone carrier; any other value makes a group.
            if (numericEdit_addcarrier_numberofcarriers.Value == 1)
            {
                // The texts must match the items added in VectorGeneratorUI_Load; an unmatched
                // text adds nothing.
                switch (comboBox_addcarrier_standard.SelectedItem.ToString())
                {
                    case "WCDMA":
                        // The index argument is the top-level count before the add, so the new
                        // node's position.
                        treeView_carriers.Nodes.Add(new CDMACarrier(CDMAType.WCDMA, numericEdit_clockFreq.Value, numericEdit_addcarrier_centerfreq.Value, numericEdit_addcarrier_amplitude.Value, treeView_carriers.Nodes.Count, showRx));
                        label_nocarriers.Visible = false;
                        break;

                    case "GSM (GMSK)":
                        treeView_carriers.Nodes.Add(new GSMCarrier(numericEdit_clockFreq.Value, numericEdit_addcarrier_centerfreq.Value, numericEdit_addcarrier_amplitude.Value, treeView_carriers.Nodes.Count, showRx, "GMSK"));
                        label_nocarriers.Visible = false;
                        break;

                    case "GSM (EDGE/8PSK)":
                        treeView_carriers.Nodes.Add(new GSMCarrier(numericEdit_clockFreq.Value, numericEdit_addcarrier_centerfreq.Value, numericEdit_addcarrier_amplitude.Value, treeView_carriers.Nodes.Count, showRx, "8PSK"));
                        label_nocarriers.Visible = false;
                        break;

                    case "CDMA2k":
                        treeView_carriers.Nodes.Add(new CDMACarrier(CDMAType.CDMA2k, numericEdit_clockFreq.Value, numericEdit_addcarrier_centerfreq.Value, numericEdit_addcarrier_amplitude.Value, treeView_carriers.Nodes.Count, showRx));
                        label_nocarriers.Visible = false;
                        break;

                    case "TDSCDMA":
                        treeView_carriers.Nodes.Add(new TDSCDMACarrier(numericEdit_clockFreq.Value, numericEdit_addcarrier_centerfreq.Value, numericEdit_addcarrier_amplitude.Value, treeView_carriers.Nodes.Count, showRx));
                        label_nocarriers.Visible = false;
                        break;

                    case "LTE - Uplink":
                        treeView_carriers.Nodes.Add(new LTECarrier(numericEdit_clockFreq.Value, numericEdit_addcarrier_centerfreq.Value, numericEdit_addcarrier_amplitude.Value, treeView_carriers.Nodes.Count, showRx, Direction.Uplink));
                        label_nocarriers.Visible = false;
                        break;

                    case "LTE - Downlink":
                        treeView_carriers.Nodes.Add(new LTECarrier(numericEdit_clockFreq.Value, numericEdit_addcarrier_centerfreq.Value, numericEdit_addcarrier_amplitude.Value, treeView_carriers.Nodes.Count, showRx, Direction.Downlink));
                        label_nocarriers.Visible = false;
                        break;

                    case "WiMAX - Fixed":
                        treeView_carriers.Nodes.Add(new WiMaxCarrier(numericEdit_clockFreq.Value, numericEdit_addcarrier_centerfreq.Value, numericEdit_addcarrier_amplitude.Value, treeView_carriers.Nodes.Count, showRx, Mobility.Fixed));
                        label_nocarriers.Visible = false;
                        break;

                    case "WiMAX - Mobile":
                        treeView_carriers.Nodes.Add(new WiMaxCarrier(numericEdit_clockFreq.Value, numericEdit_addcarrier_centerfreq.Value, numericEdit_addcarrier_amplitude.Value, treeView_carriers.Nodes.Count, showRx, Mobility.Mobile));
                        label_nocarriers.Visible = false;
                        break;


                }
            }
            else
            {
                // Group branch: the group node is added first and its index returned, then child
                // carriers are created inside it.
                switch (comboBox_addcarrier_standard.SelectedItem.ToString())
                {

                    case "WCDMA":
                        // The group constructor gets only center and amplitude; the clock goes to
                        // each child carrier.
                        int i = treeView_carriers.Nodes.Add(new CDMACarrierGroup(CDMAType.WCDMA, numericEdit_addcarrier_centerfreq.Value, numericEdit_addcarrier_amplitude.Value, treeView_carriers.Nodes.Count));
                        label_nocarriers.Visible = false;

                        CarrierGroupBase cg = (CarrierGroupBase)treeView_carriers.Nodes[i];

                        for (int cc = 0; cc < numericEdit_addcarrier_numberofcarriers.Value; cc++)
                        {
                            // Offset is the lowest child's frequency. Example: 3 carriers, 5 MHz
                            // spacing, 2140 MHz center gives 2140 - (1.5 - 0.5) * 5 = 2135 MHz, so
                            // children sit at 2135, 2140 and 2145 MHz. With 4 carriers at 1 MHz
                            // around 0 they sit at -1.5, -0.5, 0.5 and 1.5 MHz.
                            double offset = numericEdit_addcarrier_centerfreq.Value - (numericEdit_addcarrier_numberofcarriers.Value / 2.0 - 0.5) * numericEdit_addcarrier_carrierspacing.Value;
                            // Every child gets the same index argument, the top-level count after
                            // the group was added.
                            cg.Nodes.Add(new CDMACarrier(CDMAType.WCDMA, numericEdit_clockFreq.Value, offset + cc * numericEdit_addcarrier_carrierspacing.Value, numericEdit_addcarrier_amplitude.Value, treeView_carriers.Nodes.Count, showRx));
                        }

                        break;
                    case "GSM (GMSK)":
                        // Both GSM entries build the same group class; only the modulation string
                        // passed to each child differs.
                        i = treeView_carriers.Nodes.Add(new GSMCarrierGroup(numericEdit_addcarrier_centerfreq.Value, numericEdit_addcarrier_amplitude.Value, treeView_carriers.Nodes.Count));
                        label_nocarriers.Visible = false;
                        cg = (CarrierGroupBase)treeView_carriers.Nodes[i];

                        for (int cc = 0; cc < numericEdit_addcarrier_numberofcarriers.Value; cc++)
                        {
                            double offset = numericEdit_addcarrier_centerfreq.Value - (numericEdit_addcarrier_numberofcarriers.Value / 2.0 - 0.5) * numericEdit_addcarrier_carrierspacing.Value;
                            cg.Nodes.Add(new GSMCarrier(numericEdit_clockFreq.Value, offset + cc * numericEdit_addcarrier_carrierspacing.Value, numericEdit_addcarrier_amplitude.Value, treeView_carriers.Nodes.Count, showRx, "GMSK"));
                        }
                        break;
                    case "GSM (EDGE/8PSK)":
                        i = treeView_carriers.Nodes.Add(new GSMCarrierGroup(numericEdit_addcarrier_centerfreq.Value, numericEdit_addcarrier_amplitude.Value, treeView_carriers.Nodes.Count));
                        label_nocarriers.Visible = false;
                        cg = (CarrierGroupBase)treeView_carriers.Nodes[i];

                        for (int cc = 0; cc < numericEdit_addcarrier_numberofcarriers.Value; cc++)
                        {
                            double offset = numericEdit_addcarrier_centerfreq.Value - (numericEdit_addcarrier_numberofcarriers.Value / 2.0 - 0.5) * numericEdit_addcarrier_carrierspacing.Value;
                            cg.Nodes.Add(new GSMCarrier(numericEdit_clockFreq.Value, offset + cc * numericEdit_addcarrier_carrierspacing.Value, numericEdit_addcarrier_amplitude.Value, treeView_carriers.Nodes.Count, showRx, "8PSK"));
                        }
                        break;
                    case "TDSCDMA":
                        i = treeView_carriers.Nodes.Add(new TDSCDMACarrierGroup(numericEdit_addcarrier_centerfreq.Value, numericEdit_addcarrier_amplitude.Value, treeView_carriers.Nodes.Count));
                        label_nocarriers.Visible = false;
                        cg = (CarrierGroupBase)treeView_carriers.Nodes[i];

                        for (int cc = 0; cc < numericEdit_addcarrier_numberofcarriers.Value; cc++)
                        {
                            double offset = numericEdit_addcarrier_centerfreq.Value - (numericEdit_addcarrier_numberofcarriers.Value / 2.0 - 0.5) * numericEdit_addcarrier_carrierspacing.Value;
                            cg.Nodes.Add(new TDSCDMACarrier(numericEdit_clockFreq.Value, offset + cc * numericEdit_addcarrier_carrierspacing.Value, numericEdit_addcarrier_amplitude.Value, treeView_carriers.Nodes.Count, showRx));
                        }
                        break;

                    case "LTE - Uplink":
                        // Both LTE entries share LTECarrierGroup; the Direction value passed to
                        // each child differs.
                        i = treeView_carriers.Nodes.Add(new LTECarrierGroup(numericEdit_addcarrier_centerfreq.Value, numericEdit_addcarrier_amplitude.Value, treeView_carriers.Nodes.Count));
                        label_nocarriers.Visible = false;
                        cg = (CarrierGroupBase)treeView_carriers.Nodes[i];

                        for (int cc = 0; cc < numericEdit_addcarrier_numberofcarriers.Value; cc++)
                        {
                            double offset = numericEdit_addcarrier_centerfreq.Value - (numericEdit_addcarrier_numberofcarriers.Value / 2.0 - 0.5) * numericEdit_addcarrier_carrierspacing.Value;
                            cg.Nodes.Add(new LTECarrier(numericEdit_clockFreq.Value, offset + cc * numericEdit_addcarrier_carrierspacing.Value, numericEdit_addcarrier_amplitude.Value, treeView_carriers.Nodes.Count, showRx, Direction.Uplink));
                        }
                        break;

                    case "LTE - Downlink":
                        i = treeView_carriers.Nodes.Add(new LTECarrierGroup(numericEdit_addcarrier_centerfreq.Value, numericEdit_addcarrier_amplitude.Value, treeView_carriers.Nodes.Count));
                        label_nocarriers.Visible = false;
                        cg = (CarrierGroupBase)treeView_carriers.Nodes[i];

                        for (int cc = 0; cc < numericEdit_addcarrier_numberofcarriers.Value; cc++)
                        {
                            double offset = numericEdit_addcarrier_centerfreq.Value - (numericEdit_addcarrier_numberofcarriers.Value / 2.0 - 0.5) * numericEdit_addcarrier_carrierspacing.Value;
                            cg.Nodes.Add(new LTECarrier(numericEdit_clockFreq.Value, offset + cc * numericEdit_addcarrier_carrierspacing.Value, numericEdit_addcarrier_amplitude.Value, treeView_carriers.Nodes.Count, showRx, Direction.Downlink));
                        }
                        break;
                    case "WiMAX - Fixed":
                        // Both WiMAX entries share WiMAXCarrierGroup; children get Mobility.Fixed
                        // or Mobility.Mobile.
                        i = treeView_carriers.Nodes.Add(new WiMAXCarrierGroup(numericEdit_addcarrier_centerfreq.Value, numericEdit_addcarrier_amplitude.Value, treeView_carriers.Nodes.Count));
                        label_nocarriers.Visible = false;
                        cg = (CarrierGroupBase)treeView_carriers.Nodes[i];

                        for (int cc = 0; cc < numericEdit_addcarrier_numberofcarriers.Value; cc++)
                        {
                            double offset = numericEdit_addcarrier_centerfreq.Value - (numericEdit_addcarrier_numberofcarriers.Value / 2.0 - 0.5) * numericEdit_addcarrier_carrierspacing.Value;
                            cg.Nodes.Add(new WiMaxCarrier(numericEdit_clockFreq.Value, offset + cc * numericEdit_addcarrier_carrierspacing.Value, numericEdit_addcarrier_amplitude.Value, treeView_carriers.Nodes.Count, showRx, Mobility.Fixed));
                        }
                        break;

                    case "WiMAX - Mobile":
                        i = treeView_carriers.Nodes.Add(new WiMAXCarrierGroup(numericEdit_addcarrier_centerfreq.Value, numericEdit_addcarrier_amplitude.Value, treeView_carriers.Nodes.Count));
                        label_nocarriers.Visible = false;
                        cg = (CarrierGroupBase)treeView_carriers.Nodes[i];

                        for (int cc = 0; cc < numericEdit_addcarrier_numberofcarriers.Value; cc++)
                        {
                            double offset = numericEdit_addcarrier_centerfreq.Value - (numericEdit_addcarrier_numberofcarriers.Value / 2.0 - 0.5) * numericEdit_addcarrier_carrierspacing.Value;
                            cg.Nodes.Add(new WiMaxCarrier(numericEdit_clockFreq.Value, offset + cc * numericEdit_addcarrier_carrierspacing.Value, numericEdit_addcarrier_amplitude.Value, treeView_carriers.Nodes.Count, showRx, Mobility.Mobile));
                        }
                        break;

                    case "CDMA2k":
                        i = treeView_carriers.Nodes.Add(new CDMACarrierGroup(CDMAType.CDMA2k, numericEdit_addcarrier_centerfreq.Value, numericEdit_addcarrier_amplitude.Value, treeView_carriers.Nodes.Count));
                        label_nocarriers.Visible = false;

                        cg = (CarrierGroupBase)treeView_carriers.Nodes[i];

                        for (int cc = 0; cc < numericEdit_addcarrier_numberofcarriers.Value; cc++)
                        {
                            double offset = numericEdit_addcarrier_centerfreq.Value - (numericEdit_addcarrier_numberofcarriers.Value / 2.0 - 0.5) * numericEdit_addcarrier_carrierspacing.Value;
                            cg.Nodes.Add(new CDMACarrier(CDMAType.CDMA2k, numericEdit_clockFreq.Value, offset + cc * numericEdit_addcarrier_carrierspacing.Value, numericEdit_addcarrier_amplitude.Value, treeView_carriers.Nodes.Count, showRx));
                        }
                        break;

                }
            }

            // Priorities must be set before CalculateLengths, which reads PrimaryCarrier;
            // CalculateLengths then raises VectorHasChanged when it completes.
            reindex_nodes();
            CalculateLengths();
        }


        
        /// <summary>
        /// Paints each row in fixed columns measured from the node's left edge. The double-click
        /// handler hit-tests fixed X ranges, so moving a column here means changing those ranges
        /// too.
        /// </summary>
        private void treeView_carriers_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            // Nodes with empty bounds, such as children of a collapsed group, are not painted.
            if (e.Node.Bounds.IsEmpty) return;

            Brush textBrush = Brushes.Black;

            // The highlight spans the whole client width so the selected row looks fully selected.
            if (e.Node.IsSelected)
            {
                textBrush = Brushes.White;
                using (SolidBrush highlightBrush = new SolidBrush(Color.FromName("Highlight")))
                    e.Graphics.FillRectangle(highlightBrush, 0, e.Node.Bounds.Y, treeView_carriers.ClientRectangle.Width, e.Node.Bounds.Height);
            }


            // Group rows show the bold standard name and "Group", the child count 20 pixels
            // further on, then center and amplitude at fixed offsets of 170 and 310.
            if (e.Node is CarrierGroupBase)
            {
                CarrierGroupBase g = (CarrierGroupBase)e.Node;

                int x = e.Bounds.Left;

                using (Font boldFont = new Font(treeView_carriers.Font, FontStyle.Bold))
                    x = DrawStringAndShift(e.Graphics, g.StandardName + " Group", boldFont, textBrush, x, e.Bounds.Top);
                x = DrawStringAndShift(e.Graphics, g.Nodes.Count.ToString() + " Carriers", treeView_carriers.Font, textBrush, x + 20, e.Bounds.Top);

                x = DrawStringAndShift(e.Graphics, "Center: " + String.Format(NationalInstruments.EngineeringFormatInfo.Default, "{0:S6'Hz'}", g.CenterFrequency), treeView_carriers.Font, textBrush, e.Bounds.Left + 170, e.Bounds.Top);
                x = DrawStringAndShift(e.Graphics, "Amplitude: " + g.PowerLevel.ToString("F2") + " dB", treeView_carriers.Font, textBrush, e.Bounds.Left + 310, e.Bounds.Top);

                // A group's priority equals its first child's, so 0 means it holds the primary
                // carrier. The label is shown on the group row only while collapsed, and on the
                // child row once expanded.
                if (g.Priority == 0 && g.IsExpanded == false)
                    e.Graphics.DrawString("Primary Carrier", treeView_carriers.Font, Brushes.Green, treeView_carriers.ClientRectangle.Width - 90, e.Bounds.Top);
            }
            else
            {
                // Any node that is not a group is treated as a single carrier.
                SingleCarrierBase sc = (SingleCarrierBase)e.Node;

                int x = e.Bounds.Left;

                using (Font boldFont = new Font(treeView_carriers.Font, FontStyle.Bold))
                    x = DrawStringAndShift(e.Graphics, sc.StandardName, boldFont, textBrush, x, e.Bounds.Top);
                x = DrawStringAndShift(e.Graphics, "Center: " + String.Format(NationalInstruments.EngineeringFormatInfo.Default, "{0:S6'Hz'}", sc.CenterFrequency), treeView_carriers.Font, textBrush, e.Bounds.Left + 80, e.Bounds.Top);
                // Drawn right after the requested center, showing the frequency the carrier
                // actually uses.
                x = DrawStringAndShift(e.Graphics, "Actual: " + String.Format(NationalInstruments.EngineeringFormatInfo.Default, "{0:S6'Hz'}", sc.ActualCenterFrequency), treeView_carriers.Font, Brushes.DarkGray, x, e.Bounds.Top);
                x = DrawStringAndShift(e.Graphics, "Amplitude: " + sc.PowerLevel.ToString("F2") + " dB", treeView_carriers.Font, textBrush, e.Bounds.Left + 350, e.Bounds.Top);
                // The flag column restarts at a fixed offset of 470, whatever the widths of the
                // text before it.
                x = e.Bounds.Left + 470;

                // Shown when windowing is forced on, or when it is automatic and the carrier
                // recommends it.
                if (sc.Windowed == SingleCarrierBase.eWindowedMode.Yes || (sc.Windowed == SingleCarrierBase.eWindowedMode.Automatic && sc.WindowingRecommended) == true)
                    x = DrawStringAndShift(e.Graphics, "Windowed", treeView_carriers.Font, Brushes.DarkGray, x, e.Bounds.Top) + 10;

                if (sc.Resampled == true)
                    x = DrawStringAndShift(e.Graphics, "Resampled", treeView_carriers.Font, Brushes.DarkGray, x, e.Bounds.Top) + 10;

                // A length of 0, before any calculation, hides the point count.
                if (sc.Length > 0)
                    x = DrawStringAndShift(e.Graphics, sc.Length.ToString() + " points", treeView_carriers.Font, Brushes.DarkGray, x, e.Bounds.Top) + 10;                

                // Only the first carrier in priority order gets the green label.
                if (sc.Priority == 0)
                    e.Graphics.DrawString("Primary Carrier", treeView_carriers.Font, Brushes.Green, treeView_carriers.ClientRectangle.Width - 90, e.Bounds.Top);
            }
        }


        /// <summary>
        /// Draws the text and returns the X just past it, rounded up to a whole pixel. Example:
        /// left 100 and a measured width of 42.3 return 143.
        /// </summary>
        private int DrawStringAndShift(Graphics graphics, string text, Font textFont, Brush textBrush, int left, int top)
        {
            graphics.DrawString(text, textFont, textBrush, left, top);
            return left + (int)Math.Ceiling(graphics.MeasureString(text, textFont).Width);
        }

        /// <summary>
        /// Keeps the empty-tree message inset 6 pixels on each side of the tree whenever it
        /// resizes.
        /// </summary>
        private void treeView_carriers_SizeChanged(object sender, EventArgs e)
        {
            label_nocarriers.Left = treeView_carriers.Left + 6;
            label_nocarriers.Width = treeView_carriers.Width - 12;
            treeView_carriers.Invalidate();
        }

        private void button_moveUp_Click(object sender, EventArgs e)
        {
            if (MouseClicked != null) MouseClicked(Control.ModifierKeys);

            TreeNode n = treeView_carriers.SelectedNode;
            // Only top-level nodes move, and only within the top level. A carrier inside a group
            // is left where it is.
            if (n != null && n.Parent == null && n.Index > 0)
            {
                // Remove clears the selection, so the node is reselected after being inserted one
                // place higher. Example: index 2 is removed and put back at 1.
                int insertpoint = n.Index;
                treeView_carriers.Nodes.Remove(n);
                treeView_carriers.Nodes.Insert(insertpoint - 1, n);
                treeView_carriers.SelectedNode = n;
                reindex_nodes();
                CalculateLengths();
            }
        }

        /// <summary>
        /// Numbers carriers in display order. A standalone carrier takes one number; a group takes
        /// its first child's number and its children take consecutive numbers. Example: [C, G with
        /// two children, C] gives 0, then 1 for G and 1 and 2 for its children, then 3. Whichever
        /// carrier gets 0 becomes PrimaryCarrier; with an empty tree no carrier gets 0 and
        /// PrimaryCarrier keeps its previous value.
        /// </summary>
        private void reindex_nodes()
        {
            int index = 0;

            for (int cn = 0; cn < treeView_carriers.Nodes.Count; cn++)
            {
                if (treeView_carriers.Nodes[cn] is SingleCarrierBase)
                {
                    if (index == 0) PrimaryCarrier = (SingleCarrierBase)treeView_carriers.Nodes[cn];
                    ((SingleCarrierBase)treeView_carriers.Nodes[cn]).Priority = index++;
                }
                else if (treeView_carriers.Nodes[cn] is CarrierGroupBase)
                {
                    ((CarrierGroupBase)treeView_carriers.Nodes[cn]).Priority = index;
                    for (int cnn = 0; cnn < ((CarrierGroupBase)treeView_carriers.Nodes[cn]).Nodes.Count; cnn++)
                    {
                        if (index == 0) PrimaryCarrier = (SingleCarrierBase)((CarrierGroupBase)treeView_carriers.Nodes[cn]).Nodes[cnn];
                        ((SingleCarrierBase)((CarrierGroupBase)treeView_carriers.Nodes[cn]).Nodes[cnn]).Priority = index++;
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of moving up. Only top-level nodes move, so the last node and carriers inside
        /// groups stay where they are.
        /// </summary>
        private void button_moveDown_Click(object sender, EventArgs e)
        {
            if (MouseClicked != null) MouseClicked(Control.ModifierKeys);

            TreeNode n = treeView_carriers.SelectedNode;
            // Reselecting the node keeps it highlighted so repeated clicks keep moving the same
            // node.
            if (n != null && n.Parent == null && n.Index < treeView_carriers.Nodes.Count - 1)
            {
                int insertpoint = n.Index;
                treeView_carriers.Nodes.Remove(n);
                treeView_carriers.Nodes.Insert(insertpoint + 1, n);
                treeView_carriers.SelectedNode = n;
                reindex_nodes();
                CalculateLengths();
            }
        }

        /// <summary>
        /// Closes any open inline editor, then selects the node under the pointer so that a
        /// right-click acts on that row. Clicking empty space clears the selection, and the context
        /// menu then cancels itself in its Opening handler.
        /// </summary>
        private void treeView_carriers_MouseDown(object sender, MouseEventArgs e)
        {
            if ((numericEdit_doubleClickEdit != null) && numericEdit_doubleClickEdit.Visible)
            {
                treeView_carriers.Controls.Remove(numericEdit_doubleClickEdit);
                numericEdit_doubleClickEdit.Dispose();
                numericEdit_doubleClickEdit = null;
            }

            TreeNode n = treeView_carriers.GetNodeAt(e.X, e.Y);
            treeView_carriers.SelectedNode = n;

            if (e.Button == MouseButtons.Right)
            {
                contextMenuStrip_carriers.Show(treeView_carriers, e.X, e.Y);
            }
        }

        /// <summary>
        /// Delete removes the selected node wherever it sits, because TreeNodeCollection.Remove
        /// detaches a node from its own parent. VectorHasChanged is called explicitly because
        /// CalculateLengths returns early once the tree is empty.
        /// </summary>
        private void treeView_carriers_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete && treeView_carriers.SelectedNode != null)
            {
                treeView_carriers.Nodes.Remove(treeView_carriers.SelectedNode);
                reindex_nodes();
                CalculateLengths();
                VectorHasChanged();

                if (treeView_carriers.Nodes.Count == 0)
                    label_nocarriers.Visible = true;
            }
        }

        /// <summary>
        /// Same steps as the Delete key, started from the context menu.
        /// </summary>
        private void deletToolStripMenuItem_carrierDelete_Click(object sender, EventArgs e)
        {
            if (treeView_carriers.SelectedNode != null)
            {
                treeView_carriers.Nodes.Remove(treeView_carriers.SelectedNode);
                reindex_nodes();
                CalculateLengths();
                VectorHasChanged();

                if (treeView_carriers.Nodes.Count == 0)
                    label_nocarriers.Visible = true;
            }
        }

        /// <summary>
        /// Recomputes lengths after the advanced properties are shown, since they may change
        /// interpolation or length, then repaints.
        /// </summary>
        private void ShowCarrierProperties(SingleCarrierBase carrier)
        {
            carrier.ShowAdvancedProperties(this);
            CalculateLengths();
            treeView_carriers.Refresh();
        }

        /// <summary>
        /// Only single carriers have a properties view; the Opening handler disables this item for
        /// groups.
        /// </summary>
        private void toolStripMenuItem_carrierProperties_Click(object sender, EventArgs e)
        {
            if (treeView_carriers.SelectedNode != null && (treeView_carriers.SelectedNode is SingleCarrierBase))
                ShowCarrierProperties((SingleCarrierBase)treeView_carriers.SelectedNode);
        }


        /// <summary>
        /// Picks the action from the X of the last click. On a carrier, 90 to 350 edits center
        /// frequency, 360 to 480 edits amplitude, and anywhere else opens properties. On a group,
        /// 190 to 310 edits center and 330 to 400 edits amplitude; elsewhere nothing happens.
        /// Example: x = 200 on a carrier row opens the frequency editor.
        /// </summary>
        private void treeView_carriers_DoubleClick(object sender, EventArgs e)
        {
            if (treeView_carriers.SelectedNode == null)
                return;

            if (treeView_carriers.SelectedNode is SingleCarrierBase)
            {
                if (last_mouse_click.X > 90 && last_mouse_click.X < 350)
                {
                    // The editor is hosted inside the tree; its RefreshNeeded and EnterKeyDown
                    // events drive repainting and removal.
                    numericEdit_doubleClickEdit = new CarrierNumericEdit((SingleCarrierBase)treeView_carriers.SelectedNode, PropertyType.CenterFrequency);
                    ((CarrierNumericEdit)numericEdit_doubleClickEdit).EnterKeyDown += new CarrierNumericEdit.dEnterKeyDown(numericEdit_doubleClickEdit_EnterKeyDown);
                    ((CarrierNumericEdit)numericEdit_doubleClickEdit).RefreshNeeded += new dRefreshNeeded(VectorGeneratorUI_RefreshNeeded);
                    treeView_carriers.Controls.Add(numericEdit_doubleClickEdit);
                }
                else if (last_mouse_click.X > 360 && last_mouse_click.X < 480)
                {
                    numericEdit_doubleClickEdit = new CarrierNumericEdit((SingleCarrierBase)treeView_carriers.SelectedNode, PropertyType.PowerLevel);
                    ((CarrierNumericEdit)numericEdit_doubleClickEdit).EnterKeyDown += new CarrierNumericEdit.dEnterKeyDown(numericEdit_doubleClickEdit_EnterKeyDown);
                    ((CarrierNumericEdit)numericEdit_doubleClickEdit).RefreshNeeded += new dRefreshNeeded(VectorGeneratorUI_RefreshNeeded);
                    treeView_carriers.Controls.Add(numericEdit_doubleClickEdit);
                }
                else
                {
                    ShowCarrierProperties((SingleCarrierBase)treeView_carriers.SelectedNode);
                }
            }
            else if (treeView_carriers.SelectedNode is CarrierGroupBase)
            {
                // Group rows have no properties view, so a double-click outside both ranges does
                // nothing.
                if (last_mouse_click.X > 190 && last_mouse_click.X < 310)
                {
                    numericEdit_doubleClickEdit = new CarrierGroupNumericEdit((CarrierGroupBase)treeView_carriers.SelectedNode, PropertyType.CenterFrequency);
                    ((CarrierGroupNumericEdit)numericEdit_doubleClickEdit).EnterKeyDown += new CarrierGroupNumericEdit.dEnterKeyDown(numericEdit_doubleClickEdit_EnterKeyDown);
                    ((CarrierGroupNumericEdit)numericEdit_doubleClickEdit).RefreshNeeded += new dRefreshNeeded(VectorGeneratorUI_RefreshNeeded);
                    treeView_carriers.Controls.Add(numericEdit_doubleClickEdit);
                }
                else if (last_mouse_click.X > 330 && last_mouse_click.X < 400)
                {
                    numericEdit_doubleClickEdit = new CarrierGroupNumericEdit((CarrierGroupBase)treeView_carriers.SelectedNode, PropertyType.PowerLevel);
                    ((CarrierGroupNumericEdit)numericEdit_doubleClickEdit).EnterKeyDown += new CarrierGroupNumericEdit.dEnterKeyDown(numericEdit_doubleClickEdit_EnterKeyDown);
                    ((CarrierGroupNumericEdit)numericEdit_doubleClickEdit).RefreshNeeded += new dRefreshNeeded(VectorGeneratorUI_RefreshNeeded);
                    treeView_carriers.Controls.Add(numericEdit_doubleClickEdit);
                }
            }
        }

        /// <summary>
        /// Repaints and marks the vector stale; lengths are not recalculated here.
        /// </summary>
        private void VectorGeneratorUI_RefreshNeeded()
        {
            treeView_carriers.Refresh();
            VectorHasChanged();
        }


        /// <summary>
        /// Runs inside the editor's own key event, so Dispose is deferred with BeginInvoke and the
        /// field is cleared at once.
        /// </summary>
        private void numericEdit_doubleClickEdit_EnterKeyDown()
        {
            treeView_carriers.Controls.Remove(numericEdit_doubleClickEdit);
            BeginInvoke(new MethodInvoker(numericEdit_doubleClickEdit.Dispose));
            numericEdit_doubleClickEdit = null;
        }

        /// <summary>
        /// Cancels the menu when nothing is selected; Properties is enabled only for single
        /// carriers.
        /// </summary>
        private void contextMenuStrip_carriers_Opening(object sender, CancelEventArgs e)
        {
            if (treeView_carriers.SelectedNode == null)
            {
                e.Cancel = true;
            }
            else if (treeView_carriers.SelectedNode is SingleCarrierBase)
                toolStripMenuItem_carrierProperties.Enabled = true;
            else
                toolStripMenuItem_carrierProperties.Enabled = false;
        }


        /// <summary>
        /// Fills the standard list, whose texts must match the switch cases in the add-carrier and
        /// spacing handlers. It lifts the backoff maximum from the 0 set in InitializeComponent to
        /// double.MaxValue, so positive values are allowed. Setting SelectedIndex from code does
        /// not raise SelectionChangeCommitted, so spacing keeps its initial 1 MHz, which suits the
        /// first entry, GSM (GMSK).
        /// </summary>
        private void VectorGeneratorUI_Load(object sender, EventArgs e)
        {
            comboBox_unsigned.SelectedIndex = 0;
            comboBox_addcarrier_standard.Items.Add("GSM (GMSK)");
            comboBox_addcarrier_standard.Items.Add("GSM (EDGE/8PSK)");
            comboBox_addcarrier_standard.Items.Add("WCDMA");
            comboBox_addcarrier_standard.Items.Add("CDMA2k");
            comboBox_addcarrier_standard.Items.Add("LTE - Uplink");
            comboBox_addcarrier_standard.Items.Add("LTE - Downlink");
            comboBox_addcarrier_standard.Items.Add("WiMAX - Fixed");
            comboBox_addcarrier_standard.Items.Add("WiMAX - Mobile");
            comboBox_addcarrier_standard.Items.Add("TDSCDMA");
            numericEdit_peakAmplitude.Range = new Range(numericEdit_peakAmplitude.Range.Minimum, double.MaxValue);
            comboBox_addcarrier_standard.SelectedIndex = 0;
        }

        /// <summary>
        /// Stored before listeners run so a following double-click can use the position.
        /// </summary>
        private void treeView_carriers_MouseClick(object sender, MouseEventArgs e)
        {
            last_mouse_click = e.Location;

            if (MouseClicked != null) MouseClicked(Control.ModifierKeys);
        }

        /// <summary>
        /// The top settings row wraps as the width changes, so the main panel is refitted.
        /// </summary>
        private void flowLayoutPanel1_SizeChanged(object sender, EventArgs e)
        {
            resize_mainpanel();
        }

        /// <summary>
        /// The group box is the flow panel's height plus 19 pixels for caption and border, placed
        /// directly above the generate panel or 8 pixels above the bottom.
        /// </summary>
        private void flowLayoutPanel_addCarrier_SizeChanged(object sender, EventArgs e)
        {
            groupBox_addCarrier.Height = flowLayoutPanel_addCarrier.Height + 19;

            if (panel_generate.Visible)
                groupBox_addCarrier.Top = panel_generate.Top - groupBox_addCarrier.Height;
            else
                groupBox_addCarrier.Top = Height - groupBox_addCarrier.Height - 8;
            resize_mainpanel();
        }

        /// <summary>
        /// Fills the gap between the top settings row and the add-carrier group box across the full
        /// width. Example: row height 32 and group top 335 give a panel at 32 with height 303.
        /// </summary>
        private void resize_mainpanel()
        {
            panel_main.Top = flowLayoutPanel1.Top + flowLayoutPanel1.Height;
            panel_main.Height = groupBox_addCarrier.Top - panel_main.Top;
            panel_main.Left = 0;
            panel_main.Width = Width;
        }

        private void VectorGeneratorUI_SizeChanged(object sender, EventArgs e)
        {
            resize_mainpanel();
        }

        /// <summary>
        /// Spacing only matters for groups, so its panel is enabled only above one carrier.
        /// </summary>
        private void numericEdit_addcarrier_numberofcarriers_ValueChanged(object sender, EventArgs e)
        {
            if (numericEdit_addcarrier_numberofcarriers.Value > 1)
                panel_addcarrier_carrierSpacing.Enabled = true;
            else
                panel_addcarrier_carrierSpacing.Enabled = false;
        }

        /// <summary>
        /// Writes to an in-memory ASCII stream; Close flushes the writer before the bytes are
        /// turned back into a string.
        /// </summary>
        private string GenerateXML()
        {
            MemoryStream ms = new MemoryStream();
            XmlWriter xmltxt = new XmlTextWriter(ms, Encoding.ASCII);

            GenerateXML(xmltxt);

            xmltxt.Close();
            return Encoding.ASCII.GetString(ms.ToArray());
        }

        /// <summary>
        /// Root attributes hold the global settings. CarrierGroups holds only group headers, and
        /// Carriers holds every single carrier in tree order, group members included. LoadXML
        /// depends on that order to rebuild positions. Example: a clock of 122880000 is written as
        /// "122880000.0*Hz".
        /// </summary>
        private void GenerateXML(XmlWriter xmltxt)
        {
            xmltxt.WriteStartElement("RALDAREN_Comms");
                xmltxt.WriteAttributeString("Type", "WIFR");
                xmltxt.WriteAttributeString("Fsamp", numericEdit_clockFreq.Value.ToString("F1", USNumberFormat) + "*Hz");
                xmltxt.WriteAttributeString("Resolution", numericEdit_dacResolution.Value.ToString(USNumberFormat));
                xmltxt.WriteAttributeString("Backoff", numericEdit_peakAmplitude.Value.ToString(USNumberFormat));
                xmltxt.WriteAttributeString("Unsigned", comboBox_unsigned.SelectedItem.ToString());

                xmltxt.WriteStartElement("CarrierGroups");
                    foreach (TreeNode n in treeView_carriers.Nodes)
                    {
                        if (n is CarrierGroupBase)
                        {
                            xmltxt.WriteStartElement("CarrierGroup");
                            xmltxt.WriteAttributeString("Name", ((CarrierGroupBase)n).GroupName);
                            xmltxt.WriteAttributeString("Standard", ((CarrierGroupBase)n).StandardName);
                            xmltxt.WriteAttributeString("CenterFreq", ((CarrierGroupBase)n).CenterFrequency.ToString("F1", USNumberFormat) + "*Hz");
                            xmltxt.WriteAttributeString("Amplitude", ((CarrierGroupBase)n).PowerLevel.ToString(USNumberFormat));
                            xmltxt.WriteEndElement();
                        }
                    }
                xmltxt.WriteEndElement();

                xmltxt.WriteStartElement("Carriers");
                    foreach (TreeNode n in treeView_carriers.Nodes)
                    {
                        if (n is SingleCarrierBase)
                            ((SingleCarrierBase)n).GenerateXML(xmltxt, USNumberFormat);
                        else if (n is CarrierGroupBase)
                            foreach (SingleCarrierBase sc in n.Nodes)
                                sc.GenerateXML(xmltxt, USNumberFormat);
                    }
                xmltxt.WriteEndElement();

            xmltxt.WriteEndElement();
        }


        /// <summary>
        /// Recomputes interpolation, lengths, clock limits and windowing after any change that
        /// affects carrier timing. Nothing runs before Python is ready, and a failed query leaves
        /// every value as it was.
        /// </summary>
        private void CalculateLengths()
        {
            // Don't do any calculations if we're being loaded remotely for the first time
            
            if (pyMethod_GetProperties == null)
                return;

            //Modify the fs to match the primary carrier fs
            ModifyL<GSMCarrier>();

            // One ModifyL call per carrier type. Only the type that matches PrimaryCarrier copies
            // the primary's interpolation; the other types get fixed or rounded values.
            if (PrimaryCarrier is CDMACarrier)
                ModifyL<CDMACarrier>();
            else
                ModifyL<CDMACarrier>();
            
            ModifyL<TDSCDMACarrier>();

            PyDict dict;

            try
            {
                string xml = GenerateXML();
                // Sends the whole current setup to Get_Properties. Item 0 of the result is a
                // dictionary keyed by carrier name, each entry holding len, fs, fixed_len, unit
                // and unit_len.
                PyTuple py_tuple = pyMethod_GetProperties.Invoke(PyInterpreter.CreatePyTuple(PyInterpreter.CreatePyString(xml)));
                dict = (PyDict)((PySequence)py_tuple)[0];
            }
            catch (Exception)
            {
                // Lengths, limits and flags keep their previous values, and VectorHasChanged is
                // not raised.
                MessageBox.Show("An error occurred while communicating with an external library. Please restart this application and try again.", "External Library Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            //Calculate the overall length and determine the Fs max and min
            if (treeView_carriers.Nodes.Count == 0)
            {
                // With no carriers the clock control is freed again: no coercion and any value
                // from 0 upward.
                overall_length = 0;
                numericEdit_clockFreq.CoercionIntervalBase = 0;
                numericEdit_clockFreq.CoercionInterval = 1e6;
                numericEdit_clockFreq.CoercionMode = NumericCoercionMode.None;
                numericEdit_clockFreq.Range = new Range(0, double.PositiveInfinity);
                return;
            }

            overall_length = 0;

            // Longest reported length wins. Example: lengths 4000 and 6144 give 6144.
            foreach (PyDict d in dict.Values)
            {
                long this_length = Convert.ToInt64(d["len"].ToString());
                if (this_length > overall_length)
                    overall_length = this_length;
            }


            //First, the primary carrier is not allowed window and the Fs limits are set.
            CalculateLengthsForCarrier(PrimaryCarrier, dict);


            //...then, all other carriers are calculated, using auto-window
            foreach (TreeNode n in treeView_carriers.Nodes)
            {
                // The primary is handled first because the other carriers compare against its
                // length.
                if (!n.Equals(PrimaryCarrier))
                {
                    if (n is SingleCarrierBase)
                    {
                        CalculateLengthsForCarrier((SingleCarrierBase)n, dict);
                    }
                    else // Carrier Group
                    {
                        foreach (SingleCarrierBase sc in n.Nodes)
                            CalculateLengthsForCarrier(sc, dict);
                    }
                }
            }

            // Repaints the new lengths and flags and marks the vector stale.
            treeView_carriers.Refresh();
            VectorHasChanged();
        }


        /// <summary>
        /// Sets interpolation for every carrier of type T. When the primary is a T, its ratio of
        /// clock to symbol rate (truncated) is copied to all T carriers, which are marked not
        /// resampled. Otherwise each T carrier gets 192 for GSM, or for the chip-rate types twice
        /// the clock over the chip rate rounded up to a multiple of 32, and is marked resampled.
        /// </summary>
        private void ModifyL<T>()where T:SingleCarrierBase
        {
            if (PrimaryCarrier is T)
            {
                // GSM uses 6 times the clock over 1.625e6. Example: a 122.88 MHz clock gives
                // 453.7, truncated to 453.
                if (PrimaryCarrier is GSMCarrier)
                    PrimaryCarrier.Interpolation = (int)(6.0 * ((double)numericEdit_clockFreq.Value / 1625000.0));
                else if (PrimaryCarrier is CDMACarrier)
                    PrimaryCarrier.Interpolation = (int)(((double)numericEdit_clockFreq.Value / ((CDMACarrier)PrimaryCarrier).fchip));
                else if (PrimaryCarrier is TDSCDMACarrier)
                    PrimaryCarrier.Interpolation = (int)(((double)numericEdit_clockFreq.Value / ((TDSCDMACarrier)PrimaryCarrier).Fchip));

                // The primary itself runs at the clock without resampling.
                PrimaryCarrier.resampled = false;

                foreach (TreeNode n in treeView_carriers.Nodes)
                {
                    // Compared by reference, so only the primary node itself is skipped.
                    if (n != PrimaryCarrier)
                    {
                        if (n is T)
                        {
                            ((T)n).Interpolation = PrimaryCarrier.Interpolation;
                            ((T)n).resampled = false;
                        }
                        else if (n is CarrierGroupBase)
                            foreach (TreeNode nn in n.Nodes)
                                if (nn is T)
                                {
                                    ((T)nn).Interpolation = PrimaryCarrier.Interpolation;
                                    ((T)nn).resampled = false;
                                }
                    }
                }
            }
            else
            {
                foreach (TreeNode n in treeView_carriers.Nodes)
                {
                    if (n is T)
                    {
                        if (n is GSMCarrier)
                            ((T)n).Interpolation = 192;
                        else if (n is CDMACarrier)
                        {
                            // Example: a 100e6 clock and an fchip of 3.84e6 give ceil(52.08) = 53,
                            // and 53 % 32 = 21 adds 11, giving 64.
                            int interp = (int)Math.Ceiling(2 * (double)numericEdit_clockFreq.Value / (((CDMACarrier)n).fchip));

                            // Rounds up to the next multiple of 32; exact multiples are kept.
                            if (interp % 32 > 0) interp += (32 - interp % 32);
                                ((T)n).Interpolation = interp;
                        }
                        else if (n is TDSCDMACarrier)
                        {
                            int interp = (int)Math.Ceiling(2 * (double)numericEdit_clockFreq.Value / (((TDSCDMACarrier)n).Fchip));

                            if (interp % 32 > 0) interp += (32 - interp % 32);
                                ((T)n).Interpolation = interp;
                        }
                        ((T)n).resampled = true;
                    }
                    else if (n is CarrierGroupBase)
                        foreach (TreeNode nn in n.Nodes)
                            if (nn is T)
                            {
                                if (nn is GSMCarrier)
                                    ((GSMCarrier)nn).Interpolation = 192;
                                else if (nn is CDMACarrier)
                                {
                                    int interp = (int)Math.Ceiling(2 * (double)numericEdit_clockFreq.Value / (((CDMACarrier)nn).fchip));
                                    if (interp % 32 > 0) interp += (32 - interp % 32);
                                    ((CDMACarrier)nn).Interpolation = interp;
                                }
                                else if (nn is TDSCDMACarrier)
                                {
                                    int interp = (int)Math.Ceiling(2 * (double)numericEdit_clockFreq.Value / (((TDSCDMACarrier)nn).Fchip));
                                    if (interp % 32 > 0) interp += (32 - interp % 32);
                                    ((TDSCDMACarrier)nn).Interpolation = interp;
                                }
                                ((SingleCarrierBase)nn).resampled = true;
                            }
                }

            }
        }


        /// <summary>
        /// Computes one carrier's length at the current clock and sets its windowing. For the
        /// primary, it also sets the clock's range and coercion step. The dictionary key is the
        /// carrier name, prefixed with "GroupName-" for group members, which matches how
        /// ProcessXMLCarrier splits names.
        /// </summary>
        private void CalculateLengthsForCarrier(SingleCarrierBase sc, PyDict dict)
        {
            //Get the name and parent and find it in the dictionary
            string name = string.Empty;

            if (sc.Parent == null) name = sc.CarrierName;
            else name = ((CarrierGroupBase)sc.Parent).GroupName + "-" + sc.CarrierName;

            // The key must exist in the dictionary returned by Get_Properties.
            PyDict d = (PyDict)dict[name];

            //Calculate the overall fs and length
            double fs = 0;
            // Python may report fs as a float or an int; any other type throws.
            if (d["fs"] is PyFloat) fs = ((PyFloat)d["fs"]).ToDouble();
            else if (d["fs"] is PyInt) fs = ((PyInt)d["fs"]).ToInt32();
            else throw new InvalidCastException("fs is not of a valid type");

            int L = ((PyInt)d["len"]).ToInt32();
            bool fixed_len = false;

            // Python's boolean prints as "True", so that text marks a fixed length.
            if (((PyObject)d["fixed_len"]).ToString() == "True")
                fixed_len = true;

            //Calculate that overall vector length
            int length = (int)(((double)numericEdit_clockFreq.Value / fs) * L);

            sc.SampleFrequency = numericEdit_clockFreq.Value;
            sc.Length = length;

            // The primary is never windowed, and its type decides which clock values are allowed.
            if (sc == PrimaryCarrier)
            {
                sc.auto_window = false;

                //Set the Fs max to the primary carrier's requirements
                if (sc is GSMCarrier)
                {
                    // GSM primary: the clock snaps to multiples of 1.625e6, which is also its
                    // minimum.
                    numericEdit_clockFreq.CoercionIntervalBase = 0;
                    numericEdit_clockFreq.CoercionInterval = 1.625e6;
                    numericEdit_clockFreq.CoercionMode = NumericCoercionMode.ToInterval;
                    numericEdit_clockFreq.Range = new Range(1.625e6, double.PositiveInfinity);
                }
                else if (sc is CDMACarrier)
                {
                    // CDMA primary: the clock snaps to multiples of fchip, with twice fchip as the
                    // minimum.
                    numericEdit_clockFreq.CoercionIntervalBase = 0;
                    numericEdit_clockFreq.CoercionInterval = ((CDMACarrier)sc).fchip;
                    numericEdit_clockFreq.CoercionMode = NumericCoercionMode.ToInterval;
                    numericEdit_clockFreq.Range = new Range(((CDMACarrier)sc).fchip * 2, double.PositiveInfinity);
                }
                else
                {
                    // Other primaries leave the clock free from 0 upward.
                    numericEdit_clockFreq.CoercionIntervalBase = 0;
                    numericEdit_clockFreq.CoercionInterval = 1e6;
                    numericEdit_clockFreq.CoercionMode = NumericCoercionMode.None;
                    numericEdit_clockFreq.Range = new Range(0, double.PositiveInfinity);
                }
            }
            else // Other carriers
            {
                // A carrier whose length already matches the primary needs no window.
                if (length == PrimaryCarrier.length)
                {
                    sc.auto_window = false;
                    return;
                }
                else if (sc is GSMCarrier)
                {
                    // GSM carriers are never windowed.
                    sc.auto_window = false;
                    return;
                }
                else if (fixed_len)
                {
                    // A carrier whose length cannot change is windowed automatically.
                    sc.auto_window = true;
                    return;
                }
                else
                {
                    string unit = ((PyString)d["unit"]).ToString();
                    int unit_len = ((PyInt)d["unit_len"]).ToInt32();

                    // Number of whole units that fit in the primary's length. Example: 1228800 /
                    // 38400 gives 32.
                    int newNsym = (int)Math.Floor(PrimaryCarrier.length / (double)unit_len);

                    Boolean changed = false;

                    // Only CDMA carriers change their symbol count; for other types, or an
                    // unchanged count, auto_window keeps its old value.
                    if (sc is CDMACarrier && ((CDMACarrier)sc).Nsym != newNsym)
                    {
                        ((CDMACarrier)sc).Nsym = newNsym;
                        changed = true;
                    }

                    if (changed)
                    {
                        PyDict d2;

                        try
                        {
                            string xml = GenerateXML();
                            PyTuple py_tuple = pyMethod_GetProperties.Invoke(PyInterpreter.CreatePyTuple(PyInterpreter.CreatePyString(xml)));
                            d2 = (PyDict)((PySequence)py_tuple)[0];
                            // After Nsym changes, the whole XML is queried again to read this
                            // carrier's new length.
                            sc.Length = ((PyInt)((PyDict)d2[name])["len"]).ToInt32();
                        }
                        catch (Exception)
                        {
                            MessageBox.Show("An error occured while communicating with an external library. Please restart this application and try again.", "External Library Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }

                        // A length that now matches the primary needs no window; otherwise
                        // automatic windowing covers the mismatch.
                        if (sc.Length == PrimaryCarrier.length)
                        {
                            sc.auto_window = false;
                            return;
                        }
                        else
                        {
                            sc.auto_window = true;
                            return;
                        }
                    }
                }
            }

            return;
        }

        private void button_generate_Click(object sender, EventArgs e)
        {
            if (MouseClicked != null) MouseClicked(Control.ModifierKeys);

            // Exceptions from Generate, such as the empty-tree error, are not caught here.
            Generate();
        }

        /// <summary>
        /// Clock changes are handled in AfterChangeValue instead.
        /// </summary>
        private void numericEdit_clockFreq_ValueChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Recomputing lengths here also reapplies the primary carrier's clock range and coercion.
        /// </summary>
        private void numericEdit_clockFreq_AfterChangeValue(object sender, AfterChangeNumericValueEventArgs e)
        {
            CalculateLengths();
        }

        /// <summary>
        /// Sets a default spacing when the user picks a standard: 5 MHz for WCDMA and any LTE
        /// entry, 1 MHz for the rest.
        /// </summary>
        private void comboBox_addcarrier_standard_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (comboBox_addcarrier_standard.SelectedItem.ToString() == "WCDMA")
            {
                numericEdit_addcarrier_carrierspacing.Value = 5e6;
            }
            else if (comboBox_addcarrier_standard.SelectedItem.ToString().StartsWith("LTE", StringComparison.OrdinalIgnoreCase))
            {
                numericEdit_addcarrier_carrierspacing.Value = 5e6;
            }
            else
            {
                numericEdit_addcarrier_carrierspacing.Value = 1e6;
            }


        }

        /// <summary>
        /// Backoff is applied on every Generate call, so a change needs no Python rebuild and does
        /// not set vectorNeedsRegen.
        /// </summary>
        private void numericEdit_peakAmplitude_ValueChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Forwards the click to MouseClicked listeners.
        /// </summary>
        private void treeView_carriers_Click(object sender, EventArgs e)
        {
            if (MouseClicked != null) MouseClicked(Control.ModifierKeys);
        }

        private void VectorGeneratorUI_WIFR_MouseClick(object sender, MouseEventArgs e)
        {
            if (MouseClicked != null) MouseClicked(Control.ModifierKeys);
        }

        /// <summary>
        /// Entering the tree counts as a click for MouseClicked listeners.
        /// </summary>
        private void treeView_carriers_Enter(object sender, EventArgs e)
        {
            if (MouseClicked != null) MouseClicked(Control.ModifierKeys);
        }

        private void treeView_carriers_MouseCaptureChanged(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Shared handler that forwards clicks on labels and panels to MouseClicked listeners.
        /// </summary>
        private void control_MouseClick(object sender, MouseEventArgs e)
        {
            if (MouseClicked != null) MouseClicked(Control.ModifierKeys);
        }


        /// <summary>
        /// The message sits over the tree, so the tree is repainted whenever it appears or
        /// disappears.
        /// </summary>
        private void label_nocarriers_VisibleChanged(object sender, EventArgs e)
        {
            treeView_carriers.Refresh();
        }


        #endregion

    }
}
