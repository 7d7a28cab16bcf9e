/*
 * Shows or hides the diagram's net-connector blocks and connections to follow the visibility of
 * the block shapes they link. It hooks IsVisibleChanged on each DeviceDiagramShape added to the
 * diagram and unhooks it on removal; any such change recomputes everything. On a device change it
 * rebinds shape visibility to the device's boolean parameters by id. A recompute sets connector
 * visibility first, because connection visibility counts visible block shapes at both ends, then
 * swaps connection styles between visible and hidden variants, and finally raises
 * ShapeVisibilityChanged.
 */
using System;
using System.Linq;
using System.Windows;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.UI.Device.Blocks;
using DortaTor.Csa.Evaluation.UI.Extensions;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Diagrams.Core;
using Style = System.Windows.Style;

namespace DortaTor.Csa.Evaluation.UI.Device.Models
{
    internal sealed class DeviceDiagramShapePropertyManager : IDisposable
    {
        /// <summary>
        /// Looked up once from application resources; a missing resource leaves the field null.
        /// </summary>
        public static readonly Style ConnectionStyle = Application.Current.TryFindResource("DeviceDiagramConnectionStyle") as Style;
        public static readonly Style HiddenConnectionStyle = Application.Current.TryFindResource("DeviceDiagramHiddenConnectionStyle") as Style;

        public static readonly Style DashedConnectionStyle = Application.Current.TryFindResource("DeviceDiagramDashedConnectionStyle") as Style;
        public static readonly Style DashedHiddenConnectionStyle = Application.Current.TryFindResource("DeviceDiagramHiddenDashedConnectionStyle") as Style;

        /// <summary>
        /// Used for membership tests only, so a connection whose style is in none of these groups
        /// is never changed.
        /// </summary>
        public static readonly Style[] DashedStyles = { DashedConnectionStyle, DashedHiddenConnectionStyle };
        public static readonly Style[] VisibleConnectionStyles = { ConnectionStyle, DashedConnectionStyle };
        public static readonly Style[] HiddenConnectionStyles = { HiddenConnectionStyle, DashedHiddenConnectionStyle };

        private DeviceDiagram diagram;

        public DeviceDiagramShapePropertyManager(DeviceDiagram diagram)
        {
            diagram.AssertNotNull(nameof(diagram));

            this.diagram = diagram;

            this.diagram.DiagramDeviceChanged += this.OnDiagramDiagramDeviceChanged;
            this.diagram.ItemsChanged += this.OnDiagramItemsChanged;
        }

        public event EventHandler ShapeVisibilityChanged;

        internal void RefreshWireVisibility()
        {
            this.SetVisibilities();
        }

        public void Dispose()
        {
            if (this.diagram != null)
            {
                this.diagram.DiagramDeviceChanged -= this.OnDiagramDiagramDeviceChanged;
                this.diagram.ItemsChanged -= this.OnDiagramItemsChanged;

                // Unhooks only the shapes still in the diagram; removed ones were unhooked in
                // OnDiagramItemsChanged.
                this.diagram.Items.OfType<DeviceDiagramShape>().ForEach(s => s.IsVisibleChanged -= this.OnShapeIsVisibleChanged);

                this.diagram = null;
            }
        }

        /// <summary>
        /// Shapes whose VisibilityBindingParameterId equals a boolean parameter key (ordinal,
        /// case-sensitive) are rebound to the new parameter, keeping inversion and page index. A
        /// null device leaves existing bindings untouched.
        /// </summary>
        private void OnDiagramDiagramDeviceChanged(object sender, EventArgs<Evaluation.Devices.Interfaces.IDevice> args)
        {
            if (args.Data == null)
            {
                return;
            }

            foreach (var parm in args.Data.GetDeviceParameters<bool>(true))
            {
                foreach (var shape in this.diagram.Items.OfType<DeviceDiagramShape>().Where(s => parm.Key.Equals(s.VisibilityBindingParameterId, StringComparison.Ordinal)))
                {
                    shape.SetVisibilityBindingParameter(shape.IsBindingPropertyInverted, parm, shape.VisibilityBindingParameterPageIndex);
                }
            }
        }

        private void OnDiagramItemsChanged(object sender, DiagramItemsChangedEventArgs args)
        {
            args.NewItems.OfType<DeviceDiagramShape>().ForEach(s => s.IsVisibleChanged += this.OnShapeIsVisibleChanged);
            args.OldItems.OfType<DeviceDiagramShape>().ForEach(s => s.IsVisibleChanged -= this.OnShapeIsVisibleChanged);

            this.SetVisibilities();
        }

        private void OnShapeIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            sender.RunIfType<DeviceDiagramShape>(x => this.SetVisibilities());
        }

        private void SetVisibilities()
        {
            this.SetNetConnectorVisibilities();
            this.SetConnectorVisibilities();

            new EventArgs().Raise(this, ref this.ShapeVisibilityChanged);
        }

        private void SetConnectorVisibilities()
        {
            // The first pass hides visible-styled connections that should be hidden; the second
            // shows hidden-styled ones that should be visible.
            this.diagram.Connections.OfType<RadDiagramConnection>().Where(x => VisibleConnectionStyles.Contains(x.Style) && !this.GetConnectionVisibility(x)).ForEach(this.HideConnection);
            this.diagram.Connections.OfType<RadDiagramConnection>().Where(x => HiddenConnectionStyles.Contains(x.Style) && this.GetConnectionVisibility(x)).ForEach(this.ShowConnection);
        }

        private void SetNetConnectorVisibilities()
        {
            // ToList fixes each set before any Visibility changes. Hiding uses Hidden, not
            // Collapsed.
            this.diagram.BlockShapesOfType<NetConnectorBlock>().Where(x => x.Visibility == Visibility.Visible && !this.GetNetConnectorVisibility(x)).ToList().ForEach(x => x.Visibility = Visibility.Hidden);
            this.diagram.BlockShapesOfType<NetConnectorBlock>().Where(x => x.Visibility != Visibility.Visible && this.GetNetConnectorVisibility(x)).ToList().ForEach(x => x.Visibility = Visibility.Visible);
        }

        private void ShowConnection(RadDiagramConnection connection)
        {
            if (HiddenConnectionStyles.Contains(connection.Style))
            {
                // A solid hidden style becomes solid visible; the dashed hidden style becomes
                // dashed visible.
                connection.Style = connection.Style.Equals(HiddenConnectionStyle) ? ConnectionStyle : DashedConnectionStyle;
            }
        }

        private void HideConnection(RadDiagramConnection connection)
        {
            if (VisibleConnectionStyles.Contains(connection.Style))
            {
                connection.Style = connection.Style.Equals(ConnectionStyle) ? HiddenConnectionStyle : DashedHiddenConnectionStyle;
            }
        }

        /// <summary>
        /// In design mode, a connector with fewer than two connections stays visible. Otherwise the
        /// connections whose far end counts are tallied, and dashed ones are skipped outside design
        /// mode. The connector is visible when more than one counts or all count: of 3 connections,
        /// 1 counted hides it and 2 show it, while 0 connections outside design mode gives 0 == 0
        /// and shows it.
        /// </summary>
        private bool GetNetConnectorVisibility(BlockShape netconn)
        {
            var netconnections = this.diagram.GetConnections(netconn).ToList();

            if (this.diagram.IsDesignMode && netconnections.Count < 2)
            {
                return true;
            }

            var count = 0;

            foreach (var connection in netconnections)
            {
                if (this.diagram.IsDesignMode || !DashedStyles.Contains(connection.Style))
                {
                    // The far end is whichever endpoint is a BlockShape other than this connector;
                    // it is null if there is none.
                    var target = new IShape[] { connection.Source, connection.Target }.OfType<BlockShape>().FirstOrDefault(x => !netconn.Equals(x));
                    if (!this.diagram.DeviceBlock.UseLegacyRouting)
                    {
                        if (target != null && target.Visibility == Visibility.Visible)
                        {
                            count++;
                        }
                    }
                    else
                    {
                        if (target != null)
                        {
                            if (target.Block is NetConnectorBlock)
                            {
                                if (this.diagram.TraceNetConnectorToBlocks(target, true, connection).Any())
                                {
                                    count++;
                                }
                            }
                            else if (target.Visibility == Visibility.Visible)
                            {
                                count++;
                            }

                            // With a single connection to a shape that also has only one
                            // connection, this bonus makes count reach 1 even when the far end is
                            // hidden, so 1 == 1 keeps the connector visible.
                            if (netconnections.Count == 1 && this.diagram.GetConnections(target).Count() == 1)
                            {
                                count++;
                            }
                        }
                    }
                }
            }

            return count > 1 || count == netconnections.Count;
        }

        /// <summary>
        /// In design mode a dangling connection is visible and dashed styles get no special case.
        /// Outside design mode a dashed connection is always hidden.
        /// </summary>
        private bool GetConnectionVisibility(RadDiagramConnection connection)
        {
            if (this.diagram.IsDesignMode)
            {
                if (connection.Source == null || connection.Target == null)
                {
                    return true;
                }
            }

            if (!this.diagram.IsDesignMode && DashedStyles.Contains(connection.Style))
            {
                return false;
            }

            // Both endpoints must be visible BlockShapes, so a connection to any other kind of
            // shape is hidden.
            return new IShape[] { connection.Source, connection.Target }.OfType<BlockShape>().Count(x => x.Visibility == Visibility.Visible) >= 2;
        }
    }
}
