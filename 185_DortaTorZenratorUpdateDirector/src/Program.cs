/*
 * Launches a setup executable named on the command line, waits for it to finish, and then runs a
 * follow-up program that depends on the result. ParseCommandLine must run first: it fills the
 * static fields that every later step reads, and it ends the process with code 1 if any argument
 * is bad. Named events let another process know that setup has started or that elevation was
 * refused or required. An exit code of 0 counts as success, which may delete the setup file and
 * then launches the success program. Any other code, including the 9999 returned when the wait
 * fails, launches the error program instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace DortaTor.Zenrator.UpdateDirector
{
    internal class Program
    {
        #region Name of arguments to watch for in command line

        private const string StartEventSwitch = "/startedEvent";

        private const string ElevationRequiredEventSwitch = "/elevationRequiredEvent";

        private const string SetupExeSwitch = "/setupExe";

        private const string SetupArgsSwitch = "/setupArgs";

        private const string RunExeOnErrorSwitch = "/runExeOnError";

        private const string RunExeOnSuccessSwitch = "/runExeOnSuccess";

        private const string DeleteSetupExeToSwitch = "/deleteSetupExe";

        #endregion
#region variables initialized by command line arguments
        /// <summary>
        /// Messages collected while parsing; if any are present after parsing, the process exits
        /// before anything is launched.
        /// </summary>
        private static readonly List<string> Errors = new List<string>();

        /// <summary>
        /// A relative path, so it resolves against the current working directory; an empty value
        /// turns off file logging in Log.
        /// </summary>
        private static string logFile = "Update.log";

        private static string startedEventName = string.Empty;

        private static string elevationRequiredEventName = string.Empty;

        private static string setupExe = string.Empty;

        private static string setupArgs = string.Empty;

        private static string onErrorExe = string.Empty;

        private static string onSuccessExe = string.Empty;
        private static bool deleteSetupExe = false;
        #endregion


        public static void Main(string[] args)
        {
            ParseCommandLine(args);
            Process setupProcess;
            // If launching fails, neither the success nor the error program runs, and the started
            // event is never set.
            if (TryLaunch(setupExe, setupArgs, out setupProcess))
            {
                Signal(startedEventName);
                if (WaitForProcessExit(setupProcess) == 0)
                {
                    DeleteSetupExe();
                    // The out variable is reused only because TryLaunch needs one; the follow-up
                    // process is neither waited on nor checked.
                    TryLaunch(onSuccessExe, null, out setupProcess);
                }
                else
                {
                    TryLaunch(onErrorExe, null, out setupProcess);
                }
            }
        }

        #region Commandline parsing
        private static void ParseCommandLine(string[] args)
        {
            Log($"Parsing command line [{Environment.CommandLine}]");

            var switches = new List<string> { StartEventSwitch, ElevationRequiredEventSwitch, SetupExeSwitch, RunExeOnErrorSwitch, RunExeOnSuccessSwitch, DeleteSetupExeToSwitch, SetupArgsSwitch };
            foreach (var arg in args)
            {
                // Matching is by case-insensitive prefix, so anything after the switch text
                // becomes its value. For example, "/setupExe=\"C:\\a.exe\"" leaves
                // "=\"C:\\a.exe\"", loses the '=' and then the quotes, and ends as C:\a.exe.
                var switchName = switches.FirstOrDefault(s => arg.StartsWith(s, StringComparison.OrdinalIgnoreCase));
                if (switchName == null || arg.Length < switchName.Length)
                {
                    Errors.Add($"Invalid argument {arg}");
                    continue;
                }

                var value = arg.Substring(switchName.Length).Trim();
                if (value.StartsWith("=", StringComparison.Ordinal))
                {
                    value = value.Substring(1).Trim();
                }

                // Quotes are stripped only when the second quote is the last character. A value
                // such as "a"b" keeps its quotes because its second quote comes earlier.
                if (value.Length >= 2 && value[0] == '"' && value.IndexOf('"', 1) == value.Length - 1)
                {
                    value = value.Substring(1, value.Length - 2).Trim();
                }

                switch (switchName)
                {
                    case StartEventSwitch:
                        Log($"\t- Started event name is \"{value}\"");
                        startedEventName = value;
                        continue;
                    case ElevationRequiredEventSwitch:
                        Log($"\t- Elevation required event name is \"{value}\"");
                        elevationRequiredEventName = value;
                        continue;
                    case SetupArgsSwitch:
                        Log($"\t- Setup arguments are \"{value}\"");
                        setupArgs = value;
                        continue;
                    case SetupExeSwitch:
                        Log($"\t- Setup exe is \"{value}\"");
                        setupExe = ValidateExe(switchName, value);
                        continue;
                    case RunExeOnErrorSwitch:
                        Log($"\t- Program to run on error is \"{value}\"");
                        onErrorExe = ValidateExe(switchName, value);
                        continue;
                    case RunExeOnSuccessSwitch:
                        Log($"\t- Program to run on success is \"{value}\"");
                        onSuccessExe = ValidateExe(switchName, value);
                        continue;
                    // The value is ignored, so any text after this switch still turns deletion on.
                    case DeleteSetupExeToSwitch:
                        Log($"\t- Setup executable will be deleted after successful install");
                        deleteSetupExe = true;
                        break;
                }
            }

            // A setup path that failed ValidateExe is also empty here, so that case records two
            // errors.
            if (string.IsNullOrEmpty(setupExe))
            {
                Errors.Add($"Missing required argument {SetupExeSwitch}");
            }

            if (Errors.Any())
            {
                Errors.ForEach(e => Log("Error: " + e));
                Log("\r\nSyntax: UpdateDirector\r\n");
                Log($"    {SetupExeSwitch}=\"<value>\"");
                Log($"    [{SetupArgsSwitch}=\"<value>\"]");
                Log($"    [{StartEventSwitch}=<value>]");
                Log($"    [{ElevationRequiredEventSwitch}=<value>]");
                Log($"    [{RunExeOnErrorSwitch}=\"<value>\"]");
                Log($"    [{RunExeOnSuccessSwitch}=\"<value>\"]");
                Log($"    [{DeleteSetupExeToSwitch}]");

                // Exits before Main goes on, so none of the executables is launched when an
                // argument is bad.
                Environment.Exit(1);
            }
        }

        /// <summary>
        /// Expands %VAR% references, then requires an existing file with an .exe extension. On
        /// failure it records an error and returns an empty string, which leaves the matching field
        /// empty so TryLaunch later skips it.
        /// </summary>
        private static string ValidateExe(string option, string value)
        {
            value = Environment.ExpandEnvironmentVariables(value);

            if (!File.Exists(value))
            {
                Errors.Add($"File specified for {option} ({value}) does not exist");
                return string.Empty;
            }

            if (!value.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
            {
                Errors.Add($"File specified for {option} ({value}) is not an EXE");
                return string.Empty;
            }

            return value;
        }
        #endregion

        #region Signal and callback on first instance of control
        /// <summary>
        /// Sets an event that another process has already created; every failure is only logged, so
        /// signalling never stops the update. When no name was given, the name is empty,
        /// OpenExisting rejects it with ArgumentException, and only a log line results.
        /// </summary>
        private static void Signal(string eventName)
        {
            try
            {
                Log($"Attempting to signal using event wait handle named {eventName}");
                using (var f = EventWaitHandle.OpenExisting(eventName))
                {
                    f.Set();
                }
            }
            catch (ArgumentException)
            {
                Log("Handle name is not valid");
            }
            catch (WaitHandleCannotBeOpenedException)
            { 
                Log("Handle does not exist");
            }
            catch (Win32Exception ex)
            {
                Log(ex.ToString());
            }
            catch (UnauthorizedAccessException ex)
            {
                Log(ex.ToString());
            }
            catch (ObjectDisposedException)
            {
                Log("The handle has been closed");
            }
        }
        #endregion

        #region Wait on another process

        /// <summary>
        /// A timeout of zero or less means an infinite wait. Win32Exception derives from
        /// SystemException, so it must be caught first to get its own message. Both failure paths
        /// return 9999, which Main treats as a failed install.
        /// </summary>
        private static int WaitForProcessExit(Process process, int timeout = -1)
        {
            Log($"Waiting for PID {process.Id} to exit");
            try
            {
                process.WaitForExit(timeout > 0 ? timeout : -1);
                var exitCode = process.ExitCode;
                Log($"Process has exited code = {exitCode}");
                return exitCode;
            }
            catch (Win32Exception)
            {
                Log($"The wait setting for the process with PID {process.Id} cannot be accessed");
                return 9999;
            }
            catch (SystemException)
            {
                Log($"The process with PID {process.Id} has been disposed");
                return 9999;
            }
        }
        #endregion

        #region try launch

        /// <summary>
        /// Returns false with a null process when the path is empty, when Start throws, or when
        /// Start returns false. An empty path means the optional program was not given, so nothing
        /// is logged.
        /// </summary>
        private static bool TryLaunch(string executable, string args, out Process process)
        {
            if (string.IsNullOrEmpty(executable))
            {
                process = null;
                return false;
            }

            Log("Trying to launch \"" + executable + "\"");
            var startInfo = new ProcessStartInfo(executable) { Arguments = args };
            try
            {
                process = new Process { StartInfo = startInfo };
                if (process.Start())
                {
                    Log($"Process {process.Id} was started");
                    return true;
                }
            }
            catch (InvalidOperationException e)
            {
                Log(e.Message);
            }
            catch (Win32Exception e)
            {
                Log(e.Message);
                // Matches the exception text for "requires elevation" or a cancelled elevation
                // prompt. Only these two cases signal the elevation event, so a listener can tell
                // a refused elevation apart from other launch failures.
                if (e.Message.IndexOf("operation requires elevation", StringComparison.OrdinalIgnoreCase) >= 0 || e.Message.IndexOf("operation was canceled by the user", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    Signal(elevationRequiredEventName);
                }
            }
            
            // Also reached when Start returns false without throwing, so the out parameter is
            // always assigned.
            process = null;
            return false;
        }
        #endregion

        /// <summary>
        /// Runs only after a successful install and only when the delete switch was given. Any
        /// exception from File.Delete is wrapped in an IOException and then caught, so a failed
        /// delete is logged and Main still launches the success program.
        /// </summary>
        private static void DeleteSetupExe()
        {
            if (!deleteSetupExe)
            {
                return;
            }

            try
            {
                try
                {
                    Log("Deleting " + setupExe);
                    File.Delete(setupExe);
                }
                catch (Exception e)
                {
                    throw new IOException("Error deleting " + setupExe, e);
                }
            }
            catch (IOException e)
            {
                Log(e.Message);
            }
        }

        private static void Log(string message)
        {
            Console.WriteLine(message);
            if (!string.IsNullOrEmpty(logFile))
            {
                // Each line gets a timestamp on a 12-hour clock ("hh" with "tt" for AM/PM), and
                // the line is also written to the console above.
                File.AppendAllText(logFile, $"{DateTime.Now:yyyy/MM/dd hh:mm:ss tt}> {message}\r\n");
            }
        }

    }
}
