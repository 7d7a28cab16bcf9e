/*
 * Builds the I2C and SWIRE protocol devices that a controller's feature string marks as active,
 * and binds each to the IIO device of the same name in the parent controller's context.
 * Construction parses the features, creates one device for each active protocol and stores them.
 * GetDevice then returns the first stored device for a protocol, or null if none was built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hardware.IIOSupport.InfoClasses;
using DortaTor.Csa;
using Hardware.IIOSupport.Communication.Enumerations;
using DortaTor.Csa.Logging;

namespace Hardware.IIOSupport.ControllerBoard
{
    public class IIOSerialCommunicationController
    {
        private IIOController parent;
        private List<Communication.Interfaces.ICommunicationInterface> protocolDevices;

        private readonly List<CommunicationProtocol> supportedInterfacesList = new List<CommunicationProtocol>()
        {
            CommunicationProtocol.I2C,
            CommunicationProtocol.SWIRE
        };

        public IIOSerialCommunicationController(string name, string features, IIOController parent)
        {
            var availableInterfaces = this.supportedInterfacesList.Select(p => p.ToString());

            // A feature counts only if it starts with an asterisk and, once upper-cased, names a
            // supported protocol; so "*i2c swire" activates I2C alone, and "*SWIRE" activates
            // SWIRE.
            var activeInterfacesList = features.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                                                .Select(f => f.Trim().ToUpper())
                                                .Where(f => f.Length > 1 && f[0] == '*' && availableInterfaces.Contains(f.Substring(1))).Select(f => f.Substring(1)).ToList();

            if (!activeInterfacesList.Any())
            {
                throw new InvalidOperationException($"{name} - No active interface found!");
            }

            this.protocolDevices = new List<Communication.Interfaces.ICommunicationInterface>();

            this.parent = parent;
            this.Name = name;

            // Devices are created in the order of supportedInterfacesList, I2C before SWIRE,
            // whatever order the features give. parent is assigned first because
            // AddInterfaceDevice reads the context through it.
            this.supportedInterfacesList.Where(p => activeInterfacesList.Contains(p.ToString())).ForEach(comProtocol => AddInterfaceDevice(comProtocol));
        }

        public string Name { get; set; }

        public IIOContext ContextInformation { get => this.parent.Context; }

        public Communication.Interfaces.ICommunicationInterface GetDevice(CommunicationProtocol commInterface)
        {
            return this.protocolDevices.FirstOrDefault(d => d.GetInterfaceType() == commInterface);
        }

        private void AddInterfaceDevice(CommunicationProtocol communicationProtocol)
        {
            var communicationProtocolText = communicationProtocol.ToString();
            // The context is read through parent at call time, so a parent without a context
            // yields null here, and the check below throws.
            var iioDevice = this.ContextInformation?.Devices.FirstOrDefault(d => d.Name.EqualsOrdinal(communicationProtocolText, true));

            if (iioDevice == null)
            {
                throw new InvalidOperationException("IIO device attribute with name [" + communicationProtocolText + "] was not found!");
            }

            switch (communicationProtocol)
            {
                case CommunicationProtocol.I2C:
                    {
                        this.protocolDevices.Add(new Communication.IIOI2CDevice(communicationProtocolText, iioDevice));
                        break;
                    }
                case CommunicationProtocol.SWIRE:
                    {
                        this.protocolDevices.Add(new Communication.IIOSWIREDevice(communicationProtocolText, iioDevice));
                        break;
                    }
            }
        }
    }
}
