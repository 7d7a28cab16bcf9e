/*
 * Draws each line of a CSV file as a horizontal segment, one per PLL band, and highlights the
 * segment of the band the parameter currently holds. The constructor builds the graph, then reads
 * the file, then subscribes, so change notifications arrive only after all plots exist.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.UI; //for ScatterPlot
using System.IO; // for StreamReader
using NationalInstruments.UI.WindowsForms; //for ScatterGraph
using DortaTor.HSC.SPI.Backend;

namespace DortaTor.HSC.SPI.GUI
{
    /// <summary>
    /// this class represents the graphical representation of the PLL_BAND preset
    /// once started it reads the values from the csv at the given path
    /// and fills a scatter plot with it
    /// </summary>
    public class PLLBandGraphElement: UIElement
    {
        /// <summary>
        /// This is the band being highlighted; 0 means none, and band n is drawn by plot n-1.
        /// </summary>
        private int currentPLLBand;

        private ScatterGraph scatterGraph1;

        private readonly ScatterPlotCollection sc = new ScatterPlotCollection();

        private XAxis xAxis1 = new XAxis();

        private YAxis yAxis1 = new YAxis();

        public PLLBandGraphElement(Parameter parameter, string path, System.Drawing.Point p, System.Drawing.Size s, Color c)
        {
            Param = parameter;

            // This must run before the file is read: it replaces the field-initialized axes, and
            // the plots below are bound to the axes it adds to the graph.
            InitializeComponent();

            Size = s;

            Location = p;

            var x = new double[2];
            var y = new double[2];

            using (var reader = new StreamReader(path))
            {
                string line;
                int n = 1;
                while ((line = reader.ReadLine()) != null)
                {
                    // Each line needs at least two comma-separated numbers, the segment's start
                    // and end on the VCO frequency axis; extra fields are ignored. Line n is drawn
                    // at height n, so the third line becomes band 3.
                    string[] points = line.Split(',');
                    x[0] = Convert.ToDouble(points[0]);
                    x[1] = Convert.ToDouble(points[1]);
                    y[0] = n;
                    y[1] = n;

                    ScatterPlot plot = new ScatterPlot(xAxis1, yAxis1)
                    {
                        LineColor = Color.Black
                    };
                    plot.PlotXY(x, y);
                    sc.Add(plot);
                    n++;
                }
            }

            scatterGraph1.Plots.AddRange(sc);

            parameter.PropertyChanged += ParameterPropertyChanged;

            Control.CheckForIllegalCrossThreadCalls = true;
        }

        #region Helper Methods

        private void ChangeState(ulong b)
        {

            // The previous band is reset to a thin black line before the new one is drawn red and
            // 2 pixels wide. b must not exceed the number of CSV lines, since b = 3 indexes
            // Plots[2].
            if(currentPLLBand > 0)
            {
                scatterGraph1.Plots[currentPLLBand - 1].LineColor = Color.Black;
                scatterGraph1.Plots[currentPLLBand - 1].LineWidth = 1;
            }
            
            currentPLLBand = (int)b;

            if(currentPLLBand > 0)
            {
                scatterGraph1.Plots[currentPLLBand - 1].LineColor = Color.Red;
                scatterGraph1.Plots[currentPLLBand - 1].LineWidth = 2;
            }
            
        }

        #endregion Helper Methods

        #region Component Designer generated code

        private void InitializeComponent()
        {
            scatterGraph1 = new NationalInstruments.UI.WindowsForms.ScatterGraph();
            xAxis1 = new NationalInstruments.UI.XAxis();
            yAxis1 = new NationalInstruments.UI.YAxis();
            ((System.ComponentModel.ISupportInitialize)(scatterGraph1)).BeginInit();
            SuspendLayout();
            // 
            // scatterGraph1
            // 
            scatterGraph1.BackColor = System.Drawing.Color.Black;
            scatterGraph1.Dock = System.Windows.Forms.DockStyle.Fill;
            scatterGraph1.ForeColor = System.Drawing.Color.White;
            scatterGraph1.Location = new System.Drawing.Point(0, 0);
            scatterGraph1.Name = "scatterGraph1";
            scatterGraph1.PlotAreaColor = System.Drawing.Color.White;
            scatterGraph1.Size = new System.Drawing.Size(150, 150);
            scatterGraph1.TabIndex = 0;
            scatterGraph1.XAxes.AddRange(new XAxis[] { xAxis1 });
            scatterGraph1.YAxes.AddRange(new YAxis[] { yAxis1 });
            // 
            // xAxis1
            // 
            xAxis1.AutoSpacing = false;
            xAxis1.BaseLineColor = System.Drawing.Color.White;
            xAxis1.Caption = "VCO Frequency (MHz)";
            xAxis1.InteractionMode = NationalInstruments.UI.ScaleInteractionMode.NoAction;
            xAxis1.MajorDivisions.Base = 200;
            xAxis1.MajorDivisions.GridColor = System.Drawing.Color.Black;
            xAxis1.MajorDivisions.GridVisible = true;
            xAxis1.MajorDivisions.Interval = 200;
            xAxis1.OriginLineVisible = true;
            xAxis1.Range = new Range(900, 2500);
            // 
            // yAxis1
            // 
            yAxis1.AutoSpacing = false;
            yAxis1.BaseLineColor = System.Drawing.Color.White;
            yAxis1.Caption = "PLL Band";
            yAxis1.InteractionMode = NationalInstruments.UI.ScaleInteractionMode.NoAction;
            yAxis1.MajorDivisions.Interval = 8;
            yAxis1.Range = new Range(0, 60);
            // 
            // PLLBandGraphElement
            // 
            Controls.Add(scatterGraph1);
            Name = "PLLBandGraphElement";
            ((System.ComponentModel.ISupportInitialize)(scatterGraph1)).EndInit();
            ResumeLayout(false);
        }
        #endregion Component Designer generated code

        #region Event Handlers

        /// <summary>
        /// event handler for parameter changing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ParameterPropertyChanged(object sender, EventArgs e)
        {
            if (((System.ComponentModel.PropertyChangedEventArgs)e).PropertyName == "CurrentValue")
            {
                ChangeState(((Parameter)sender).CurrentValue);
            }
        }

        #endregion Event Handlers
    }
}
