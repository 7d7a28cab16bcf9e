/*
 * Flashes a firmware hex file onto the controller by running avrdude as a child process over the
 * controller's serial port, and reports through the Boolean transaction result whether programming
 * happened. OnLocked must run first to take the SerialPort from the controller's
 * ISerialPortProvider. DoProtocolOperation then checks the avrdude and firmware paths, may run the
 * framework's firmware-check handler to skip programming, closes the port, and runs avrdude with a
 * 30-second limit. On success it reopens the port and waits for the controller to answer before
 * refreshing system info. In every case the port is left open with its original read timeout and
 * DTR off, and OnUnlocking drops the port reference.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DortaTor;
using DortaTor.Csa;
using DortaTor.Csa.Config;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware.Exceptions;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Hardware.Settings;
using DortaTor.Csa.Settings;
using DortaTor.Csa.Transactions;
using System.IO.Ports;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Hardware.LinduinoSupport.Protocol
{
    [ContextName(typeof(IFirmwareLoadHandler))]
    public class LinduinoFirmwareLoadHandler : ProtocolHandler,
                                               IFirmwareLoadHandler,
                                               ITransactionResult<Boolean>
    {
        private readonly IMessageBoxService messageBoxService;
        /// <summary>
        /// Null when no SerialPortConfiguration provider is registered; DoProtocolOperation checks
        /// this before it reads AvrDudePath.
        /// </summary>
        private SerialPortConfiguration settings;
        private String firmwarePath = String.Empty;
        /// <summary>
        /// Stays false unless avrdude exits with code 0, and is exposed as the transaction result.
        /// </summary>
        private bool wasReloaded;

        public LinduinoFirmwareLoadHandler(IMessageBoxService messageBoxService, ConfigurationSettingsManager settingsManager)
        {
            messageBoxService.AssertNotNull(nameof(messageBoxService));
            settingsManager.AssertNotNull(nameof(settingsManager));

            this.messageBoxService = messageBoxService;
            this.settings = settingsManager.Providers.OfType<SerialPortConfiguration>().FirstOrDefault();
        }

        /// <summary>
        /// May contain environment variables; they are expanded before the file-existence check.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0)]
        public String FirmwarePath
        {
            get { return this.firmwarePath; }
            set { this.firmwarePath = value; }
        }

        /// <summary>
        /// When true, the version check is bypassed and the firmware is always programmed.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1)]
        public Boolean ForceReload { get; set; }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 2)]
        public String Version { get; set; }

        Boolean ITransactionResult<Boolean>.Result { get { return this.wasReloaded; } }

        private SerialPort Port { get; set; }

        /// <summary>
        /// Throws rather than continuing, so DoProtocolOperation can rely on Port being set.
        /// </summary>
        protected override void OnLocked()
        {
            ISerialPortProvider serialPort;
            if (!this.Controller.TryGetInterface(out serialPort))
            {
                throw new Exception<ProtocolExceptionArgs>(new ProtocolExceptionArgs(),
                                                           "Could not get the Firmware Loader Object");
            }

            this.Port = serialPort.Port;
        }

        protected override void DoProtocolOperation()
        {
            var avrDudePath = Environment.ExpandEnvironmentVariables(settings?.AvrDudePath ?? String.Empty);
            // The null check is needed because the line above falls back to an empty path when
            // settings is null.
            if (this.settings == null || !File.Exists(avrDudePath))
            {
                throw new InvalidOperationException("Failed to program, AVR Dude not found or path not set check Serial Port Settings!");
            }

            var filePath = Environment.ExpandEnvironmentVariables(FirmwarePath ?? String.Empty);
            if (!File.Exists(filePath))
            {
                throw new InvalidOperationException("Failed to program, firmware path not set or file does not exist!");
            }

            // The version check only runs when a Version is given and ForceReload is off.
            if (!this.ForceReload && !String.IsNullOrWhiteSpace(Version))
            {
                bool skip_program = false;
                var versionCheckHandler = Context.LookupHandler(StandardHandlerId.FirmwareCheck); //returns the Standard handler definded by the framework
                versionCheckHandler.TryConfigure<IFirmwareCheckHandler>((h) => h.FirmwarePath = FirmwarePath,
                                                                        (h) => h.Version = Version);
                TransactionManager.ExecuteTransaction(versionCheckHandler);

                if (versionCheckHandler.HasException)
                {
                    throw versionCheckHandler.ErrorCause;
                }

                // A true result from the check handler ends the operation without programming,
                // leaving wasReloaded false.
                if (versionCheckHandler.TryGetResult<Boolean>(out skip_program) && skip_program)
                {
                    this.wasReloaded = false;
                    return;
                }
            }

            // The config file is found relative to the avrdude executable, for example
            // <dir>\bin\avrdude.exe gives <dir>\bin\..\etc\avrdude.conf.
            var conf_dir = Path.Combine(Path.GetDirectoryName(avrDudePath),
                                        "..\\etc\\avrdude.conf");

            var avrDudeProcess = new Process();

            // The avrdude arguments select part atmega328p, the arduino programmer on this port at
            // 115200 baud, -D to skip chip erase, and a flash write of the Intel hex file (":i").
            avrDudeProcess.StartInfo = new ProcessStartInfo
            {
                FileName = avrDudePath,

                Arguments = "-C\"" + conf_dir +
                            "\" -v -patmega328p -carduino -P" + this.Port.PortName +
                            " -b115200 -D -Uflash:w:\"" + filePath + "\":i",

                CreateNoWindow = true,
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardOutput = true,
            };

            var outputLines = new List<String>();
            // Both streams share one list, so the lock is needed because the callbacks may run on
            // other threads.
            DataReceivedEventHandler handler = (s, e) =>
            {
                lock (outputLines)
                {
                    outputLines.Add(e.Data);
                }
            };

            avrDudeProcess.ErrorDataReceived += handler;
            avrDudeProcess.OutputDataReceived += handler;
            // The port is closed so avrdude can open the same serial port; the finally block
            // reopens it.
            this.Port.Close();
            var reset_timeout = Port.ReadTimeout;
            try
            {
                avrDudeProcess.Start();
                avrDudeProcess.BeginErrorReadLine();
                avrDudeProcess.BeginOutputReadLine();

                var success = avrDudeProcess.WaitForExit(30000);
                if (success)
                {
                    // Waits for the redirected output callbacks to finish.
                    avrDudeProcess.WaitForExit();
                }

                // After flashing, DTR is raised and the port reopened. The first line is read with
                // a 2-second timeout, "PZ" is sent, and lines are read until one ends in "P",
                // before system info is refreshed.
                if (success && avrDudeProcess.ExitCode == 0)
                {
                    this.wasReloaded = true;
                    Port.DtrEnable = true;
                    Port.Open();
                    Port.ReadTimeout = 2000;
                    var line = Port.ReadLine();

                    Port.Write("PZ");

                    while (!line.EndsWithOrdinal("P"))
                    {
                        line = Port.ReadLine();
                    }

                    this.Controller.RefreshSystemInfo();
                }
                else
                {
                    // On timeout the process is killed before the exception is built.
                    if (!success)
                    {
                        avrDudeProcess.Kill();
                        avrDudeProcess.WaitForExit(1000);
                    }

                    throw new Exception<HardwareExceptionArgs>(new LinduinoHardwareExceptionArgs(), String.Format("AvrDude failed to to program controller {0} with exit code {1}", this.Controller.HardwareId, avrDudeProcess.ExitCode));
                }
            }
            finally
            {
                // The handlers are detached and all captured avrdude output is written to the
                // trace log, whether or not programming succeeded.
                avrDudeProcess.ErrorDataReceived -= handler;
                avrDudeProcess.OutputDataReceived -= handler;
                lock (outputLines)
                {
                    outputLines.ForEach(line => TraceLogger.WriteLine(line));
                }
                avrDudeProcess.Dispose();
                this.Port.ReadTimeout = reset_timeout;
                Port.DtrEnable = false;
                // Reopens the port only if it is still closed, such as when avrdude failed.
                if (!this.Port.IsOpen)
                {
                    Port.Open();
                }
            }
        }

        protected override void CreateValidators()
        {

        }


        protected override void OnUnlocking()
        {
            this.Port = null;
        }
    }
}
