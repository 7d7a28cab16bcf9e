using System.Collections.Generic;

using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Evaluation.Capture.Interfaces;

namespace DortaTor.Csa.Evaluation.Chips.Data
{
    /// <summary>
    /// Generic service finder for devices.  Can prefer but not require a capture device.
    /// </summary>
    public class DeviceFinder : ObjectNodeServiceFinderBase<IDevice>
    {
        /// <summary>
        /// Provide a filter for the returned service, optional.
        /// </summary>
        private readonly string deviceNameFilter;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceFinder"/> class.
        /// Found devices will be sorted with capture devices first.
        /// </summary>
        /// <param name="node">Single or multiple tree node objects.</param>
        /// <param name="preferCaptureDevices">set to true for preference of capture devices in search order.</param>
        /// <exception cref="System.ArgumentNullException">If node is null.</exception>
        public DeviceFinder(IObjectNode node, bool preferCaptureDevices)
            : base(node, true)
        {
            node.AssertNotNull(nameof(node));
            this.PreferCaptureDevices = preferCaptureDevices;
            // Refresh runs after the name filter and preference are stored. The base constructor
            // runs before either is set, so searching earlier would ignore them.
            this.Refresh();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceFinder"/> class.
        /// Found devices will be sorted with capture devices first.
        /// </summary>
        /// <param name="node">Single or multiple tree node objects.</param>
        /// <param name="componentName">The name of the desired chip or component.</param>
        /// <param name="preferCaptureDevices">set to true for preference of capture devices in search order.</param>
        /// <exception cref="System.ArgumentNullException">If node is null.</exception>
        /// <exception cref="System.ArgumentNullException">Thrown if componentName is null.</exception>
        public DeviceFinder(IObjectNode node, string componentName, bool preferCaptureDevices)
                    : base(node, true)
        {
            node.AssertNotNull(nameof(node));
            componentName.AssertNotNull(nameof(componentName));
            this.deviceNameFilter = componentName;
            this.PreferCaptureDevices = preferCaptureDevices;
            // The search is run again here, after the name filter is set, so the results are
            // filtered by component name.
            this.Refresh();
        }

        /// <summary>
        /// Gets or sets a value indicating whether capture devices are preferred .
        /// </summary>
        public bool PreferCaptureDevices { get; set; }

        /// <summary>
        /// In the setting of a list of devices, all capture devices should be found first.
        /// </summary>
        /// <inheritdoc cref="ObjectNodeServiceFinderBase{T}"/>
        public override int Compare(IDevice dev1, IDevice dev2)
        {
            // When a name filter is set, ordering uses the component name first, then the capture
            // preference for devices that compare equal by name.
            if (!string.IsNullOrEmpty(this.deviceNameFilter))
            {
                var byName = this.CheckComponentName(dev1, dev2);
                if (byName != 0)
                {
                    return byName;
                }
            }

            return this.CheckDevicePreference(dev1, dev2);
        }

        /// <summary>
        /// Returns devices with filtering.
        /// </summary>
        /// <param name="device">Filter applied to device tree node objects.</param>
        /// <returns>Boolean outcome.</returns>
        protected override bool FilterServices(IDevice device)
        {
            var name = device.ComponentName();

            // A null filter accepts every device. Otherwise the name must match, ignoring case.
            return (this.deviceNameFilter == null) || this.deviceNameFilter.EqualsOrdinal(name, true);
        }

        /// <summary>
        /// Finds all devices.
        /// </summary>
        /// <returns>All connected devices.</returns>
        protected override IEnumerable<IDevice> DoFindServices()
        {
            return base.DoFindServices();
        }

        /// <summary>
        /// Compares two devices for capture preference.
        /// </summary>
        /// <param name="dev1">First device.</param>
        /// <param name="dev2">Second device.</param>
        /// <returns>integer with compare result.</returns>
        private int CheckDevicePreference(IDevice dev1, IDevice dev2)
        {
            // With the preference off both flags are false, so every pair compares equal and the
            // base order is kept.
            var is1Capture = this.PreferCaptureDevices && (dev1 is IDataCaptureDevice);
            var is2Capture = this.PreferCaptureDevices && (dev2 is IDataCaptureDevice);
            if (is1Capture && !is2Capture)
            {
                return -1;
            }

            if (!is1Capture && is2Capture)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Compares two devices by their component name.
        /// </summary>
        /// <param name="dev1">First device.</param>
        /// <param name="dev2">Second device.</param>
        /// <returns>integer with compare result.</returns>
        private int CheckComponentName(IDevice dev1, IDevice dev2)
        {
            var name1 = dev1.ComponentName();
            var name2 = dev2.ComponentName();
            // FilterServices already keeps only devices with a matching name. In the filtered list
            // both names usually match, so this returns 0.
            if (name1.EqualsOrdinal(this.deviceNameFilter, true) && !name2.EqualsOrdinal(this.deviceNameFilter, true))
            {
                // A matching dev1 against a non-matching dev2 returns 1, which sorts dev1 after
                // dev2.
                return 1;
            }

            return 0;
        }
    }
}
