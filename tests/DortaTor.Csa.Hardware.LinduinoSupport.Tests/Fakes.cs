using System;
using System.Collections.Generic;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Tests;

namespace DortaTor.Csa.Hardware.LinduinoSupport.Tests
{
    /// <summary>
    /// Creates components by the names the program's container registers them under.
    /// </summary>
    internal sealed class NamedFactory : IGenericFactory
    {
        private readonly Dictionary<string, Func<object>> types = new Dictionary<string, Func<object>>(StringComparer.OrdinalIgnoreCase);

        public NamedFactory Add(string name, Type type)
        {
            this.types[name] = () => Activator.CreateInstance(type);
            return this;
        }

        public NamedFactory Add(string name, Func<object> create)
        {
            this.types[name] = create;
            return this;
        }

        public TService Create<TService>() => (TService)Activator.CreateInstance(typeof(TService));

        public TService GetById<TService>(string id) => (TService)this.types[id]();

        public void Release<TService>(TService instance)
        {
        }
    }

    internal sealed class NoUsbNotifier : IUsbAttachmentNotifier
    {
        public void Register(Guid deviceClass, UsbAttachmentEvent handler)
        {
        }

        public void Deregister(Guid deviceClass, UsbAttachmentEvent handler)
        {
        }
    }
}

namespace DortaTor.Csa.Hardware.LinduinoSupport.Tests
{
    using DortaTor.Csa.Settings;
    using DortaTor.Csa.Transactions;

    /// <summary>
    /// The finder, with the lookup of the real controller behind a listed one (what an acquirer gets).
    /// </summary>
    internal sealed class AcquiringFinder : LinduinoControllerFinder
    {
        public AcquiringFinder(IEvalComponentRepository repo, ITransactionBroker handlerBroker, IUsbAttachmentNotifier usbNotifier, ConfigurationSettingsManager settingsManager)
            : base(repo, handlerBroker, usbNotifier, settingsManager)
        {
        }

        public LinduinoController Acquire(string hardwareId) =>
            this.TryLookupController(hardwareId, out LinduinoController controller) ? controller : null;
    }
}

namespace DortaTor.Csa.Hardware.LinduinoSupport.Tests
{
    using DortaTor.Csa.Transactions;
}

namespace DortaTor.Csa.Hardware.LinduinoSupport.Tests
{
    using DortaTor.Csa.Dialogs;

    internal sealed class NoMessageBox : IMessageBoxService
    {
        public MessageBoxResult ShowMessageBox(MessageBoxParameters parameters) => throw new NotSupportedException();
    }
}
