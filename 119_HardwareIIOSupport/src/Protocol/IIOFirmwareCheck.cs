/*
 * Acts as the firmware-check handler registered for IFirmwareCheckHandler. It exposes a firmware
 * path, an exact-match flag and a version as scriptable transaction properties in script order 0,
 * 1 and 2. Its boolean transaction result reads the match field, which the protocol operation sets
 * to false, so a completed check reports no match.
 */
namespace Hardware.IIOSupport.Protocol
{
    using System;
    using DortaTor.Csa.Config;
    using DortaTor.Csa.Dialogs;
    using DortaTor.Csa.Hardware.Interfaces;
    using DortaTor.Csa.Hardware.Protocol;
    using DortaTor.Csa.Transactions;

    [ContextName(typeof(IFirmwareCheckHandler))]
    public class IIOFirmwareCheck : IIOHandlerBase, IFirmwareCheckHandler
    {
        private static readonly Version NoVersion = new Version(0, 0, 0, 0);

        private string firmwarePath = string.Empty;
        private bool match;
        private bool exactMatch;
        private IControllerInfo controllerInfo;
        private DortaTor.Csa.Dialogs.IMessageBoxService messageBoxService;

        public IIOFirmwareCheck(IMessageBoxService messageBoxService)
        {
            // The message box service is stored for the handler's lifetime; no member shown here
            // calls it.
            this.messageBoxService = messageBoxService;
        }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 0)]
        public string FirmwarePath
        {
            get { return this.firmwarePath; }
            set { this.firmwarePath = value; }
        }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 1)]
        public bool ExactMatch
        {
            get { return this.exactMatch; }
            set { this.exactMatch = value; }
        }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 2)]
        public string Version
        {
            get;
            set;
        }

        bool ITransactionResult<bool>.Result
        {
            get { return this.match; }
        }

        /// <summary>
        /// Runs through IIOHandlerBase and only clears the match flag that Result returns; it
        /// neither reads FirmwarePath nor contacts the controller.
        /// </summary>
        protected override void DoProtocolOperation()
        {
            this.match = false;
        }

        protected override void OnLocked()
        {
        }

        protected override void CreateValidators()
        {
        }
    }
}
