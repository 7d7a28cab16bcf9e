using System;
using System.Xml.Serialization;

namespace DortaTor.Csa.Package
{
    /// <summary>
    /// Represents an additional package source.
    /// </summary>
    public class PackageSource
    {
        /// <summary>
        /// The user friendly name of the package source.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// The location of the package source, be it an uri or file path.
        /// </summary>
        public string Uri { get; set; }
        /// <summary>
        /// Indicates if the source is enabled.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// The message of the last encountered error, if any.
        /// </summary>
        [XmlIgnore]
        public string ErrorMessage { get; internal set; }

        internal void SetErrorMessage(string message)
        {
            // The event is raised only on a real change, so setting the same message twice
            // notifies once.
            if (ErrorMessage != message)
            {
                ErrorMessage = message;
                new EventArgs<string>(message).Raise(this, ref ErrorMessageChanged);
            }
        }
        /// <summary>
        /// Occurs when the <see cref="ErrorMessage"/>  changes.
        /// </summary>
        public event EventHandler<EventArgs<string>> ErrorMessageChanged;
    }
}
