/*
 * Lets the user pick an issue report format. The Email and Zip commands can always execute; each
 * stores its format in MessageBoxResult and raises Finished with it. MessageBoxResult stays None
 * until a command runs.
 */
using System;
using DortaTor.Csa.Enumerations;

namespace DortaTor.Csa.UI.ViewModels
{
    internal class ReportIssueViewModel : ViewModelBase
    {
        public ReportIssueFormat MessageBoxResult { get; private set; } = ReportIssueFormat.None;

        public ReportIssueViewModel()
        {
            EmailCommand = new Controls.Command(o => true, _ => OnFinish(ReportIssueFormat.Email));
            ZipCommand = new Controls.Command(o => true, _ => OnFinish(ReportIssueFormat.Zip));
        }

        /// <summary>
        /// Both commands are disposed and then set to null before the base class disposes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (EmailCommand != null)
                    EmailCommand.Dispose();
                EmailCommand = null;

                if (ZipCommand != null)
                    ZipCommand.Dispose();
                ZipCommand = null;
            }
            base.Dispose(disposing);
        }

        public event EventHandler<EventArgs<ReportIssueFormat>> Finished;

        private void OnFinish(ReportIssueFormat result)
        {
            // The result is stored before Finished is raised, so handlers reading MessageBoxResult
            // see the new choice.
            MessageBoxResult = result;
            new EventArgs<ReportIssueFormat>(result).Raise(this, ref this.Finished);
        }

        public Controls.Command EmailCommand { get; private set; }

        public Controls.Command ZipCommand { get; private set; }
    }
}
