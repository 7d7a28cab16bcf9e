/*
 * Defines the "Vectors" tree node for the vector generator. It owns a DataAnalysisNode child whose
 * view is disabled. On first construction in the process it registers extra plugin search paths.
 * It connects the vector provider supplied by a view to a data store through a DataStoreAdaptor.
 * Until InitVectorProvider is called, VectorProvider is null and Refresh does nothing. Dispose
 * releases the adaptor.
 */
#region Using Directives

using System;
using System.Data;
using System.Linq;
using System.Xml.XPath;
using System.Xml.Schema;
using System.ComponentModel;

using System.Collections.Generic;
using System.ComponentModel.Design;

using Microsoft.Win32;


using DortaTor.Csa;
using DortaTor.Csa.UI;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Objects;

using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using System.Diagnostics.CodeAnalysis;
using DortaTor.IXNEBEX.PluginFinder;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Vector.Common.SampleDataSupport;
using DortaTor.Csa.Plugins.Enums;

#endregion

namespace DortaTor.Vector.Common
{
    public class VectorGeneratorNode : ObjectNode<IObjectNode, IObjectNode>, IEvalComponent
    {
        /// <summary>
        /// Static, so plugin path registration happens once for all instances rather than once per
        /// node.
        /// </summary>
        private static bool initDone;
        private bool isDisposed;
        private PluginRepository pluginRepository;
        private DataStoreAdaptor adaptor;
        /// <summary>
        /// Static description of this component, exposed through Info.
        /// </summary>
        private class VectorInfo : IComponentInfo
        {
            public string ComponentId => "VectorGeneratorNode";

            public string Description => "The Vector Generator";

            public bool IsInstalled => true;

            public string Name { get; set; } = "Vectors";
        }

        public IEnumerable<IEvalConnector> Connectors { get; } = Enumerable.Empty<IEvalConnector>();
        public IComponentInfo Info { get; } = new VectorInfo();

        public VectorGeneratorNode(PluginRepository pluginRepository, IAnalyzerFactory factory)
        {
            pluginRepository.AssertNotNull("pluginRepository");
            factory.AssertNotNull("factory");
            this.pluginRepository = pluginRepository;
            if (!initDone)
            {
                // Takes plugins whose ID starts with "Support" and that are present in
                // DistributionAndTools. Environment variables in their paths are expanded before
                // the paths are added as plugin repositories.
                PluginFinderBase.AddPluginRepositories(pluginRepository.Plugins
                    .Where(p => p.PluginId.StartsWithOrdinal("Support") && p.Presence == PluginPresence.DistributionAndTools)
                    .Select(p=>p.PluginPath)
                    .Select(f=>Environment.ExpandEnvironmentVariables(f)));
                initDone = true;
            }
            SetName("Vectors");
            var analyzer = new DataAnalysisNode(factory);
            // The view flags are set only when the analyzer's navigation control is a
            // NavigationControl. Otherwise the lambda is not run.
            analyzer.NavigationControl.RunIfType<NavigationControl>(mnc => {
                mnc.HasView = false;
                mnc.IsViewAllowed = false;
            });
            AddChild(analyzer);
        }

        /// <summary>
        /// Null when no plugin with that package ID is loaded.
        /// </summary>
        public IPlugin SourcePlugin => pluginRepository.Plugins.FirstOrDefault(p => p.PackageId == "Support.DortaTor.Vector.Common");

        public IEnumerable<string> GetPluginFiles(PluginFileType pluginFileType)
        {
            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// Null before InitVectorProvider and after Dispose.
        /// </summary>
        public IDataVectorProvider VectorProvider => adaptor?.VectorProvider;

        public void InitVectorProvider(IDataVectorProvider vectorProvider)
        {
            vectorProvider.AssertNotNull(nameof(vectorProvider));
            // Passing the same provider again keeps the existing adaptor. A different one replaces
            // it, and the old adaptor is disposed first.
            if(VectorProvider!=vectorProvider)
            {
                adaptor?.Dispose();
                // Looks in the node's own children first and then in the parent's sub-nodes. If
                // the node has no data-store child, Parent must be set or this line throws.
                var dataStore = Children.OfType<IDataStore>().FirstOrDefault()?? Parent.GetSubNodesOfType<IDataStore>().FirstOrDefault();
                adaptor = new DataStoreAdaptor(dataStore, vectorProvider, "VectorGenerator", "VectorGenerator");
            }
        }

        public void Refresh()
        {
            adaptor?.Refresh();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls no-ops. The adaptor is cleared, so
            // VectorProvider becomes null.
            if (!isDisposed)
            {
                adaptor?.Dispose();
                adaptor = null;
                isDisposed = true;
            }
        }
    }
}
