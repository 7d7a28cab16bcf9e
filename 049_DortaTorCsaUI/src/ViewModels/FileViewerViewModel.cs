using System;
using System.IO;
using System.Windows;
using System.Windows.Documents;
using DortaTor.Csa.Logging;
using DortaTor.Csa.UI.Controls;
using DortaTor.Csa.UI.Enumerations;
using DortaTor.Csa.UI.Views;
using FileNotFoundException = System.IO.FileNotFoundException;

namespace DortaTor.Csa.UI.ViewModels
{
    /// <summary>
    /// A ViewModel for a <see cref="FileViewer"/>.
    /// </summary>
    public class FileViewerViewModel : ViewModelBase
    {
        #region Public Interface

        private bool userAgreed;

        /// <summary>
        /// Gets a value indicating whether or not we need to show the "I agree" prompt.
        /// </summary>
        public bool RequireAgreement { get; }

        /// <summary>
        /// Gets the text of the agreement prompt.
        /// </summary>
        public string AgreePrompt => "I have read and agree to these terms";

        /// <summary>
        /// Gets a value indicating whether or not the user as accepted the terms in the text file.
        /// </summary>
        public bool UserAgreed
        {
            get => userAgreed;
            set
            {
                userAgreed = value;
                OnPropertyChanged(nameof(UserAgreed));
            }
        }

        /// <summary>
        /// Gest the FlowDocument that will be bound by the file viewer. This contains the loaded in text file,
        /// parsed into paragraphs.  It is exposed as a property on the VM so it can be bound to in XAML.  
        /// </summary>
        public FlowDocument Document { get; } = new FlowDocument();


        /// <summary>
        /// Gets the command that will be called by the "I agree" button.
        /// </summary>
        public Command AgreeCommand { get; }

        /// <summary>
        /// Gets the command tha will be called by the cancel button.
        /// </summary>
        public Command CloseCommand { get; }

        #endregion

        #region Private Interface

        /// <summary>
        /// Creates a new view model.
        /// </summary>
        /// <param name="owner">The file viewer that is closed by the commands.</param>
        /// <param name="filePath">The path of the file to show.</param>
        /// <param name="fileFormat">The format of the file.</param>
        /// <param name="requireAgreement">A value indicating whether or not we need to show the "I agree" prompt.</param>
        public FileViewerViewModel(FileViewer owner, string filePath, FileViewerFileFormat fileFormat, bool requireAgreement)
        {
            var range = new TextRange(Document.ContentStart, Document.ContentEnd);
            var loaded = false;

            try
            {
                // If loading throws, none of the commands below are assigned; the fallback after
                // the catch blocks builds them instead.
                LoadDocument(filePath, fileFormat);

                RequireAgreement = requireAgreement;

                // Agree is enabled once agreement is either not required or given. Close is
                // enabled only until the user agrees, so after agreeing Agree is the only way out.
                AgreeCommand = new Command(this, o => !RequireAgreement || UserAgreed, o => { owner.Close(); });
                CloseCommand = new Command(this, o => !UserAgreed, o => { owner.Close(); });
                loaded = true;
            }
            catch (FileNotFoundException e)
            {
                // LoadDocument has already written the error text into the document, so the viewer
                // still opens and shows why.
                TraceLogger.WriteLine(e.ToString());
            }
            catch (InvalidOperationException e)
            {
                TraceLogger.WriteLine(e.ToString());
            }

            if (loaded)
            {
                return;
            }

            // On a load failure agreement is waived, and both buttons share one command that is
            // always enabled and closes the owner.
            RequireAgreement = false;
            AgreeCommand = CloseCommand = new Command(this, o => true, o => { owner.Close(); });
        }

        /// <summary>
        /// A helper function for loading documents.
        /// </summary>
        private void LoadDocument(string filePath, FileViewerFileFormat fileFormat)
        {
            var range = new TextRange(Document.ContentStart, Document.ContentEnd);
            // The message is put into the document before throwing, so the reason is visible even
            // though the constructor swallows the exception.
            if (!File.Exists(filePath))
            {
                var message = $"File \"{filePath}\" does not exist";
                WriteDocument(range, message);
                throw new FileNotFoundException(message, filePath);
            }

            try
            {
                // FileShare.ReadWrite lets the file open while another process holds it open for
                // writing.
                using (var fStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    switch (fileFormat)
                    {
                        case FileViewerFileFormat.Rtf:
                            range.Load(fStream, System.Windows.DataFormats.Rtf);
                            break;
                        case FileViewerFileFormat.Html:
                            // TextRange cannot load Html, so its markup is shown as plain text.
                            range.Load(fStream, System.Windows.DataFormats.Text);
                            break;
                        // Any format other than Rtf and Html is loaded as plain text.
                        default:
                            range.Load(fStream, System.Windows.DataFormats.Text);
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // Every read or parse error is rewrapped as InvalidOperationException with the
                // original as the inner exception, which is the type the constructor catches.
                var message = $"Error reading \"{filePath}\"";
                WriteDocument(range, message);
                throw new InvalidOperationException(message, e);
            }
        }

        /// <summary>
        /// Loads a string to a TextRange (tool to convert a string to runs)
        /// </summary>
        /// <param name="range">The range to be loaded into.</param>
        /// <param name="content">The string to be loaded.</param>
        private void WriteDocument(TextRange range, string content)
        {
            using (var ms = new MemoryStream())
            using (var writer = new StreamWriter(ms))
            {
                writer.Write(content);
                // Flushing and rewinding are both required; otherwise the writer's buffer never
                // reaches the stream, or Load starts reading at the end and finds nothing.
                writer.Flush();
                ms.Position = 0;
                range.Load(ms, System.Windows.DataFormats.Text);
            }
        }
        #endregion
    }
}
