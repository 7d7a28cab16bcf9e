/*
 * A string virtual parameter backed by a single IIO attribute, read and written through an
 * AttributeController. Its initial value is read from the device during construction. AutoSync is
 * off, so the device is written only when Sync is called. Reading at Hardware level always goes
 * back to the device first.
 */
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Validation;
using DortaTor.Csa.UI;
using Hardware.IIOSupport.InfoClasses;
using Support.IIO.Controllers;
using System;

namespace Support.IIO.Models
{
    public class IIOAttributeParameter : VirtualParameter<string>
    {
        IIOAttribute iioAttribute;
        AttributeController attributeController;
        private object lockObj = new object();

        public IIOAttributeParameter(AttributeController controller,
                                     IIOAttribute attribute, 
                                     string uniqueId, 
                                     IValidator<string> validator, 
                                     Widgets widget) : 
                                        base(attribute.Name,
                                             uniqueId,
                                             controller.ReadAttributeValue(attribute),
                                             validator,
                                             widget)
        {
            attributeController = controller;
            iioAttribute = attribute;
            AutoSync = false;
        }

        public IIOAttribute Attribute => iioAttribute;
        public bool IsChannelAttribute => iioAttribute.IsChannelAttribute;
        public string ChannelName => iioAttribute.Channel == null ? null : iioAttribute.Channel.Name;

        /// <summary>
        /// At any other level the stored value is returned without touching the device.
        /// </summary>
        public override string GetData(DeviceDataLevel level)
        {
            lock(lockObj)
            {
                if(level == DeviceDataLevel.Hardware)
                {
                    SetData(level, attributeController.ReadAttributeValue(iioAttribute));
                }
                return base.GetData(level);
            }
        }

        public override void Sync()
        {
            // Sync takes the same lock and calls GetData inside it. The lock statement is
            // reentrant on one thread, so this does not block.
            lock(lockObj)
            {
                attributeController.WriteAttributeValue(iioAttribute, Data);
                // After the write, the device is read back and that value is stored at Output
                // level. The parameter therefore shows what the device reports rather than what
                // was requested.
                SetData(DeviceDataLevel.Output, GetData(DeviceDataLevel.Hardware));
            }
        }
    }
}
