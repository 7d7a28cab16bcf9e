/*
 * Supplies the client-side pieces that the UI tests share. ClientFactory stands in for the client
 * assemblies' factory: it builds GenericPlatform for "generic" and TestBoard and TestDevice by
 * their type ids, and throws ComponentCreationException for anything else. Connect wraps the
 * factory in PlatformProviderServices and returns a provider that is already connected over TCP.
 * Device walks that provider's platform to board 0 and then device 0. Dialogs answers file and
 * message dialogs without showing them, and records save dialogs and messages so tests can assert
 * on them.
 */
using System;
using System.Collections.Generic;
using DortaTor.Csa.DeviceApiSupport.Factories;
using DortaTor.Csa.DeviceApiSupport.Resources;
using DortaTor.Csa.DeviceApiSupport.ServerManagers;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Validation;
using DortaTor.EvalClient;
using DortaTor.EvalClient.Standard;
using DortaTor.EvalClient.Tests;
using DortaTor.Peitho;
using Xunit;

namespace DortaTor.Csa.DeviceApiSupport.UI.Tests
{
    /// <summary>
    /// This ClientTypeId is the id ClientFactory compares for boards, so the board that the
    /// platform reports can be built as a TestBoard.
    /// </summary>
    [Client(ClientTypeId = "TestBoard")]
    public class TestBoard : BaseBoard
    {
        public TestBoard(ExecutionContextBase executionContext, IClientFactory<BaseDevice> deviceFactory) : base(executionContext, deviceFactory) { }
        /// <summary>
        /// Each get returns a new list, naming TestDevice as the only device type on this board.
        /// </summary>
        public override List<Type> DeviceTypes => new List<Type> { typeof(TestDevice) };
        public override string Name => "TestBoard";
    }

    /// <summary>
    /// A device client as the generated client libraries make them, calling the server through its feature set.
    /// </summary>
    [Client(ClientTypeId = "TestDevice")]
    public class TestDevice : BaseDevice
    {
        public TestDevice(ExecutionContextBase executionContext) : base(executionContext)
        {
            // Common is made once here with this device as its parent, and the logger tests find
            // it recorded as the execution context of calls made through it.
            Common = new Common(this);
        }

        public Common Common { get; }

        public override string Version() => "1.0";
    }

    /// <summary>
    /// Hands out the generic platform and the test board by client type id, as the client assemblies' factory does.
    /// </summary>
    internal sealed class ClientFactory : IClientFactory<BasePlatform>, IClientFactory<BaseBoard>, IClientFactory<BaseDevice>,
        IServerManagerFactory, ITypeFactory<IClientInitializer>, ITypeFactory<IPlatformUpdater>
    {
        public BasePlatform GetById(string id, ExecutionContextBase executionContext) =>
            id == "generic" ? new GenericPlatform(executionContext, this) : throw new ComponentCreationException(id);
        /// <summary>
        /// Explicit implementations let one class serve several IClientFactory&lt;T&gt; interfaces
        /// whose GetById members differ only in return type.
        /// </summary>
        BaseBoard IClientFactory<BaseBoard>.GetById(string id, ExecutionContextBase executionContext) =>
            id == "TestBoard" ? new TestBoard(executionContext, this) : throw new ComponentCreationException(id);
        BaseDevice IClientFactory<BaseDevice>.GetById(string id, ExecutionContextBase executionContext) =>
            id == "TestDevice" ? new TestDevice(executionContext) : throw new ComponentCreationException(id);
        public ServerManagerBase GetById(string id, ServerResourceProviderBase serverResourceProvider, PlatformProperties platformProperties) => throw new ComponentCreationException(id);
        IClientInitializer ITypeFactory<IClientInitializer>.GetById(string id) => throw new ComponentCreationException(id);
        IPlatformUpdater ITypeFactory<IPlatformUpdater>.GetById(string id) => throw new ComponentCreationException(id);
        /// <summary>
        /// Platforms and boards are disposed on release; devices, server managers, initializers and
        /// updaters need nothing freed.
        /// </summary>
        public void Release(BasePlatform instance) => instance.Dispose();
        public void Release(BaseBoard instance) => instance.Dispose();
        public void Release(BaseDevice instance) { }
        public void Release(ServerManagerBase instance) { }
        public void Release(IClientInitializer instance) { }
        public void Release(IPlatformUpdater instance) { }

        /// <summary>
        /// A platform provider connected over TCP to the stand-in platform server.
        /// </summary>
        public static StandardPlatformProvider Connect(StandInPlatformServer server)
        {
            var factory = new ClientFactory();
            var services = new PlatformProviderServices(new PlatformBuilder(factory), new PlatformPropertiesManager(),
                new ServerManagerExtensionPoint(factory), new ClientInitializerExtensionPoint(factory), new PlatformUpdaterExtensionPoint(factory));
            var provider = new StandardPlatformProvider(services, new TcpResourceProvider(new Uri("tcp://127.0.0.1:" + server.EndPoint.Port), "generic"),
                ValidationMessageService.OpenProvider(Guid.NewGuid().ToString()));
            // Connect runs before the provider is returned, so callers get a PlatformWrapper that
            // is already set.
            provider.Connect();
            return provider;
        }

        /// <summary>
        /// The device on the board that the stand-in platform reports.
        /// </summary>
        public static TestDevice Device(IPlatformProvider provider) =>
            provider.PlatformWrapper.Client.BoardGet<TestBoard>(0).DeviceGet<TestDevice>(0);
    }

    /// <summary>
    /// The user's answers to the dialogs: the save dialog picks <see cref="SavePath"/>.
    /// </summary>
    internal sealed class Dialogs : IFileDialogService, IMessageBoxService
    {
        /// <summary>
        /// The save dialog hands back this path, and a null path makes the dialog count as
        /// cancelled.
        /// </summary>
        public string SavePath;
        /// <summary>
        /// Counts each ShowSaveFileDialog call, so a test can prove that no save dialog was shown.
        /// </summary>
        public int SaveDialogsShown;
        public readonly List<MessageBoxParameters> Messages = new List<MessageBoxParameters>();

        public bool ShowSaveFileDialog(SaveFileDialogParameters parameters)
        {
            SaveDialogsShown++;
            // The path is copied into the parameters even when it is null, and the return value
            // tells the caller whether the user confirmed.
            parameters.FilePath = SavePath;
            return SavePath != null;
        }

        /// <summary>
        /// Open and folder dialogs always report cancelled.
        /// </summary>
        public bool ShowOpenFileDialog(OpenFileDialogParameters parameters) => false;
        public bool ShowFolderBrowserDialog(FolderBrowserDialogParameters parameters) => false;

        /// <summary>
        /// Each message box is recorded for later assertions and answered with Ok.
        /// </summary>
        public MessageBoxResult ShowMessageBox(MessageBoxParameters parameters)
        {
            Messages.Add(parameters);
            return MessageBoxResult.Ok;
        }
    }
}
