using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;

namespace DortaTor.Csa.Evaluation.Devices
{
    /// <summary>
    /// Offers the parameters of a device to the properties of blocks, and binds each registered property
    /// to the parameter whose id it keeps whenever the device changes.
    /// </summary>
    public class BlockPropertyManager : ViewModelBase, IDeviceParameterProvider
    {
        private readonly List<KeyValuePair<string, IDeviceParameter>> parameters = new List<KeyValuePair<string, IDeviceParameter>>();
        private readonly List<BlockProperty> registered = new List<BlockProperty>();
        private IDevice device;

        public IDevice Device => this.device;

        public IEnumerable<KeyValuePair<string, IDeviceParameter>> AvailableDeviceParameters => this.parameters.AsReadOnly();

        /// <summary>
        /// Takes the parameters of another device (none for null) and rebinds the registered properties.
        /// </summary>
        public void SetDevice(IDevice newDevice)
        {
            if (ReferenceEquals(this.device, newDevice))
            {
                return;
            }

            this.device = newDevice;
            this.parameters.Clear();
            if (newDevice != null)
            {
                this.parameters.AddRange(newDevice.GetDeviceParameters(true).Select(p => new KeyValuePair<string, IDeviceParameter>(p.Key, p.Value)));
            }

            this.OnPropertyChanged(nameof(this.Device));
            this.OnPropertyChanged(nameof(this.AvailableDeviceParameters));
            this.registered.ToList().ForEach(this.Bind);
        }

        /// <summary>
        /// Registers a property of a block and binds it to the parameter it names.
        /// </summary>
        public void RegisterProperty(Block block, BlockProperty property)
        {
            if (block != null && property != null && !this.registered.Contains(property))
            {
                if (block.PropertyManager == null)
                {
                    block.PropertyManager = this;
                }

                this.registered.Add(property);
                property.RefreshAvailableDeviceParameters();
                this.Bind(property);
            }
        }

        /// <summary>
        /// Registers all the properties of a block.
        /// </summary>
        public void RegisterProperties(Block block)
        {
            block?.Properties.ToList().ForEach(p => this.RegisterProperty(block, p));
        }

        public void DeregisterProperty(Block block, BlockProperty property)
        {
            this.registered.Remove(property);
        }

        /// <summary>
        /// Deregisters all the properties of a block.
        /// </summary>
        public void DeregisterProperties(Block block)
        {
            block?.Properties.ToList().ForEach(p => this.DeregisterProperty(block, p));
        }

        private void Bind(BlockProperty property)
        {
            property.RefreshAvailableDeviceParameters();
            if (!string.IsNullOrEmpty(property.BindToDeviceParameterId))
            {
                var parameter = this.parameters.FirstOrDefault(p => p.Key == property.BindToDeviceParameterId).Value;
                property.UpdateBindToDeviceParameter(this.device, parameter);
            }
        }
    }
}
