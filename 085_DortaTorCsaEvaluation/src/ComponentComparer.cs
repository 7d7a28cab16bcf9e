/*
 * Decides when two evaluation components count as the same, for hashed collections and equality
 * checks. Component ids must match ignoring case. When source plugins are present, their plugin
 * ids and semantic package versions must also match.
 */
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Plugins;
using System;
using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation
{
    internal class ComponentComparer : IEqualityComparer<IEvalComponent>
    {
        public bool Equals(IEvalComponent x, IEvalComponent y)
        {
            if (!x.Info.ComponentId.EqualsIgnoreCase(y.Info.ComponentId))
            {
                return false;
            }

            IPlugin xSourcePlugin = (x as IPluginArtefact)?.SourcePlugin;
            IPlugin ySourcePlugin = (y as IPluginArtefact)?.SourcePlugin;

            // Components that are not plugin artefacts, or have no source plugin, are equal on the
            // id alone.
            if (xSourcePlugin == null && ySourcePlugin == null)
            {
                return true;
            }

            if (xSourcePlugin?.PluginId?.EqualsIgnoreCase(ySourcePlugin?.PluginId) == true)
            {
                // A null version on the first plugin makes the components unequal.
                return xSourcePlugin?.SemanticPackageVersion?.EqualsIgnoreCase(ySourcePlugin?.SemanticPackageVersion) ?? false;
            }

            return false;
        }

        public int GetHashCode(IEvalComponent obj)
        {
            IPlugin sourcePlugin = (obj as IPluginArtefact)?.SourcePlugin;
            if (sourcePlugin != null)
            {
                return obj.Info.ComponentId.CombineHash(sourcePlugin);
            }

            // Components without a source plugin hash on the id alone, case-insensitively, so ids
            // that differ only in case share a hash.
            return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Info.ComponentId);
        }
    }
}
