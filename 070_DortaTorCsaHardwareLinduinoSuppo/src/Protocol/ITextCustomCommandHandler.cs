/*
 * Declares a handler contract that sends a free-text command, reads a set number of lines back,
 * and returns the result as bytes or text.
 */
using DortaTor.Csa.Config;

namespace DortaTor.Csa.Hardware.LinduinoSupport.Protocol
{
    using DortaTor.Csa.Hardware.Protocol;
    using DortaTor.Csa.Transactions;

    public interface ITextCustomCommandHandler : IGenericWriteReadHandler , ITransactionResult<byte[]>, ITransactionResult<string>
    {
        string TextCommand { get; set; }
        int ReadLineCount { get; set; }
    }
}
