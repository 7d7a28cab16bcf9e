using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DortaTor.Csa.IOSupport;

namespace DortaTor.Csa.Sessions
{
    /// <summary>
    /// A session of the <see cref="SessionManager"/>: the file it was opened from or saved to (empty for a new,
    /// unsaved session) and whether its elements changed since.
    /// </summary>
    public sealed class Session : ISession
    {
        private readonly SessionRootElement root;
        private string filePath;

        internal Session(SessionRootElement root, string filePath)
        {
            this.root = root;
            this.filePath = filePath ?? string.Empty;
        }

        /// <summary>
        /// A recent session restored from the user settings: a file that is not open.
        /// </summary>
        public Session(string filePath)
            : this(null, filePath)
        {
        }

        public event EventHandler FilePathChanged;

        /// <summary>
        /// Writes a snapshot of the open session to a file, as saving it there would, e.g. for an issue report; the
        /// session keeps its own file and changes.
        /// </summary>
        public void Copy(string filePath, IFileStreamProvider fileStreamProvider)
        {
            filePath.AssertNotNullOrEmpty(nameof(filePath));
            fileStreamProvider.AssertNotNull(nameof(fileStreamProvider));

            // Saving clears the elements' changed flags; a copy leaves them as they were.
            var changed = this.root.Elements.Where(e => e.HasChanged).OfType<SessionElementBase>().ToList();
            var element = new XElement(SessionManager.SessionElementName);
            this.root.Save(element);
            changed.ForEach(e => e.KeepChanged());
            using (var stream = fileStreamProvider.CreateStream(filePath, new FileStreamParameters(FileMode.Create, FileAccess.Write)))
            {
                element.Save(stream);
            }
        }

        public bool IsOpen { get; internal set; }

        public bool HasChanged => this.IsOpen && this.root.Elements.Any(e => e.HasChanged);

        public string FilePath
        {
            get => this.filePath;
            internal set
            {
                if (this.filePath != value)
                {
                    this.filePath = value;
                    new EventArgs().Raise(this, ref this.FilePathChanged);
                }
            }
        }
    }
}
