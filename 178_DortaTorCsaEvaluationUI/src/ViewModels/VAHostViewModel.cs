using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace DortaTor.Csa.Evaluation.UI.ViewModels
{
    /// <summary>
    /// Runs the external analysis program whose main window the VA host tool view embeds: starts it, waits
    /// for its main window, and ends it when the view closes.
    /// </summary>
    public class VAHostViewModel : ViewModelBase
    {
        private readonly string executablePath;
        private readonly string arguments;
        private Process process;
        private IntPtr processWindowHandle = IntPtr.Zero;

        public VAHostViewModel(string executablePath, string arguments)
        {
            executablePath.AssertNotNullOrEmpty(nameof(executablePath));
            this.executablePath = executablePath;
            this.arguments = arguments ?? string.Empty;
        }

        /// <summary>
        /// Gets whether the program runs.
        /// </summary>
        public bool IsRunning => process != null && !process.HasExited;

        /// <summary>
        /// Gets the program's main window (zero until it has one).
        /// </summary>
        public IntPtr ProcessWindowHandle
        {
            get => processWindowHandle;
            private set => SetPropertyValue(ref processWindowHandle, value);
        }

        public void StartProcess()
        {
            if (IsRunning)
            {
                return;
            }

            process = Process.Start(new ProcessStartInfo(executablePath, arguments) { UseShellExecute = false });
            OnPropertyChanged(nameof(IsRunning));
            var started = process;
            Task.Run(() =>
            {
                // The window appears once the program is ready for input.
                started.WaitForInputIdle();
                while (!started.HasExited && started.MainWindowHandle == IntPtr.Zero)
                {
                    System.Threading.Thread.Sleep(100);
                    started.Refresh();
                }

                ProcessWindowHandle = started.HasExited ? IntPtr.Zero : started.MainWindowHandle;
            });
        }

        public void EndProcess()
        {
            if (IsRunning)
            {
                process.CloseMainWindow();
                if (!process.WaitForExit(5000))
                {
                    process.Kill();
                }
            }

            process = null;
            ProcessWindowHandle = IntPtr.Zero;
            OnPropertyChanged(nameof(IsRunning));
        }
    }
}
