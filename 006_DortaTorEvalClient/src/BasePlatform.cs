using DortaTor.EvalClient.EvalClientServerInterface;
using DortaTor.Peitho;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.EvalClient
{
    /// <summary>
    /// Represents a connection to a device client software (Platform)
    /// 
    /// Factory methods (Board_factory and BoardDevice_factory) create more specialized 
    /// classes that manage objects of type board_client which communicate over the GenericInterface API.
    /// 
    /// Fro example You will use Platform_factory::create. If successful, this will return an object of type
    /// Platform. Platform does little in terms of communication. However, it does track the connection
    /// to the server. It knows what board is connects to, and it used the Devce_factory to create instances
    /// of classes based on the "Platform_client" class. Platform_client uses the GenericInterface API for
    /// communication. Continuing the example, if you code up an AD9545 eval driver, then Platform will
    /// automatically create an AD9545_client based on Platform::Device_client. Then that client
    /// will be accessible via Platform::UhalDevice_get
    /// 
    /// In the case of connecting directly to hw using uHAL, we use GenericInterface as well. The server
    /// object is a TCP server, which parses socket messages based on lookup tables. In the case of an
    /// EVAL driver, those tables create lookups to calls on the appropriate driver code on the eval
    /// system. In the case of direct hw access, the socket messages are translated into IPBus calls.
    /// </summary>
    public abstract class BasePlatform : RootExecutionContext, IDisposable
    {
        /// <summary>
        /// Built from the constructor's context, not from this, unlike BaseBoard.
        /// </summary>
        private EvalClient_server_interface common;
        /// <summary>
        /// Both identities are fetched on first use and kept for the object's lifetime, never
        /// refreshed.
        /// </summary>
        private platform_identity_t platformIdentity = null;
        private board_identity_t boardIdentity = null;
        private IClientFactory<BaseBoard> boardFactory;

        protected BasePlatform(ExecutionContextBase executionContext, IClientFactory<BaseBoard> boardFactory) : base(executionContext)
        {
            common = new EvalClient_server_interface(executionContext);
            this.boardFactory = boardFactory;
        }

        /// <summary>
        /// An unset Timeout_ms reads as 0.
        /// </summary>
        public int Timeout
        {
            get { return this.Timeout_ms.GetValueOrDefault(); }
            set { this.Timeout_ms = value; }
        }

        /// <summary>
        /// If this platform is used to connect to a board that cannot be automatically identified, this
        /// property can set the default type of board, which can allow users to access its devices without
        /// explicitly constructing them by type.
        /// </summary>
        public string FallbackBoardType { get; set; }

        /// <summary>
        /// Built on first access and holds at most one board.
        /// </summary>
        private List<BaseBoard> boards = null;

        /// <summary>
        /// Access the currently connected boards. In early solutions the list has always contained one item, the
        /// Raspberry Pi included with the board. This may not be true for all platforms.
        /// </summary>
        public IEnumerable<BaseBoard> Boards
        {
            get
            {
                if (boards == null)
                {
                    // The server's answer wins. FallbackBoardType is used only when that name is
                    // null or empty. If both are empty the getter throws and boards stays null, so
                    // a later access retries. BoardIdentity keeps the empty answer, so the retry
                    // only re-checks FallbackBoardType.
                    string boardType = BoardIdentify();
                    if (string.IsNullOrEmpty(boardType))
                    {
                        if (string.IsNullOrEmpty(FallbackBoardType))
                        {
                            throw new InvalidOperationException("Unable to identify board and no FallbackBoardType provided");
                        }
                        boardType = FallbackBoardType;
                    }
                    boards = new List<BaseBoard>();
                    boards.Add(boardFactory.GetById(boardType, this));
                }
                // Returns the list itself, not a read-only wrapper as BaseBoard.Devices does.
                return boards;
            }
        }

        private platform_identity_t PlatformIdentity
        {
            get
            {
                if (platformIdentity == null)
                {
                    var identity = new platform_identity_t();
                    common.platform_identify(identity);
                    platformIdentity = identity;
                }
                return platformIdentity;
            }
        }

        private board_identity_t BoardIdentity
        {
            get
            {
                if (boardIdentity == null)
                {
                    var identity = new board_identity_t();
                    common.board_identify(identity);
                    boardIdentity = identity;
                }
                return boardIdentity;
            }
        }

        /// <summary>
        /// Retrieve a board by type and index.
        /// </summary>
        /// <param name="type">The board type</param>
        /// <param name="index">The index of the device instance. For example, to access the second EvalBoard in a ceilometer, this would be 1 (zero index)</param>
        /// <returns>a client for the specified device</returns>
        public BaseBoard BoardGet(string type, int index)
        {
            // Matches on each board's Identify(), which calls the server once per board on every
            // call. So type is the name reported by the board, not its Name property or a client
            // type id.
            var boards = Boards.ToList().FindAll(b => b.Identify().Equals(type));
            if (0 <= index && boards.Count > index)
            {
                return boards[index];
            }
            else
            {
                throw new InvalidOperationException(
                    String.Format("Failed to locate board of type {0} and index {1}. Found {2} devices of type {3}.",
                    type, index, boards.Count, type));
            }
        }

        /// <summary>
        /// Retrieve a board by type and index.
        /// </summary>
        /// <param name="index">The index of the device instance. For example, to access the second EvalBoard, this would be 1 (zero index)</param>
        /// <returns>a client for the specified device</returns>
        public T BoardGet<T>(int index) where T : BaseBoard
        {
            // Matches by runtime type, so subclasses of T count too.
            var boards = Boards.Where(board => board is T).ToList();
            if (0 <= index && boards.Count > index)
            {
                return boards[index] as T;
            }
            else
            {
                throw new InvalidOperationException(
                    String.Format("Failed to locate board of type {0} and index {1}. Found {2} devices of type {3}.",
                    typeof(T), index, boards.Count, typeof(T)));
            }
        }

        /// <summary>
        /// Retrieve the board connected to the platform to which this client connects.
        /// </summary>
        /// <returns></returns>
        protected virtual string BoardIdentify()
        {
            // An empty result here sends Boards to FallbackBoardType.
            return BoardIdentity.name;
        }

        /// <summary>
        /// Retrieve the name of the platform, which is the name of the board manufacturer connected
        /// to a Raspberry Pi that runs the server. For example, Htg04Eval, Htg04Platfrom
        /// </summary>
        /// <returns></returns>
        public virtual string Identify()
        {
            // Identify and ServerVersion share one cached platform_identify call.
            return PlatformIdentity.name;
        }

        /// <summary>
        /// Retrieve the version of the server software.
        /// </summary>
        /// <returns></returns>
        public virtual string ServerVersion()
        {
            return PlatformIdentity.serverVersion;
        }

        /// <summary>
        /// Retrieve the version embedded in the client DLL
        /// </summary>
        /// <returns></returns>
        public virtual string ClientVersion()
        {
            // Passes the concrete runtime type, not typeof(BasePlatform).
            return GetType().GetClientAssemblyVersion().ToString();
        }

        #region IDisposable Support
        private bool disposed = false; // To detect redundant calls

        /// <summary>
        /// Only the boards are released. The cached identities are kept. If Release throws
        /// ObjectDisposedException, the rest of the boards are skipped, but the list is still
        /// dropped.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    if (boards != null)
                    {
                        var list = boards.ToList<BaseBoard>(); // make copy of list, as foreach below will modify boards variable
                        try
                        {
                            foreach (var board in list)
                            {
                                boardFactory.Release(board);
                            }
                        }
                        catch (ObjectDisposedException)
                        {
                            // we don't care about exceptions thrown here, it might be that the device
                            // is already disposed
                        }
                        boards = null;
                    }
                }
                disposed = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            // Keeps a finalizer declared in a derived class from running after explicit disposal.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
