/*
 * Pairs a name with a delegate that runs a DeviceInfoProvider generation step over a plugin folder
 * and a code folder; GetTypeActions lazily yields the only instances that can exist.
 */
using DortaTor.Csa.Logging;
using System;
using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.PartialClassGenerator
{
    internal sealed class TypeAction
    {
        #region Constructors

        /// <summary>
        /// Private, so every instance comes from GetTypeActions.
        /// </summary>
        TypeAction(string name, Action<DeviceInfoProvider, string, string> generate)
        {
            Name = name;
            Generate = generate;
        }

        #endregion

        #region Properties

        internal string Name { get; private set; }

        internal Action<DeviceInfoProvider, string, string> Generate { get; private set; }

        #endregion

        #region Static methods

        internal static IEnumerable<TypeAction> GetTypeActions()
        {
            // Passes the folder arguments through in order: plugin folder first, then code folder.
            yield return new TypeAction("chipproperties", (provider, pluginFolder, codeFolder) => provider.GeneratePartialChipClass(pluginFolder, codeFolder));
        }

        #endregion
    }
}
