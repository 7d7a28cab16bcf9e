/*
 * Hosts the Vector Generator tab: it binds a VectorGeneratorViewModel to the
 * VectorGeneratorSubSystem node it is given, and saves and restores the manager's vector generator
 * through an XML file in a temporary folder. Close serializes the manager's VectorGenerator to
 * tempVectorFile.xml. Open reads that file back, builds a fresh IVectorGeneratorSystem through the
 * generic factory, hands it to the manager and fills it, then passes the document root to the
 * session root element. Because the folder name is static, every view in the process uses the same
 * file. Dispose logs the tool usage metric and releases the view model.
 */
using System;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Objects;
using DortaTor.Csa.UI.Management;
using DortaTor.Csa.VectorGenerator.Interfaces;
using DortaTor.Csa.VectorGenerator.Sessions;
using DortaTor.Csa.VectorGenerator.UI.ViewModels;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Xml.Linq;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using DortaTor.Csa.Sessions;
using DortaTor.Csa.Logging;
using DortaTor.Csa.IOSupport;
using System.Windows.Controls;
using DortaTor.Csa.App.Profiling.Interfaces;
using DortaTor.Csa.App.Profiling.Metrics;
using DortaTor.Csa.Evaluation.Usage;

namespace DortaTor.Csa.VectorGenerator.UI.Views
{
    /// <summary>
    /// VectorGeneratorView class
    /// </summary>
    public partial class VectorGeneratorView : UserControl, IObjectNodeView, ITabView, IDisposable
    {
        /// <summary>
        /// The manager, factory, fileStreamProvider and rootElement fields are only assigned by the
        /// six-argument constructor, and Open and Close dereference them.
        /// </summary>
        private readonly IVectorGeneratorManager vectorGeneratorManager;
        private readonly IGenericFactory factory;
        private VectorGeneratorViewModel viewModel;
        private IObjectNode objectNode;
        private IFileDialogService fileDialogService;
        private IMessageBoxService messageBoxService;
        private VectorGeneratorElement vectorGeneratorElement;
        private IFileStreamProvider fileStreamProvider;
        /// <summary>
        /// Computed once for the type, so all instances share one folder name for the life of the
        /// process; only the random name without its extension is kept.
        /// </summary>
        private readonly static string Filename = Path.GetFileNameWithoutExtension(Path.GetRandomFileName());
        /// <summary>
        /// Used as a directory path: Close and Open put tempVectorFile.xml inside it.
        /// </summary>
        private readonly string tempFile = Path.Combine(ApplicationDataPathSettings.TempDataFolder, Filename);
        private SessionRootElement rootElement;
        private ToolUsageMetric metric;

        /// <summary>
        /// Default constructor for Vector Generator Tab 
        /// </summary>
        /// <param name="fileDialogService">Dialog service instance for file dialogs</param>
        /// <param name="messageBoxService">Dialog service instance for message box dialogs</param>
        public VectorGeneratorView(IFileDialogService fileDialogService, IMessageBoxService messageBoxService)
        {
            InitializeComponent();
            this.fileDialogService = fileDialogService;
            this.messageBoxService = messageBoxService;
            // The metric is keyed by ViewId and is logged once, in Dispose.
            this.metric = new ToolUsageMetric(this.ViewId);
        }

        /// <summary>
        /// Constructor for Vector Generator Tab 
        /// </summary>
        /// <param name="fileDialogService">Dialog service instance for file dialogs</param>
        /// <param name="messageBoxService">Dialog service instance for message box dialogs</param>
        /// <param name="vectorGeneratorManager">Generator manager instance for vector generator</param>
        /// <param name="factory">Factory instance for Generic Factory</param>
        /// <param name="rootElement">Root Element instance for sessions</param>
        /// <param name="fileStreamProvider">File Stream Provider instance.</param>
        public VectorGeneratorView(IFileDialogService fileDialogService, IMessageBoxService messageBoxService, IVectorGeneratorManager vectorGeneratorManager, IGenericFactory factory, SessionRootElement rootElement, IFileStreamProvider fileStreamProvider) : this(fileDialogService, messageBoxService)
        {
            this.vectorGeneratorManager = vectorGeneratorManager;
            this.factory = factory;
            this.fileStreamProvider = fileStreamProvider;
            this.rootElement = rootElement;

            if (!File.Exists(tempFile))
            {
                // Creates the folder that Close writes into; Directory.CreateDirectory does
                // nothing if the folder already exists.
                Directory.CreateDirectory(tempFile);
            }
        }

        /// <summary>
        /// Gets or sets the Object Node associated with the Vector Generator Tab 
        /// </summary>
        public IObjectNode ObjectNode
        {
            get
            {
                return this.objectNode;
            }
            set
            {
                // Assigning the same node again keeps the current view model, and a value that is
                // not a VectorGeneratorSubSystem, including null, is ignored so the old node
                // stays.
                if (this.objectNode != value)
                {
                    if (value is VectorGeneratorSubSystem)
                    {
                        this.objectNode = value;
                        // The previous view model is disposed before being replaced, so only one
                        // is live per view.
                        this.viewModel?.Dispose();

                        // The same new instance becomes both the binding source and the field that
                        // Dispose later releases.
                        this.DataContext = this.viewModel = new VectorGeneratorViewModel(this.objectNode as VectorGeneratorSubSystem, this.fileDialogService, this.messageBoxService);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the header associated with the Vector Generator Tab 
        /// </summary>
        public string Header
        {
            get
            {
                return "Vector Generator";
            }
        }
        /// <summary>
        /// Gets the ViewId for VG Tab
        /// </summary>
        public string ViewId => "workview.vectorgenerator";

        /// <summary>
        /// Closes the vector generator session.
        /// </summary>
        public void Close()
        {
            // Path.GetFileName returns this plain name unchanged; Open uses the same name, so both
            // methods agree on the file.
            var xmlFileName = Path.GetFileName("tempVectorFile.xml");
            // Overwrites the file Open reads, so whatever the manager's VectorGenerator holds now
            // is what the next Open restores.
            using (var fileStream = fileStreamProvider.CreateStream(System.IO.Path.Combine(tempFile, xmlFileName), FileStreamParameters.DefaultWrite))
            {
                VectorGeneratorElement vectorGenElement = VectorGeneratorElement.CreateElement(vectorGeneratorManager.VectorGenerator);

                XmlSerializer writer = new XmlSerializer(typeof(VectorGeneratorElement));
                XDocument xDocument = new XDocument();

                // The writer is disposed before the root is read, because an XDocument writer
                // commits its content to the document only when it is closed.
                using (XmlWriter xmlWriter = xDocument.CreateWriter())
                {
                    writer.Serialize(xmlWriter, vectorGenElement);
                }

                var root = xDocument.Root;
                root.Remove();
                var element = root;
                xDocument.Add(element);

                xDocument.Save(fileStream);
            }
        }

        /// <summary>
        /// Opens the vector generator session.
        /// </summary>
        public void Open()
        {
            XDocument xdocument = null;

            string xmlFileName = Path.GetFileName("tempVectorFile.xml");
            string buildLogsTempPath = System.IO.Path.Combine(tempFile, xmlFileName);

            // With no saved file, Open returns without touching the manager or the root element.
            if (File.Exists(buildLogsTempPath))
            {
                try
                {
                    using (var fileStream = this.fileStreamProvider.CreateStream(System.IO.Path.Combine(tempFile, xmlFileName), FileStreamParameters.DefaultRead))
                    {
                        xdocument = XDocument.Load(fileStream);

                        try
                        {
                            // document is the same XDocument as xdocument. A file with no root
                            // returns without loading. A root with no child nodes also returns
                            // without loading.
                            var document = xdocument.Root?.FirstNode?.Document;

                            if (document == null)
                            {
                                TraceLogger.WriteLine("No Vectors exists on this session");
                                Console.WriteLine("No Content implemented");
                                return;
                            }

                            XmlSerializer reader = new XmlSerializer(typeof(VectorGeneratorElement));

                            using (XmlReader xmlReader = document.CreateReader())
                            {
                                // Deserialization starts from the document itself, so the root
                                // element must be the serialized VectorGeneratorElement.
                                this.vectorGeneratorElement = reader.Deserialize(xmlReader) as VectorGeneratorElement;

                                if (this.vectorGeneratorElement == null)
                                {
                                    throw new InvalidDataException("Cannot open vector generator session because VectorGenerator node could not be deserialized.");
                                }

                                // The new system is assigned to the manager before it is filled,
                                // so if LoadVectorGenerator throws, the manager already holds the
                                // partly loaded system.
                                IVectorGeneratorSystem vectorGeneratorSystem = this.factory.Create<IVectorGeneratorSystem>();
                                this.vectorGeneratorManager.VectorGenerator = vectorGeneratorSystem;
                                this.vectorGeneratorElement.LoadVectorGenerator(vectorGeneratorSystem);
                            }

                            // The session root element receives the full root only after the
                            // vector generator has loaded without error.
                            this.rootElement.RestoreData(xdocument.Root);
                        }
                        catch (ArgumentNullException ex)
                        {
                            TraceLogger.WriteLine("'ArgumentNullException' error opening Vector xml document. Error={0}", ex.ToString());

                            throw;
                        }
                        catch (InvalidOperationException ex)
                        {
                            // XmlSerializer reports deserialization errors as
                            // InvalidOperationException; both handled cases are logged, rethrown,
                            // then logged again by the outer handler.
                            TraceLogger.WriteLine("'InvalidOperationException' error opening Vector xml document. Error={0}", ex.ToString());

                            throw;
                        }
                    }
                }
                catch (Exception ex)
                {
                    TraceLogger.WriteLine($"XML Vector Error: {ex}");
                    // After any failure, including the InvalidDataException above, Close rewrites
                    // the temp file from whatever generator the manager holds at that moment, and
                    // then the exception is rethrown.
                    Close();
                    throw;
                }
            }
        }

        /// <summary>
        /// Disposes
        /// </summary>
        public void Dispose()
        {
            // Usage is logged before the view model is released, after which the metric reference
            // is cleared.
            UsageLogger.LogUsage(metric);
            this.metric = null;
            Dispose(true);
            GC.SuppressFinalize(this);

        }

        /// <summary>
        /// Dispose the tab view
        /// </summary>
        /// <param name="disposing">Parameter instance for disposing</param>
        protected virtual void Dispose(bool disposing)
        {
            // All disposal work is managed; with disposing false nothing is done.
            if (disposing)
            {
                viewModel?.Dispose();
                viewModel = null;

                this.DataContext = null;
            }
        }
    }
}
