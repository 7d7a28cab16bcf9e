/*
 * Checks the chip-side plug-in support. AttenuatorChip exposes ChipBase's parameter and binding
 * support. Tests create virtual parameters through that support, find them by name in
 * chip.Parameters and wire them with the binding builder, so a converter pushes each source change
 * to the target. A plain VirtualDevice is expected to refuse parameter support.
 */
using System;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.UI;
using Xunit;

namespace DortaTor.Csa.PluginSupport.Tests
{
    /// <summary>
    /// A plug-in chip that builds its parameters through the plug-in support, as 067, 142 and 139 do.
    /// </summary>
    public class AttenuatorChip : ChipBase
    {
        /// <summary>
        /// Read on each access from GetParameterSupport for this chip.
        /// </summary>
        public VirtualParameterSupport ParameterSupport => this.GetParameterSupport();

        public BindingSupport BindingSupport => this.GetBindingSupport();

        /// <summary>
        /// Left empty, so the chip holds only the parameters the tests create.
        /// </summary>
        protected override void InitializeParameters()
        {
        }

        protected override void GenerateWizards()
        {
        }

        protected override void DoRestoreParameterDefaults(Func<IDeviceParameter, bool> filter)
        {
        }
    }

    public class PluginSupportTests
    {
        [Fact]
        public void VirtualParametersCreatedOnTheChipFollowTheirSourceThroughTheBindingBuilder()
        {
            var chip = new AttenuatorChip();
            // Each creation call returns the support, so the chained calls put both parameters on
            // the same chip.
            chip.ParameterSupport
                .CreateBooleanParameter("bypass", false, Widgets.Button)
                .CreateIntegerParameter("attenuation", 12);
            var bypass = chip.Parameters.FindVirtualParameter<bool>("bypass");
            var attenuation = chip.Parameters.FindVirtualParameter<int>("attenuation");

            // The converter maps bypass true to 0 and false to 12. Setting bypass to true drives
            // attenuation to 0, and setting it back to false restores 12.
            chip.BindingSupport.GetBindingBuilder()
                .CreateBinding()
                .SetSourceParameter(bypass)
                .SetTargetParameter(attenuation)
                .SetConverter((sources, targets) => targets.SetFirst(sources.GetFirst<bool>() ? 0 : 12), null);

            bypass.Data = true;
            Assert.Equal(0, attenuation.Data);
            bypass.Data = false;
            Assert.Equal(12, attenuation.Data);
        }

        [Fact]
        public void ABindingAcrossDevicesFollowsTheSourceDeviceParameter()
        {
            var chip = new AttenuatorChip();
            var driver = new AttenuatorChip();
            chip.ParameterSupport.CreateIntegerParameter("attenuation", 0);
            driver.ParameterSupport.CreateIntegerParameter("level", 1);
            var attenuation = chip.Parameters.FindVirtualParameter<int>("attenuation");
            var level = driver.Parameters.FindVirtualParameter<int>("level");

            // Level 3 times 6 gives 18. SetSourceDevice makes driver the source parent, while the
            // chip whose builder made the binding is the target parent.
            var binding = chip.BindingSupport.GetBindingBuilder()
                .CreateMultiDeviceBinding()
                .SetSourceDevice(driver)
                .SetSourceParameter(level)
                .SetTargetParameter(attenuation)
                .SetConverter((sources, targets) => targets.SetFirst(sources.GetFirst<int>() * 6), null);

            level.Data = 3;
            Assert.Equal(18, attenuation.Data);
            Assert.Same(driver, binding.SourceParent);
            Assert.Same(chip, binding.TargetParent);
        }

        [Fact]
        public void SupportIsRefusedForADeviceThatCannotBeBuilt()
        {
            // A plain VirtualDevice gets no parameter support and throws
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => new VirtualDevice().GetParameterSupport());
        }
    }
}
