namespace DortaTor.EvalClient.EvalClientServerInterface
{
    /// <summary>
    /// Reply of platform_identify, in wire order.
    /// </summary>
    public class platform_identity_t
    {
        public string name;
        public string serverVersion;
    }
}
namespace DortaTor.EvalClient.EvalClientServerInterface
{
    /// <summary>
    /// Reply of board_identify.
    /// </summary>
    public class board_identity_t
    {
        public string name;
    }
}
namespace DortaTor.EvalClient.EvalClientServerInterface
{
    /// <summary>
    /// The server's last error record, as errors_get returns it, in wire order.
    /// </summary>
    public class Error_t
    {
        public int errSource;
        public int errCode;
        public uint errLine;
        public string errFunc;
        public string errFile;
        public string varName;
        public string errormessage;
        public int lastAction;
        public int newAction;
        public byte logEnable;
    }
}
