namespace Hardware.IIOSupport.Linux
{
    using DortaTor.Csa;
    using DortaTor.Csa.Logging;
    using Renci.SshNet;
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Diagnostics;
    using System.IO;
    using System.IO.Ports;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading;

    /// <summary>
    /// Linux Helper class
    /// </summary>
    internal static class LinuxHelpers
    {
        /// <summary>
        /// Compares two file's checksums on the EVB.
        /// </summary>
        /// <param name="client">The ssh client.</param>
        /// <param name="path1">The first file path.</param>
        /// <param name="path2">The second file path</param>
        /// <returns>True if file hashes are the same.</returns>
        internal static bool CompareFilesOnEvb(SshClient client, string path1, string path2)
        {
            // The first file's hash is taken with the same sha1 script and then used as the
            // expected value for the second file.
            var cmdStr = EmbeddedPaths.ScriptPaths.GetSha1Sum + " " + path1;

            var out1 = WriteRead(client, cmdStr);
            return out1.EqualsOrdinal("Error") ? false : CompareFileToHash(client, path2, out1);
        }

        /// <summary>
        /// Compares the file to hash.
        /// </summary>
        /// <param name="client">The ssh client.</param>
        /// <param name="filePath">The file path.</param>
        /// <param name="hash">The hash string to compare.</param>
        /// <returns>True if file hashes are the same.</returns>
        internal static bool CompareFileToHash(SshClient client, string filePath, string hash)
        {
            var cmdStr = EmbeddedPaths.ScriptPaths.GetSha1Sum + "  " + filePath;

            var out2 = WriteRead(client, cmdStr);

            return string.Equals(hash, out2, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Compares the files to hashes.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="filePaths">The file paths, must be the same length as hashes</param>
        /// <param name="hashes">The hashes, must be the same length as filePaths</param>
        /// <returns>
        /// True if all files match hashes, false otherwise
        /// </returns>
        internal static bool CompareFilesToHash(SshClient client, string[] filePaths, string[] hashes)
        {
            // The per-file commands are joined with &&, so the shell stops at the first failing
            // file. On success the output has one line per file, in path order. Example: two paths
            // give "sum a && sum b".
            var cmdStr = string.Join(" && ", filePaths.Select(x => EmbeddedPaths.ScriptPaths.GetSha1Sum + " " + x));

            var out2 = WriteRead(client, cmdStr);

            // WriteRead returns "Error" when any command fails. Otherwise the output lines must
            // match the hashes one for one, in the same order and count.
            return out2.EqualsOrdinal("Error") ? false : out2.Split('\n').SequenceEqual(hashes);
        }

        /// <summary>
        /// Writes the folder to evb.
        /// </summary>
        /// <param name="directory">The directory.</param>
        /// <param name="destinationPath">The destination path.</param>
        /// <param name="ipAddress">The ip address.</param>
        internal static void WriteFolderToEvb(DirectoryInfo directory, string destinationPath, string ipAddress)
        {
            var username = ConfigurationManager.AppSettings["IIOSshUserName"] ?? "root";
            var password = ConfigurationManager.AppSettings["IIOSshPassword"] ?? "<password>";

            // The using block disposes the SCP client, which closes the connection after the
            // upload.
            using (var scpClient = new ScpClient(ipAddress, username, password))
            {
                scpClient.Connect();

                TraceLogger.WriteLine("Uploading Folder " + directory.Name + " to SD Card");
                scpClient.Upload(directory, destinationPath);
            }   
        }

        /// <summary>
        /// Writes the files to EVB.
        /// </summary>
        /// <param name="sourceFiles">The source files.</param>
        /// <param name="destinationPath">The destination path.</param>
        /// <param name="ipAddress">The ip address.</param>
        internal static void WriteFilesToEvb(IEnumerable<FileInfo> sourceFiles, string destinationPath, string ipAddress)
        {
            TraceLogger.WriteLine($"Writing {sourceFiles.Count()} Linux config files to SD Card");

            var username = ConfigurationManager.AppSettings["IIOSshUserName"] ?? "root";
            var password = ConfigurationManager.AppSettings["IIOSshPassword"] ?? "<password>";

            using (var scpClient = new ScpClient(ipAddress, username, password))
            {
                scpClient.Connect();

                // Each file is uploaded on its own. A failed upload is logged and the loop moves
                // on, so the caller is not told which files were skipped.
                foreach (var file in sourceFiles)
                {
                    try
                    {
                        TraceLogger.WriteLine("SCP: Uploading " + file.Name + " to " + destinationPath);
                        scpClient.Upload(file, destinationPath);
                    }
                    catch (Exception ex)
                    {
                        TraceLogger.WriteLine($"Error transfering file {file.Name} over scp {ex}.");
                    }
                }
            }
        }

        /// <summary>
        /// Tries to open a serial port, will not wait indefinitely in case the serial port is unresponsive
        /// </summary>
        /// <param name="serialPort">The serial port.</param>
        /// <param name="timeout">The timeout in milliseconds.</param>
        /// <returns>True if the serial port successfully opens</returns>
        internal static bool TryOpenSerialPort(ref SerialPort serialPort, int timeout = 100)
        {
            Stopwatch openFailSw = new Stopwatch();
            openFailSw.Start();
            // Any exception from Open ends the loop at once. The timeout only limits the case
            // where Open returns but the port still reports closed.
            while (!serialPort.IsOpen)
            {
                try
                {
                    serialPort.Open();
                }
                catch (Exception ex)
                {
                    TraceLogger.WriteLine($"Serial Port {serialPort} failed to open with {ex}");
                    break;
                }

                if (openFailSw.ElapsedMilliseconds > timeout)
                {
                    TraceLogger.WriteLine($"Timout when reconnecting to serial port {serialPort}");
                    break;
                }
            }

            openFailSw.Stop();
            // The result is read from the port itself, so a port that was already open returns
            // true without Open being called.
            return serialPort.IsOpen;
        }

        /// <summary>
        /// Runs the linux command.
        /// </summary>
        /// <param name="sshClient">The ssh client.</param>
        /// <param name="cmd">The command.</param>
        /// <returns>The output of the command run</returns>
        internal static string WriteRead(this SshClient sshClient, string cmd)
        {
            // "Error" is returned on any failure, and callers compare against this value.
            string output = "Error";

            try
            {
                sshClient.AssertNotNull(nameof(sshClient));

                // The client connects only when needed and is left connected afterwards.
                if (!sshClient.IsConnected)
                {
                    sshClient.Connect();
                }

                var cmdResult = sshClient.RunCommand(cmd);

                // A nonzero exit status becomes an exception, so it is logged and the caller gets
                // "Error" rather than partial output.
                if (cmdResult.ExitStatus != 0)
                {
                    throw new Exception(string.Format("Linux command error-code {0}: {1}", cmdResult.ExitStatus, cmdResult.Error));
                }

                // Only trailing newlines are trimmed. Inner newlines are kept so multi-command
                // output can still be split into lines.
                output = cmdResult.Result.TrimEnd('\n');
            }
            catch (Exception ex)
            {
                TraceLogger.WriteLine(string.Format("SSH Error during command: {0}.\nException: {1}", cmd, ex));
            }

            return output;
        }

        /// <summary>
        /// Executes the linux command over serial port.
        /// Serial port assumed to be in root user so that the received character strings are simpler.
        /// </summary>
        /// <param name="serialPort">The serial port.</param>
        /// <param name="cmd">The command.</param>
        /// <param name="regexPattern">REGEX pattern to seperate command echo and result</param>
        /// <returns>The output contained on the serial port buffer after the command runs</returns>
        internal static string WriteRead(this SerialPort serialPort, string cmd, string regexPattern = "")
        {
            serialPort.AssertNotNull("Null SerialPort passed to RunLinuxCommandOverSerialPort method");

            int delayTime_ms = 200;
            // Stale bytes are discarded so that ReadExisting returns only what this command
            // produced.
            serialPort.DiscardInBuffer();
            serialPort.DiscardOutBuffer();

            // There is a 200 ms wait before the write and another before the read. Output that
            // arrives after the second wait is not captured.
            Thread.Sleep(delayTime_ms);

            TraceLogger.WriteLine("Running command " + cmd + " over " + serialPort.PortName);
            serialPort.WriteLine(cmd);

            Thread.Sleep(delayTime_ms);

            var returnString = serialPort.ReadExisting();

            // An empty pattern returns the raw buffer, including the echoed command.
            if (regexPattern != string.Empty)
            {
                // find the command echoed in buffer and take the rest as the data
                Match matched = Regex.Match(returnString, regexPattern);
                if (matched.Success)
                {
                    // Only the matched text is kept, with CR/LF stripped from both ends. When
                    // nothing matches, the whole buffer is returned unchanged.
                    returnString = matched.Value.TrimEnd('\r', '\n').TrimStart('\r', '\n');
                }
                else
                {
                    TraceLogger.WriteLine("Failed to find pattern " + regexPattern + " in buffer");
                }
            }

            return returnString;
        }
    }
}
