/*
 * Supplies NuGet's project operations with a context that sends their log output to one injected
 * ILogger and answers file conflicts without asking. The constructor fixes how packages are
 * extracted. Both Log overloads and both ReportError overloads end in that same logger, so callers
 * see NuGet messages through the host's logging. Source control and execution context are reported
 * as absent.
 */
namespace DortaTor.Csa.PackageManagement
{
    using System;
    using System.Xml.Linq;
    using DortaTor.Csa.Exceptions;
    using NuGet.Common;
    using NuGet.Configuration;
    using NuGet.Packaging;
    using NuGet.Packaging.Signing;
    using NuGet.ProjectManagement;

    /// <summary>
    /// Provides the context for NuGet based projects.
    /// </summary>
    /// <remarks>Importent: This class was mostly copied from NuGet's <see cref="NugetProjectContext"/>.</remarks>
    public class CsaNugetProjectContext : INuGetProjectContext
    {
        private ILogger logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="CsaNugetProjectContext"/> class.
        /// </summary>
        /// <param name="logger">A logger instance.</param>
        public CsaNugetProjectContext(ILogger logger)
        {
            // A null logger is rejected here, since every logging method below dereferences it
            // without checking.
            ExceptionHelpers.AssertParameterNotNull(logger, nameof(logger));

            this.logger = logger;
            // Extraction keeps the nuspec and the package files and writes no XML doc files. The
            // signing client policy comes from NuGet's empty NullSettings, so no NuGet.config
            // settings are read.
            this.PackageExtractionContext = new PackageExtractionContext(
                PackageSaveMode.Nuspec | PackageSaveMode.Files,
                XmlDocFileSaveMode.None,
                ClientPolicyContext.GetClientPolicy(NullSettings.Instance, logger),
                this.logger);
        }

        /// <inheritdoc/>
        public PackageExtractionContext PackageExtractionContext { get; set; }

        /// <inheritdoc/>
        public XDocument OriginalPackagesConfig { get; set; }

        /// <inheritdoc/>
        public ISourceControlManagerProvider SourceControlManagerProvider => null;

        /// <inheritdoc/>
        public NuGet.ProjectManagement.ExecutionContext ExecutionContext => null;

        /// <inheritdoc/>
        public NuGetActionType ActionType { get; set; }

        /// <inheritdoc/>
        public Guid OperationId { get; set; }

        /// <inheritdoc/>
        public void Log(MessageLevel level, string message, params object[] args)
        {
            // The message is always treated as a composite format string, even when args is empty,
            // so literal braces must be doubled, e.g. "{{x}}". Levels not matched below fall
            // through to verbose.
            switch (level)
            {
                case MessageLevel.Info:
                    this.logger.LogInformation(string.Format(message, args));
                    break;
                case MessageLevel.Warning:
                    this.logger.LogWarning(string.Format(message, args));
                    break;
                case MessageLevel.Debug:
                    this.logger.LogDebug(string.Format(message, args));
                    break;
                case MessageLevel.Error:
                    this.logger.LogError(string.Format(message, args));
                    break;
                default:
                    this.logger.LogVerbose(string.Format(message, args));
                    break;
            }
        }

        /// <inheritdoc/>
        public FileConflictAction ResolveFileConflict(string message)
        {
            // Every conflict is answered with IgnoreAll, so files already on disk are kept for the
            // rest of the operation. The message goes only to the console, not to the logger.
            Console.WriteLine(message + " ignoring");
            return FileConflictAction.IgnoreAll;
        }

        /// <inheritdoc/>
        public void ReportError(string message)
        {
            this.logger.LogError(message);
        }

        /// <inheritdoc/>
        public void Log(ILogMessage message)
        {
            // Only the level and the text are forwarded; other fields of the log message are
            // dropped.
            this.logger.Log(message.Level, message.Message);
        }

        /// <inheritdoc/>
        public void ReportError(ILogMessage message)
        {
            ReportError(message.Message);
        }
    }
}
