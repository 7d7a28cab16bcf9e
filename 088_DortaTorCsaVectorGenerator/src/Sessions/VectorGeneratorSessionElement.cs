using DortaTor.Csa.Exceptions;
using DortaTor.Csa.VectorGenerator.Interfaces;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using DortaTor.Csa.Sessions;
using System.Xml.Serialization;
using System.Xml;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Evaluation;

namespace DortaTor.Csa.VectorGenerator.Sessions
{
    /// <summary>
    /// This is the root element of the serializer.
    /// </summary>
    [XmlRoot(ElementName = "Vector", DataType = "VectorElement", Namespace = "DortaTor/Csa/VectorGenerator/Sessions/VectorGeneratorSessionElement.Schema.xsd")]
    public class VectorElement
    {
        /// <summary>
        /// Gets the vector name.
        /// </summary>
        [XmlAttribute]
        public string Name { get; set; }

        /// <summary>
        /// Get the vector type id.
        /// </summary>
        [XmlAttribute]
        public string VectorTypeId { get; set; }

        /// <summary>
        /// Gets the vector serialized data.
        /// </summary>
        [XmlElement]
        public XmlElement SavedState { get; set; }

        /// <summary>
        /// This method create an element from a IVectorBuilder.
        /// </summary>
        /// <param name="vector">The vector to save.</param>
        /// <returns>New crated element.</returns>
        internal static VectorElement CreateElement(IVectorBuilder vector)
        {
            ExceptionHelpers.AssertParameterNotNull(vector, nameof(vector));
            VectorElement el = new VectorElement();
            el.Name = vector.Name;

            // The component ID is stored as VectorTypeId so that LoadVector can recreate the
            // builder through the repository by the same ID.
            el.VectorTypeId = vector.Info.ComponentId;

            // SavedState is set only for builders implementing IXElementSerializable; for other
            // builders it stays null and is omitted from the XML.
            vector.RunIfType<IXElementSerializable>(x => el.SavedState = x.SerializeNode().AsXmlElement());

            return el;
        }

        /// <summary>
        /// Load the veator from the xml element.
        /// </summary>
        /// <param name="vectorGenerator">Vector generator system.</param>
        internal void LoadVector(IVectorGeneratorSystem vectorGenerator)
        {
            ExceptionHelpers.AssertParameterNotNull(vectorGenerator, nameof(vectorGenerator));
            string name = this.Name;
            // SavedState can be null when the builder had no serializable state.
            XElement savedState = this.SavedState.AsXElement();
            // This loads by type ID and name, and per the interface contract it throws if the type
            // is unknown or the name already exists, so duplicate names in a session file stop the
            // open.
            vectorGenerator.LoadVectorBuilder(this.VectorTypeId, name, savedState);
        }
    }

    /// <summary>
    /// The root element of the serialization.
    /// </summary>
    [XmlRoot(ElementName = "VectorGenerator", DataType = "VectorGeneratorElement", Namespace = "DortaTor/Csa/VectorGenerator/Sessions/VectorGeneratorSessionElement.Schema.xsd")]
    public class VectorGeneratorElement
    {
        /// <summary>
        /// Gets the name of the vector generator.
        /// </summary>
        [XmlAttribute]
        public string Name { get; set; }

        /// <summary>
        /// Gets all the relevant vectors.
        /// </summary>
        [XmlArrayItem("Vector", typeof(VectorElement))]
        public VectorElement[] Vectors { get; set; }

        /// <summary>
        /// Create a new element from vector generator system.
        /// </summary>
        /// <param name="vectorGenerator">Vector generator system.</param>
        /// <returns>VectorGeneratorElement object.</returns>
        internal static VectorGeneratorElement CreateElement(IVectorGeneratorSystem vectorGenerator)
        {
            // VectorBuilders is enumerated without a null check, so the generator must expose a
            // non-null collection when saving.
            ExceptionHelpers.AssertParameterNotNull(vectorGenerator, nameof(vectorGenerator));

            List<VectorElement> vectors = new List<VectorElement>();
            VectorGeneratorElement el = new VectorGeneratorElement();
            el.Name = vectorGenerator.Name;

            // Vectors are written in the order VectorBuilders yields them, which is the order they
            // are reloaded.
            foreach (IVectorBuilder v in vectorGenerator.VectorBuilders)
            {
                VectorElement ve = VectorElement.CreateElement(v);
                vectors.Add(ve);
            }

            el.Vectors = vectors.ToArray();

            return el;
        }

        /// <summary>
        /// Load the vector generator from the xml element.
        /// </summary>
        /// <param name="vectorGenerator">Vector generator system.</param>
        internal void LoadVectorGenerator(IVectorGeneratorSystem vectorGenerator)
        {
            ExceptionHelpers.AssertParameterNotNull(vectorGenerator, nameof(vectorGenerator));
            vectorGenerator.Name = this.Name;
            // Vectors is not checked for null, so a VectorGenerator node deserialized without a
            // Vectors element would throw here.
            foreach (VectorElement v in this.Vectors)
            {
                v.LoadVector(vectorGenerator);
            }
        }
    }

    /// <summary>
    /// Vector generator session element class.
    /// </summary>
    public class VectorGeneratorSessionElement : SessionElementBase
    {
        private const string VectorGeneratorElementName = "VectorGenerator";

        private readonly IVectorGeneratorManager vectorGeneratorManager;
        private readonly IGenericFactory factory;

        private VectorGeneratorElement vectorGeneratorElement;

        private readonly XNamespace xmlNameSpace = "DortaTor/Csa/VectorGenerator/Sessions/VectorGeneratorSessionElement.Schema.xsd";

        /// <summary>
        /// Initializes a new instance of the VectorGeneratorSessionElement class.
        /// </summary>
        /// <param name="uniqueId">This element's unique ID.</param>
        /// <param name="index">Element index under SessionWrapperElement.</param>
        /// <param name="vectorGeneratorManager">The object responsible for handling the veactor generator system.</param>
        /// <param name="factory">Factory for creation of objects.</param>
        public VectorGeneratorSessionElement(string uniqueId, int index, IVectorGeneratorManager vectorGeneratorManager, IGenericFactory factory)
            : base(uniqueId, index)
        {
            ExceptionHelpers.AssertParameterNotNull(vectorGeneratorManager, nameof(vectorGeneratorManager));
            ExceptionHelpers.AssertParameterNotNull(factory, nameof(factory));
            this.vectorGeneratorManager = vectorGeneratorManager;
            this.factory = factory;
        }

        /// <inheritdoc/>
        protected override void DoClose()
        {
            // Vectors are cleared before the generator is detached so that builders are released
            // while the system still holds them.
            this.vectorGeneratorManager?.VectorGenerator?.ClearAllVectors();
            if (this.vectorGeneratorManager != null)
            {
                // Setting this to null makes HasVectorGenerator-based and null-checked
                // transactions treat the session as closed.
                this.vectorGeneratorManager.VectorGenerator = null;
            }
        }

        /// <inheritdoc/>
        protected override void DoNew()
        {
            // Each new session gets a fresh generator from the factory, replacing any previous one
            // on the manager.
            IVectorGeneratorSystem vectorGenarator = this.factory.Create<IVectorGeneratorSystem>();
            this.vectorGeneratorManager.VectorGenerator = vectorGenarator;
        }

        /// <inheritdoc/>
        protected override void DoOpen(XElement element)
        {
            // The child must be in the schema namespace; a VectorGenerator element without it is
            // not found and the open fails.
            XElement vectorGeneratorXElem = element?.Element(this.xmlNameSpace + VectorGeneratorElementName);
            if (vectorGeneratorXElem == null)
            {
                throw new InvalidDataException("Cannot open vector generator session because VectorGenerator node was not found in serialized data.");
            }

            XmlSerializer serializer = new XmlSerializer(typeof(VectorGeneratorElement));
            using (XmlReader reader = vectorGeneratorXElem.CreateReader())
            {
                // The as cast yields null for an unexpected root type, so the failure is raised as
                // the same data error rather than a cast exception.
                this.vectorGeneratorElement = serializer.Deserialize(reader) as VectorGeneratorElement;
                if (this.vectorGeneratorElement == null)
                {
                    throw new InvalidDataException("Cannot open vector generator session because VectorGenerator node could not be deserialized.");
                }

                // The new generator is attached to the manager before vectors are loaded, so
                // observers see it while it is being filled.
                IVectorGeneratorSystem vectorGenerator = this.factory.Create<IVectorGeneratorSystem>();
                this.vectorGeneratorManager.VectorGenerator = vectorGenerator;

                // If loading a vector throws, the manager keeps the partly loaded generator.
                this.vectorGeneratorElement.LoadVectorGenerator(vectorGenerator);
            }
        }

        /// <inheritdoc/>
        protected override void DoSave(XElement element)
        {
            // No null check is made here; saving with no generator fails inside CreateElement.
            VectorGeneratorElement vectorGeneratorXElem = VectorGeneratorElement.CreateElement(this.vectorGeneratorManager.VectorGenerator);

            var serializer = new XmlSerializer(typeof(VectorGeneratorElement));
            XDocument doc = new XDocument();
            // The writer must be disposed before doc.Root is read, otherwise the serialized
            // content may not be flushed into the document.
            using (var writer = doc.CreateWriter())
            {
                serializer.Serialize(writer, vectorGeneratorXElem);
            }

            var xElem = doc.Root;
            // The root is detached from the temporary document so it can be added under the
            // session element.
            xElem.Remove();
            element.Add(xElem);
        }
    }
}
