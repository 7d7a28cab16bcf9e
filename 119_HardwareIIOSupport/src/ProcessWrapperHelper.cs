/*
 * Ensures that a helper process with a fixed name is running, and can stop it again.
 * TrySetUpProcessWrapper first looks for a running process with that name. Only if none is found
 * does it read the executable path from the local machine registry, check that the file exists and
 * launch it. Each registry or file failure is logged through TraceLogger and returned as false
 * rather than thrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using DortaTor.Csa;
using DortaTor.Csa.Logging;

namespace Hardware.IIOSupport
{
    public static class ProcessWrapperHelper
    {
        private const string ProcessName = "DortaTor.Csa.IIOWCFServerHelper";

        public static bool TrySetUpProcessWrapper()
        {
            // A running instance counts as success at once, so the registry and file checks are
            // skipped.
            if (CheckIfProcessIsRunning(ProcessName))
            {
                return true;
            }

            string location;
            if (!TryGetProcessLocation(out location))
            {
                return false;
            }

            return StartWrapperProcess(location);
        }

        public static void CloseProcessWrapper()
        {
            // The name comparison ignores case, and only the first matching process is killed.
            var foundProcess = Process.GetProcesses().FirstOrDefault(p => p.ProcessName.EqualsIgnoreCase(ProcessName));
            if (foundProcess == null)
            {
                return;
            }

            foundProcess.Kill();
            // Waits at most 100 ms for the process to exit and goes on whether or not it has
            // ended.
            foundProcess.WaitForExit(100);
            foundProcess.Dispose();
        }

        private static bool CheckIfProcessIsRunning(string name)
        {
            try
            {
                // First throws when no process matches; the catch turns that, and any other
                // failure while listing processes, into false.
                if (Process.GetProcesses().First(p => p.ProcessName.EqualsIgnoreCase(name)) == null)
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
            
            return true;
        }

        private static bool StartWrapperProcess(string path)
        {
            // Disposing the Process object only releases its handle; the started process keeps
            // running.
            using (var startInfo = new Process
            {
                StartInfo =
                {
                    FileName = path,
                    Arguments = "-n",
                    WindowStyle = ProcessWindowStyle.Minimized
                }
            })
            {
                // Start returns true when a new process resource was started.
                return startInfo.Start();
            }
        }

        private static bool TryGetProcessLocation(out string location)
        {
            const string regPath = @"Software\Example Labs\LibIIO WCF Wrapper";

            location = null;
            try
            {
                using (var key = Registry.LocalMachine.OpenSubKey(regPath))
                {
                    // A missing key is only logged here. The location stays null, so the
                    // File.Exists check below fails and the method still returns false after
                    // logging a second message.
                    if (key == null)
                    {
                        TraceLogger.WriteLine($"Registry key {regPath} was not found");
                    }
                    else
                    {
                        location = key.GetValue("FullPath") as string;
                        if (string.IsNullOrEmpty(location))
                        {
                            TraceLogger.WriteLine($"FullPath value for registry key {regPath} was not found");
                            return false;
                        }
                    }
                }
            }
            catch (System.Security.SecurityException p)
            {
                TraceLogger.WriteLine($"Registry access is required to access {regPath}:{Environment.NewLine}{p}");
                return false;
            }
            catch (UnauthorizedAccessException p)
            {
                TraceLogger.WriteLine($"User is not authorized to read registry value {regPath}\\FullPath:{Environment.NewLine}{p}");
                return false;
            }
            catch (IOException p)
            {
                TraceLogger.WriteLine($"Error accessing registry value {regPath}\\FullPath:{Environment.NewLine}{p}");
                return false;
            }

            if (!File.Exists(location))
            {
                TraceLogger.WriteLine($"Failed To locate LibIIO Process wrapper in path {location}. PleaseEnsure you have installer the WCF Proccess wrapper");
                return false;
            }

            return true;
        }
    }
}
