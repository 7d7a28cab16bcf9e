/*
 * Copies a firmware file onto the USB drive that belongs to the controller's COM port, then waits
 * two seconds. The scriptable FirmwarePath holds a parameter id. ResolveParameter turns that id
 * into a string device parameter taken from the context, which is held weakly in parameter.
 * DoProtocolOperation reads the file path from that parameter's Data. It takes the COM port from
 * the controller's hardware id, has DriveFinderUtility locate the drive and FirmwareUtility copy
 * the file, and the copy outcome becomes the transaction result. Access to the parameter is
 * serialized on LockObject.
 */
namespace Hardware.IIOSupport.Protocol
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading;
    using DortaTor.Csa;
    using DortaTor.Csa.Config;
    using DortaTor.Csa.Dialogs;
    using DortaTor.Csa.Evaluation.Devices.Interfaces;
    using DortaTor.Csa.Evaluation.Devices.Parameters;
    using DortaTor.Csa.Hardware.Interfaces;
    using DortaTor.Csa.Hardware.Protocol;
    using DortaTor.Csa.Transactions;
    using Hardware.IIOSupport.Utility;

    [ContextName(typeof(IFirmwareLoadHandler))]
    public class IIOFirmwareLoad : IIOHandlerBase, IFirmwareLoadHandler
    {
        private string parameterId;
        /// <summary>
        /// Milliseconds that DoProtocolOperation sleeps after the copy; 2000 blocks the calling
        /// thread for two seconds whether or not the copy succeeded.
        /// </summary>
        private const int SDPK1ReloadTime = 2000;
        private readonly IMessageBoxService messageBoxService;
        private readonly DriveFinderUtility driveFinder;
        private readonly FirmwareUtility firmwareUtility;

        public IIOFirmwareLoad(IMessageBoxService messageBoxService)
        {
            this.messageBoxService = messageBoxService;
            driveFinder = new DriveFinderUtility();
            firmwareUtility = new FirmwareUtility();
        }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 0, HelpText = "The firmware path parameter name.")]
        public string FirmwarePath
        {
            get { lock (LockObject) { return this.parameterId; } }
            set
            {
                lock (LockObject)
                {
                    this.parameterId = value;
                    // Clearing the weak target forces ResolveParameter to look the parameter up
                    // again under the new id on the next operation.
                    this.parameter.Target = null;
                }
            }
        }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 1)]
        public bool ForceReload { get; set; }

        /// <summary>
        /// Weak, so the handler does not keep the device parameter alive; once it is collected,
        /// Parameter returns null and ResolveParameter finds it again by id.
        /// </summary>
        private WeakReference parameter = new WeakReference(null);
        private bool wasReloaded;

        public IDeviceParameter<string> Parameter
        {
            get { lock (LockObject) { return this.parameter.Target as IDeviceParameter<string>; } }
            set
            {
                lock (LockObject)
                {
                    if (value != null)
                    {
                        // Setting FirmwarePath also clears the target, so the target must be
                        // assigned after this line; the nested lock in that setter is reentrant on
                        // the same thread.
                        this.FirmwarePath = value.UniqueId;
                    }

                    IndexedDeviceParameter<string> indexedParameter = value as IndexedDeviceParameter<string>;
                    if (indexedParameter != null)
                    {
                        // For an indexed parameter the underlying paged parameter is stored, while
                        // the id kept is the indexed parameter's UniqueId.
                        this.parameter.Target = indexedParameter.PagedParameter;
                        return;
                    }

                    // Save away the parameter. If the id changes, clear out the parameter so that it is re-located.
                    this.parameter.Target = value;
                }
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields", Justification = "Reviewed, potentially assigned but unused.")]
        private Guid guid = Guid.Empty;
        private string firmwarePath = string.Empty;

        [TransactionProperties(IsScriptable = true, ScriptOrder = 2)]
        public string Version { get; set; }

        bool ITransactionResult<bool>.Result
        {
            // Holds the outcome of the last copy and stays false until an operation has run.
            get { return this.wasReloaded; }
        }

        protected override void DoProtocolOperation()
        {
            this.ResolveParameter();

            string hardwareId = this.Controller.HardwareId;

            // For a hardware id "X:COM3,9600", IndexOf finds ":COM" at 1, so id becomes
            // "COM3,9600" and comPort "COM3". Without ":COM", IndexOf gives -1 and the whole
            // string is kept; without a comma the next Substring throws.
            string id = hardwareId.Substring(hardwareId.IndexOf(":COM") + 1);
            string comPort = id.Substring(0, id.IndexOf(','));
            // Yields a drive root such as "E:\" or the text "Drive Not Found", and either one is
            // passed to the copy.
            string drive = driveFinder.GetSDPK1Drive(comPort);
            this.firmwarePath = this.Parameter.Data;
            this.wasReloaded = firmwareUtility.TryCopyFileToDrive(this.firmwarePath, drive);
            Thread.Sleep(SDPK1ReloadTime);
        }      

        protected override void CreateValidators()
        {
        }

        protected void ResolveParameter()
        {
            // The lookup runs only when no live parameter is held, so a parameter that was set
            // directly or is still referenced is reused.
            if (this.Parameter == null)
            {
                if (string.IsNullOrEmpty(this.FirmwarePath))
                {
                    throw new InvalidOperationException("The parameter id must be specified");
                }

                IDeviceParameter parameter = null;
                IDeviceParameterCollection parameters = null;
                // A parameterized-object context is tried first; an IDevice is tried only if that
                // gave no collection.
                this.Context.RunIfType<IParameterizedObjectNode>(parameterizedObject => parameters = parameterizedObject.Parameters);
                if (parameters == null)
                {
                    this.Context.RunIfType<IDevice>(device => parameters = device.Parameters);
                }

                if (parameters == null)
                {
                    throw new InvalidOperationException("Context must be a valid device or other parameterized object");
                }

                parameter = parameters.FindParameter(this.FirmwarePath, true);

                if (parameter == null)
                {
                    throw new InvalidOperationException("Parameter \"" + this.FirmwarePath + "\" does not exist for " + this.Context.Name);
                }

                // The setter may store a paged parameter, and the getter re-reads the stored
                // target; if that target is not a string parameter, the check below throws.
                this.Parameter = parameter as IDeviceParameter<string>;

                if (this.Parameter == null)
                {
                    throw new InvalidOperationException(string.Format("Parameter \"{0}\" is not of type {1}", this.FirmwarePath, typeof(string)));
                }
            }
        }
    }
}
