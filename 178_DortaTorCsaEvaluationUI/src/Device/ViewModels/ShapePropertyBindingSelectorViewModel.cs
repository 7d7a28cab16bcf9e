/*
 * A view model that picks a visibility binding and an enable binding, both boolean device
 * parameters, for the shapes selected in a device diagram, and writes those choices back to each
 * selected DeviceDiagramShape. The constructor subscribes to the diagram's device-changed and
 * selection-changed events, and Dispose removes both handlers. A device change refills the
 * parameter list behind a fixed no-binding entry. A selection change rebuilds AvailableBindings
 * and loads the shapes' current values into the backing fields. The public setters push state back
 * through SetVisibilityBindingOnSelectedShapes or SetEnableBindingOnSelectedShapes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.UI.Device.Blocks;
using DortaTor.Csa.Evaluation.UI.Device.Models;
using DortaTor.Csa.Evaluation.UI.Extensions;

namespace DortaTor.Csa.Evaluation.UI.Device.ViewModels
{
    public class ShapePropertyBindingSelectorViewModel : ViewModelBase
    {
        private readonly DeviceDiagram diagram;
        /// <summary>
        /// Index 0 always holds the no-binding entry added by the constructor; the device-changed
        /// handler replaces only the entries after it, and BuildAvailableBindings relies on that
        /// position to list it first.
        /// </summary>
        private readonly List<DeviceParameterKeyValuePair<bool>> deviceParameters = new List<DeviceParameterKeyValuePair<bool>>();
        private DeviceParameterKeyValuePair<bool> selectedBinding;
        private DeviceParameterKeyValuePair<bool> selectedEnableBinding;
        private bool invertEnabledBinding;
        private bool hasAvailableBindings;
        private bool displayInvertVisibilityBinding;
        private bool invertBinding;
        /// <summary>
        /// Holds -1 when no paged parameter is selected and is reset to 0 when a paged one is
        /// chosen; the enable binding is also written with this value.
        /// </summary>
        private int parameterPageIndex;
        private bool displayInvertedCheckBox;

        public ShapePropertyBindingSelectorViewModel(DeviceDiagram diagram)
        {
            diagram.AssertNotNull(nameof(diagram));

            this.diagram = diagram;
            // Both handlers are removed in Dispose; otherwise the diagram keeps this view model
            // reachable through its events.
            this.diagram.DiagramDeviceChanged += this.OnDiagramDiagramDeviceChanged;
            this.diagram.SelectionChanged += this.OnDiagramSelectionChanged;

            // The placeholder is an ordinary, non-null pair, so choosing it still counts as a
            // selection: DisplayInvertVisibilityBinding becomes true and IsCalculateSelectable can
            // be true.
            var noBinding = new DeviceParameterKeyValuePair<bool>(
                "-no binding-",
                new VirtualParameter<bool>("-no binding-", "No visibility binding", true));

            this.deviceParameters.Add(noBinding);
        }
        
        public bool DisplayInvertVisibilityBinding
        {
            get { return this.displayInvertVisibilityBinding; }
            set
            {
                if (this.displayInvertVisibilityBinding != value)
                {
                    this.displayInvertVisibilityBinding = value;
                    this.OnPropertyChanged(nameof(DisplayInvertVisibilityBinding));
                }
            }
        }

        /// <summary>
        /// Reads and writes the invertBinding field; a change is pushed to the selected shapes
        /// together with the current binding and page index.
        /// </summary>
        public bool InvertVisibility
        {
            get { return this.invertBinding; }
            set
            {
                if (this.invertBinding != value)
                {
                    this.invertBinding = value;
                    OnPropertyChanged(nameof(this.InvertVisibility));
                    this.SetVisibilityBindingOnSelectedShapes();
                }
            }
        }

        public bool HasAvailableBindings
        {
            get { return this.hasAvailableBindings; }
            private set
            {
                if (this.hasAvailableBindings != value)
                {
                    this.hasAvailableBindings = value;
                    this.OnPropertyChanged(nameof(this.HasAvailableBindings));
                }
            }
        }
        
        public DeviceParameterKeyValuePair<bool> SelectedBinding
        {
            get { return this.selectedBinding; }
            set
            {
                // The order matters: shapes are first written with the old page index, then the
                // ParameterPageIndex assignment writes them again. Example: picking a paged
                // parameter while the index is 3 writes 3, then 0; picking an unpaged one writes
                // 3, then -1.
                if (!Equals(this.selectedBinding, value))
                {
                    this.selectedBinding = value;
                    this.SetVisibilityBindingOnSelectedShapes();
                    this.OnPropertyChanged(nameof(this.SelectedBinding));
                    this.ParameterPageIndex = this.IsParameterPaged ? 0 : -1;
                    this.OnPropertyChanged(nameof(this.IsParameterPaged));
                    this.OnPropertyChanged(nameof(this.ParameterPageGroupName));
                    this.OnPropertyChanged(nameof(this.ParameterPageGroupNames));
                    // The invert check box shows for any selection, including the placeholder, and
                    // hides only for null.
                    this.DisplayInvertVisibilityBinding = (this.selectedBinding != null);
                    this.OnPropertyChanged(nameof(IsCalculateSelectable));
                }
            }
        }

        public DeviceParameterKeyValuePair<bool> SelectedEnableBinding
        {
            get { return this.selectedEnableBinding; }
            set
            {
                if (!Equals(this.selectedEnableBinding, value))
                {
                    this.selectedEnableBinding = value;
                    this.SetEnableBindingOnSelectedShapes();
                    this.OnPropertyChanged(nameof(this.SelectedEnableBinding));
                    // The page index is not changed here; the enable binding is written with
                    // whatever index the visibility binding currently uses.
                    this.OnPropertyChanged(nameof(this.ParameterPageIndex));
                    this.OnPropertyChanged(nameof(this.IsParameterPaged));
                    this.OnPropertyChanged(nameof(this.ParameterPageGroupName));
                    this.OnPropertyChanged(nameof(this.ParameterPageGroupNames));
                    this.DisplayInvertedCheckBox = (this.selectedEnableBinding != null);
                }
            }
        }

        public bool DisplayInvertedCheckBox
        {
            get { return this.displayInvertedCheckBox; }
            set
            {
                if (this.displayInvertedCheckBox != value)
                {
                    this.displayInvertedCheckBox = value;
                    this.OnPropertyChanged(nameof(this.DisplayInvertedCheckBox));
                }
            }
        }

        public bool IsParameterPaged
        {
            get
            {
                return this.selectedBinding != null && this.selectedBinding.Value is IPagedDeviceParameter;
            }
        }

        public string ParameterPageGroupName
        {
            get
            {
                var parameter = (this.selectedBinding == null) ? null : this.selectedBinding.Value as IPagedDeviceParameter;
                // Non-paged or null selections give an empty group name rather than null.
                return (parameter != null) ? parameter.PageGroupInfo.PageGroupName : string.Empty;
            }
        }

        public IEnumerable<string> ParameterPageGroupNames
        {
            get
            {
                var parameter = (this.selectedBinding == null) ? null : this.selectedBinding.Value as IPagedDeviceParameter;
                return (parameter != null) ? parameter.PageGroupInfo.PageGroupPageNames : Enumerable.Empty<string>();
            }
        }

        public int ParameterPageIndex
        {
            get { return this.parameterPageIndex; }
            // There is no equality check, so every assignment, even of the same value, rewrites
            // all selected shapes and raises a change.
            set
            {
                this.parameterPageIndex = value;
                this.SetVisibilityBindingOnSelectedShapes();
                this.OnPropertyChanged(nameof(this.ParameterPageIndex));
            }
        }

        /// <summary>
        /// Starts as true and keeps its value when the selection holds no BlockShape, because the
        /// selection handler then falls back to it.
        /// </summary>
        private bool calculateWhenInvisible = true;

        public bool IsCalculateSelectable
        {
            get
            {
                // All returns true on an empty selection, so the result then depends only on
                // whether a binding is selected.
                return (this.SelectedBinding != null) && this.diagram.SelectedItems.All(x => x is BlockShape);
            }
        }

        public bool CalculateWhenInvisible
        {
            get { return this.calculateWhenInvisible; }
            // Goes through SetVisibilityBindingOnSelectedShapes, so the binding, invert flag and
            // page index are rewritten on every selected shape as well.
            set
            {
                this.calculateWhenInvisible = value;
                this.SetVisibilityBindingOnSelectedShapes();
            }
        }

        public bool InvertEnabledBinding
        {
            get { return this.invertEnabledBinding; }
            // Like ParameterPageIndex, this setter has no equality check and writes the shapes on
            // every assignment.
            set
            {
                this.invertEnabledBinding = value;
                this.OnPropertyChanged(nameof(this.InvertEnabledBinding));
                this.SetEnableBindingOnSelectedShapes();
            }
        }

        /// <summary>
        /// Stays null until the first non-empty selection, since only BuildAvailableBindings
        /// assigns it.
        /// </summary>
        public IEnumerable<DeviceParameterKeyValuePair<bool>> AvailableBindings { get; private set; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.diagram.DiagramDeviceChanged -= this.OnDiagramDiagramDeviceChanged;
                this.diagram.SelectionChanged -= this.OnDiagramSelectionChanged;
            }
            base.Dispose(disposing);
        }

        private void BuildAvailableBindings()
        {
            // Selector blocks that are themselves selected are excluded, so their own items'
            // visibility parameters are not offered to them.
            var ignore = this.diagram.SelectedItems.OfType<BlockShape>().Select(x => x.Block).OfType<VisibilityGroupSelectorBlock>();

            var widgetBindings = this.diagram.BlocksOfType<VisibilityGroupSelectorBlock>()
                .Where(x => !ignore.Contains(x))
                .SelectMany(x => x.Items)
                .Select(x => x.VisibilityParameter)
                .OrderBy(x => x.Key);

            // Result order is the placeholder, then selector-block parameters sorted by key, then
            // device parameters. Take and Skip over the list are deferred, so each enumeration
            // sees deviceParameters as it is at that moment.
            this.AvailableBindings = Enumerable.Empty<DeviceParameterKeyValuePair<bool>>()
                .Concat(this.deviceParameters.Take(1))
                .Concat(widgetBindings)
                .Concat(this.deviceParameters.Skip(1));

            this.OnPropertyChanged(nameof(this.AvailableBindings));
        }

        private void OnDiagramDiagramDeviceChanged(object sender, EventArgs<Devices.Interfaces.IDevice> args)
        {
            // The tail is copied with ToList before removal because removing from a List while
            // enumerating it throws; the placeholder at index 0 survives.
            this.deviceParameters.Skip(1).ToList().ForEach(x => this.deviceParameters.Remove(x));

            if (args.Data != null)
            {
                this.deviceParameters.AddRange(args.Data.GetDeviceParameters<bool>(includeComputed: true));
            }

            // AvailableBindings is not rebuilt here; the change notification makes the view
            // enumerate it again, and the deferred Skip then yields the new device parameters.
            OnPropertyChanged("AvailableBindings");
        }

        private void OnDiagramSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs args)
        {
            var shapes = this.diagram.SelectedItems.OfType<DeviceDiagramShape>().ToList();
            // With no diagram shapes selected the handler returns early, leaving the previous
            // selections in the fields and on screen.
            if (!shapes.Any())
            {
                this.HasAvailableBindings = false;
                return;
            }

            this.HasAvailableBindings = true;

            this.BuildAvailableBindings();

            var bindings = shapes.Select(s => s.VisibilityBindingParameterId).Distinct().ToList();

            var bindingPageIndexes = shapes.Select(s => s.VisibilityBindingParameterPageIndex).Distinct().ToList();

            var calculateWhenInvisible = shapes.OfType<BlockShape>().Select(s => s.CalculateWhenInvisible).Distinct().ToList();

            // A shared value is shown only when every shape has the same non-null key and page
            // index and the block shapes agree on the calculate flag; a selection with no block
            // shapes passes that test with zero values. Example: two shapes on key A, pages 2 and
            // 1, give two page indexes, so the selection is cleared.
            if ((bindings.Count == 1) && (bindingPageIndexes.Count == 1) && (calculateWhenInvisible.Count <= 1) && (bindings[0] != null))
            {
                // The backing fields are set directly, so the shapes keep the binding, invert flag,
                // page index and calculate flag that were just read from them, even when the
                // stored key is not among the available bindings.
                this.selectedBinding = this.AvailableBindings.FirstOrDefault(b => b.Key == bindings[0]);

                // The invert flag comes from the first shape only; it is not checked against the
                // others.
                this.invertBinding = shapes[0].IsBindingPropertyInverted;

                // When the stored key is not found among the available bindings, the index falls
                // back to -1, matching the no-selection state.
                this.parameterPageIndex = (this.selectedBinding == null) ? -1 : bindingPageIndexes[0];
                // DefaultIfEmpty keeps the current flag when no BlockShape is selected, so First
                // never throws here.
                this.calculateWhenInvisible = calculateWhenInvisible.DefaultIfEmpty(this.calculateWhenInvisible).First();
            }
            else
            {
                // Fields are cleared without the setters, so mixed or unbound shapes are not
                // rewritten just by being selected.
                this.selectedBinding = null;
                this.parameterPageIndex = -1;
            }

            // The enable binding is checked on its own, independent of the visibility result
            // above.
            var enabledBindings = shapes.Select(s => s.EnabledBindingParameterId).Distinct().ToList();
            if ((enabledBindings.Count == 1) && (enabledBindings[0] != null))
            {
                // The backing fields are set directly, so the shapes keep their enable binding and
                // invert flag, even when the stored key is not among the available bindings.
                this.invertEnabledBinding = shapes[0].IsEnablePropertyInverted;
                this.selectedEnableBinding = this.AvailableBindings.FirstOrDefault(b => b.Key == enabledBindings[0]);
                this.displayInvertedCheckBox = this.selectedEnableBinding != null;
            }
            else
            {
                this.selectedEnableBinding = null;
                this.displayInvertedCheckBox = false;
            }

            // The fields above bypassed their setters, so every dependent property is announced
            // here for the view to reread.
            this.OnPropertyChanged(nameof(this.SelectedEnableBinding));
            this.OnPropertyChanged(nameof(this.InvertEnabledBinding));
            this.OnPropertyChanged(nameof(this.SelectedBinding));
            this.OnPropertyChanged(nameof(this.InvertVisibility));
            this.OnPropertyChanged(nameof(this.IsParameterPaged));
            this.OnPropertyChanged(nameof(this.ParameterPageGroupName));
            this.OnPropertyChanged(nameof(this.ParameterPageGroupNames));
            this.OnPropertyChanged(nameof(this.ParameterPageIndex));
            this.OnPropertyChanged(nameof(this.IsCalculateSelectable));
            this.OnPropertyChanged(nameof(this.CalculateWhenInvisible));
            this.OnPropertyChanged(nameof(this.DisplayInvertedCheckBox));
            // Set through the property so the change is raised only when the value actually
            // differs.
            this.DisplayInvertVisibilityBinding = (this.selectedBinding != null);
        }

        private void SetVisibilityBindingOnSelectedShapes()
        {
            // Every selected DeviceDiagramShape receives the same values; other selected items are
            // skipped.
            foreach (var shape in this.diagram.SelectedItems.OfType<DeviceDiagramShape>())
            {
                shape.SetVisibilityBindingParameter(this.invertBinding, this.selectedBinding, this.parameterPageIndex);
                // The calculate flag is written to every diagram shape, not only to block shapes.
                shape.CalculateWhenInvisible = this.CalculateWhenInvisible;
            }
        }

        private void SetEnableBindingOnSelectedShapes()
        {
            foreach (var shape in this.diagram.SelectedItems.OfType<DeviceDiagramShape>())
            {
                // The enable binding reuses the visibility page index, since there is no separate
                // page index for it.
                shape.SetEnableBindingParameter(this.selectedEnableBinding, this.parameterPageIndex, this.invertEnabledBinding);
            }
        }
    }
}
