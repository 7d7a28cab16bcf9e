namespace DortaTor.Csa.Evaluation.MemoryMap
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Linq;
    using DortaTor.Csa.Evaluation.Control;
    using DortaTor.Csa.Exceptions;
    using DortaTor.Csa.Interfaces;

    /// <summary>
    /// Holds a collection of <see cref="IRegister"/> data.
    /// </summary>
    public sealed class RegisterMap : IRegisterMap
    {
        private List<IRegister> registers;
        private string name;
        private string uniqueId;
        private int address;
        private int addressWidth;
        private IRegisterMapController mapController;

        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="RegisterMap"/> class.
        /// </summary>
        /// <param name="uniqueId">The unique identifier.</param>
        /// <param name="name">The name.</param>
        /// <param name="address">The address.</param>
        /// <param name="addressWidth">Width of the address.</param>
        public RegisterMap(string uniqueId, string name, int address, int addressWidth)
        {
            // Id and name must be non-empty and the base address at least zero; width is an int,
            // so its null check never fails.
            ExceptionHelpers.AssertStringNotNullOrEmpty(uniqueId, nameof(uniqueId));
            ExceptionHelpers.AssertStringNotNullOrEmpty(name, nameof(name));
            ExceptionHelpers.AssertParameterGreaterThanOrEqualTo(address, 0, nameof(address));
            ExceptionHelpers.AssertParameterNotNull(addressWidth, nameof(addressWidth));
            this.uniqueId = uniqueId;
            this.name = name;
            this.address = address;
            this.addressWidth = addressWidth;
            this.registers = new List<IRegister>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RegisterMap"/> class.
        /// </summary>
        /// <param name="uniqueId">The unique identifier.</param>
        /// <param name="name">The name.</param>
        /// <param name="address">The address.</param>
        public RegisterMap(string uniqueId, string name, int address)
            : this(uniqueId, name, address, 8)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RegisterMap"/> class.
        /// </summary>
        /// <param name="uniqueId">The unique identifier.</param>
        /// <param name="name">The name.</param>
        public RegisterMap(string uniqueId, string name)
            : this(uniqueId, name, 0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RegisterMap"/> class.
        /// </summary>
        [Obsolete("This RegisterMap constructor is obselete.  There is no guarantee of correct function.  Please use another form to provide a unique identifier and name.")]
        public RegisterMap()
            : this("registermap", "Register Map")
        {
        }

        /// <summary>
        /// Gets or sets the name of the register map.
        /// </summary>
        public string Name
        {
            get => this.name;
            set => this.name = value;
        }

        /// <summary>
        /// Gets or sets the unique id of the register map.
        /// </summary>
        public string UniqueId
        {
            get => this.uniqueId;
            set => this.uniqueId = value;
        }

        /// <summary>
        /// Gets or sets the base address of the register map.
        /// </summary>
        public int Address
        {
            get => this.address;
            set => this.address = value;
        }

        /// <summary>
        /// Gets or sets the width of the address.
        /// </summary>
        public int AddressWidth
        {
            get => this.addressWidth;
            set => this.addressWidth = value;
        }

        /// <summary>
        /// Gets the enumerable registers contained in this memory map.
        /// </summary>
        public IEnumerable<IRegister> Registers => this.registers.AsReadOnly();

        /// <summary>
        /// Gets the register controller used by this register map to communicate with the device.
        /// </summary>
        public IRegisterMapController MapController => this.mapController;

        /// <summary>
        /// Adds a new register to the register map.
        /// </summary>
        /// <param name="register">The register to add to the register map.</param>
        public void AddRegister(IRegister register)
        {
            ExceptionHelpers.AssertParameterNotNull(register, nameof(register));
            this.registers.Add(register);
        }

        /// <summary>
        /// Removes a register from the register map.
        /// </summary>
        /// <param name="register">The register to remove from the register map.</param>
        public void RemoveRegister(IRegister register)
        {
            ExceptionHelpers.AssertParameterNotNull(register, nameof(register));
            this.registers.Remove(register);
        }

        /// <summary>
        /// Sorts the register map by address in ascending order.
        /// </summary>
        public void Sort()
        {
            // Replaces the list with a new sorted one; OrderBy is stable, so registers with equal
            // addresses keep their order.
            this.registers = this.registers.OrderBy(k => k.Address).ToList();
        }

        /// <summary>
        /// Initializes the register map controller.
        /// </summary>
        /// <param name="registerController">The register controller to user for communicating with the device.</param>
        public void InitializeRegisterController(IRegisterController registerController)
        {
            // Create a register map controller for the register controller
            this.mapController = new StandardMapController(this, registerController);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);

            // This object will be cleaned up by the Dispose method.  Therefore, you should call GC.SupressFinalize to take this object off the finalization queue
            // and prevent finalization code for this object from executing a second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Serializes this data as an Xml node.
        /// </summary>
        /// <returns>A <see cref="XElement" /> containing the XML text for this node.</returns>
        public XElement SerializeNode()
        {
            XElement info = new XElement(XName.Get("RegisterMap"));
            info.SetAttributeValue(XName.Get("UniqueId"), this.uniqueId);
            info.SetAttributeValue(XName.Get("Address"), "{0:X}".FormatInvariant(this.address));
            // Count is written for information only; DeSerializeNode never reads it.
            info.SetAttributeValue(XName.Get("Count"), this.registers.Count);

            this.registers.ForEach(reg =>
            {
                info.Add(reg.SerializeNode());
            });
            return info;
        }

        /// <summary>
        /// Deserialize an xml element into this node.
        /// </summary>
        /// <param name="info">The xml element to deserialize.</param>
        public void DeSerializeNode(XElement info)
        {
            if (info.Name == "RegisterMap")
            {
                // A stored element matches when its UniqueId equals this map's id, or its Id
                // equals either this map's name or id.
                if (info.AttributeValue("UniqueId", string.Empty) == this.uniqueId || info.AttributeValue("Id", string.Empty) == this.name || info.AttributeValue("Id", string.Empty) == this.uniqueId)
                {
                    // Found a registermap with our information.  load up our children if they exist
                    foreach (var reg in info.Elements(XName.Get("Register")))
                    {
                        // Register entries without a readable hex address are skipped rather than
                        // failing the whole load.
                        if (int.TryParse(reg.AttributeValue("Address", "x"), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int address))
                        {
                            // Only the first register at a given address is loaded; entries for
                            // addresses not in this map are ignored.
                            var register = this.registers.FirstOrDefault(r => r.Address == address);
                            register?.DeSerializeNode(reg);
                        }
                    }
                }
            }
        }

        private void Dispose(bool disposing)
        {
            try
            {
                if (disposing && !this.disposed)
                {
                    // The controller is disposed only if it implements IDisposable.
                    if (this.mapController != null && this.mapController is IDisposable disposeObj)
                    {
                        disposeObj.Dispose();
                    }

                    this.registers.Clear();
                }
            }
            finally
            {
                // These run even if disposing the controller throws, so the map is always left
                // marked disposed with null fields; any later member call that uses the register
                // list then throws a null reference.
                this.mapController = null;
                this.registers = null;
                this.disposed = true;
            }
        }
    }
}
