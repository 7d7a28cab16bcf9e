using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.Validation;
using DortaTor.Csa.VectorGenerator.Interfaces;

namespace DortaTor.Csa.VectorGenerator
{
    /// <summary>
    /// Vector repository implementation.
    /// </summary>
    public class VectorRepository : ExtensionPoint, IVectorRepository
    {
        /// <summary>
        /// Shared by all repositories in the process and never reset, so generated names keep
        /// counting up: Vector#1, Vector#2, and so on.
        /// </summary>
        private static int nbVectorsCreated;
        private readonly IVectorBuilderFactory factory;

        /// <summary>
        /// Both maps are keyed by component id, not by extension id, so extension ids that map to
        /// the same component id collide.
        /// </summary>
        private StringKeyDictionary<VectorLoader> vectors = new StringKeyDictionary<VectorLoader>();
        private StringKeyDictionary<Extension> extensions = new StringKeyDictionary<Extension>();

        /// <summary>
        /// Initializes a new instance of the VectorRepository class.
        /// </summary>
        /// <param name="factory">Vector builder factory.</param>
        public VectorRepository(IVectorBuilderFactory factory) : base(typeof(IVectorBuilder))
        {
            ExceptionHelpers.AssertParameterNotNull(factory, nameof(factory));
            this.factory = factory;
        }

        /// <summary>
        /// Event raised when the list of vectors gets updated.
        /// </summary>
        public event EventHandler VectorCollectionChanged;

        /// <summary>
        /// Gets the vector info collection.
        /// </summary>
        public IEnumerable<IComponentInfo> VectorInfoCollection
        {
            get
            {
                return vectors.Values.Select(v => v.Info);
            }
        }

        /// <summary>
        /// Gets the the vector loader by its ID.
        /// </summary>
        /// <param name="componentId">The unique vector ID to search for.</param>
        /// <returns>The ID of the vector if found, null otherwise.</returns>
        public VectorLoader GetLoader(string componentId)
        {
            VectorLoader loader = null;
            if (string.IsNullOrEmpty(componentId) || !vectors.TryGetValue(componentId, out loader))
            {
                return null;
            }

            // The loader needs this repository to create builders, so it is attached again on
            // every lookup.
            loader.SetVectorRepository(this);
            return loader;
        }

        /// <summary>
        /// Creates a vector builder from its unique ID.
        /// </summary>
        /// <param name="id">The unique vector ID.</param>
        /// <returns>The newly created vector builder.</returns>
        public IVectorBuilder CreateVectorBuilder(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            Extension extension;
            if (!extensions.TryGetValue(id, out extension) || extension == null)
            {
                Trace.WriteLine("Vector extension " + id + " was not found");
                return null;
            }
            else if (extension.ExtensionPresence != ExtensionPresence.Installed)
            {
                Trace.WriteLine("Bad extension found " + extension.ExtensionId);
            }

            // The factory is looked up by extension id, while the dictionaries use the component
            // id.
            var vb = factory.GetById(extension.ExtensionId);
            if (extension.SourcePlugin != null)
            {
                vb.RunIfType<VectorBuilderBase>((p) => p.SourcePlugin = extension.SourcePlugin);
            }

            // Every created builder takes a new number, even if a name is assigned later.
            vb.Name = string.Format("Vector#{0}", ++nbVectorsCreated);
            return vb;
        }

        /// <inheritdoc />
        protected override void DoProcess(Extension extension)
        {
            try
            {
                // xml configuration context (well formed xml)
                var xmlSerializer = new XmlSerializer(typeof(VectorLoader));
                XElement config = extension.ExtensionConfiguration.Element;

                // Comment nodes are removed from the extension's own configuration element, in
                // place, before deserialization.
                config.DescendantNodes().Where(x => x.NodeType == System.Xml.XmlNodeType.Comment).Remove();
                VectorLoader vectorLoader = xmlSerializer.Deserialize(config.CreateReader()) as VectorLoader;
                // ComponentId is not serialized, so it is derived here from the extension id.
                vectorLoader.Info.ComponentId = GetComponentIdFromExtensionId(extension.ExtensionId);

                vectorLoader.Info.IsInstalled = true;

                // Store weak references to the IPlugin object that initiated this vector
                // (C# class containing the extension and associated with this file).
                vectorLoader.SourcePlugin = extension.SourcePlugin;

                vectors.Add(vectorLoader.Info.ComponentId, vectorLoader);
                extensions.Add(vectorLoader.Info.ComponentId, extension);

                new EventArgs().Raise(this, ref VectorCollectionChanged);
            }
            catch (Exception exc)
            {
                // Failures are recorded and not rethrown, so one bad description does not stop
                // processing of other extensions.
                LoadPluginValidationProvider.AddMessage(extension.ExtensionId, ValidationMessageType.Error, ValidationMessageCode.InvalidXml, "VectorRepository couldn't create vector", exc);
            }
        }

        /// <inheritdoc />
        protected override bool DoRemoveExtension(Extension extension)
        {
            bool removed = false;
            // Uses the same id derivation as DoProcess, so removal finds the entries that
            // processing stored.
            string id = GetComponentIdFromExtensionId(extension.ExtensionId);

            if (vectors.TryGetValue(id, out VectorLoader v))
            {
                v.Dispose();
                removed = vectors.Remove(id);
            }

            extensions.Remove(id);

            if (removed)
            {
                new EventArgs().Raise(this, ref VectorCollectionChanged);
            }

            // Reports true even when nothing was found. The event is raised only when a loader was
            // actually removed.
            return true;
        }

        private string GetComponentIdFromExtensionId(string extensionId)
        // Warning : extensionid != componentId
        //           For vectors, extension id is not the same as recipe
        // => As a solution we split and try to match recipe component id in case of extension id like IIOConsole.Vector.XXX
        {
            var typesids = extensionId.Split('.');
            // "IIOConsole.Vector.Sine" gives "Misc.Sine", "Pkg.Ramp.Square" gives "Ramp.Square",
            // and "Sine" gives "Misc.Sine". The "Vector" check ignores case.
            var vectortypeid = typesids.Length < 2 ? "Misc." + typesids[0] : $"{(typesids[typesids.Length - 2].EqualsIgnoreCase("Vector") ? "Misc" : typesids[typesids.Length - 2])}.{typesids[typesids.Length - 1]}";

            return vectortypeid;
        }
    }
}
