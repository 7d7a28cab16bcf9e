/*
 * Emulates a Linduino on a pseudo-terminal pair for the LinduinoSupport tests. The constructor
 * starts socat, opens the board's end for reading and writing, and starts a background thread.
 * That thread reads one character at a time, logs it in Received, and dispatches it in Execute,
 * whose replies go back through toHost. Commands pull their own operands through a supplier: it
 * reads the terminal normally and draws from a queue when 'w' replays a recording. Board state
 * (registers, SPI frame, I2C flags, pins, flash) lives in fields that persist across commands, and
 * tests read it through the accessors. A '0' hands the stream to Bootload until 'Q'. Dispose sets
 * the stop flag, ends socat and deletes both links.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace DortaTor.Csa.Hardware.LinduinoSupport.Tests
{
    /// <summary>
    /// A Linduino on a pseudo-terminal: socat joins a serial device node (named like a USB serial
    /// adapter, so the system's port list holds it) to a second terminal, where this class plays the
    /// board's side of the DC590 text protocol: an SPI device with 128 byte registers (first byte
    /// bit 7 = read, bits 6..0 = address, second byte = data), one I2C device at address 0x48 with
    /// 256 byte registers behind a register pointer (every other address NACKs), and a QuikEval demo
    /// board ID. A sync ('0', then end of packet) reaches the Arduino bootloader that a reset
    /// starts, which takes a flash image over STK500 version 1 (avrdude's "arduino" programmer);
    /// leaving programming mode restarts the sketch, which greets with a line. 'v' echoes what was
    /// recorded between 't' and 'u'; 'K' sets a shield pin ('K1n' high, 'K0n' low) and 'G'/'g' the
    /// QuikEval GPIO. With <see cref="Loopback"/> set, MISO is wired to MOSI.
    /// </summary>
    internal sealed class PtyBoard : IDisposable
    {
        /// <summary>
        /// Sent as the reply to 'i', with no line ending.
        /// </summary>
        public const string ControllerIdReply = "USBSPI,PIC,02,01,DC,DC590,----------------------";
        /// <summary>
        /// Sent as the reply to 'I', with no line ending.
        /// </summary>
        public const string DemoBoardIdReply = "LTC2668,Cls,D2668,01,01,DC,DC2025A,--------------";

        /// <summary>
        /// Owns both pty ends and the two links to them; Dispose kills it if it is still running.
        /// </summary>
        private readonly Process socat;
        /// <summary>
        /// Separate read and write streams open the same board node; a bufferSize of 1 turns off
        /// FileStream buffering, so each byte is handled as it arrives.
        /// </summary>
        private readonly FileStream fromHost;
        private readonly FileStream toHost;
        private readonly Thread responder;
        private readonly string boardEnd;
        /// <summary>
        /// A 7-bit address, compared against the address byte shifted right by one.
        /// </summary>
        public const int I2cAddress = 0x48;

        /// <summary>
        /// Indexed by the low 7 bits of an SPI frame's first byte.
        /// </summary>
        private readonly byte[] registers = new byte[128];
        /// <summary>
        /// i2cPointer is a byte, so incrementing it past 0xFF wraps to 0.
        /// </summary>
        private readonly byte[] i2cRegisters = new byte[256];
        /// <summary>
        /// Array.CopyTo throws if a programmed page would end past these 32768 bytes.
        /// </summary>
        private readonly byte[] flash = new byte[32768];
        /// <summary>
        /// A byte address, set by the bootloader's 'U' command as twice the word address it
        /// receives.
        /// </summary>
        private int flashAddress;
        private readonly List<byte> recording = new List<byte>();
        private bool spiMode;
        private bool recordingOn;
        /// <summary>
        /// Reset by 'x'; the byte at index 0 of a frame chooses read or write and the address.
        /// </summary>
        private int frameIndex;
        private int frameAddress;
        private bool frameRead;
        /// <summary>
        /// Set by 's', so the next 'S' byte is taken as the I2C address.
        /// </summary>
        private bool i2cAddressNext;
        private bool i2cAcked;
        private bool i2cPointerNext;
        private byte i2cPointer;
        /// <summary>
        /// Volatile so the responder thread sees the flag that Dispose sets.
        /// </summary>
        private volatile bool stopping;
        private readonly bool[] shieldPins = new bool[6];

        static PtyBoard()
        {
            // A pseudo-terminal has no modem lines, and Mono's serial port fails on opening when it
            // cannot set DTR/RTS there; the line-signal call answers success instead.
            mono_dllmap_insert(IntPtr.Zero, "MonoPosixHelper", "set_signal", "libc.so.6", "getpid");
            // A null function maps the rest of MonoPosixHelper's calls to libMonoPosixHelper.so.
            mono_dllmap_insert(IntPtr.Zero, "MonoPosixHelper", null, "libMonoPosixHelper.so", null);
        }

        public PtyBoard()
        {
            // The process id picks one of 50 names, /dev/ttyUSB200 to /dev/ttyUSB249, so a process
            // with id 1234 uses /dev/ttyUSB234.
            this.PortName = "/dev/ttyUSB" + (200 + Process.GetCurrentProcess().Id % 50);
            this.boardEnd = Path.Combine(Path.GetTempPath(), "linduino-board-" + Guid.NewGuid().ToString("N"));
            this.socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={this.PortName} pty,raw,echo=0,link={this.boardEnd}") { UseShellExecute = false });
            var wait = Stopwatch.StartNew();
            // Polls every 20 ms, for up to 20 s, until socat has made both links; if they never
            // appear, opening the streams below throws.
            while (!(File.Exists(this.PortName) && File.Exists(this.boardEnd)) && wait.ElapsedMilliseconds < 20000)
            {
                Thread.Sleep(20);
            }

            this.fromHost = new FileStream(this.boardEnd, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
            this.toHost = new FileStream(this.boardEnd, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
            // A background thread, so a read blocked on the terminal does not keep the process
            // alive.
            this.responder = new Thread(this.Respond) { IsBackground = true };
            this.responder.Start();
        }

        public string PortName { get; }

        /// <summary>
        /// Every command character the host sent, in order.
        /// </summary>
        public StringBuilder Received { get; } = new StringBuilder();

        public byte Register(int address) => this.registers[address];

        public byte I2cRegister(int address) => this.i2cRegisters[address];

        public byte[] Flash(int count) => this.flash.Take(count).ToArray();

        public bool Loopback { get; set; }

        public bool QuikEvalGpio { get; private set; }

        /// <summary>
        /// Returns a copy of the array, so callers can neither change the pins nor see them change
        /// afterwards.
        /// </summary>
        public bool[] ShieldPins => (bool[])this.shieldPins.Clone();

        public void Dispose()
        {
            // The flag is checked only between commands. A read already blocked ends when socat or
            // the streams close, and Next turns end of stream into the IOException that Respond
            // catches.
            this.stopping = true;
            if (!this.socat.HasExited)
            {
                this.socat.Kill();
                this.socat.WaitForExit(2000);
            }

            this.fromHost.Dispose();
            this.toHost.Dispose();

            // A killed socat leaves its links behind.
            File.Delete(this.PortName);
            File.Delete(this.boardEnd);
        }

        [DllImport("__Internal")]
        private static extern void mono_dllmap_insert(IntPtr assembly, string dll, string func, string tdll, string tfunc);

        private void Respond()
        {
            try
            {
                while (!this.stopping)
                {
                    // The first Next reads the command itself; passing Next as the supplier lets
                    // each command read its own operands from the terminal.
                    this.Execute(this.Next(), this.Next);
                }
            }
            catch (IOException)
            {
            }
        }

        private char Next()
        {
            int b = this.fromHost.ReadByte();
            if (b < 0)
            {
                throw new IOException("host side closed");
            }

            // Locked because tests read and clear Received from their own thread.
            lock (this.Received)
            {
                this.Received.Append((char)b);
            }

            return (char)b;
        }

        private void Execute(char command, Func<char> next)
        {
            // While recording is on, every character except 'u' is stored and not run, operand
            // characters included, since each one arrives here as a separate call.
            if (this.recordingOn && command != 'u')
            {
                this.recording.Add((byte)command);
                return;
            }

            switch (command)
            {
                case '0': this.Bootload(next); break;
                case 'P': this.Reply("P"); break;
                case 'Z': this.Reply("\n"); break;
                case 'i': this.Reply(ControllerIdReply); break;
                case 'I': this.Reply(DemoBoardIdReply); break;
                case 't': this.recording.Clear(); this.recordingOn = true; break;
                case 'u': this.recordingOn = false; break;
                case 'w':
                    // The replay runs from a copy of the recording. Each command takes its
                    // operands from the same queue, so they must follow it in the recording.
                    var replay = new Queue<byte>(this.recording);
                    while (replay.Count > 0)
                    {
                        this.Execute((char)replay.Dequeue(), () => (char)replay.Dequeue());
                    }

                    break;
                case 'M':
                    // 'S' selects SPI and 'I' or 'X' selects I2C; any other letter leaves the mode
                    // as it was.
                    char mode = next();
                    if (mode == 'S')
                    {
                        this.spiMode = true;
                    }
                    else if (mode == 'I' || mode == 'X')
                    {
                        this.spiMode = false;
                    }

                    break;
                // Starts a new SPI frame, so the next exchanged byte is read as the address byte.
                case 'x': this.frameIndex = 0; break;
                case 'X': break;
                case 's': this.i2cAddressNext = true; break;
                case 'p': break;
                case 'K':
                    // The first operand is the level and the second the pin digit, so "K13" sets
                    // pin 3 high; a digit above 5 falls outside the six-pin array.
                    bool high = next() == '1';
                    this.shieldPins[next() - '0'] = high;
                    break;
                case 'G': this.QuikEvalGpio = true; break;
                case 'g': this.QuikEvalGpio = false; break;
                // Replies with the bytes recorded between 't' and 'u' as ASCII, so "tabu" followed
                // by 'v' replies "ab".
                case 'v': this.Reply(Encoding.ASCII.GetString(this.recording.ToArray())); break;
                // Exchanges the byte given by two hex digits and replies with MISO as two
                // uppercase hex digits: "T85" at the start of a frame replies "00".
                case 'T': this.Reply(this.Exchange(Hex(next, next)).ToString("X2")); break;
                case 'R':
                // In SPI mode this exchanges 0x00; otherwise it returns the I2C register at the
                // pointer and advances the pointer.
                case 'Q': this.Reply((this.spiMode ? this.Exchange(0) : this.i2cRegisters[this.i2cPointer++]).ToString("X2")); break;
                case 'S':
                    // In SPI mode the MISO byte is dropped. After 's', the byte is an address
                    // whose bit 0 tells read from write, so 0x90 (0x48 << 1) is acknowledged with
                    // the pointer next, and 0x92 gets "N".
                    byte sent = Hex(next, next);
                    if (this.spiMode)
                    {
                        this.Exchange(sent);
                    }
                    else if (this.i2cAddressNext)
                    {
                        this.i2cAddressNext = false;
                        this.i2cPointerNext = (sent & 1) == 0;
                        this.i2cAcked = sent >> 1 == I2cAddress;
                        if (!this.i2cAcked)
                        {
                            this.Reply("N");
                        }
                    }
                    else if (!this.i2cAcked)
                    {
                        // Every byte after an unacknowledged address also gets "N".
                        this.Reply("N");
                    }
                    else if (this.i2cPointerNext)
                    {
                        this.i2cPointerNext = false;
                        this.i2cPointer = sent;
                    }
                    else
                    {
                        this.i2cRegisters[this.i2cPointer++] = sent;
                    }

                    break;
            }
        }

        private void Bootload(Func<char> next)
        {
            // The reset that starts the bootloader clears what the sketch held.
            this.recording.Clear();
            Func<int, byte[]> read = count => Enumerable.Range(0, count).Select(i => (byte)next()).ToArray();
            // The first pass handles the '0' that called this method. Later commands come from the
            // supplier, and the default case reads each one's trailing byte.
            for (char command = '0'; ; command = next())
            {
                // Every reply is framed by the same leading and trailing byte, with any data
                // placed between them.
                var reply = new List<byte> { 0x14 };
                switch (command)
                {
                    case 'A': read(2); reply.Add(4); break;
                    case 'B': read(21); break;
                    case 'E': read(read(1)[0]); break;
                    case 'u': read(1); reply.AddRange(new byte[] { 0x1E, 0x95, 0x0F }); break;
                    case 'U':
                        var word = read(3);
                        // The word address is little-endian and doubled, so bytes 0x40 0x00 give
                        // byte address 0x80; the third byte read is not used.
                        this.flashAddress = (word[0] | word[1] << 8) * 2;
                        break;
                    case 'd':
                        var size = read(3);
                        // The size is big-endian and the third header byte is not used.
                        // flashAddress does not advance, so each page needs its own 'U' first.
                        read(size[0] << 8 | size[1]).CopyTo(this.flash, this.flashAddress);
                        read(1);
                        break;
                    case 't':
                        var length = read(4);
                        // Replies with a big-endian count of bytes read from flashAddress.
                        reply.AddRange(this.flash.Skip(this.flashAddress).Take(length[0] << 8 | length[1]));
                        break;
                    case 'V': read(5); reply.Add(0); break;
                    default: read(1); break; // sync, enter and leave programming mode
                }

                reply.Add(0x10);
                this.toHost.Write(reply.ToArray(), 0, reply.Count);
                this.toHost.Flush();
                // Leaving programming mode ends bootloading: the sketch's greeting line follows,
                // and command handling returns to Execute.
                if (command == 'Q')
                {
                    this.Reply("hello\n");
                    return;
                }
            }
        }

        /// <summary>
        /// C# evaluates the arguments left to right, so the first character becomes the high
        /// nibble: '8' then '5' gives 0x85. A character that is not hex throws FormatException.
        /// </summary>
        private static byte Hex(Func<char> next, Func<char> next2) =>
            byte.Parse(new string(new[] { next(), next2() }), NumberStyles.AllowHexSpecifier);

        private byte Exchange(byte mosi)
        {
            byte miso = 0;
            if (this.Loopback)
            {
                // In loopback the byte comes back unchanged, and the frame position does not
                // advance.
                return mosi;
            }

            if (this.frameIndex == 0)
            {
                this.frameRead = (mosi & 0x80) != 0;
                this.frameAddress = mosi & 0x7F;
            }
            else if (this.frameRead)
            {
                // Every later byte of a read frame returns the same register, because the address
                // does not advance.
                miso = this.registers[this.frameAddress];
            }
            else
            {
                // Every later byte of a write frame stores into the same register, so the last
                // byte written wins.
                this.registers[this.frameAddress] = mosi;
            }

            this.frameIndex++;
            return miso;
        }

        private void Reply(string text)
        {
            // Replies are ASCII and flushed at once, so the host sees each one without waiting.
            var bytes = Encoding.ASCII.GetBytes(text);
            this.toHost.Write(bytes, 0, bytes.Length);
            this.toHost.Flush();
        }
    }
}
