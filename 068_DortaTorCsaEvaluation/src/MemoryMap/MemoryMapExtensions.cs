namespace DortaTor.Csa.Evaluation.MemoryMap
{
    using System.Collections.Generic;
    using System.Linq;
    using DortaTor.Csa.Objects;

    /// <summary>
    /// Collection of extension methods to support memory map related operations.
    /// </summary>
    public static class MemoryMapExtensions
    {
        /// <summary>
        /// Gets an empty <see cref="IMemoryMap"/> which can be used for initializing a memory map selection control to a known empty value.
        /// </summary>
        /// <returns>An empty <see cref="IMemoryMap"/> which contains no register maps.</returns>
        public static IMemoryMap Empty()
        {
            return new EmptyMemoryMap();
        }

        /// <summary>
        /// Any bit field found within the element and any depending if the element is a functional group and it if examines slices.
        /// </summary>
        /// <param name="element">The element that will find bit fields in.</param>
        /// <param name="examineSlices">Check to include bit fields that belong to registers within a functional group.</param>
        /// <returns>
        /// An enumerable of <see cref="IBitField" /> found within the specified element and depending on whether the element is a functional group
        /// and if the examine slices are set to true.
        /// </returns>
        public static IEnumerable<IBitField> GetBitFieldsWithinElement(this IMemoryMapElement element, bool examineSlices)
        {
            List<IBitField> bitFields = new List<IBitField>();

            // A memory map returns every bit field it holds, whatever examineSlices is set to.
            if (element is IMemoryMap memoryMap)
            {
                // Come across a memory map, just add all the bitfields
                bitFields.AddRange(memoryMap.BitFields);
            }
            else if (element is IFunctionalGroup functionalGroup)
            {
                // Groups are searched recursively through their nested groups; a group that
                // contains itself would recurse without end.
                AddBitFieldsInGroup(bitFields, functionalGroup, examineSlices);
            }
            else if (examineSlices)
            {
                // Register maps and single registers only yield bit fields through slices, so with
                // examineSlices false they return an empty result.
                if (element is IRegisterMap rm)
                {
                    AddBitFieldsFromRegisterSlices(bitFields, rm.Registers);
                }
                else if (element is IRegister reg)
                {
                    AddBitFieldsFromRegisterSlices(bitFields, reg);
                }
            }

            // A bit field reached both directly and through a slice would be added twice, so
            // duplicates are dropped here; the first order of discovery is kept.
            return bitFields.Distinct();
        }

        /// <summary>
        /// Any register found within the element and any depending if the element is a functional group and it if examines slices.
        /// </summary>
        /// <param name="element">The element that will find registers in.</param>
        /// <param name="examineSlices">Check to include registers that belong to bitfields within a functional group.</param>
        /// <returns>
        /// An enumerable of <see cref="IRegister" /> found within the specified element and depending on whether the element is a functional
        /// group and if the examine slices are set to true.
        /// </returns>
        public static IEnumerable<IRegister> GetRegistersWithinElement(this IMemoryMapElement element, bool examineSlices)
        {
            List<IRegister> registers = new List<IRegister>();

            // A memory map returns all registers of all its maps regardless of examineSlices.
            if (element is IMemoryMap memoryMap)
            {
                // Come across a memory map, just add all the registers
                foreach (var rm in memoryMap.RegisterMaps)
                {
                    registers.AddRange(rm.Registers);
                }
            }
            else if (element is IFunctionalGroup functionalGroup)
            {
                AddRegistersInGroup(registers, functionalGroup, examineSlices);
            }
            else if (examineSlices)
            {
                // A lone bit field only yields registers through its slices; any other element
                // with examineSlices false yields nothing.
                if (element is IBitField bf)
                {
                    AddRegistersFromBitFieldSlices(registers, bf);
                }
            }

            // Removes registers reached more than once, for example through several slices of one
            // field.
            return registers.Distinct();
        }

        /// <summary>
        /// Gets the node parent items.
        /// </summary>
        /// <param name="memoryMap">The memory map.</param>
        /// <returns>The parent <see cref="IObjectNode"/>.</returns>
        public static IObjectNode GetNodeParent(this IMemoryMap memoryMap)
        {
            // Returns null when the memory map is not also an object node.
            return memoryMap is IObjectNode node ? node.Parent : null;
        }

        /// <summary>
        /// Sets the default navigation button visibility.
        /// </summary>
        /// <param name="memoryMap">The memory map.</param>
        /// <param name="isVisible">if set to <c>true</c> the navigation visible.</param>
        public static void SetDefaultNavigationButtonVisibility(this IMemoryMap memoryMap, bool isVisible)
        {
            // Only a node of this exact generic type is changed; other memory maps ignore the call
            // silently.
            if (memoryMap is ObjectNode<IObjectNode, IObjectNode> node)
            {
                node.ShowDefaultNavigationButton = isVisible;
            }
        }

        private static void AddBitFieldsInGroup(List<IBitField> bitFields, IFunctionalGroup functionalGroup, bool examineSlices)
        {
            bitFields.AddRange(functionalGroup.BitFields);
            if (examineSlices)
            {
                AddBitFieldsFromRegisterSlices(bitFields, functionalGroup.Registers);
            }

            foreach (var g in functionalGroup.FunctionalGroups)
            {
                AddBitFieldsInGroup(bitFields, g, examineSlices);
            }
        }

        private static void AddBitFieldsFromRegisterSlices(List<IBitField> bitFields, IEnumerable<IRegister> registers)
        {
            foreach (var reg in registers)
            {
                AddBitFieldsFromRegisterSlices(bitFields, reg);
            }
        }

        private static void AddBitFieldsFromRegisterSlices(List<IBitField> bitFields, IRegister register)
        {
            foreach (var slice in register.Slices)
            {
                // Only slices whose source is a bit field count; other sources are skipped.
                if (slice.SourceBinding.Element is IBitField sliceBf)
                {
                    bitFields.Add(sliceBf);
                }
            }
        }

        private static void AddRegistersInGroup(List<IRegister> registers, IFunctionalGroup functionalGroup, bool examineSlices)
        {
            registers.AddRange(functionalGroup.Registers);

            if (examineSlices)
            {
                AddRegistersFromBitFieldSlices(registers, functionalGroup.BitFields);
            }

            foreach (var g in functionalGroup.FunctionalGroups)
            {
                AddRegistersInGroup(registers, g, examineSlices);
            }
        }

        private static void AddRegistersFromBitFieldSlices(List<IRegister> registers, IEnumerable<IBitField> bitFields)
        {
            foreach (var reg in bitFields)
            {
                AddRegistersFromBitFieldSlices(registers, reg);
            }
        }

        private static void AddRegistersFromBitFieldSlices(List<IRegister> registers, IBitField bitField)
        {
            foreach (var slice in bitField.Slices)
            {
                // Only slices whose target is a register count; other targets are skipped.
                if (slice.TargetBinding.Element is IRegister sliceReg)
                {
                    registers.Add(sliceReg);
                }
            }
        }
    }
}
