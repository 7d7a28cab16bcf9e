using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using DortaTor.Csa.Attributes;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.UI.Device.Blocks;
using DortaTor.Csa.Evaluation.UI.Device.Models;
using DortaTor.Csa.Evaluation.UI.Extensions;

namespace DortaTor.Csa.Evaluation.UI.Device.ViewModels
{
    /// <summary>
    ///     Handles binding the shape visibility to a device parameter
    /// </summary>
    public class ShapeVisibilityBindingSelectorViewModel :
        ViewModelBase
    {
        /// <summary>
        ///     Holds the available way to bind the shapes visibility to a device parameter
        /// </summary>
        private readonly List<DeviceParameterKeyValuePair<bool>> deviceParameters =
            new List<DeviceParameterKeyValuePair<bool>>();

        /// <summary>
        ///     Holds a reference to the diagram rendering the shape
        /// </summary>
        private readonly DeviceDiagram diagram;

        /// <summary>
        ///     Holds if the availableBindings should be calculated when the shapes are not visible
        /// </summary>
        private bool calculateWhenInvisible = true;

        /// <summary>
        ///     Holds if there are available bindings.
        /// </summary>
        private bool hasAvailableBindings;

        /// <summary>
        ///     Holds the parameter page index used to set the visibility of the selected shapes
        /// </summary>
        private int parameterPageIndex;

        /// <summary>
        ///     Holds the device parameter the shuould be using to set the visibility of the selected shapes
        /// </summary>
        private DeviceParameterKeyValuePair<bool> selectedBinding;

        /// <summary>
        ///     Initializes a view model for the specified diagram.
        /// </summary>
        public ShapeVisibilityBindingSelectorViewModel(DeviceDiagram diagram)
        {
            diagram.AssertNotNull(nameof(diagram));

            this.diagram = diagram;
            this.diagram.DiagramDeviceChanged += OnDiagramDiagramDeviceChanged;
            this.diagram.SelectionChanged += OnDiagramSelectionChanged;

            // Add the default no visibility inding
            var noBinding = new DeviceParameterKeyValuePair<bool>("-no binding-",
                                                                  new VirtualParameter<bool>("-no binding-",
                                                                                             "No visibility binding",
                                                                                             true));

            // The "-no binding-" entry must stay at index 0: BuildAvailableBindings puts it first
            // with Take(1)/Skip(1), and OnDiagramDiagramDeviceChanged keeps only that first entry
            // when it clears the list.
            deviceParameters.Add(noBinding);
        }

        /// <summary>
        ///     Gets if there are bindings available
        /// </summary>
        public bool HasAvailableBindings
        {
            get { return hasAvailableBindings; }

            private set
            {
                // Notifies only on a real change, so repeated selection events do not raise
                // redundant updates.
                if (!Equals(hasAvailableBindings, value))
                {
                    hasAvailableBindings = value;
                    OnPropertyChanged(() => HasAvailableBindings);
                }
            }
        }

        /// <summary>
        ///     Gets the available bindings.
        /// </summary>
        public IEnumerable<DeviceParameterKeyValuePair<bool>> AvailableBindings { get; private set; }

        /// <summary>
        ///     Gets or sets the selected binding.
        /// </summary>
        public DeviceParameterKeyValuePair<bool> SelectedBinding
        {
            get { return selectedBinding; }

            set
            {
                if (!Equals(selectedBinding, value))
                {
                    selectedBinding = value;
                    // The shapes are updated here with the old page index. The ParameterPageIndex
                    // assignment below applies them again with the reset index.
                    SetVisibilityBindingOnSelectedShapes();

                    OnPropertyChanged(() => SelectedBinding);
                    // A paged parameter starts on page 0. Otherwise -1 means no page.
                    ParameterPageIndex = IsParameterPaged ? 0 : -1;
                    OnPropertyChanged(() => IsParameterPaged);
                    OnPropertyChanged(() => ParameterPageGroupName);
                    OnPropertyChanged(() => ParameterPageGroupNames);
                    OnPropertyChanged(() => IsCalculateSelectable);
                }
            }
        }

        /// <summary>
        ///     Returns true if the selected binding is a parameter page
        /// </summary>
        public bool IsParameterPaged
        {
            get
            {
                return this.selectedBinding != null &&
                       this.selectedBinding.Value is IPagedDeviceParameter;
            }
        }

        /// <summary>
        ///     The name of the parameter group the binding is a part of
        /// </summary>
        public string ParameterPageGroupName
        {
            get
            {
                var device = this.selectedBinding?.Value as IPagedDeviceParameter;

                if (device != null)
                {
                    return device.PageGroupInfo.PageGroupName;
                }

                return string.Empty;
            }
        }

        /// <summary>
        ///     The names of the parameter pages in this parameter group
        /// </summary>
        public IEnumerable<string> ParameterPageGroupNames
        {
            get
            {
                var device = this.selectedBinding?.Value as IPagedDeviceParameter;

                if (device != null)
                {
                    return device.PageGroupInfo.PageGroupPageNames;
                }

                return Enumerable.Empty<string>();
            }
        }

        /// <summary>
        ///     Gets or sets the selected parameter page index to use for the visibility of the shapes
        /// </summary>
        public int ParameterPageIndex
        {
            get
            {
                return parameterPageIndex;
            }

            set
            {
                // There is no equality check, so setting the same index still re-applies the
                // binding to all selected shapes.
                parameterPageIndex = value;

                SetVisibilityBindingOnSelectedShapes();

                OnPropertyChanged(() => ParameterPageIndex);
            }
        }

        /// <summary>
        ///     Can all the selected items calculate / not calculate have when not visible
        /// </summary>
        public bool IsCalculateSelectable
        {
            get
            {
                // All() is true on an empty selection. So this depends only on a binding being
                // selected when nothing is selected.
                return this.selectedBinding != null && this.diagram.SelectedItems.All(x => x is BlockShape);
            }
        }

        /// <summary>
        ///     Gets or sets if the availableBindings should be calculated when the shapes are not visible
        /// </summary>
        public bool CalculateWhenInvisible
        {
            get { return this.calculateWhenInvisible; }
            set
            {
                // No change notification is raised here. OnDiagramSelectionChanged raises it after
                // restoring the value from the shapes.
                this.calculateWhenInvisible = value;

                SetVisibilityBindingOnSelectedShapes();
            }
        }

        /// <summary>
        ///     Cleans up any resources being used.
        /// </summary>
        /// <param name="disposing">The dispose mode.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Both handlers are unsubscribed so the diagram no longer calls into this view
                // model after disposal.
                this.diagram.DiagramDeviceChanged -= OnDiagramDiagramDeviceChanged;
                this.diagram.SelectionChanged -= OnDiagramSelectionChanged;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        ///     Builds the collection of available bindings.
        /// </summary>
        private void BuildAvailableBindings()
        {
            // Rebuild the available options
            var ignore =
                this.diagram.SelectedItems.OfType<BlockShape>()
                    .Select(x => x.Block)
                    .OfType<VisibilityGroupSelectorBlock>();

            // Visibility group selector blocks that are in the selection are left out, so their
            // items are never offered as bindings for that selection.
            var visibilityGroupParameters =
                this.diagram.BlocksOfType<VisibilityGroupSelectorBlock>()
                    .Where(x => !ignore.Contains(x))
                    .SelectMany(x => x.Items)
                    .Select(x => x.VisibilityParameter)
                    .OrderBy(x => x.Key);

            // Order is "-no binding-", then the visibility group parameters sorted by key, then
            // the device's own boolean parameters. This is a deferred LINQ query, so it reads the
            // diagram's blocks and current selection again each time it is enumerated.
            this.AvailableBindings = this.deviceParameters.Take(1)
                .Concat(visibilityGroupParameters)
                .Concat(this.deviceParameters.Skip(1));

            this.OnPropertyChanged(() => AvailableBindings);
        }

        private void OnDiagramDiagramDeviceChanged(object sender, EventArgs<IDevice> args)
        {
            // Drops every device parameter but keeps the "-no binding-" entry at index 0. ToList
            // takes a copy first, so the list is not changed while it is being enumerated.
            this.deviceParameters.Skip(1).ToList().ForEach(x => this.deviceParameters.Remove(x));

            if (args.Data != null)
            {
                this.deviceParameters.AddRange(args.Data.GetDeviceParameters<bool>(true));
            }

            this.OnPropertyChanged(() => AvailableBindings);
        }

        private void OnDiagramSelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            var selectedShapes = this.diagram.SelectedItems.OfType<DeviceDiagramShape>().ToList();

            // With no shapes selected, the previous binding, page index and calculate flag are
            // kept as they are. Only the availability flag is cleared.
            if (!selectedShapes.Any())
            {
                HasAvailableBindings = false;
                return;
            }

            // Build the bindings based on the current selection
            HasAvailableBindings = true;
            BuildAvailableBindings();

            var bindings = selectedShapes.Select(s => s.VisibilityBindingParameterId).Distinct().ToList();

            var indices = selectedShapes.Select(s => s.VisibilityBindingParameterPageIndex).Distinct().ToList();

            var visibility = selectedShapes.OfType<BlockShape>().Select(s => s.CalculateWhenInvisible).Distinct().ToList();

            // The binding is shown only when every selected shape has the same non-null binding
            // id, page index and calculate flag. For example, two shapes bound to the same key but
            // with page indices 0 and 2 give indices.Count == 2, so nothing is selected. When no
            // BlockShape is selected, visibility is empty and the else branch runs.
            if (bindings.Count == 1 && indices.Count == 1 && visibility.Count == 1 && (bindings[0]) != null)
            {
                // The fields are written directly to avoid the setters. The setters would write
                // the view model's state back onto the shapes before that state had been read from
                // them.
                this.selectedBinding =
                    this.AvailableBindings.FirstOrDefault(b => b.Key == bindings[0]);

                // Falls back to -1 when the stored key is not among the available bindings, for
                // example because the device changed.
                this.parameterPageIndex = this.selectedBinding != null ? indices[0] : -1;
                // The flag is written directly as well, so the shapes keep the binding, page
                // index and flag that were just read from them.
                this.calculateWhenInvisible = visibility.First();
            }
            else
            {
                this.selectedBinding = null;
                this.parameterPageIndex = -1;
            }

            // The fields were set without their setters, so every dependent property is raised
            // here by hand.
            OnPropertyChanged(() => SelectedBinding);
            OnPropertyChanged(() => IsParameterPaged);
            OnPropertyChanged(() => ParameterPageGroupName);
            OnPropertyChanged(() => ParameterPageGroupNames);
            OnPropertyChanged(() => ParameterPageIndex);
            OnPropertyChanged(() => IsCalculateSelectable);
            OnPropertyChanged(() => CalculateWhenInvisible);
        }

        /// <summary>
        ///     Sets the visibility on the selected shapes based on the binging set up in this view model
        /// </summary>
        private void SetVisibilityBindingOnSelectedShapes()
        {
            // Apply the operation to the selected shapes
            foreach (var shape in this.diagram.SelectedItems.OfType<DeviceDiagramShape>())
            {
                // A null binding with page index -1 is passed on as is when the selection was
                // mixed and the user has not picked a binding.
                shape.SetVisibilityBindingParameter(this.selectedBinding, this.parameterPageIndex);
                shape.CalculateWhenInvisible = CalculateWhenInvisible;
            }
        }
    }
}
