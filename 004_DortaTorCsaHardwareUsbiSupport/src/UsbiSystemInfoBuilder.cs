/*
 * Builds the system info for a USBi board by finding its component in a shared repository. A
 * single private instance holds the repository, which the finder sets through SetComponentRepo
 * before controllers are built. BuildSystemInfo and TryBuildSystemInfo both look up the component
 * registered for the generic USBi ID and add it to the component list, with no connections.
 */
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.Protocol;

namespace DortaTor.Csa.Hardware.UsbiSupport
{
    internal class UsbiSystemInfoBuilder
    {
        private UsbiSystemInfoBuilder() { }

        public static IEvalSystemInfo EmptyInfo { get { return empty; } }
        private IEvalComponentRepository repo;
        public static void SetComponentRepo(IEvalComponentRepository repoTgt)
        {
            builder.repo = repoTgt;
        }

        public static IEvalSystemInfo BuildSystemInfo(string devicePath, string boardId)
        {
            List<IEvalComponent> components = new List<IEvalComponent>();
            List<EvalConnection> connections = new List<EvalConnection>();

            SimpleEvalSystemInfo emptyResult = new SimpleEvalSystemInfo(components, connections);

            // Throws NotImplementedException when no installed component matches, and the
            // exception reaches the caller.
            IEvalComponent cmp = builder.LookupProduct("UsbiGeneric");
            components.Add(cmp);
            return emptyResult;
        }

        public static bool TryBuildSystemInfo(int vid, int pid, string boardId, out IEvalSystemInfo info)
        {
            List<IEvalComponent> components = new List<IEvalComponent>();
            List<EvalConnection> connections = new List<EvalConnection>();
            info = new SimpleEvalSystemInfo(components, connections);
            // A lookup failure returns false instead of throwing, with info still holding the
            // empty lists.
            try
            {
                IEvalComponent cmp = builder.LookupProduct("UsbiGeneric");
                components.Add(cmp);
                return cmp != null;
            }
            catch
            {
                return false;
            }
        }

        private IEvalComponent LookupProduct(string productId)
        {
            IEvalComponent cmp = null;
            IComponentInfo componentInfo = null;
            if(repo != null)
            {
                var hardwareInfoCollection = repo.ComponentInfoCollection.OfType<IHardwareInfo>();
                // HardwareId may list several comma-separated IDs; for example "UsbiGeneric,
                // Other" splits into two trimmed entries and matches on the first.
                componentInfo = (IComponentInfo)hardwareInfoCollection.FirstOrDefault(c => c.HardwareId.Split(',').Any(id => id.Trim() == productId));

                // A matching component that is not installed counts as not found.
                if (componentInfo != null && componentInfo.IsInstalled)
                    cmp = repo.GetComponent(componentInfo.ComponentId);
            }
            // A null repository also ends here.
            if (cmp == null)
                throw new System.NotImplementedException("Unknown Usbi Controller!");
            return cmp;
        }
        #region Member Variables
        private static UsbiSystemInfoBuilder builder = new UsbiSystemInfoBuilder();
        private static SimpleEvalSystemInfo empty = new SimpleEvalSystemInfo();
        #endregion
    }
}
