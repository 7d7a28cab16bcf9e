/*
 * Keeps a diagram shape's visibility and enabled state in step with two bool device parameters.
 * Each setter stores the parameter's id, inversion and page, then subscribes to the page's own
 * parameter through Rehook. Its DataChanged events bring ApplyVisibility or ApplyEnabled back to
 * the shape's dispatcher thread. Serialize and Deserialize carry only the ids, pages and flags, so
 * a shape read back from XML stays unbound until a Set method hands it a parameter again. Dispose
 * unsubscribes from both parameters.
 */
using System;
using System.Windows;
using System.Windows.Media;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using Telerik.Windows.Controls;
using Telerik.Windows.Diagrams.Core;

namespace DortaTor.Csa.Evaluation.UI.Device.Models
{
    /// <summary>
    /// A shape of a device diagram: it knows whether the diagram runs, can be shown or hidden by a bool
    /// device parameter and enabled by another, and keeps the ids of both parameters when saved.
    /// </summary>
    public abstract class DeviceDiagramShape : RadDiagramShape, IDisposable
    {
        private bool isRuntimeMode;
        private string displayName;
        private bool isBindingPropertyInverted;
        private bool isEnablePropertyInverted;
        private IDeviceParameter<bool> visibilityParameter;
        /// <summary>
        /// The parameter whose DataChanged this shape is subscribed to: the page's wrapper that
        /// Page picked, or the bound parameter itself. It is kept apart from visibilityParameter so
        /// the exact object subscribed to can be unsubscribed later.
        /// </summary>
        private IDeviceParameter<bool> hookedVisibilityParameter;
        private IDeviceParameter<bool> enabledParameter;
        private IDeviceParameter<bool> hookedEnabledParameter;

        /// <summary>
        /// Gets or sets whether the diagram runs (true) or is being designed (false).
        /// </summary>
        public virtual bool IsRuntimeMode
        {
            get => this.isRuntimeMode;
            set
            {
                // The guard skips the change notification and the visibility pass when the value
                // is unchanged, as when the diagram sets the mode on every shape.
                if (this.isRuntimeMode != value)
                {
                    this.isRuntimeMode = value;
                    this.OnPropertyChanged(nameof(this.IsRuntimeMode));
                    // Leaving runtime mode shows the shape whatever its parameter holds. Entering
                    // runtime mode applies the parameter again.
                    this.ApplyVisibility();
                }
            }
        }

        public virtual string DisplayName
        {
            get => this.displayName;
            set
            {
                this.displayName = value;
                this.OnPropertyChanged(nameof(this.DisplayName));
            }
        }

        public virtual string Description => null;

        /// <summary>
        /// Gets the type of the view that edits the shape at design time.
        /// </summary>
        public virtual Type PropertiesEditorType => null;

        /// <summary>
        /// Gets or sets whether the shape's block keeps calculating while the shape is hidden.
        /// </summary>
        public bool CalculateWhenInvisible { get; set; }

        public string VisibilityBindingParameterId { get; private set; }

        public int VisibilityBindingParameterPageIndex { get; private set; }

        public bool IsBindingPropertyInverted => this.isBindingPropertyInverted;

        public IDeviceParameter<bool> VisibilityBindingParameter => this.visibilityParameter;

        public string EnabledBindingParameterId { get; private set; }

        public int EnabledBindingParameterPageIndex { get; private set; }

        public bool IsEnablePropertyInverted => this.isEnablePropertyInverted;

        public IDeviceParameter<bool> EnabledBindingParameter => this.enabledParameter;

        public Brush NormalForegroundBrush => this.FindBrush("BlockNormalForegroundBrush", Brushes.Black);

        public Brush NormalSelectableBackgroundBrush => this.FindBrush("BlockNormalSelectableBackgroundBrush", Brushes.White);

        public Brush NormalNonSelectableBackgroundBrush => this.FindBrush("BlockNormalNonSelectableBackgroundBrush", Brushes.WhiteSmoke);

        public Brush DisabledForegroundBrush => this.FindBrush("BlockDisabledForegroundBrush", Brushes.Gray);

        public Brush DisabledBackgroundBrush => this.FindBrush("BlockDisabledBackgroundBrush", Brushes.LightGray);

        public Brush ErrorForegroundBrush => this.FindBrush("BlockErrorForegroundBrush", Brushes.Red);

        public Brush ErrorBackgroundBrush => this.FindBrush("BlockErrorBackgroundBrush", Brushes.MistyRose);

        public Brush ShadowBrush => this.FindBrush("BlockShadowBrush", Brushes.DarkGray);

        public Brush NoShadowBrush => this.FindBrush("BlockNoShadowBrush", Brushes.Transparent);

        /// <summary>
        /// Binds the shape's visibility to a bool parameter (null unbinds), keeping the inversion and page.
        /// </summary>
        public void SetVisibilityBindingParameter(DeviceParameterKeyValuePair<bool> parameter)
        {
            // These two overloads reuse the stored inversion, and this one also reuses the stored
            // page. So after Deserialize has restored them, binding the device's parameter keeps
            // the saved settings.
            this.SetVisibilityBindingParameter(this.isBindingPropertyInverted, parameter, this.VisibilityBindingParameterPageIndex);
        }

        public void SetVisibilityBindingParameter(DeviceParameterKeyValuePair<bool> parameter, int pageIndex)
        {
            this.SetVisibilityBindingParameter(this.isBindingPropertyInverted, parameter, pageIndex);
        }

        /// <summary>
        /// Binds the shape's visibility to a bool parameter: shown at run time while it is true (false when
        /// inverted). A pair without a parameter keeps the id, so that a later device can bind it.
        /// </summary>
        public void SetVisibilityBindingParameter(bool inverted, DeviceParameterKeyValuePair<bool> parameter, int pageIndex)
        {
            this.isBindingPropertyInverted = inverted;
            // An empty key is stored as null, so Serialize writes no id for it.
            this.VisibilityBindingParameterId = string.IsNullOrEmpty(parameter?.Key) ? null : parameter.Key;
            // A negative page index is stored as 0.
            this.VisibilityBindingParameterPageIndex = Math.Max(0, pageIndex);
            this.visibilityParameter = parameter?.Value;
            // Unsubscribes from the previous parameter before subscribing to the new one. A shape
            // rebound many times therefore handles each change once.
            this.Rehook(ref this.hookedVisibilityParameter, Page(this.visibilityParameter, this.VisibilityBindingParameterPageIndex), this.OnVisibilityParameterChanged);
            this.OnPropertyChanged(nameof(this.VisibilityBindingParameterId));
            this.ApplyVisibility();
        }

        /// <summary>
        /// Binds the shape's enabled state to a bool parameter (null unbinds).
        /// </summary>
        public virtual void SetEnableBindingParameter(DeviceParameterKeyValuePair<bool> parameter, int pageIndex, bool inverted)
        {
            this.isEnablePropertyInverted = inverted;
            this.EnabledBindingParameterId = string.IsNullOrEmpty(parameter?.Key) ? null : parameter.Key;
            this.EnabledBindingParameterPageIndex = Math.Max(0, pageIndex);
            this.enabledParameter = parameter?.Value;
            // A shape with a block leaves its own IsEnabled and parameter subscription untouched.
            // The block's enabled property does the binding.
            if (this is BlockShape blockShape && blockShape.Block != null)
            {
                // A block follows the parameter through its enabled property.
                var property = blockShape.Block.EnabledProperty;
                property.IsPropertyInverted = inverted;
                property.BindToDeviceParameterPageIndex = this.EnabledBindingParameterPageIndex;
                if (parameter?.Value != null)
                {
                    property.BindToDeviceParameter = parameter.Value;
                }
                else
                {
                    property.BindToDeviceParameter = null;
                    // With no parameter object, only the id is given to the property, so it can be
                    // resolved once a device is present.
                    property.BindToDeviceParameterId = this.EnabledBindingParameterId;
                }

                this.OnPropertyChanged(nameof(this.EnabledBindingParameterId));
                return;
            }

            this.Rehook(ref this.hookedEnabledParameter, Page(this.enabledParameter, this.EnabledBindingParameterPageIndex), this.OnEnabledParameterChanged);
            this.OnPropertyChanged(nameof(this.EnabledBindingParameterId));
            this.ApplyEnabled();
        }

        public override SerializationInfo Serialize()
        {
            var info = base.Serialize();
            info["VisibilityBindingParameterId"] = this.VisibilityBindingParameterId;
            // The invariant culture makes the saved number read back the same under any regional
            // setting.
            info["VisibilityBindingParameterPageIndex"] = this.VisibilityBindingParameterPageIndex.ToString(System.Globalization.CultureInfo.InvariantCulture);
            // bool.ToString writes "True" or "False", which bool.TryParse in Deserialize accepts.
            info["IsBindingPropertyInverted"] = this.isBindingPropertyInverted.ToString();
            info["EnabledBindingParameterId"] = this.EnabledBindingParameterId;
            info["EnabledBindingParameterPageIndex"] = this.EnabledBindingParameterPageIndex.ToString(System.Globalization.CultureInfo.InvariantCulture);
            info["IsEnablePropertyInverted"] = this.isEnablePropertyInverted.ToString();
            info["CalculateWhenInvisible"] = this.CalculateWhenInvisible.ToString();
            return info;
        }

        public override void Deserialize(SerializationInfo info)
        {
            // Only the stored ids and flags are restored here, and no parameter is hooked.
            // Visibility and enabled state stay as they are until a Set method runs.
            base.Deserialize(info);
            this.VisibilityBindingParameterId = info["VisibilityBindingParameterId"] as string;
            this.VisibilityBindingParameterPageIndex = (info["VisibilityBindingParameterPageIndex"] as string).SafeCast(0);
            // A missing or unreadable entry leaves the flag false, because TryParse sets its out
            // value to false when it fails.
            bool.TryParse(info["IsBindingPropertyInverted"] as string, out this.isBindingPropertyInverted);
            this.EnabledBindingParameterId = info["EnabledBindingParameterId"] as string;
            this.EnabledBindingParameterPageIndex = (info["EnabledBindingParameterPageIndex"] as string).SafeCast(0);
            bool.TryParse(info["IsEnablePropertyInverted"] as string, out this.isEnablePropertyInverted);
            bool.TryParse(info["CalculateWhenInvisible"] as string, out var calculate);
            this.CalculateWhenInvisible = calculate;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Passing null to Rehook removes the handler and clears the hooked field. Calling
                // Dispose again then does nothing more.
                this.Rehook(ref this.hookedVisibilityParameter, null, this.OnVisibilityParameterChanged);
                this.Rehook(ref this.hookedEnabledParameter, null, this.OnEnabledParameterChanged);
            }
        }

        /// <summary>
        /// Sets the enabled state the enable parameter gives; shapes with a block pass it to the block.
        /// </summary>
        protected virtual void ApplyEnabled()
        {
            var parameter = this.hookedEnabledParameter;
            // Enabled when no parameter is hooked, or when Data XOR the inversion is true. For
            // example, Data true with inversion true gives false, so the shape is disabled.
            this.IsEnabled = parameter == null || (parameter.Data ^ this.isEnablePropertyInverted);
        }

        private static IDeviceParameter<bool> Page(IDeviceParameter<bool> parameter, int pageIndex) =>
            parameter is IPagedDeviceParameter paged && paged.Wrappers != null ? paged.Wrappers[pageIndex] as IDeviceParameter<bool> ?? parameter : parameter;

        private void Rehook(ref IDeviceParameter<bool> hooked, IDeviceParameter<bool> parameter, EventHandler<DeviceDataChangedEventArgs> handler)
        {
            if (hooked != null)
            {
                hooked.DataChanged -= handler;
            }

            hooked = parameter;
            if (hooked != null)
            {
                hooked.DataChanged += handler;
            }
        }

        private void ApplyVisibility()
        {
            var parameter = this.hookedVisibilityParameter;
            // Hidden only at run time with a hooked parameter whose Data XOR the inversion is
            // false. For example, at run time with Data false and no inversion, the shape is
            // collapsed.
            var visible = !this.isRuntimeMode || parameter == null || (parameter.Data ^ this.isBindingPropertyInverted);
            // Collapsed, unlike Hidden, takes no room in the layout.
            this.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }

        private void OnVisibilityParameterChanged(object sender, DeviceDataChangedEventArgs e)
        {
            // Dispatcher.Invoke runs ApplyVisibility on the shape's own thread and blocks the
            // raising thread until it is done. A parameter changed off the UI thread can thus
            // still set Visibility.
            this.Dispatcher.Invoke(new Action(this.ApplyVisibility));
        }

        private void OnEnabledParameterChanged(object sender, DeviceDataChangedEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(this.ApplyEnabled));
        }

        /// <summary>
        /// TryFindResource looks up the element tree and then the application resources. The
        /// fallback is used when the key is missing or names something other than a Brush.
        /// </summary>
        private Brush FindBrush(string key, Brush fallback) => this.TryFindResource(key) as Brush ?? fallback;
    }
}
