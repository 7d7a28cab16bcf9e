/*
 * Declares the internal LinduinoCustomCommandHandler type in the Linduino protocol namespace; it
 * holds no fields or methods of its own.
 */
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware.Exceptions;
using DortaTor.Csa.Hardware.Formatters;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.Protocol.Packets;
using DortaTor.Csa.ProtocolHandler;

namespace Hardware.LinduinoSupport.Protocol
{
    internal class LinduinoCustomCommandHandler
    { 
        
    }
}
