using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Plugins.Extensions;

namespace DortaTor.Csa.Scripting
{
    /// <summary>
    /// This extension point is used to provide and configure the extensions that will handle Python script autocomplete
    /// </summary>
    public class AutoComplete : ExtensionPoint
    {
        private readonly List<IAutoCompleteListProvider> providers;
        private readonly IGenericFactory factory;

        /// <summary>
        /// This constructor initializes the class member to list IAutoCompleteListProvider
        /// </summary>

        public AutoComplete(IGenericFactory factory, IEnumerable<IAutoCompleteListProvider> listProviders): base(typeof(IAutoCompleteListProvider))
        {
            this.providers = new List<IAutoCompleteListProvider>();
            this.factory = factory;

            // Providers passed in are added first; those from configured extensions are appended
            // after them by DoProcess.
            listProviders.ForEach(p => this.providers.Add(p));
        }


        public IEnumerable<IAutoCompleteListProvider> AutoCompleteListProviders
        {
            get
            {
                return this.providers;
            }
        }

        /// <summary>
        /// This method is called by the base class to process the extension
        /// </summary>
        /// <param name="extension">This parameter will be the extension that was configured to extend this application.</param>
        protected override void DoProcess(Extension extension)
        {
            extension.AssertNotNull("extension");

            string factoryId = extension.ExtensionId;
            // Extensions are resolved by ExtensionId through the factory; if nothing is found, the
            // extension is silently ignored.
            IAutoCompleteListProvider autoCompleteListProvider = this.factory.GetById<IAutoCompleteListProvider>(factoryId);

            if (autoCompleteListProvider != null)
                this.providers.Add(autoCompleteListProvider);
        }

        /// <summary>
        /// This method is called by the base class when an extension is being removed...
        /// </summary>
        /// <param name="extension">This parameter will be the extension being removed.</param>
        protected override bool DoRemoveExtension(Extension extension)
        {
            // Removal matches on the provider's UniqueId, so it must equal the ExtensionId used
            // when the provider was added. Only the first match is removed.
            IAutoCompleteListProvider item = this.providers.FirstOrDefault(e => e.UniqueId == extension.ExtensionId);
            return item != null && this.providers.Remove(item);
        }
    }
}
