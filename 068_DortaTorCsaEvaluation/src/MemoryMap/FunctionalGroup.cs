using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Exceptions;

namespace DortaTor.Csa.Evaluation.MemoryMap
{
    /// <summary>
    /// Represents a device functional group. Functional Groups are logical grouping of settings within
    /// the device. Settings can span registers and bitfields. The devices functional groups are described
    /// within the device memory map. Standard subclasses target specific device functional areas
    /// (clock, power, etc).
    /// </summary>
    public sealed class FunctionalGroup : IFunctionalGroup
    {
        /// <summary>
        /// The lists are exposed only through read-only wrappers. These wrappers reflect later Add
        /// and Remove calls, but callers cannot modify the lists through them.
        /// </summary>
        private readonly string name;
        private readonly string uniqueId;
        private readonly List<IBitField> bitFields;
        private readonly List<IRegister> registers;
        private readonly List<IFunctionalGroup> functionalGroups;

        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionalGroup"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="uniqueId">The element's unique identifier.</param>
        public FunctionalGroup(string name, string uniqueId)
            : this(name)
        {
            // this(name) has already run, so name is validated first and the generated Guid is
            // replaced here.
            ExceptionHelpers.AssertStringNotNullOrEmpty(uniqueId, nameof(uniqueId));
            this.uniqueId = uniqueId;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionalGroup"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        public FunctionalGroup(string name)
        {
            // Throws on a null or empty name before any field is set.
            ExceptionHelpers.AssertStringNotNullOrEmpty(name, nameof(name));

            this.name = name;
            // Without a given identifier, each group gets a fresh Guid string.
            this.uniqueId = Guid.NewGuid().ToString();
            // Add keeps duplicates and does not check for null. Remove drops only the first equal
            // entry and does nothing when the entry is absent.
            this.bitFields = new List<IBitField>();
            this.registers = new List<IRegister>();
            this.functionalGroups = new List<IFunctionalGroup>();
        }

        /// <summary>
        /// Gets the bit field collection that is mapped to this functional group.
        /// </summary>
        /// <value>The bit fields.</value>
        public IEnumerable<IBitField> BitFields => this.bitFields.AsReadOnly();

        /// <summary>
        /// Gets the memory map registers related to this functional group.
        /// </summary>
        public IEnumerable<IRegister> Registers => this.registers.AsReadOnly();

        /// <summary>
        /// Gets the memory map functional groups that are related to this functional group.
        /// </summary>
        public IEnumerable<IFunctionalGroup> FunctionalGroups => this.functionalGroups.AsReadOnly();

        /// <summary>
        /// Gets the bit element name.
        /// </summary>
        /// <value>The name.</value>
        public string Name => this.name;

        /// <summary>
        /// Gets the element's unique identifier.
        /// </summary>
        public string UniqueId => this.uniqueId;

        /// <summary>
        /// Adds the bit field.
        /// </summary>
        /// <param name="bitField">The bit field.</param>
        public void AddBitField(IBitField bitField) => this.bitFields.Add(bitField);

        /// <summary>
        /// Removes the bit field.
        /// </summary>
        /// <param name="bitField">The bit field.</param>
        public void RemoveBitField(IBitField bitField) => this.bitFields.Remove(bitField);

        /// <summary>
        /// Adds a memory map register to this functional group.
        /// </summary>
        /// <param name="register">The memory map register.</param>
        public void AddRegister(IRegister register) => this.registers.Add(register);

        /// <summary>
        /// Removes a memory map register from this functional group.
        /// </summary>
        /// <param name="register">The memory map register.</param>
        public void RemoveRegister(IRegister register) => this.registers.Remove(register);

        /// <summary>
        /// Adds a memory map functional group to this functional group.
        /// </summary>
        /// <param name="functionalGroup">The memory map functional group.</param>
        public void AddFunctionalGroup(IFunctionalGroup functionalGroup) => this.functionalGroups.Add(functionalGroup);

        /// <summary>
        /// Removes a memory map functional group from this functional group.
        /// </summary>
        /// <param name="functionalGroup">The memory map functional group.</param>
        public void RemoveFunctionalGroup(IFunctionalGroup functionalGroup) => this.functionalGroups.Remove(functionalGroup);
    }
}
