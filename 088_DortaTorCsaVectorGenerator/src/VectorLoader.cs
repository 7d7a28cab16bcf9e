/*
 * Describes one vector type with two serialized parts: Info, which is the component metadata, and
 * Parameters, which are virtual parameter declarations. Load asks the attached repository to
 * create a builder for Info.ComponentId. It then stamps Info on the builder and adds one typed
 * VectorParameter per declared parameter, parsing each default from its text. SetVectorRepository
 * must be called before Load, as VectorRepository.GetLoader does; otherwise Load returns null.
 * Dispose clears that repository reference, so later Load calls also return null. The source
 * plugin is held only through a weak reference.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.UI;
using DortaTor.Csa.VectorGenerator.Interfaces;

namespace DortaTor.Csa.VectorGenerator
{
    /// <summary>
    /// Loads vector and its containing information; this class is serialized and deserialized to store <see cref="IVectorBuilder"/>
    /// meta data.
    /// </summary>
    [XmlRoot(ElementName = "Vector", DataType = "VectorLoader", Namespace = "DortaTor/Csa/VectorGenerator/VectorRepository.xsd")]
    public class VectorLoader : ObjectNode<VectorGeneratorSubSystem, IObjectNode>, IComponentInfoProvider, IPluginArtefact, IDisposable
    {
        /// <summary>
        /// Stays null until SetVectorRepository attaches a repository; Load checks it first and
        /// returns null while it is unset.
        /// </summary>
        private IVectorRepository vectorRepo = null;

        /// <summary>
        /// Weak reference for source plugin (avoids memory leaks).
        /// </summary>
        private readonly WeakReference weakSourcePlugin = new WeakReference(null);

        /// <summary>
        /// Makes Dispose idempotent: once set, further Dispose calls skip all work.
        /// </summary>
        private bool isDisposed = false;

        /// <summary>
        /// Initializes a new instance of the VectorLoader class.
        /// </summary>
        public VectorLoader()
        {
            AllowsRename = true;
            Name = "Vector Loader";
        }

        /// <summary>
        /// Weak reference to source plugin.
        /// </summary>
        [XmlIgnore]
        public IPlugin SourcePlugin
        {
            // Yields null when no plugin was assigned, when the plugin has been garbage collected,
            // or when the target is not an IPlugin.
            get { return weakSourcePlugin.Target as IPlugin; }
            set { weakSourcePlugin.Target = value; }
        }

        /// <summary>
        /// Gets or sets vector loader's component meta data.
        /// </summary>
        [XmlElement("Info")]
        public VectorTypeInfo Info { get; set; }

        /// <summary>
        /// Gets or sets vector loader's virtual parameters.
        /// </summary>
        [XmlArrayItem("Parameter", typeof(VirtualParameter))]
        public VirtualParameter[] Parameters { get; set; }
        
        /// <inheritdoc/>
        IComponentInfo IComponentInfoProvider.Info { get => Info; }

        /// <inheritdoc />
        public void Dispose()
        {
            // Runs the managed cleanup path, which detaches the repository.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <inheritdoc />
        public IEnumerable<string> GetPluginFiles(Plugins.Enums.PluginFileType fileType) => Enumerable.Empty<string>();

        /// <summary>
        /// Creates a <see cref="IVectorBuilder" />.
        /// </summary>
        /// <returns>A new vector.</returns>
        public VectorBuilderBase Load()
        {
            // Stays null, and is returned as null, if the repository is missing, if Info is null
            // or not installed, or if the created builder is not a VectorBuilderBase.
            VectorBuilderBase vectorBuilder = null;
            if ((vectorRepo != null) && (Info != null) && Info.IsInstalled)
            {
                // The as cast gives null for a builder of another type, in which case no info or
                // parameters are applied. Exceptions thrown here sit outside the try block, so
                // they propagate unwrapped.
                vectorBuilder = vectorRepo.CreateVectorBuilder(Info.ComponentId) as VectorBuilderBase;
                try
                {
                    if (vectorBuilder != null)
                    {
                        vectorBuilder.SetInfo(Info);
                        if (Parameters != null)
                        {
                            foreach (var param in Parameters)
                            {
                                var name = param.Name;
                                // Maps the declared widget to Widgets by its enum name. A name
                                // that is not a Widgets member makes Enum.Parse throw, which is
                                // reported by the catch block below.
                                var widget = (Widgets)System.Enum.Parse(typeof(Widgets), param.Widget.ToString());
                                string defaultValue = param.DefaultData;
                                IDeviceParameter p = null;
                                switch (param.Type)
                                {
                                    // The text default is stored as is, with no parsing.
                                    case ParameterType.String:
                                        p = new VectorParameter<string>(name, defaultValue, widget);
                                        break;
                                    case ParameterType.Boolean:
                                        // When parsing fails, the out value is the type default,
                                        // so the parameter is still created; only a trace line is
                                        // written. For example, "yes" yields false.
                                        if (!bool.TryParse(defaultValue, out bool bvalue))
                                        {
                                            System.Diagnostics.Trace.WriteLine("Default value for vector " + Info.ComponentId + " parameter " + name + " is invalid : " + defaultValue);
                                        }
                                        p = new VectorParameter<bool>(name, bvalue, widget);
                                        break;
                                    case ParameterType.Byte:
                                        // Byte and Integer use the current culture with integer
                                        // style, so "1,000" fails and becomes 0, and "300" also
                                        // fails for Byte.
                                        if (!byte.TryParse(defaultValue, out byte byvalue))
                                        {
                                            System.Diagnostics.Trace.WriteLine("Default value for vector " + Info.ComponentId + " parameter " + name + " is invalid : " + defaultValue);
                                        }
                                        p = new VectorParameter<byte>(name, byvalue, widget);
                                        break;
                                    case ParameterType.Decimal:
                                        // Decimal and double defaults are parsed with the invariant
                                        // culture's number format.
                                        if (!decimal.TryParse(defaultValue, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal dvalue))
                                        {
                                            System.Diagnostics.Trace.WriteLine("Default value for vector " + Info.ComponentId + " parameter " + name + " is invalid : " + defaultValue);
                                        }
                                        p = new VectorParameter<decimal>(name, dvalue, widget);
                                        break;
                                    case ParameterType.Double:
                                        // Float style plus thousands separators under the
                                        // invariant culture: "1,000.5" parses to 1000.5 and "2e3"
                                        // parses to 2000. An invalid text falls back to 0.
                                        if (!double.TryParse(defaultValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double froatvalue))
                                        {
                                            System.Diagnostics.Trace.WriteLine("Default value for vector " + Info.ComponentId + " parameter " + name + " is invalid : " + defaultValue);
                                        }
                                        p = new VectorParameter<double>(name, froatvalue, widget);
                                        break;
                                    case ParameterType.Integer:
                                        if (!int.TryParse(defaultValue, out int intvalue))
                                        {
                                            System.Diagnostics.Trace.WriteLine("Default value for vector " + Info.ComponentId + " parameter " + name + " is invalid : " + defaultValue);
                                        }
                                        p = new VectorParameter<int>(name, intvalue, widget);
                                        break;
                                    // An unknown parameter type leaves p null, so that declaration
                                    // is traced and skipped while the remaining parameters still
                                    // load.
                                    default:
                                        System.Diagnostics.Trace.WriteLine($"Type for vector {Info.ComponentId} parameter {name} is invalid : {param.Type}");
                                        break;
                                }

                                if (p != null)
                                {
                                    vectorBuilder.InternalParameters.Add(p);
                                }
                            }
                        }
                    }
                }
                catch(Exception exc)
                {
                    // Any failure inside the try block, such as an unknown widget name, is first
                    // recorded against the component ID as an invalid-XML validation error. It is
                    // then rethrown wrapped in an AceException.
                    string message = "Error while loading vector builder";
                    LoadPluginValidationProvider.AddMessage(Info.ComponentId, Validation.ValidationMessageType.Error, Validation.ValidationMessageCode.InvalidXml, message, exc);
                    throw new AceException(message, exc);
                }
            }

            return vectorBuilder;
        }

        /// <summary>
        /// Attaches the repository that Load uses to create builders.
        /// </summary>
        internal void SetVectorRepository(IVectorRepository repo)
        {
            vectorRepo = repo;
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Disposing a second time does nothing.
            if(!isDisposed)
            {
                // Without disposing, only the disposed flag is set and the repository reference is
                // kept.
                if(disposing)
                {
                    vectorRepo = null;
                }

                isDisposed = true;
            }
        }
    }
}
