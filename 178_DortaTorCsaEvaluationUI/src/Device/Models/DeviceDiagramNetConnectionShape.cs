/*
 * Implements a net-connection diagram shape whose tooltip is either typed text or the value of a
 * parameter of the diagram's device. A private ParameterProvider holds a copy of the device's
 * parameters. A BoundParameter wraps that provider, puts a "-none-" entry in front of its list,
 * and holds both the bound parameter and the typed text. When the diagram raises
 * DiagramDeviceChanged, the shape refills the provider and rebinds the tooltip by the kept
 * parameter id. Serialization stores that id and a page index so that Deserialize can bind again.
 * Every property change on the binding refreshes the tooltip.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.UI.Device.Editors;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;
using Telerik.Windows.Diagrams.Core;

namespace DortaTor.Csa.Evaluation.UI.Device.Models
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public sealed class DeviceDiagramNetConnectionShape : NetConnectionShape
    {
        /// <summary>
        /// Shared with ToolTipBinding, so calling SetDevice here also changes the list the binding
        /// offers.
        /// </summary>
        private ParameterProvider provider;
        /// <summary>
        /// The parameter key used for (re)binding. It is kept even when no current parameter
        /// matches, so a later device that has the key binds again.
        /// </summary>
        private string toolTipParameterName;
        private DeviceDiagram diagram;
        private bool disposed;

        /// <summary>
        /// Has no diagram and a provider without a device, so HasDevice is false and nothing can be
        /// bound.
        /// </summary>
        public DeviceDiagramNetConnectionShape()
            : this(null, new ParameterProvider())
        {
        }

        public DeviceDiagramNetConnectionShape(DeviceDiagram diagram, IDevice device)
            : this(diagram, new ParameterProvider(device))
        {
        }

        /// <summary>
        /// Runs after the chained constructors have loaded the device's parameters, so the name can
        /// be found at once. An unknown name leaves the tooltip unbound.
        /// </summary>
        public DeviceDiagramNetConnectionShape(DeviceDiagram diagram, IDevice device, string toolTipParameter)
            : this(diagram, device)
        {
            toolTipParameterName = toolTipParameter;
            BindParameter(ToolTipBinding, toolTipParameterName);
        }

        /// <summary>
        /// ToolTipBinding must exist before its PropertyChanged is hooked, and the provider must be
        /// assigned before the binding is built on it.
        /// </summary>
        private DeviceDiagramNetConnectionShape(DeviceDiagram diagram, ParameterProvider provider)
        {
            SetDiagram(diagram);

            this.provider = provider;

            ToolTipBinding = new BoundParameter<string>(this.provider);

            this.ToolTipBinding.PropertyChanged += OnToolTipParameterChange;
        }

        public IDeviceParameterBinding<string> ToolTipBinding { get; private set; }

        public bool HasDevice => this.provider.HasDevice;

        public bool HasDiagram { get; private set; }

        /// <summary>
        /// Reading returns the typed text even while a parameter is bound; RefreshToolTip is what
        /// shows the parameter's value.
        /// </summary>
        public override string ToolTipText
        {
            get => this.ToolTipBinding.Data;
            set
            {
                // Setting Data also raises the binding's own change events, and through
                // OnToolTipParameterChange these refresh the shown tooltip.
                if (this.ToolTipBinding.Data != value)
                {
                    this.ToolTipBinding.Data = value;
                    this.OnPropertyChanged("ToolTipText");
                }
            }
        }

        public override Type PropertiesEditorType => typeof(DeviceDiagramNetConnectionPropertiesEditor);

        /// <summary>
        /// Writes "ToolTipBindingParameter" and "ToolTipBindingPageIndex" only while a parameter is
        /// bound, so an unbound shape stores neither key.
        /// </summary>
        public override SerializationInfo Serialize()
        {
            var info = base.Serialize();

            if (this.ToolTipBinding.BindToDeviceParameter != null)
            {
                info[nameof(ToolTipBinding) + "Parameter"] = this.ToolTipBinding.BindToDeviceParameter.UniqueId;
                info[nameof(ToolTipBinding) + "PageIndex"] = this.ToolTipBinding.BindToDeviceParameterPageIndex;
            }

            return info;
        }

        public override void Deserialize(SerializationInfo info)
        {
            base.Deserialize(info);

            // Binding here uses the provider's current device parameters. If no device is set yet,
            // the lookup finds nothing, and the kept name binds it on a later device change.
            this.toolTipParameterName = info[nameof(ToolTipBinding) + "Parameter"].SafeCast(string.Empty);
            BindParameter(this.ToolTipBinding, this.toolTipParameterName);
            // Falls back to -1 when no page index was stored.
            this.ToolTipBinding.BindToDeviceParameterPageIndex = info[nameof(ToolTipBinding) + "PageIndex"].SafeCast(-1);
        }

        /// <summary>
        /// A null device keeps the provider's current parameters, but the diagram is always
        /// replaced, and a null diagram only unsubscribes.
        /// </summary>
        public void UpdateDiagramInformation(IDevice device, DeviceDiagram diagram)
        {
            this.SetDiagram(diagram);

            if (device != null)
            {
                this.provider.SetDevice(device);
            }
        }

        /// <summary>
        /// The disposed flag stops a second call from unhooking handlers twice.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing && !this.disposed)
            {
                if (this.diagram != null)
                {
                    this.diagram.DiagramDeviceChanged -= this.OnDeviceChanged;
                }

                this.ToolTipBinding.PropertyChanged -= this.OnToolTipParameterChange;

                this.diagram = null;
                this.disposed = true;
            }
        }

        protected override void RefreshToolTip()
        {
            // Unbound, the typed text is shown. Bound, the parameter's Data is shown as text; for
            // example, a parameter holding 5 gives "5".
            this.RefreshToolTip(this.ToolTipBinding.BindToDeviceParameter == null ? this.ToolTipBinding.Data : this.ToolTipBinding.BindToDeviceParameter?.Data.ToString());
        }

        /// <summary>
        /// SetDiagram unsubscribes from any earlier diagram before subscribing, so only one
        /// handler is attached at a time.
        /// </summary>
        private void SetDiagram(DeviceDiagram diagram)
        {
            if (this.diagram != null)
            {
                this.diagram.DiagramDeviceChanged -= this.OnDeviceChanged;
            }

            this.diagram = diagram;

            if (this.diagram != null)
            {
                this.diagram.DiagramDeviceChanged += this.OnDeviceChanged;
            }

            // Mirrors whether a diagram is currently attached.
            this.HasDiagram = this.diagram != null;
        }

        private void OnDeviceChanged(object sender, EventArgs<IDevice> e)
        {
            // The name is the bound parameter's unique id, the key it was found by. The provider
            // may already hold the new device's parameters here.
            var bound = this.ToolTipBinding.BindToDeviceParameter;
            if (bound != null)
            {
                this.toolTipParameterName = bound.UniqueId;
            }

            // The id was taken before this call because SetDevice swaps in the new parameters, and
            // the stale bound object is then replaced by a lookup in them. If the new device has
            // no such id, the binding becomes null while the name stays.
            this.provider.SetDevice(e.Data);
            this.BindParameter(this.ToolTipBinding, this.toolTipParameterName);
        }

        private void OnToolTipParameterChange(object sender, PropertyChangedEventArgs e)
        {
            this.RefreshToolTip();
        }

        /// <summary>
        /// When no key matches, FirstOrDefault returns a default pair whose Value is null, so an
        /// unknown or empty name unbinds.
        /// </summary>
        private void BindParameter(IDeviceParameterBinding bindable, string name)
        {
            bindable.BindToDeviceParameter = this.provider.AvailableDeviceParameters.FirstOrDefault(p => p.Key == name).Value;
        }

        /// <summary>
        /// Copies a device's parameters into a dictionary keyed by parameter key. Every SetDevice,
        /// including one with null, raises an AvailableDeviceParameters change, which
        /// BoundParameter passes on.
        /// </summary>
        private class ParameterProvider : ViewModelBase, IDeviceParameterProvider
        {
            private Dictionary<string, IDeviceParameter> parameters = new Dictionary<string, IDeviceParameter>();

            public ParameterProvider(IDevice device)
            {
                SetDevice(device);
            }

            public ParameterProvider()
                : this(null)
            {
            }

            public bool HasDevice { get; set; }

            public IEnumerable<KeyValuePair<string, IDeviceParameter>> AvailableDeviceParameters => this.parameters.AsEnumerable();

            public void SetDevice(IDevice device)
            {
                // Clearing first keeps the old device's parameters from lingering. Dictionary.Add
                // throws if two entries share a key.
                this.parameters.Clear();
                this.HasDevice = device != null;

                if (device != null)
                {
                    foreach (var parameter in device.GetDeviceParameters(true))
                    {
                        this.parameters.Add(parameter.Key, parameter.Value);
                    }
                }

                this.OnPropertyChanged("AvailableDeviceParameters");
            }
        }

        /// <summary>
        /// Holds the tooltip binding: the chosen device parameter, its page index, and the typed
        /// Data. Where an enumeration parameter is bound, it maps Data to and from display values.
        /// </summary>
        private class BoundParameter<TData> : ViewModelBase, IDeviceParameterProvider, IDeviceParameterBinding<TData>
            where TData : IEquatable<TData>
        {
            /// <summary>
            /// A sentinel offered as the first choice; picking it clears the binding.
            /// </summary>
            private readonly IDeviceParameter unboundParameter = new VirtualParameter<bool>("-none-", string.Empty, true, DortaTor.Csa.UI.Widgets.Filler);

            private readonly ParameterProvider provider;

            private int index;
            private IDeviceParameter bound;

            private List<EnumerationElementLookup<TData>> extendedValues = new List<EnumerationElementLookup<TData>>();
            private bool disposed;
            private TData data;

            public BoundParameter(ParameterProvider provider)
            {
                this.provider = provider;
                this.provider.PropertyChanged += OnAvailableDeviceParametersChange;
            }

            public IEnumerable<KeyValuePair<string, IDeviceParameter>> AvailableDeviceParameters => this.provider.AvailableDeviceParameters.Prepend(new KeyValuePair<string, IDeviceParameter>(this.unboundParameter.UniqueId, this.unboundParameter));

            public IDeviceParameter BindToDeviceParameter
            {
                get => this.bound;
                set
                {
                    if (this.bound != value)
                    {
                        // Maps the sentinel to null, so BindToDeviceParameter never returns the
                        // sentinel itself.
                        this.bound = ReferenceEquals(value, this.unboundParameter) ? null : value;
                        this.OnPropertyChanged("BindToDeviceParameter");
                    }
                }
            }

            public int BindToDeviceParameterPageIndex
            {
                get => this.index;
                set
                {
                    if (this.index != value)
                    {
                        this.index = value;
                        this.OnPropertyChanged("BindToDeviceParameterPageIndex");
                    }
                }
            }

            /// <summary>
            /// False for no binding, an empty id, or the id "virtual-parameter-".
            /// </summary>
            public bool HasBinding
            {
                get
                {
                    var bound = this.BindToDeviceParameter?.UniqueId;
                    return !string.IsNullOrEmpty(bound) && bound != "virtual-parameter-";
                }
            }

            public bool HasEnumerationBinding
            {
                get
                {
                    if (!this.HasBinding)
                    {
                        return false;
                    }

                    return this.BindToDeviceParameter.Validator.Type == ValidatorType.Enumeration;
                }
            }

            public TData Data
            {
                get => this.data;
                set
                {
                    if (!Equals(this.data, value))
                    {
                        this.data = value;
                        this.OnPropertyChanged("Data");
                        this.OnPropertyChanged("ExtendedData");
                    }
                }
            }

            /// <summary>
            /// With an enumeration binding, Data is mapped through extendedValues from Value to
            /// LookupValue. With no match, or with no enumeration binding, Data is returned
            /// unchanged.
            /// </summary>
            public TData ExtendedData
            {
                get
                {
                    if (this.HasEnumerationBinding)
                    {
                        var ev = this.extendedValues.FirstOrDefault(x => Equals(x.Value, this.data));
                        return ev != null
                            ? ev.LookupValue
                            : this.Data;
                    }

                    return this.Data;
                }

                // The reverse lookup goes from LookupValue to Value. An unmatched value leaves
                // Data as it is, yet both change events are still raised, which refreshes the
                // owner's tooltip.
                set
                {
                    if (this.HasEnumerationBinding)
                    {
                        var ev = this.extendedValues.FirstOrDefault(x => Equals(x.LookupValue, value));

                        this.Data = ev == null ? this.Data : ev.Value;
                    }
                    else
                    {
                        this.Data = value;
                    }

                    this.OnPropertyChanged("Data");
                    this.OnPropertyChanged("ExtendedData");
                }
            }

            public IEnumerable<EnumerationElementLookup<TData>> ExtendedValues => this.extendedValues.AsReadOnly();

            /// <summary>
            /// Returns a snapshot list of only the enabled entries.
            /// </summary>
            public IEnumerable<EnumerationElementLookup<TData>> EnabledExtendedValues => this.extendedValues.Where(x => x.Enabled).ToList().AsReadOnly();

            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);

                if (disposing && !disposed)
                {
                    disposed = true;
                    this.provider.PropertyChanged -= OnAvailableDeviceParametersChange;
                }
            }

            /// <summary>
            /// Forwards only the provider's list change, so the binding's listeners see the new
            /// parameter choices.
            /// </summary>
            private void OnAvailableDeviceParametersChange(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == "AvailableDeviceParameters")
                {
                    this.OnPropertyChanged("AvailableDeviceParameters");
                }
            }
        }
    }
}
