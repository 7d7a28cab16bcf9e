/*
 * Turns one deserialized Yoda module into a memory map through a fixed order of passes that share
 * three case-insensitive lookup tables. Page groups are made first, keyed by page mask UID. Bit
 * fields are then built as paged or standard and filed by UID. Register maps follow: a register
 * becomes paged when any of its bit fields is paged, and each bit field reference becomes a slice.
 * Page selectors are then attached and the groups added, and functional groups come last, pointing
 * only at bit fields and registers that earlier passes filed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.Evaluation.MemoryMap.Standard;
using DortaTor.Csa.Evaluation.MemoryMap.Yoda.Serialization;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Plugins;

namespace DortaTor.Csa.Evaluation.MemoryMap.Yoda
{
    /// <summary>
    /// Builds the memory map of one Yoda module: its page groups (from the page masks and the page selector file),
    /// bit fields, register maps with their registers and bit slices, and functional groups. An element that cannot be
    /// built is logged and left out; the rest of the map is still built.
    /// </summary>
    public class YodaMemoryMapFactorySupport : IYodaMemoryMapFactorySupport
    {
        private readonly string pluginId;
        private readonly string moduleFileName;
        private readonly Module module;
        private readonly PageSelectors pageSelectors;
        /// <summary>
        /// Holds the page groups made by CreatePageGroups, keyed by page mask UID and ignoring
        /// case; a group enters the memory map only later, in CreatePageSelectors.
        /// </summary>
        private readonly Dictionary<string, PageGroup> pageGroupsByMask = new Dictionary<string, PageGroup>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Filled by CreateBitFields and read when registers are sliced and functional groups are
        /// built, so an element whose bit field failed to build cannot find it.
        /// </summary>
        private readonly Dictionary<string, IBitField> bitFieldsByUid = new Dictionary<string, IBitField>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Registers by UID; only CreateFunctionalGroups reads this.
        /// </summary>
        private readonly Dictionary<string, IRegister> registersByUid = new Dictionary<string, IRegister>(StringComparer.OrdinalIgnoreCase);

        public YodaMemoryMapFactorySupport(string pluginId, string moduleFileName, Module module, PageSelectors pageSelectors)
        {
            this.pluginId = pluginId;
            this.moduleFileName = moduleFileName;
            this.module = module;
            this.pageSelectors = pageSelectors;
        }

        /// <summary>
        /// Gets whether the module has page masks, and so needs a page selector file.
        /// </summary>
        public bool ContainsPageGroups => this.module?.PageMasks?.Any() ?? false;

        public IMemoryMap ProcessYodaMemoryMap()
        {
            // Without a module there is nothing to build, so an EmptyMemoryMap is returned instead
            // of null.
            if (this.module == null)
            {
                return new EmptyMemoryMap();
            }

            // The name falls back from the module's own name to its source file name, then to the
            // file name given here, and finally to an empty string.
            var name = this.module.Properties?.Name ?? this.module.SourceFileName ?? this.moduleFileName;
            var memoryMap = new MemoryMap(name ?? string.Empty);

            // The order matters: bit fields look up page groups, registers and slices look up bit
            // fields, page selectors are made from the filled map, and functional groups look up
            // both bit fields and registers.
            this.CreatePageGroups();
            this.CreateBitFields(memoryMap);
            this.CreateRegisterMaps(memoryMap);
            this.CreatePageSelectors(memoryMap);
            this.CreateFunctionalGroups(memoryMap);

            return memoryMap;
        }

        /// <summary>
        /// Writes a problem found in the module; the support logger of the validation tool collects them instead.
        /// </summary>
        protected internal virtual void DoLog(string logThisMessage)
        {
            // Each message goes both to the trace log and, as an InvalidXml warning under the
            // plugin id, to the validation messages.
            TraceLogger.WriteLine(logThisMessage);
            LoadPluginValidationProvider.AddMessage(this.pluginId, Validation.ValidationMessageType.Warning, Validation.ValidationMessageCode.InvalidXml, logThisMessage);
        }

        /// <summary>
        /// The UI type is matched by case-insensitive prefix, tried in the order bool, enum, range,
        /// so "Enum8" gets the enum factory. A null or blank type gives the default factory named
        /// "Default".
        /// </summary>
        private static YodaBaseBitfieldFactory GetBitFieldFactory(string uiType)
        {
            var type = uiType ?? string.Empty;
            if (type.StartsWith("bool", StringComparison.OrdinalIgnoreCase))
            {
                return new YodaBoolBitfieldFactory(type);
            }

            if (type.StartsWith("enum", StringComparison.OrdinalIgnoreCase))
            {
                return new YodaEnumBitfieldFactory(type);
            }

            if (type.StartsWith("range", StringComparison.OrdinalIgnoreCase))
            {
                return new YodaRangeBitfieldFactory(type);
            }

            return new YodaDefaultBitfieldFactory(string.IsNullOrWhiteSpace(type) ? "Default" : type);
        }

        private void CreatePageGroups()
        {
            foreach (var pageMask in this.module.PageMasks ?? new ModulePageMask[0])
            {
                try
                {
                    var factory = this.FindPageSelectorFactory(pageMask);
                    // When the page selector file has no matching factory, the group has a single
                    // page.
                    var pageCount = factory?.GetPageCount() ?? 1;
                    // A later page mask with the same UID replaces the earlier group.
                    this.pageGroupsByMask[pageMask.UID] = YodaPageGroupFactory.CreatePageGroup(pageMask, pageCount);
                }
                catch (Exception ex)
                {
                    this.LogError(this.moduleFileName, pageMask.FormatIdentifier(), ex);
                }
            }
        }

        private void CreateBitFields(MemoryMap memoryMap)
        {
            foreach (var bitField in this.module.MemoryMap?.BitFields ?? new ModuleMemoryMapBitField[0])
            {
                try
                {
                    var factory = GetBitFieldFactory(bitField.UIUIType);
                    IDeviceParameter parameter;
                    // A bit field whose PageMask names no known group, either by UID or by group
                    // name, is built as a standard bit field.
                    if (!string.IsNullOrWhiteSpace(bitField.PageMask) && this.TryGetPageGroup(bitField.PageMask, out var pageGroup))
                    {
                        parameter = factory.CreatePagedBitField(bitField, pageGroup);
                    }
                    else
                    {
                        parameter = factory.CreateBitField(bitField);
                    }

                    // Warnings the factory gathered while reading this bit field are logged, and
                    // the bit field is still added.
                    factory.DataWarnings.ForEach(w => this.LogWarning(this.moduleFileName, bitField.FormatIdentifier(), w));
                    memoryMap.AddParameter(parameter);
                    this.bitFieldsByUid[bitField.UID] = (IBitField)parameter;
                }
                catch (Exception ex)
                {
                    this.LogError(this.moduleFileName, bitField.FormatIdentifier(), ex);
                }
            }
        }

        private void CreateRegisterMaps(MemoryMap memoryMap)
        {
            var registerMapFactory = new YodaRegisterMapFactory();
            var registerFactory = new YodaRegisterFactory();
            // A module without an address is placed at 0, and the converted address is passed to
            // each register map's factory call.
            this.TryConvertYodaToDecimal(this.moduleFileName, this.module.Properties?.Address ?? "0", "Module", "Address", false, out var moduleAddress);

            foreach (var yodaMap in this.module.MemoryMap?.RegisterMaps ?? new ModuleMemoryMapRegisterMap[0])
            {
                RegisterMap registerMap;
                try
                {
                    registerMap = registerMapFactory.CreateRegisterMap(yodaMap, moduleAddress);
                }
                catch (Exception ex)
                {
                    this.LogError(this.moduleFileName, yodaMap.FormatIdentifier(), ex);
                    // A register map that cannot be built drops all of its registers with it.
                    continue;
                }

                foreach (var yodaRegister in yodaMap.Registers ?? new ModuleMemoryMapRegisterMapRegister[0])
                {
                    try
                    {
                        var refs = yodaRegister.BitFieldRefs ?? new ModuleMemoryMapRegisterMapRegisterBitFieldRef[0];
                        // A register is paged when any bit field it references was built as an
                        // IPagedBitField. A reference to an unknown UID counts as not paged here
                        // and is logged later, when it is sliced.
                        var paged = refs.Any(r => this.bitFieldsByUid.TryGetValue(r.BFUID ?? string.Empty, out var bf) && bf is IPagedBitField);
                        var register = paged
                            ? registerFactory.CreatePagedRegister(yodaRegister, registerMap.Address)
                            : registerFactory.CreateRegister(yodaRegister, registerMap.Address);

                        foreach (var bitFieldRef in refs)
                        {
                            this.CreateSlice(register, bitFieldRef);
                        }

                        registerMap.AddRegister(register);
                        this.registersByUid[yodaRegister.UID] = register;
                    }
                    catch (Exception ex)
                    {
                        this.LogError(this.moduleFileName, yodaRegister.FormatIdentifier(), ex);
                    }
                }

                // Sorting happens once all registers of the map are in, even when some of them
                // were skipped.
                registerMap.Sort();
                memoryMap.AddRegisterMap(registerMap);
            }
        }

        /// <summary>
        /// Joins SliceWidth bits of a bit field, from its bit BitOffset, to the register from its bit RegOffset.
        /// </summary>
        private void CreateSlice(IRegister register, ModuleMemoryMapRegisterMapRegisterBitFieldRef bitFieldRef)
        {
            if (!this.bitFieldsByUid.TryGetValue(bitFieldRef.BFUID ?? string.Empty, out var bitField))
            {
                this.LogError(this.moduleFileName, bitFieldRef.FormatIdentifier(), "Bit field not found", "BFUID", bitFieldRef.BFUID);
                return;
            }

            // When SliceWidth is null, the slice takes the bit field's full width, and null
            // offsets become 0. For an 8-bit field with only RegOffset "4", bits 0 to 7 of the
            // field go to register bits 4 to 11.
            if (!this.TryConvertYodaToDecimal(this.moduleFileName, bitFieldRef.SliceWidth ?? bitField.Width.ToString(), bitFieldRef.FormatIdentifier(), "SliceWidth", out var width)
                || !this.TryConvertYodaToDecimal(this.moduleFileName, bitFieldRef.BitOffset ?? "0", bitFieldRef.FormatIdentifier(), "BitOffset", out var bitOffset)
                || !this.TryConvertYodaToDecimal(this.moduleFileName, bitFieldRef.RegOffset ?? "0", bitFieldRef.FormatIdentifier(), "RegOffset", out var regOffset))
            {
                // When any of the three values fails to convert, the reference gets no slice, but
                // the register is kept.
                return;
            }

            if (bitField is IPagedBitField pagedBitField && register is IPagedRegister pagedRegister)
            {
                // The slice is not stored here; its constructor is given both the bit field and
                // the register it joins.
                new PagedBitSlice(width, pagedBitField, bitOffset, pagedRegister, regOffset);
            }
            else if (bitField is BitFieldBase<BitSlice> standardBitField && register is BitTargetBase<IBitSlice> target)
            {
                new BitSlice(width, standardBitField, bitOffset, target, regOffset);
            }
            else
            {
                // Reached when the bit field and the register do not pair up as paged with paged
                // or standard with standard.
                this.LogError(this.moduleFileName, bitFieldRef.FormatIdentifier(), "A bit field of a page group can only be sliced into a paged register", "BFUID", bitFieldRef.BFUID);
            }
        }

        private void CreatePageSelectors(MemoryMap memoryMap)
        {
            foreach (var pageMask in this.module.PageMasks ?? new ModulePageMask[0])
            {
                // Page masks whose group failed to build in CreatePageGroups are skipped.
                if (!this.pageGroupsByMask.TryGetValue(pageMask.UID, out var pageGroup))
                {
                    continue;
                }

                try
                {
                    var factory = this.FindPageSelectorFactory(pageMask);
                    if (factory != null)
                    {
                        // The selector is made from the memory map, which by now holds all built
                        // bit fields and registers.
                        pageGroup.RetrievePageSelector(factory.CreatePageSelector(memoryMap));
                    }

                    // The group is added even when no page selector factory matches it.
                    memoryMap.AddPageGroup(pageGroup);
                }
                catch (Exception ex)
                {
                    this.LogError(this.moduleFileName, pageMask.FormatIdentifier(), ex);
                }
            }
        }

        private void CreateFunctionalGroups(MemoryMap memoryMap)
        {
            // Groups are keyed by UID, or, when there is no UID, by SWName, or by Name when SWName
            // is blank, ignoring case. Each later pass rebuilds the same key.
            var yodaGroups = this.module.FunctionalGroups ?? new ModuleFunctionalGroup[0];
            var groups = new Dictionary<string, FunctionalGroup>(StringComparer.OrdinalIgnoreCase);
            foreach (var yodaGroup in yodaGroups)
            {
                var name = string.IsNullOrWhiteSpace(yodaGroup.SWName) ? yodaGroup.Name : yodaGroup.SWName;
                groups[yodaGroup.UID ?? name] = new FunctionalGroup(name ?? string.Empty, yodaGroup.UID ?? name);
            }

            // Members are added in a second pass, so a group can refer to a group defined after it
            // in the file.
            foreach (var yodaGroup in yodaGroups)
            {
                var group = groups[yodaGroup.UID ?? (string.IsNullOrWhiteSpace(yodaGroup.SWName) ? yodaGroup.Name : yodaGroup.SWName)];
                foreach (var fieldRef in yodaGroup.FG_FieldRef ?? new ModuleFunctionalGroupFG_FieldRef[0])
                {
                    // References to bit fields, registers or groups that were not built are passed
                    // over without a log entry.
                    if (this.bitFieldsByUid.TryGetValue(fieldRef.BFUID ?? string.Empty, out var bitField))
                    {
                        group.AddBitField(bitField);
                    }
                }

                foreach (var registerRef in yodaGroup.FG_RegisterRef ?? new ModuleFunctionalGroupFG_RegisterRef[0])
                {
                    if (this.registersByUid.TryGetValue(registerRef.RGUID ?? string.Empty, out var register))
                    {
                        group.AddRegister(register);
                    }
                }

                foreach (var groupRef in yodaGroup.FG_GroupRef ?? new ModuleFunctionalGroupFG_GroupRef[0])
                {
                    if (groups.TryGetValue(groupRef.FGUID ?? string.Empty, out var child))
                    {
                        group.AddFunctionalGroup(child);
                    }
                }
            }

            // Each group is checked on its own, and only groups without a dependency cycle are
            // added to the memory map.
            var cycleFinder = new YodaFunctionalGroupDependencyCycleFinder();
            foreach (var yodaGroup in yodaGroups)
            {
                var group = groups[yodaGroup.UID ?? (string.IsNullOrWhiteSpace(yodaGroup.SWName) ? yodaGroup.Name : yodaGroup.SWName)];
                if (cycleFinder.HasDependencyCycles(group))
                {
                    // A group that contains itself would make every walk of the groups endless.
                    this.LogError(this.moduleFileName, yodaGroup.FormatIdentifier(), cycleFinder.StackHistory);
                    continue;
                }

                memoryMap.AddFunctionalGroup(group);
            }
        }

        private bool TryGetPageGroup(string pageMask, out PageGroup pageGroup)
        {
            // Looks first by page mask UID and then, ignoring case, by the name of each group
            // already made.
            if (this.pageGroupsByMask.TryGetValue(pageMask, out pageGroup))
            {
                return true;
            }

            pageGroup = this.pageGroupsByMask.Values.FirstOrDefault(g => string.Equals(g.Name, pageMask, StringComparison.OrdinalIgnoreCase));
            return pageGroup != null;
        }

        private PageSelectorFactory FindPageSelectorFactory(ModulePageMask pageMask)
        {
            // The first factory whose Name matches the mask's SWName, Name or UID, ignoring case,
            // is used. The result is null when there is no page selector file or no factory
            // matches.
            return this.pageSelectors?.PageSelectorFactories?.FirstOrDefault(f =>
                string.Equals(f.Name, pageMask.SWName, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(f.Name, pageMask.Name, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(f.Name, pageMask.UID, StringComparison.OrdinalIgnoreCase));
        }
    }
}
