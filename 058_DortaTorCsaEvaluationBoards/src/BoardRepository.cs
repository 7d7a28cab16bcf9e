using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Interfaces;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.Boards
{
    /// <summary>
    /// Defines the BoardRepository class.
    /// </summary>
    public class BoardRepository : ExtensionPoint, IControllerComponentBuilder, IEvalComponentRepository
    {
        /// <summary>
        /// Resolved against the executable folder, so the XML file must ship beside the application
        /// binary; a missing or malformed file makes the constructor throw.
        /// </summary>
        private const string BoardRepositoryFileName = "BoardRepository.xml";

        private readonly IEvalComponentFactory factory;
        private readonly List<string> badBoardIds = new List<string>();
        private readonly List<WeakReference> unknownComponents = new List<WeakReference>();
        private ConnectorInfo[] connectorInfoCollection;
        private readonly StringKeyDictionary<Extension> extensionLookup;
        /// <summary>
        /// Keyed by the local name of a plugin's root element; only ConnectorInfo, Board and
        /// ControllerBoard roots can be deserialized from extensions.
        /// </summary>
        private readonly Dictionary<string, XmlSerializer> serializers = new Dictionary<string, XmlSerializer>();

        /// <summary>
        /// Keys are component IDs. Bundled boards are added first, and plugin boards with the same
        /// ID later overwrite them.
        /// </summary>
        private StringKeyDictionary<BoardLoader> boards;
        private ControllerManager manager;

        /// <summary>
        /// Initializes a new instance of the <see cref="BoardRepository"/> class.
        /// </summary>
        /// <param name="factory">The board factory that will be used create EvalComponents.</param>
        /// <param name="blockFactory">The device block factory that will be used to create board internal device blocks.</param>
        public BoardRepository(IEvalComponentFactory factory, IDeviceBlockFactory blockFactory)
            : base(typeof(IEvalComponent))
        {
            ExceptionHelpers.AssertParameterNotNull(factory, nameof(factory));

            BoardRepositorySerializable repository = null;

            using (var document = XmlReader.Create(Path.Combine(ApplicationDataPathSettings.ExecutableFolderPath, BoardRepositoryFileName)))
            {
                var repositorySerializer = new XmlSerializer(typeof(BoardRepositorySerializable));
                // The "as" cast yields null if the root is another type, and the lines below would
                // then throw on the null repository.
                repository = repositorySerializer.Deserialize(document) as BoardRepositorySerializable;

                document.Close();
            }
            
            this.connectorInfoCollection = repository.ConnectorInfoCollection;
            // Must run after connectorInfoCollection is set, because every bundled board is wired
            // to those connectors.
            this.SetupBoards(repository);

            this.factory = factory;
            this.DeviceBlockFactory = blockFactory;
            this.extensionLookup = new StringKeyDictionary<Extension>();

            // These serializers must exist before any plugin extension is processed, since
            // DoProcess looks them up by element name.
            this.serializers.Add("ConnectorInfo", new XmlSerializer(typeof(ConnectorInfo)));
            this.serializers.Add("Board", new XmlSerializer(typeof(BoardLoader)));
            this.serializers.Add("ControllerBoard", new XmlSerializer(typeof(ControllerBoardLoader)));
        }

        #region IControllerComponentBuilder Members

        /// <inheritdoc/>
        ControllerManager IControllerComponentBuilder.Manager
        {
            get => this.manager;

            set => this.manager = value;
        }
        #endregion

        #region IEvalComponentRepository Members

        /// <inheritdoc/>
        public IEnumerable<IComponentInfo> ComponentInfoCollection
        {
            // Placeholder boards are left out, so callers only see boards that have a real
            // definition.
            get { return from b in this.boards.Values where !(b is UnknownBoard) select b.Info; }
        }

        #endregion

        internal IDeviceBlockFactory DeviceBlockFactory { get; private set; }

        /// <summary>
        /// Gets a board by its ID.
        /// </summary>
        /// <param name="componentId">the id of the board.</param>
        /// <returns>board requested or null if board id didn't exist.</returns>
        public IEvalComponentLoader GetComponent(string componentId)
        {
            BoardLoader board = null;

            // Boards whose plugin definition failed to load are never handed out, not even as
            // placeholders.
            if (string.IsNullOrEmpty(componentId) || this.IsBoardInvalid(componentId))
            {
                return null;
            }

            if (this.boards.TryGetValue(componentId, out board))
            {
                // Callers always get a clone, so changes they make never reach the stored
                // definition.
                board = board.Clone();

                if (board is ControllerBoardLoader controllerBoard && this.manager != null)
                {
                    // A controller acquirer is only attached when a manager has been assigned;
                    // before that, controller boards are returned without one.
                    controllerBoard.SetControllerAcquirer(this.manager.CreateControllerAcquirer());
                }
            }
            else
            {
                // An unknown ID still yields a placeholder board, so this method returns null only
                // for empty or invalid IDs.
                board = new UnknownBoard(componentId);
            }

            if (board is UnknownBoard)
            {
                
                // Tracked weakly so the placeholder can be upgraded when a plugin later defines
                // this ID, without keeping it alive here.
                this.unknownComponents.Add(new WeakReference(board));
            }

            board.SetBoardRepository(this);

            return board;
        }

        /// <summary>
        ///  Creates a board with the specified ID.
        /// </summary>
        /// <param name="id">id of the board.</param>
        /// <returns>a board and hardware that mactch the specified ID.</returns>
        public IEvalComponent CreateBoard(string id)
        {
            // Only IDs that came from plugins are in this lookup; bundled boards have no entry
            // here.
            this.extensionLookup.TryGetValue(id, out Extension extension);
            if (extension != null)
            {
                var states = extension.ExtensionPresence;
            }

            // This runs even when no extension was found; an ID without a plugin entry is passed
            // to the factory as given.
            IEvalComponent board = this.factory.GetById(extension != null ? extension.ExtensionId : id);
            if (extension != null && extension.SourcePlugin != null)
            {
                board.RunIfType<EvalComponentBase>(b =>
                   {
                       b.SourcePlugin = extension.SourcePlugin;
                   });
            }

            return board;
        }

        /// <summary>
        /// Release a board back to the factory.
        /// </summary>
        /// <param name="board">board to the factory.</param>
        public void ReleaseBoard(IEvalComponent board)
        {
            this.factory.Release(board);
        }

        /// <summary>
        /// Perforrm any subsclass specific additions to the repository container object.
        /// </summary>
        /// <param name="extension">Extension to process.</param>
        protected override void DoProcess(Extension extension)
        {
            try
            {
                BoardLoader board;
                object loaded;

                try
                {
                    // The first attempt deserializes the element as given; if it throws
                    // InvalidOperationException, comments are stripped and it is tried once more.
                    var serializer = this.GetXmlSerializer(extension.ExtensionConfiguration.Element);

                    loaded = serializer.Deserialize(extension.ExtensionConfiguration.Element.CreateReader());
                }
                catch (InvalidOperationException)
                {
                    var e = extension.ExtensionConfiguration.Element;
                    // Removing the comments changes the plugin's configuration element in place,
                    // not a copy.
                    e.DescendantNodes().Where(x => x.NodeType == XmlNodeType.Comment).Remove();

                    var serializer = this.GetXmlSerializer(e);

                    loaded = serializer.Deserialize(e.CreateReader());
                }

                // A connector info extension adds its connector type for the boards that use it.
                if (loaded is ConnectorInfo connectorInfo)
                {
                    this.connectorInfoCollection = this.connectorInfoCollection.Concat(new[] { connectorInfo }).ToArray();
                    return;
                }

                board = loaded as BoardLoader;

                board.SetupConnectorInfo(this.connectorInfoCollection);

                // Definitions that leave the ID as "unknown" take the last dot-separated segment
                // of the extension ID; for example "Vendor.Boards.X1" becomes "X1".
                if (board.Info.ComponentId == "unknown")
                {
                    board.Info.ComponentId = extension.ExtensionId.Split('.').Last();
                }
                board.Info.IsInstalled = true;
                board.SourcePlugin = extension.SourcePlugin;

                // Must run before the board is stored, so placeholders already handed out take
                // this board's info and connectors.
                this.CheckUnknownForUpdates(board.Info.ComponentId, board);

                this.boards[board.Info.ComponentId] = board;
                this.extensionLookup[board.Info.ComponentId] = extension;
            }
            catch (Exception e)
            {
                LoadPluginValidationProvider.AddMessage(
                    extension.ExtensionId,
                    ValidationMessageType.Error,
                    ValidationMessageCode.Error,
                    "BoardRepository couldn't create board",
                    e);

                // The check keeps the bad-ID list free of duplicates; comparison ignores case.
                if (!this.IsBoardInvalid(extension.ExtensionId))
                {
                    this.badBoardIds.Add(extension.ExtensionId);
                }
            }
        }

        /// <summary>
        /// Performs subclass specific removing of a extension from the repository contianer object.
        /// </summary>
        /// <param name="extension">Extension being removed from the repository.</param>
        /// <returns>True if success.</returns>
        protected override bool DoRemoveExtension(Extension extension)
        {
            // The board is found through the extension recorded for it, so an explicit ID in the
            // XML is handled as well.
            string boardId = this.extensionLookup.FirstOrDefault(p => p.Value == extension).Key;
            BoardLoader container;
            if (boardId != null && this.boards.TryGetValue(boardId, out container))
            {
                container.Dispose();
                this.boards.Remove(boardId);
                this.extensionLookup.Remove(boardId);
            }

            return true;
        }

        /// <summary>
        /// Compared ordinally and case-insensitively against the extension IDs recorded by DoProcess
        /// and against their last segment, the component ID DoProcess would have given.
        /// </summary>
        private bool IsBoardInvalid(string boardId)
        {
            return this.badBoardIds.Any(id => id.EqualsOrdinal(boardId, true) || id.Split('.').Last().EqualsOrdinal(boardId, true));
        }

        /// <summary>
        /// Checks the unknown board registry and if one matches the loaded component,
        /// update the connectors and references.
        /// </summary>
        /// <param name="loadedComponent">altered component id.</param>
        /// <param name="comp">loaded component.</param>
        private void CheckUnknownForUpdates(string loadedComponent, BoardLoader comp)
        {
            // The loop runs backwards so dead weak references can be removed while iterating.
            for (int i = this.unknownComponents.Count - 1; i >= 0; i--)
            {
                var target = this.unknownComponents[i].Target as UnknownBoard;
                if (target == null)
                {
                    this.unknownComponents.RemoveAt(i);
                    continue;
                }

                if (target.Info.ComponentId == comp.Info.ComponentId)
                {
                    target.Info = comp.Info;
                    target.SetConnectors(comp.Connectors);

                    if (target.Parent != null)
                    {
                        foreach (var con in target.Parent.Connections)
                        {
                            if (!con.TryReplaceConnectors(target, target.Connectors))
                            {
                                // If one connection fails, the exception leaves later connections
                                // and later placeholders unchanged; DoProcess catches it and marks
                                // the extension bad.
                                throw new InvalidOperationException("Could not update a connection!");
                            }
                        }
                    }
                }
            }
        }

        private void SetupBoards(BoardRepositorySerializable repository)
        {
            // Add throws on a duplicate ID, so the bundled XML must not repeat component IDs.
            this.boards = new StringKeyDictionary<BoardLoader>(repository.Boards.Length);

            foreach (var b in repository.Boards)
            {
                b.SetupConnectorInfo(this.connectorInfoCollection);
                this.boards.Add(b.Info.ComponentId, b);
            }
        }

        private XmlSerializer GetXmlSerializer(XElement rootComp)
        {
            // The lookup is by local name only; the XML namespace of the element is ignored.
            if (this.serializers.ContainsKey(rootComp.Name.LocalName))
            {
                return this.serializers[rootComp.Name.LocalName];
            }
            else
            {
                throw new XmlException("No Serializer available for element: " + rootComp.ToString());
            }
        }
    }
}
