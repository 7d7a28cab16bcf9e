namespace DortaTor.Csa.Evaluation.MemoryMap
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using DortaTor.Csa.Evaluation.Control;
    using DortaTor.Csa.Evaluation.Devices.Parameters;
    using DortaTor.Csa.Evaluation.MemoryMap.Paged;
    using DortaTor.Csa.Exceptions;
    using DortaTor.Csa.Logging;
    using DortaTor.Csa.ThreadSafe;

    /// <summary>
    /// A container class for holding <see cref="IRegisterMap"/>.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces", Justification = "'MemoryMap' properly describes class type.")]
    public class MemoryMap : IMemoryMap
    {
        /// <summary>
        /// Transaction date of SPACE File.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2211:NonConstantFieldsShouldNotBeVisible", Justification = "Should change this to a property."),
         SuppressMessage("Microsoft.ReliabilityBugChecks", "CA2104:DoNotDeclareReadOnlyMutableReferenceTypes", Justification = "Changing result in breaking changes.")]
        public static readonly DateTime SpaceFileBuildDate = DateTime.Parse("1-JUL-2017", new CultureInfo("en-US"));

        // List of strong references to registermaps within a memorymap
        private readonly List<IRegisterMap> registerMaps = new List<IRegisterMap>();
        private readonly string name;
        private readonly string uniqueId;
        private readonly DeviceParameterCollection parameters = new DeviceParameterCollection();

        private readonly IDeviceParameterCollection parametersWrapper;

        private readonly List<IFunctionalGroup> functionalGroups = new List<IFunctionalGroup>();

        private readonly List<PageGroup> pageGroups = new List<PageGroup>();
        private DateTime buildDate = SpaceFileBuildDate;

        /// <summary>
        /// Initializes a new instance of the <see cref="MemoryMap"/> class using the specified parameters.
        /// </summary>
        /// <param name="name">The name of the memory map.</param>
        /// <param name="uniqueId">The unique id of the memory map.</param>
        public MemoryMap(string name, string uniqueId)
        {
            // An empty or null name is kept as given; only a non-empty name is trimmed, so null
            // never reaches Trim.
            this.name = string.IsNullOrEmpty(name) ? name : name.Trim();
            this.uniqueId = uniqueId;
            // The public Parameters property hands out this read-only wrapper, so outside code
            // sees later additions to the inner collection but cannot add or remove through it.
            this.parametersWrapper = new ReadOnlyDeviceParameterCollection(this.parameters);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MemoryMap"/> class using the specified parameters.
        /// </summary>
        /// <param name="name">The name of the memory map.</param>
        public MemoryMap(string name)
            : this(name, Guid.NewGuid().ToString())
        {
        }

        /// <summary>
        /// Gets the access provider in charge of this <see cref="MemoryMap"/>.
        /// </summary>
        public IAccessProvider AccessControl
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the SPACE file build date.
        /// </summary>
        public DateTime BuildDate => this.buildDate;

        /// <summary>
        /// Gets a value indicating whether this instance is empty.
        /// </summary>
        public bool IsEmpty => false;

        /// <summary>
        /// Gets a value indicating whether this memory map has a generic controller.
        /// </summary>
        public bool HasGenericController
        {
            get
            {
                // Each register map must have had InitializeRegisterController called first, or
                // MapController is null here and the lambda throws.
                var ctrllers = this.RegisterMaps.Select(map => map.MapController.WrappedController);
                // True when every map shares one wrapped controller, compared by reference against
                // the first. With no register maps FirstOrDefault is null, nothing differs, and
                // the result is true.
                return !ctrllers.Any(ctrl => ctrl != ctrllers.FirstOrDefault());
            }
        }

        /// <summary>
        /// Gets the <see cref="IRegisterMap"/> contained by this <see cref="IMemoryMap"/>.
        /// </summary>
        public IEnumerable<IRegisterMap> RegisterMaps => this.registerMaps.AsReadOnly();

        /// <summary>
        /// Gets the <see cref="IBitField" /> contained by this <see cref="IMemoryMap" />, including
        /// any contained within any <see cref="IRegisterMap" />.
        /// </summary>
        public IEnumerable<IBitField> BitFields => this.parameters.OfType<IBitField>();

        /// <summary>
        /// Gets the <see cref="IDeviceParameter"/> contained by this <see cref="IMemoryMap"/>.
        /// </summary>
        public IDeviceParameterCollection Parameters => this.parametersWrapper;

        /// <summary>
        /// Gets the <see cref="IFunctionalGroup"/> contained by this <see cref="IMemoryMap"/>.
        /// </summary>
        public IEnumerable<IFunctionalGroup> FunctionalGroups => this.functionalGroups.AsReadOnly();

        /// <summary>
        /// Gets the <see cref="PageGroup"/> contained by this <see cref="IMemoryMap"/>.
        /// </summary>
        public IEnumerable<PageGroup> PageGroups => this.pageGroups.AsReadOnly();

        /// <summary>
        /// Gets the name of the memory map.
        /// </summary>
        public string Name => this.name;

        /// <summary>
        /// Gets the unique id of the memory map.
        /// </summary>
        public string UniqueId => this.uniqueId;

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IWriteStrobeBehaviour" /> is
        /// requeisting write strobe access.
        /// </summary>
        public bool WriteStrobeAccess
        {
            // All returns true when no bit field has write strobe behaviour, so an empty set reads
            // as strobe access granted.
            get => this.BitFields.OfType<IWriteStrobeBehaviour>().All(b => b.WriteStrobeAccess);

            set
            {
                // Only bit fields that implement the strobe interface are touched; other
                // parameters keep their own setting.
                foreach (IWriteStrobeBehaviour f in this.BitFields.OfType<IWriteStrobeBehaviour>())
                {
                    f.WriteStrobeAccess = value;
                }
            }
        }

        /// <summary>
        /// Adds a new Parameter to the memory map.
        /// </summary>
        /// <param name="parameter">The parameter to add to the collection.</param>
        public void AddParameter(IDeviceParameter parameter)
        {
            ExceptionHelpers.AssertParameterNotNull(parameter, nameof(parameter));

            // Bit fields are found through this parameter collection, so a bit field added here
            // also appears in BitFields and WriteStrobeAccess.
            this.parameters.Add(parameter);
        }

        /// <summary>
        /// Removes the specified parameter from the memory map.
        /// </summary>
        /// <param name="parameter">The parameter to remove.</param>
        public void RemoveParameter(IDeviceParameter parameter)
        {
            ExceptionHelpers.AssertParameterNotNull(parameter, nameof(parameter));

            // Removal is by unique id, not by reference, so a different instance with the same id
            // removes the stored one.
            this.parameters.Remove(parameter.UniqueId);
        }

        /// <summary>
        /// Adds a new <see cref="IFunctionalGroup"/> to the memory map.
        /// </summary>
        /// <param name="functionalGroup">The <see cref="IFunctionalGroup"/> to add to the collection.</param>
        public void AddFunctionalGroup(IFunctionalGroup functionalGroup)
        {
            ExceptionHelpers.AssertParameterNotNull(functionalGroup, nameof(functionalGroup));

            this.functionalGroups.Add(functionalGroup);
        }

        /// <summary>
        /// Removes the specified <see cref="IFunctionalGroup"/> from the memory map.
        /// </summary>
        /// <param name="functionalGroup">The <see cref="IFunctionalGroup"/> to remove.</param>
        public void RemoveFunctionalGroup(IFunctionalGroup functionalGroup)
        {
            ExceptionHelpers.AssertParameterNotNull(functionalGroup, nameof(functionalGroup));

            this.functionalGroups.Remove(functionalGroup);
        }

        /// <summary>
        /// Adds a new <see cref="PageGroup"/> to the memory map.
        /// </summary>
        /// <param name="pageGroup">The <see cref="PageGroup"/> to add to the collection.</param>
        public void AddPageGroup(PageGroup pageGroup)
        {
            ExceptionHelpers.AssertParameterNotNull(pageGroup, nameof(pageGroup));

            this.pageGroups.Add(pageGroup);
        }

        /// <summary>
        /// Removes the specified <see cref="PageGroup"/> from the memory map.
        /// </summary>
        /// <param name="pageGroup">The <see cref="PageGroup"/> to remove.</param>
        public void RemovePageGroup(PageGroup pageGroup)
        {
            ExceptionHelpers.AssertParameterNotNull(pageGroup, nameof(pageGroup));

            this.pageGroups.Remove(pageGroup);
        }

        /// <summary>
        /// Adds a new Register Map to the memory map.
        /// </summary>
        /// <param name="registerMap">The register map to add.</param>
        public void AddRegisterMap(IRegisterMap registerMap)
        {
            ExceptionHelpers.AssertParameterNotNull(registerMap, nameof(registerMap));

            this.registerMaps.Add(registerMap);
        }

        /// <summary>
        /// Removes the specified register map from the memory map.
        /// </summary>
        /// <param name="registerMap">The register map to remove.</param>
        public void RemoveRegisterMap(IRegisterMap registerMap)
        {
            ExceptionHelpers.AssertParameterNotNull(registerMap, nameof(registerMap));

            this.registerMaps.Remove(registerMap);
        }

        /// <summary>
        /// Initializes the register map controllers from the provided register controller for all register maps
        /// within this memory map.
        /// </summary>
        /// <param name="registerController">The register controller to initilize register maps from.</param>
        public void InitializeRegisterController(IRegisterController registerController)
        {
            // Each call replaces every map's controller, so calling it twice discards the
            // controllers made by the first call.
            foreach (IRegisterMap map in this.registerMaps)
            {
                map.InitializeRegisterController(registerController);
            }
        }

        void IAccessControlledResource.InitAccessControl(IAccessProvider provider)
        {
            provider.AssertNotNull(nameof(provider));

            // The provider can be set once only; a second call throws rather than mixing two
            // providers across parameters and registers.
            if (this.AccessControl != null)
            {
                throw new InvalidOperationException("AccessControl is already initialized!");
            }

            // The provider is stored before the children are initialized, so a throw from a child
            // still leaves this map marked as initialized.
            this.AccessControl = provider;
            foreach (IDeviceParameter parameter in this.parameters)
            {
                parameter.InitAccessControl(provider);
            }

            // Only registers that implement the access interface get the provider; other registers
            // stay without one.
            foreach (IAccessControlledResource r in this.registerMaps.SelectMany(m => m.Registers).OfType<IAccessControlledResource>())
            {
                r.InitAccessControl(provider);
            }
        }

        internal void AddYodaBuildDate(string buildDate)
        {
            // On a failed parse TryParse writes DateTime.MinValue into the field, so the default
            // build date is lost and BuildDate returns MinValue after the logged error.
            if (!DateTime.TryParse(buildDate, new CultureInfo("en-US"), DateTimeStyles.None, out this.buildDate))
            {
                TraceLogger.WriteLine("Error parsing YODA file BuildDate. Consider rebuilding .space file to ensure it was generated correctly.");
            }
        }
    }
}
