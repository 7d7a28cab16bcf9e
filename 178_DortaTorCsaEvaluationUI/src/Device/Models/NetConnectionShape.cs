/*
 * A diagram connection with editable end caps, a formatted tooltip and serialized styling. A
 * transparent path that is wider than the line is placed over the connection's geometry so the
 * tooltip is easier to hover. That path is added to the parent Canvas when the connection is
 * initialized or loaded. It is kept in step with LayoutUpdated and removed when the connection is
 * unloaded. The left and right end properties map to the source or target cap depending on which
 * end point lies further left. For a vertical line, which end point lies higher decides instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Diagrams.Core;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.UI.Device.Editors;
using SystemColors = System.Windows.SystemColors;

namespace DortaTor.Csa.Evaluation.UI.Device.Models
{

    /// <summary>
    /// Net connection.
    /// </summary>
    public class NetConnectionShape : RadDiagramConnection, IPropertyEditorProvider, IDisposable
    {
        /// <summary>
        /// The path is invisible (opacity 0) and four units thicker than the line. A stroke of 1,
        /// for example, gives a hover band 5 wide.
        /// </summary>
        private readonly Path toolTipTarget;
        /// <summary>
        /// These caches are static, so all instances share one lazily created sequence per enum.
        /// </summary>
        private static IEnumerable<EnumerationElement<CapType>> capTypes;
        private static IEnumerable<EnumerationElement<ConnectionType>> connectionTypes;
        private string toolTipText;
        private string toolTipFormat;
        /// <summary>
        /// This is non-null only while the hover path is attached, and guards against adding it
        /// twice.
        /// </summary>
        private Canvas canvas;
        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:DortaTor.Csa.Evaluation.UI.Device.Models.NetConnectionShape"/> class.
        /// </summary>
        public NetConnectionShape()
        {
            // StrokeThickness is read at construction; Deserialize updates the hover path width
            // when a thickness is loaded later.
            this.toolTipTarget = new Path
                                 {
                                    StrokeThickness = this.StrokeThickness + 4,
                                    Opacity = 0.0,
                                    Stroke = SystemColors.WindowFrameBrush
                                 };
            // Both events use the same handler. It attaches only once a Canvas parent exists and
            // the path is not yet attached, so whichever event comes first under a Canvas does the
            // work.
            this.Initialized += this.ToolTipTargetInitializer;
            this.Loaded += this.ToolTipTargetInitializer;
            this.Unloaded += this.ToolTipUnloader;

            // The same delay is set on the connection and on the hover path, so the tooltip
            // appears equally fast over either.
            RadToolTipService.SetInitialShowDelay(this, 250);
            RadToolTipService.SetInitialShowDelay(this.toolTipTarget, 250);

            // Free connectors are on by default, and Deserialize falls back to the same value.
            this.UseFreeConnectors = true;
        }

        public virtual Type PropertiesEditorType 
        {
            get { return typeof(NetConnectionPropertiesEditor); } 
        }

        public IEnumerable<EnumerationElement<CapType>> CapTypes
        {
            // The cached value is a deferred LINQ query, so each enumeration builds new
            // EnumerationElement objects.
            get { return capTypes ?? (capTypes = this.GetEnumerationElements<CapType>()); }
        }

        public IEnumerable<EnumerationElement<ConnectionType>> ConnectionTypes
        {
            get { return connectionTypes ?? (connectionTypes = this.GetEnumerationElements<ConnectionType>()); }
        }

        /// <summary>
        /// Gets or sets the cap type.
        /// </summary>
        /// <value>The cap type.</value>
        public CapType LeftEndPoint
        {
            // Example: StartPoint (10,0) and EndPoint (50,0) give LeftIsSource true, so the left
            // end reads SourceCapType.
            get { return this.LeftIsSource() ? this.SourceCapType : this.TargetCapType; }

            set
            {
                // Setting the same value returns early and raises no change notification.
                if (value == this.LeftEndPoint)
                {
                    return;
                }

                if (this.LeftIsSource())
                {
                    this.SourceCapType = value;
                }
                else
                {
                    this.TargetCapType = value;
                }

                this.OnPropertyChanged("LeftEndPoint");
            }
        }

        /// <summary>
        /// Gets or sets the cap type.
        /// </summary>
        /// <value>The cap type.</value>
        public CapType RightEndPoint
        {
            get { return this.RightIsSource() ? this.SourceCapType : this.TargetCapType; }

            set
            {
                // RightIsSource is the opposite of LeftIsSource, so this property always addresses
                // the other cap from LeftEndPoint.
                if (value == this.RightEndPoint)
                {
                    return;
                }

                if (this.RightIsSource())
                {
                    this.SourceCapType = value;
                }
                else
                {
                    this.TargetCapType = value;
                }

                this.OnPropertyChanged("RightEndPoint");
            }
        }

        public virtual string ToolTipText
        {
            get { return this.toolTipText; }

            set
            {
                if (this.toolTipText != value)
                {
                    this.toolTipText = value;
                    OnPropertyChanged("ToolTipText");
                    // The tooltip is rebuilt on every text change so that the displayed content
                    // follows it.
                    this.RefreshToolTip();
                }
            }
        }

        public string ToolTipFormat
        {
            get { return this.toolTipFormat; }

            set
            {
                if (this.toolTipFormat != value)
                {
                    this.toolTipFormat = value;
                    OnPropertyChanged("ToolTipFormat");
                    this.RefreshToolTip();
                }
            }
        }

        /// <summary>
        /// The serialize.
        /// </summary>
        /// <returns>The <see cref="SerializationInfo"/>.</returns>
        public override SerializationInfo Serialize()
        {
            SerializationInfo result = base.Serialize();
            // These keys must match the ones Deserialize reads.
            result["SourceCapType"] = this.SourceCapType;
            result["TargetCapType"] = this.TargetCapType;
            result["ToolTipText"] = this.ToolTipText;
            result["ToolTipFormat"] = this.ToolTipFormat;
            result["StrokeThickness"] = this.StrokeThickness;
            result["UseFreeConnectors"] = this.UseFreeConnectors;
            return result;
        }

        /// <summary>
        /// The deserialize.
        /// </summary>
        /// <param name="info">The info.</param>
        public override void Deserialize(SerializationInfo info)
        {
            base.Deserialize(info);

            // ToolTipText is set before ToolTipFormat, so the tooltip is refreshed twice, and the
            // second refresh applies the loaded format. Each entry is read with a default: empty
            // text, CapType.None, 1.0 or true.
            this.ToolTipText = info["ToolTipText"].SafeCast(string.Empty).ToString();
            this.ToolTipFormat = info["ToolTipFormat"].SafeCast(string.Empty).ToString();
            this.SourceCapType = info["SourceCapType"].SafeCast(CapType.None);
            this.TargetCapType = info["TargetCapType"].SafeCast(CapType.None);
            this.StrokeThickness = info["StrokeThickness"].SafeCast(1.0);
            // The hover path's width was fixed at construction, so it is recomputed here. A loaded
            // thickness of 2.0 gives a path width of 6.0.
            this.toolTipTarget.StrokeThickness = this.StrokeThickness + 4;
            this.UseFreeConnectors = info["UseFreeConnectors"].SafeCast(true);
        }

        /// <summary>
        /// The dispose.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The refresh tool tip.
        /// </summary>
        protected virtual void RefreshToolTip()
        {
            // Derived classes can override this to pass different text to the formatting overload.
            this.RefreshToolTip(this.ToolTipText);
        }

        /// <summary>
        /// The refresh tool tip.
        /// </summary>
        /// <param name="value">The value.</param>
        protected void RefreshToolTip(string value)
        {
            string toolTipContent;
            // Without a format, the raw text is shown unchanged.
            if (string.IsNullOrEmpty(this.ToolTipFormat))
            {
                toolTipContent = value;
            }
            else
            {
                decimal decValue;
                // Numeric text is parsed as a decimal so numeric format specifiers apply. With
                // format "{0:F2}", for example, "3.14159" is rounded to two places. Text that does
                // not parse is formatted as a string.
                toolTipContent = decimal.TryParse(value, out decValue) 
                               ? this.ToolTipFormat.FormatInvariant(decValue) 
                               : this.ToolTipFormat.FormatInvariant(value);
            }

            // Content is set on both the hover path and the connection, so the tooltip shows over
            // either one.
            RadToolTipService.SetToolTipContent(this.toolTipTarget, toolTipContent);
            RadToolTipService.SetToolTipContent(this, toolTipContent);
            this.OnPropertyChanged("ToolTip");
        }

        /// <summary>
        /// The dispose.
        /// </summary>
        /// <param name="disposing">The disposing.</param>
        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag turns repeated calls into no-ops. Removing the hover path from the
            // canvas is left to ToolTipUnloader.
            if (disposing && !this.disposed)
            {
                this.LayoutUpdated -= this.OnLayoutUpdated;
                this.Initialized -= this.ToolTipTargetInitializer;
                this.Loaded -= this.ToolTipTargetInitializer;
                this.Unloaded -= this.ToolTipUnloader;
                this.disposed = true;
            }
        }

        /// <summary>
        /// The tool tip target initializer.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The Event Args.</param>
        private void ToolTipTargetInitializer(object sender, EventArgs e)
        {
            var c = this.Parent as Canvas;

            // This returns when there is no Canvas parent yet, or when the path is already
            // attached from an earlier event.
            if (c == null || this.canvas != null)
            {
                return;
            }

            this.canvas = c;
            this.canvas.Children.Add(this.toolTipTarget);
            // LayoutUpdated is subscribed only after attaching, and the path is synced once right
            // away.
            this.LayoutUpdated += this.OnLayoutUpdated;
            this.RefreshToolTipTarget();
        }

        /// <summary>
        /// LayoutUpdated fires after layout passes, so the hover path follows any change to the
        /// connection's geometry or position.
        /// </summary>
        private void OnLayoutUpdated(object sender, EventArgs e)
        {
            this.RefreshToolTipTarget();
        }

        private void ToolTipUnloader(object sender, RoutedEventArgs e)
        {
            if (this.canvas != null)
            {
                this.canvas.Children.Remove(this.toolTipTarget);
                // Clearing the field lets a later Loaded attach the path again.
                this.canvas = null;
            }

            this.LayoutUpdated -= this.OnLayoutUpdated;
        }

        private void RefreshToolTipTarget()
        {
            // The path reuses the connection's geometry and is placed at the connection's X and Y,
            // so it lies directly over the drawn line.
            this.toolTipTarget.Data = this.Geometry;

            Telerik.Windows.Controls.Diagrams.CommonExtensions.SetLocation(this.toolTipTarget, this.X, this.Y);
        }

        private IEnumerable<EnumerationElement<T>> GetEnumerationElements<T>()
        {
            // Each element is labelled with its enum value's ToString text.
            return Enum.GetValues(typeof(T)).OfType<T>().Select(t => new EnumerationElement<T>(t.ToString(), t));
        }

        private bool LeftIsSource()
        {
            // When both X values are equal, the upper point counts as left: start (20,10) and end
            // (20,40) give true. Otherwise the X values decide: start (60,0) and end (10,0) give
            // false, so the left end is the target.
            return this.StartPoint.X == this.EndPoint.X ? this.StartPoint.Y < this.EndPoint.Y : this.StartPoint.X < this.EndPoint.X;
        }

        private bool RightIsSource()
        {
            return !this.LeftIsSource();
        }
    }
}
