/*
 * Backs the converter screen. Setting the source, target or format re-runs CheckCanConvert, and
 * the command's can-execute check reads the result. Convert reads the macro file, keeps the
 * commands allowed by the three include options and passes them as a new Macro to the chosen
 * generator. The generated text is written to the target file, and the outcome is reported in
 * StatusMessage. The parameterless constructor builds its own Windsor container that holds the two
 * hex generators.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using DortaTor.Csa;
using DortaTor.Csa.CastleSupport;
using DortaTor.Csa.Evaluation.CodeGeneration;
using DortaTor.Csa.Evaluation.CodeGeneration.Generators;
using DortaTor.Csa.Evaluation.CodeGeneration.Interfaces;
using DortaTor.Csa.Evaluation.UI.Models;
using DortaTor.Csa.Objects;
using DortaTor.Csa.UI.Controls;

namespace MacroToHexConverter.ViewModels
{
    /// <summary>
    /// The converter's main screen: a recorded macro file (source) is read as the macro tool reads it and handed to
    /// the hex generator picked (through the evaluation core's <see cref="CodeGeneratorFactory"/>), which writes the
    /// target text file.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        private readonly ICodeGeneratorFactory generatorFactory;
        /// <summary>
        /// These fields hold the same instances placed in IncludeOptions, so Includes reads the
        /// selection the view changes.
        /// </summary>
        private readonly IncludeOptionItem comments;
        private readonly IncludeOptionItem nestedCommands;
        private readonly IncludeOptionItem skippedCommands;
        /// <summary>
        /// The setters turn null into an empty string, so CheckCanConvert can test Length without a
        /// null check.
        /// </summary>
        private string sourceFile = string.Empty;
        private string targetFile = string.Empty;
        private string selectedFormat;
        private string statusMessage = string.Empty;
        private bool canConvert;

        public MainViewModel()
            : this(CreateGeneratorFactory())
        {
        }

        public MainViewModel(ICodeGeneratorFactory generatorFactory)
        {
            generatorFactory.AssertNotNull(nameof(generatorFactory));
            this.generatorFactory = generatorFactory;
            // Only ids ending in "Hex" (ordinal, case-sensitive) are offered. If none match,
            // selectedFormat starts as null and CanConvert cannot become true.
            OutputFormats = generatorFactory.GeneratorIds.Where(id => id.EndsWith("Hex", StringComparison.Ordinal)).ToList();
            selectedFormat = OutputFormats.FirstOrDefault();
            comments = new IncludeOptionItem(this, "Comments", true);
            nestedCommands = new IncludeOptionItem(this, "Nested commands", true);
            skippedCommands = new IncludeOptionItem(this, "Skipped commands", true);
            IncludeOptions = new ObservableCollection<IncludeOptionItem> { comments, nestedCommands, skippedCommands };
            // Can-execute reads CanConvert, and execution ignores Convert's bool result.
            ConvertCommand = new Command(this, o => CanConvert, o => Convert());
            About = new AboutViewModel();
        }

        /// <summary>
        /// Gets the ids of the hex generators that the factory holds (the two built-in hex generators).
        /// </summary>
        public IList<string> OutputFormats { get; }

        public ObservableCollection<IncludeOptionItem> IncludeOptions { get; }

        public Command ConvertCommand { get; }

        public AboutViewModel About { get; }

        public string SourceFile
        {
            get { return sourceFile; }
            set
            {
                sourceFile = value ?? string.Empty;
                // A target beside the source is offered until one is chosen.
                if (string.IsNullOrEmpty(targetFile) && sourceFile.Length > 0)
                {
                    // For example, C:\m\run.mac becomes C:\m\run.txt. Assigning through TargetFile
                    // raises that property's change too.
                    TargetFile = Path.ChangeExtension(sourceFile, ".txt");
                }

                // The check runs after the default target is set, so choosing only a source can
                // already enable conversion.
                CheckCanConvert();
                OnPropertyChanged(() => SourceFile);
            }
        }

        public string TargetFile
        {
            get { return targetFile; }
            set
            {
                targetFile = value ?? string.Empty;
                CheckCanConvert();
                OnPropertyChanged(() => TargetFile);
            }
        }

        public string SelectedFormat
        {
            get { return selectedFormat; }
            set
            {
                selectedFormat = value;
                CheckCanConvert();
                OnPropertyChanged(() => SelectedFormat);
            }
        }

        public string StatusMessage
        {
            get { return statusMessage; }
            private set
            {
                statusMessage = value;
                OnPropertyChanged(() => StatusMessage);
            }
        }

        public bool CanConvert
        {
            get { return canConvert; }
            private set
            {
                canConvert = value;
                OnPropertyChanged(() => CanConvert);
            }
        }

        /// <summary>
        /// A conversion needs a source, a target and an output format.
        /// </summary>
        public void CheckCanConvert()
        {
            // For example, source "a.mac", target "a.txt" and a null format give false. Only
            // emptiness is checked here, not whether the files exist.
            CanConvert = sourceFile.Length > 0 && targetFile.Length > 0 && !string.IsNullOrEmpty(selectedFormat);
        }

        /// <summary>
        /// Converts the source macro to the target file; the outcome (or why it failed) is in <see cref="StatusMessage"/>.
        /// </summary>
        public bool Convert()
        {
            // Existence is checked only now, because CanConvert looks at the path text alone.
            if (!File.Exists(sourceFile))
            {
                StatusMessage = $"The macro file {sourceFile} does not exist.";
                return false;
            }

            // An unknown format id is reported in the status instead of ending the conversion with
            // an exception.
            if (!generatorFactory.TryGetCodeGenerator(selectedFormat, out var generator))
            {
                StatusMessage = $"There is no {selectedFormat} generator.";
                return false;
            }

            try
            {
                // The macro is read by a new MacroManager over a new ObjectStore. The filtered
                // commands are wrapped in a new Macro that keeps the read name and the source
                // path.
                var macro = new MacroManager(new ObjectStore()).OpenMacro(sourceFile);
                var commands = macro.MacroCommands.Where(Includes).ToArray();
                File.WriteAllText(targetFile, generator.Generate(new Macro(macro.Name, sourceFile, commands)));
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
            {
                // Only I/O, access, argument and not-supported errors become a status message. Any
                // other exception reaches the caller.
                StatusMessage = $"Could not convert {sourceFile}: {ex.Message}";
                return false;
            }

            StatusMessage = $"Converted {sourceFile} to {targetFile}.";
            return true;
        }

        /// <summary>
        /// The rules are applied in order. A comment follows only the Comments option, even when
        /// nested or skipped. A nested command follows only Nested commands. A top-level command is
        /// kept unless it is skipped and Skipped commands is cleared.
        /// </summary>
        private bool Includes(MacroCommand command)
        {
            if (command.IsComment)
            {
                return comments.IsSelected;
            }

            if (!command.IsTopLevel)
            {
                return nestedCommands.IsSelected;
            }

            return !command.Skip || skippedCommands.IsSelected;
        }

        /// <summary>
        /// The code generators as the evaluation installer registers them (the hex ones), resolved through the
        /// typed factory that the factory's plug-in generators are created with.
        /// </summary>
        private static ICodeGeneratorFactory CreateGeneratorFactory()
        {
            var container = new WindsorContainer();
            container.InitializeTypeFactory();
            container.Register(Component.For<ICodeGeneratorFactory>().ImplementedBy<CodeGeneratorFactory>().LifestyleSingleton());
            // Each generator is registered as ICodeGenerator under its own ComponentName, so the
            // two registrations stay distinct.
            container.Register(Component.For<ICodeGenerator>().ImplementedBy<AceHexGenerator>().Named(typeof(AceHexGenerator).ComponentName()));
            container.Register(Component.For<ICodeGenerator>().ImplementedBy<HexGenerator>().Named(typeof(HexGenerator).ComponentName()));
            // The collection sub-resolver lets collection dependencies, such as a list of
            // ICodeGenerator, receive every registered component. The true argument allows an
            // empty collection instead of a resolution failure.
            container.Kernel.Resolver.AddSubResolver(new Castle.MicroKernel.Resolvers.SpecializedResolvers.CollectionResolver(container.Kernel, true));
            return container.Resolve<ICodeGeneratorFactory>();
        }
    }
}
