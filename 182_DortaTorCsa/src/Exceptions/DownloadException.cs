namespace DortaTor.Csa.Exceptions
{
    using System;
    using System.Runtime.Serialization;
    using System.Security.Permissions;

    /// <summary>The download exception class.</summary>
    [Serializable]
    public sealed class DownloadException : AceException
    {
        /// <summary>Initializes a new instance of the DownloadException class.</summary>
        /// <param name="sourceUrl">The source URL.</param>
        /// <param name="targetPath">The target path.</param>
        /// <param name="message">The message describing this exception.</param>
        public DownloadException(string sourceUrl, string targetPath, string message)
            : this(sourceUrl, targetPath, message, (Exception)null)
        {
        }

        /// <summary>Initializes a new instance of the DownloadException class.</summary>
        /// <param name="sourceUrl">The source URL.</param>
        /// <param name="targetPath">The target path.</param>
        /// <param name="message">The message describing this exception.</param>
        /// <param name="innerException">The inner exception.</param>
        public DownloadException(string sourceUrl, string targetPath, string message, Exception innerException)
            : this(sourceUrl, targetPath, "Not specified", message, innerException)
        {
        }

        /// <summary>Initializes a new instance of the DownloadException class.</summary>
        /// <param name="sourceUrl">The source URL.</param>
        /// <param name="targetPath">The target path.</param>
        /// <param name="commandLine">The command line.</param>
        /// <param name="message">The message describing this exception.</param>
        public DownloadException(string sourceUrl, string targetPath, string commandLine, string message)
            : this(sourceUrl, targetPath, commandLine, message, null)
        {
        }

        /// <summary>Initializes a new instance of the DownloadException class.</summary>
        /// <param name="sourceUrl">The source URL.</param>
        /// <param name="targetPath">The target path.</param>
        /// <param name="commandLine">The command line.</param>
        /// <param name="message">The message describing this exception.</param>
        /// <param name="innerException">The inner exception.</param>
        public DownloadException(string sourceUrl, string targetPath, string commandLine, string message, Exception innerException)
            : base(message, innerException)
        {
            // All four strings must be non-empty, message included. The overloads without a
            // command line pass "Not specified" so they get through this check.
            sourceUrl.AssertNotNullOrEmpty(sourceUrl, "sourceUrl");
            targetPath.AssertNotNullOrEmpty(targetPath, "targetPath");
            commandLine.AssertNotNullOrEmpty(commandLine, "commandLine");
            message.AssertNotNullOrEmpty(message, "message");

            // Assigned only after validation, so an instance built by these constructors never
            // carries a null or empty source, target or command line.
            this.SourceUrl = sourceUrl;
            this.TargetPath = targetPath;
            this.CommandLine = commandLine;
        }

        /// <summary>Initializes a new instance of the DownloadException class.</summary>
        /// <param name="info">Serialization info</param>
        /// <param name="context">Streaming context.</param>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        private DownloadException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // These keys must match the ones GetObjectData writes. Renaming a key on only one side
            // breaks deserialization, because GetValue throws for a missing key.
            this.SourceUrl = (string)info.GetValue("SourceUrl", typeof(string));
            this.TargetPath = (string)info.GetValue("TargetPath", typeof(string));
            this.CommandLine = (string)info.GetValue("CommandLine", typeof(string));
        }

        /// <summary>Gets the source URL.</summary>
        public string SourceUrl { get; private set; }

        /// <summary>Gets the target path.</summary>
        public string TargetPath { get; private set; }

        /// <summary>Gets the command line.</summary>
        public string CommandLine { get; private set; }

        /// <summary>When overridden in a derived class, sets the data associated with an exception.</summary>
        /// <param name="info">Serialization info</param>
        /// <param name="context">Streaming context.</param>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AssertNotNull("info");

            // Key names are shared with the private serialization constructor. The base data is
            // added after the three values.
            info.AddValue("SourceUrl", this.SourceUrl);
            info.AddValue("TargetPath", this.TargetPath);
            info.AddValue("CommandLine", this.CommandLine);

            base.GetObjectData(info, context);
        }
    }
}
