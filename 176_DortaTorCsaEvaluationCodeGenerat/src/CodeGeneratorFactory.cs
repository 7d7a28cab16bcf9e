using System.Collections.Generic;
using DortaTor.Csa.Evaluation.CodeGeneration.Interfaces;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.CodeGeneration
{
    /// <summary>
    /// The default implementation of <see cref="ICodeGeneratorFactory" />
    /// </summary>
    public class CodeGeneratorFactory : ExtensionPoint, ICodeGeneratorFactory
    {
        private readonly IGenericFactory factory;
        /// <summary>
        /// Built-in generators are keyed as "BuiltIn." plus their display name; plug-in generators
        /// are keyed by their bare extension id, so both kinds share one key space.
        /// </summary>
        private readonly StringKeyDictionary<ICodeGenerator> generators = new StringKeyDictionary<ICodeGenerator>();

        /// <summary>
        /// Initializes a new instance of CodeGeneratorFactory.
        /// </summary>
        /// <param name="factory">the factory used to instantiate new instances</param>
        /// <param name="generators">The list of built in generators supported.</param>
        public CodeGeneratorFactory(IGenericFactory factory, IEnumerable<ICodeGenerator> generators)
            : base(typeof(ICodeGenerator))
        {
            factory.AssertNotNull(nameof(factory));
            generators.AssertNotNull(nameof(generators));
            foreach (var generator in generators)
            {
                // A second built-in generator with the same display name yields a duplicate key
                // here, so display names must stay distinct.
                this.generators.Add($"BuiltIn.{generator.DisplayName}", generator);
            }
            this.factory = factory;
        }

        /// <summary>
        /// List of available generator ids.
        /// </summary>
        public IEnumerable<string> GeneratorIds => generators.Keys;

        /// <summary>
        /// Attempts to get a code generator from a generator Id.
        /// </summary>
        /// <param name="generatorId">The ID of the generator.</param>
        /// <param name="generator">The found generator.</param>
        /// <returns>true if a generator with the given id was found; otherwise false.</returns>
        public bool TryGetCodeGenerator(string generatorId, out ICodeGenerator generator)
        {
            // Ids are the exact keys stored above, so a built-in generator is only found with its
            // "BuiltIn." prefix.
            return generators.TryGetValue(generatorId, out generator);
        }

        /// <summary>
        /// Creates the code generator for the extension and registers it under the extension id.
        /// </summary>
        /// <param name="extension">the extension that is being processed</param>
        /// <exception cref="ArgumentNullException">if <paramref name="extension" /> is null</exception>
        protected override void DoProcess(Extension extension)
        {
            extension.AssertNotNull(nameof(extension));

            var key = extension.ExtensionId;
            // When the factory returns null for this id, the extension is ignored and no generator
            // is registered.
            var generator = factory.GetById<ICodeGenerator>(key);
            if (generator != null)
            {
                // Registering two extensions with the same id, or one equal to a built-in key,
                // collides here.
                generators.Add(key, generator);
            }
        }

        /// <summary>
        /// Removes the code generator registered under the extension id.
        /// </summary>
        /// <param name="extension">the extension that is being processed</param>
        protected override bool DoRemoveExtension(Extension extension)
        {
            // Returns false when nothing was registered under the id, for example when the factory
            // gave null at load time.
            return generators.Remove(extension.ExtensionId);
        }
    }
}
