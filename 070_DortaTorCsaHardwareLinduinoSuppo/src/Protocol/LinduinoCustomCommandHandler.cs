using DortaTor.Csa.Config;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware.Exceptions;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;

namespace DortaTor.Csa.Hardware.LinduinoSupport.Protocol
{
    // This handler sends a command over the default serial port.  Some commands perform a read operation.
    // Data written can be binary data or a text-based command.
    // Data is read by byte count, or by number of lines.
    [ContextName("LinduinoCustomCommand")]
    public class LinduinoCustomCommandHandler : ProtocolHandler, ITextCustomCommandHandler, IGenericWriteReadHandler, IConfigurable, ITransactionResult<byte[]>, ITransactionResult<string>
    {
        #region ITransactionProperties

        [TransactionProperties(IsScriptable = true, ScriptOrder = 0)]
        public string TextCommand
        {
            // Only the first WriteCount bytes count as the command, and a negative count reads as
            // an empty string.
            get => Encoding.ASCII.GetString(WriteBytes, 0, WriteCount >= 0 ? WriteCount : 0);//return a string the size of the data to be written
            set
            {
                if (!string.IsNullOrEmpty(value))//if a string is provided
                {

                    WriteBytes = Encoding.ASCII.GetBytes(value);//pull in the string as ASCII bytes
                    WriteCount = WriteBytes.Length;//set the length of the data

                }
                else
                {

                    WriteBytes = new byte[0];//empty the array
                    // A WriteCount of -1 means nothing is written, which is different from writing
                    // zero bytes.
                    WriteCount = -1;//and our indexer


                }
            }
        }
        //TextCommand is derived from the write bytes and write count.

        [TransactionProperties(IsScriptable = true, ScriptOrder = 1)]
        public int ReadCount { get; set; }


        [TransactionProperties(IsScriptable = true, ScriptOrder = 2)]
        public int ReadLineCount
        {
            get { return readLineCount; }
            set
            {
                if (value >= 0)
                {
                    // Choosing a line count of zero or more switches byte reading off; setting
                    // ReadCount afterwards does not clear the line count.
                    ReadCount = -1;
                }
                readLineCount = value;
            }

        }
        #endregion

        #region ITextCustomCommandHandler

        public int WriteCount { get; set; } = -1;


        public byte[] WriteBytes { get; set; }= new byte[0];
        #endregion

        #region IGenericWriteReadHandler

        byte[] ITransactionResult<byte[]>.Result
        {
            get { return readBytes; }
        }


        string ITransactionResult<string>.Result
        {
            // The text result decodes the same bytes as ASCII, so bytes above 127 do not survive
            // the conversion.
            get { return Encoding.ASCII.GetString(readBytes); }
        }


        #endregion

        #region ProtocolHandler

        protected override void OnLocked()
        {
            ISerialPortProvider portProvider;
            // The port comes from the controller when the handler is locked and is dropped when it
            // is unlocked, so operations run only while locked.
            if(!Controller.TryGetInterface(out portProvider))
            {
                throw new Exception<ProtocolExceptionArgs>(new ProtocolExceptionArgs(), "Could not get the Firmware Loader Object");
            }
            Port = portProvider.Port;
        }

        protected override void DoProtocolOperation()
        {
            //Write the bytes that have been set directly or through TextCommand
            if (WriteCount >= 0 && WriteBytes?.Length < WriteCount)//if the user wants to write something
            {
                throw new ArgumentException("There are not enough WriteBytes for the WriteCount specified.\nNote that CsaCustomCommand cannot be replayed in a macro and is for informational purposes only.", nameof(WriteCount));
            }
            if (WriteCount >= 0)//should write something
            {
                Port.Write(WriteBytes, 0, WriteCount);
            }

            // Reset before each operation so a previous reply is never returned as the result of
            // this one.
            readBytes = new byte[0];//keep our results variable clear

            // Line reading wins over byte reading, and if neither count is positive the reply
            // stays empty rather than null.
            if (ReadLineCount > 0)//if  user wants to read lines
            {
                List<byte> readBytesList = new List<byte>();//convert the array to a list to append more bytes to it
                string line = "";//hold where our implicitly converted string will store the read line
                for (int i = 0; i < ReadLineCount; i++)//grab the number of lines the user desired
                {
                    // ReadLine strips the newline, so it is added back to keep the reply as the
                    // board sent it; three lines of "OK" give 9 bytes.
                    line = Port.ReadLine() + "\n";//grab the read in line, put it in our list after converting it to a byte array. Include the \n the users anticipate
                    readBytesList.AddRange(Encoding.ASCII.GetBytes(line));
                }
                readBytes = readBytesList.ToArray();//re cast back to the array for transmission to the user
            }
            else if(ReadCount > 0)//if the user wants to read a number of bytes
            {
                readBytes = new byte[ReadCount];//set the number of bytes that we want to read in
                int offset = 0;//and the offset for where to save the number of bytes. Needed in case the entire data block doesn't come at once
                // Serial reads can return fewer bytes than asked, so the loop keeps filling from
                // the current offset until all ReadCount bytes have arrived.
                while (offset < ReadCount)//read until the total bytes desired has been read in
                {
                    offset += Port.Read(readBytes, offset, ReadCount - offset);//add the offset until it matches the desired read count
                }
            }
            //else do nothing

        }

        protected override void CreateValidators()
        {
        }
         #endregion

        #region General Protocol Handler Functions

        #region Private Variables
        private int readLineCount = -1;
        private byte[] readBytes;
        #endregion

        //Cache the port for later functions
        private System.IO.Ports.SerialPort Port
        {
            get;
            set;
        }

        protected override void OnUnlocking()
        {
            Port = null;
        }
        #endregion
    }
}
