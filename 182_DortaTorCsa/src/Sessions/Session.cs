using System;
using System.Linq;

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
