namespace DortaTor.Csa.Evaluation.UI.ViewModels
{
    /// <summary>
    /// A read or write of the register debugger, as listed in its history.
    /// </summary>
    public class RegisterDebugHistoryItem
    {
        public RegisterDebugHistoryItem(string action, string registerName, string addressHex, string dataHex)
        {
            Action = action;
            RegisterName = registerName;
            AddressHex = addressHex;
            DataHex = dataHex;
        }

        public string Action { get; }

        public string RegisterName { get; }

        public string AddressHex { get; }

        public string DataHex { get; }
    }
}
