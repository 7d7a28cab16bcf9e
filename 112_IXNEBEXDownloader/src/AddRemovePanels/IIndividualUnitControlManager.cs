/*
 * Contract for adding, removing and listing the unit controls kept by one manager.
 */
using DortaTor.IXNEBEX.UI;
using System.Collections.Generic;

namespace IXNEBEXDownloader.AddRemovePanels
{
    internal interface IIndividualUnitControlManager
    {
        void AddPanel(IndividualUnitControl iuc);

        void RemovePanel(IndividualUnitControl iuc);
        IEnumerable<IndividualUnitControl> Controls { get; }

    }
}
