/*
 * The command is enabled only while the remote-control server is enabled and the client executable
 * is present in the executable folder. Running it starts that executable through the shell and
 * passes the number of the first enabled port as its only argument.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.UI.Commands;

namespace DortaTor.Csa.App.UI.Commands
{
    /// <summary>
    /// Starts the remote-control console client of the program folder, connected to the first enabled port of the
    /// program's remote-control server.
    /// </summary>
    public sealed class LaunchConsoleClientCommand : CommandBase
    {
        public const string ConsoleClientFileName = "DortaTor.Csa.Remoting.ConsoleClient.exe";

        private readonly IRemotingServerConfiguration configuration;

        public LaunchConsoleClientCommand(IRemotingServerConfiguration configuration)
        {
            configuration.AssertNotNull(nameof(configuration));
            this.configuration = configuration;
        }

        public override bool CanExecute(object parameter)
        {
            return this.configuration.ServerEnabled && File.Exists(ClientPath);
        }

        public override void Execute(object parameter)
        {
            var port = this.configuration.Ports.FirstOrDefault(p => p.Enabled);
            // With no enabled port the argument is empty, so the client starts without a port.
            var startInfo = new ProcessStartInfo(ClientPath, port != null ? port.Number.ToString() : string.Empty)
            {
                UseShellExecute = true,
                WorkingDirectory = ApplicationDataPathSettings.ExecutableFolderPath,
            };
            // Only the Process handle is disposed; the started client keeps running.
            Process.Start(startInfo)?.Dispose();
        }

        private static string ClientPath => Path.Combine(ApplicationDataPathSettings.ExecutableFolderPath, ConsoleClientFileName);
    }
}
