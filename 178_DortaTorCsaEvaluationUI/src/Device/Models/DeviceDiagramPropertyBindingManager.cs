/*
 * Keeps diagram shapes bound to boolean device parameters that control their visibility and
 * enabled state. The constructor subscribes to the diagram's item changes and registers each
 * visibility selector block already on the diagram. Selector blocks added or removed later are
 * registered or unregistered through OnDiagramItemsChanged. Registered selectors report removed
 * groups and changed binding keys, and these events rebind or clear the dependent shapes.
 * BindShapes rebinds every bound shape against the selectors' parameters plus the device's.
 * Dispose undoes the subscriptions and drops the diagram reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.UI.Device.Blocks;
using Telerik.Windows.Controls.Diagrams;

using DortaTor.Csa.Evaluation.Extensions;

using Block = DortaTor.Csa.Evaluation.Devices.Block;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.UI.Extensions;
using DortaTor.Csa;

namespace DortaTor.Csa.Evaluation.UI.Device.Models
{

    internal sealed class DeviceDiagramPropertyBindingManager : IDisposable
    {

        /// <summary>
        /// Set to null by Dispose, which checks it so that a second Dispose call does nothing.
        /// </summary>
        DeviceDiagram diagram;

        public DeviceDiagramPropertyBindingManager(DeviceDiagram diagram)
        {
            diagram.AssertNotNull(nameof(diagram));
            this.diagram = diagram;

            this.diagram.ItemsChanged += this.OnDiagramItemsChanged;
            // Selectors already on the diagram are registered here because ItemsChanged only
            // reports items that change after subscription.
            this.GetVisibilitySelectors().ForEach(this.RegisterVisibilitySelector);
        }

        public void BindShapes(IDevice device)
        {
            var shapesWithEnabled = new Dictionary<string, bool>();

            // Get all parameters required to be bound to.
            var parameters = this.GetVisibilitySelectors().SelectMany(x => x.Items).Select(x => x.VisibilityParameter).ToList();
            // Add any parameters from the device.
            if (device != null)
            { parameters.AddRange(device.GetDeviceParameters<bool>(true)); }

            // For all visible shapes, we rebind all of their parameters with the current parameter found in
            // the device by the stored id.  Might not be found in that case we leave it with no parameters.
            foreach (DeviceDiagramShape shape in this.diagram.Items.OfType<DeviceDiagramShape>().Where(x => !String.IsNullOrEmpty(x.VisibilityBindingParameterId)))
            {
                // Selector parameters come before device parameters in the list, so FirstOrDefault
                // prefers a selector parameter when both share a key. With no match, a pair
                // holding only the key keeps the shape's stored id without a live value.
                DeviceParameterKeyValuePair<bool> parameterPair = parameters.FirstOrDefault(x => x.Key == shape.VisibilityBindingParameterId)
                                                                  ?? new DeviceParameterKeyValuePair<bool>(shape.VisibilityBindingParameterId);
                // The shape's own inversion flag and page index are passed back unchanged, so only
                // the bound parameter is replaced.
                shape.SetVisibilityBindingParameter(shape.IsBindingPropertyInverted, parameterPair, shape.VisibilityBindingParameterPageIndex);
            }

            foreach (DeviceDiagramShape shape in this.diagram.Items.OfType<DeviceDiagramShape>().Where(x => !String.IsNullOrEmpty(x.EnabledBindingParameterId)))
            {
                // In any case we add this block as a processed one.
                shapesWithEnabled.Add(shape.Id, true);

                DeviceParameterKeyValuePair<bool> parameterPair = parameters.FirstOrDefault(x => x.Key == shape.EnabledBindingParameterId)
                                                                  ?? new DeviceParameterKeyValuePair<bool>(shape.EnabledBindingParameterId);
                // Note the argument order differs from SetVisibilityBindingParameter: page index
                // comes before the inversion flag.
                shape.SetEnableBindingParameter(parameterPair, shape.EnabledBindingParameterPageIndex, shape.IsEnablePropertyInverted);

            }

            // Block shapes whose block carries an enable binding key and that were not processed above are bound here.
            foreach (BlockShape shape in this.diagram.Items.OfType<BlockShape>().Where(x => !String.IsNullOrEmpty(x.Block.EnabledProperty.BindToDeviceParameterId)))
            {
                // This skips any shape already bound in the previous loop, so a shape-level enable
                // id takes precedence over its block's id. For example, a block shape with shape
                // id "p1" and block id "p2" stays bound to "p1".
                if (!shapesWithEnabled.Any(s => s.Key.Equals(shape.Id, StringComparison.Ordinal)))
                {
                    BlockProperty<bool> property = shape.Block.EnabledProperty;
                    DeviceParameterKeyValuePair<bool> parameterPair = parameters.FirstOrDefault(x => x.Key == property.BindToDeviceParameterId)
                                                                      ?? new DeviceParameterKeyValuePair<bool>(property.BindToDeviceParameterId);

                    // Here the inversion flag comes from the block's enable property, not from the
                    // shape. Recording the Id keeps a shape from being bound twice in this loop.
                    shape.SetEnableBindingParameter(parameterPair, shape.EnabledBindingParameterPageIndex, (property as EnableBlockProperty).IsPropertyInverted);
                    shapesWithEnabled.Add(shape.Id, true);
                }
            }
        }

        public void Dispose()
        {
            if (this.diagram != null)
            {
                this.diagram.ItemsChanged -= this.OnDiagramItemsChanged;
                this.GetVisibilitySelectors().ForEach(this.UnregisterVisibilitySelector);
                this.diagram = null;
            }
        }

        private void OnDiagramItemsChanged(object sender, DiagramItemsChangedEventArgs args)
        {
            // Only block shapes whose block is a visibility selector matter; other new or removed
            // items are ignored.
            args.NewItems.OfType<BlockShape>().Select(x => x.Block).OfType<VisibilityGroupSelectorBlock>().ForEach(this.RegisterVisibilitySelector);
            args.OldItems.OfType<BlockShape>().Select(x => x.Block).OfType<VisibilityGroupSelectorBlock>().ForEach(this.UnregisterVisibilitySelector);
        }

        private void RegisterVisibilitySelector(VisibilityGroupSelectorBlock selector)
        {
            // Ensure the names are unique.
            IEnumerable<string> names = this.diagram.BlockShapesOfType<VisibilityGroupSelectorBlock>()
                                            .Where(x => !x.Block.Equals(selector))
                                            .Select(x => x.DisplayName);
            // The selector itself is excluded from the compared names by the Equals filter, so its
            // current name does not count as a clash with itself.
            selector.DisplayName = selector.DisplayName.EnsureUniqueUsingUnderscoreCount(names);

            // These subscriptions must be matched by UnregisterVisibilitySelector, which Dispose
            // and item removal call.
            selector.VisibilityGroupRemoved += this.SelectorOnVisibilityGroupRemoved;
            selector.VisibilityBindingKeysChanged += this.SelectorOnVisibilityBindingKeysChanged;
        }

        private void UnregisterVisibilitySelector(VisibilityGroupSelectorBlock selector)
        {
            selector.VisibilityGroupRemoved -= this.SelectorOnVisibilityGroupRemoved;
            selector.VisibilityBindingKeysChanged -= this.SelectorOnVisibilityBindingKeysChanged;
        }

        /// <summary>
        /// Shapes whose visibility binding parameter equals the removed item's parameter value are
        /// reset to no parameter.
        /// </summary>
        private void SelectorOnVisibilityGroupRemoved(object sender, DortaTor.Csa.EventArgs<VisibilityGroupSelectorItem> args)
        {
            // If the visibility group was removed we need to make sure and unbind any dependent shapes and rebind them to no parameter.
            this.diagram.Items.OfType<DeviceDiagramShape>().Where(x => args.Data.VisibilityParameter.Value.Equals(x.VisibilityBindingParameter)).ForEach(
                x => x.SetVisibilityBindingParameter(null));
        }

        private void SelectorOnVisibilityBindingKeysChanged(object sender, EventArgs eventArgs)
        {
            VisibilityGroupSelectorBlock block = sender as VisibilityGroupSelectorBlock;
            if (block == null)
            {
                // This should never happen, but let's be safe.
                return;
            }

            foreach (VisibilityGroupSelectorItem item in block.Items)
            {
                DeviceParameterKeyValuePair<bool> pair = item.VisibilityParameter;
                // Each item's pair is reapplied to the shapes whose current binding parameter
                // equals that pair's value, so those shapes pick up the pair's new key.
                this.diagram.Items.OfType<DeviceDiagramShape>().Where(x => pair.Value.Equals(x.VisibilityBindingParameter)).ForEach(
                    x => x.SetVisibilityBindingParameter(pair));
            }

        }

        private IEnumerable<VisibilityGroupSelectorBlock> GetVisibilitySelectors()
        {
            // This is evaluated lazily against the current diagram items, so each caller sees the
            // selectors present at that moment.
            return this.diagram.Items.OfType<BlockShape>().Select(x => x.Block).OfType<VisibilityGroupSelectorBlock>();
        }
    }
}
