/*
 * Holds the drilldown choice for a block: which action to take and which sub device of the block's
 * device to target, and writes it to or reads it from XML. Both settings raise property-change
 * notifications only when their value actually changes. The available sub device names are read
 * from the block's device on every access, so they follow that device.
 */
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Enumerations;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Plugins;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DortaTor.Csa.Evaluation.Devices
{
    public class DrilldownSpecification : ViewModelBase
    {
        /// <summary>
        /// Required and fixed at construction; SubDeviceNames reads the block's current Device each
        /// time, so the names follow later device changes.
        /// </summary>
        private readonly Block block;
        private string subDevice;
        private DrilldownActionEnum drilldownAction;

        public DrilldownSpecification(Block block)
        {
            block.AssertNotNull(nameof(block));
            this.block = block;
        }

        public bool HasSubDevices => SubDeviceNames.Any();

        public DrilldownActionEnum DrilldownAction
        {
            get
            {
                return drilldownAction;
            }

            set
            {
                if (drilldownAction != value)
                {
                    drilldownAction = value;
                    OnPropertyChanged(nameof(DrilldownAction));
                }
            }
        }

        public IEnumerable<DrilldownActionEnum> DrilldownActions
        {
            get
            {
                // Rebuilt on every get from the enum's defined values, ordered by value.
                return Enum.GetValues(typeof(DrilldownActionEnum)).OfType<DrilldownActionEnum>().AsEnumerable();
            }
        }

        public string SubDeviceName
        {
            get
            {
                return subDevice;
            }

            set
            {
                if (subDevice != value)
                {
                    subDevice = value;
                    OnPropertyChanged(nameof(SubDeviceName));
                }
            }
        }

        public IEnumerable<string> SubDeviceNames
        {
            get
            {
                if (block.Device != null)
                {
                    // Only children implementing ISubDeviceNode count; the result is lazy and
                    // reads ChildDevices when enumerated.
                    return block.Device.ChildDevices.OfType<ISubDeviceNode>().Select(x => x.Name);
                }
                else
                {
                    return Enumerable.Empty<string>();
                }
            }
        }

        public XElement SerializeDrilldownSettings()
        {
            var drilldownNode = new XElement("Drilldown");
            drilldownNode.SetAttributeValue("DrilldownAction", DrilldownAction);
            // XElement.SetAttributeValue removes the attribute when the value is null, so an unset
            // SubDeviceName writes no SubDeviceName attribute.
            drilldownNode.SetAttributeValue("SubDeviceName", SubDeviceName);

            return drilldownNode;
        }

        public void DeserializeDrilldownSettings(XElement info)
        {
            // Expects info to contain a Drilldown child element rather than be one; without such a
            // child nothing changes.
            var drillNode = info.Element("Drilldown");

            if (drillNode != null)
            {
                // The current value is passed as the fallback, so a missing attribute keeps what
                // is set; assigning through the properties raises change notifications.
                DrilldownAction = drillNode.AttributeValue<DrilldownActionEnum>("DrilldownAction", DrilldownAction);
                SubDeviceName = drillNode.AttributeValue<string>("SubDeviceName", SubDeviceName);
            }
        }
    }
}
