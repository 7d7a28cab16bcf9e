/*
 * Link contract plus an abstract base that stores the flat and paged register accessors, the link
 * number and a lane list. Sync state and enable status are left to the Rx and Tx subclasses, which
 * read them from the link's page.
 */
using System.Collections.Generic;

using DortaTor.IXNEBEX.HostController;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    public interface IJesd204LinkController : IController
    {
        void Reset();
        int LinkNumber { get;  }
        void SetActiveLanes(List<IJesd204LaneController> lanes);
        List<IJesd204LaneController> GetActiveLanes();
        SyncState SyncState { get; }
        bool IsEnabled { get; }
    }

    public abstract class Jesd204LinkContoller : IJesd204LinkController
    {
        protected Ads7FpgaRegIo regIo;
        protected Ads7FpgaPagedRegIo pagedRegIo;
        /// <summary>
        /// Starts empty and is replaced as a whole by SetActiveLanes.
        /// </summary>
        List<IJesd204LaneController> lanes;
        
        protected Jesd204LinkContoller(Ads7FpgaRegIo regIo, Ads7FpgaPagedRegIo pagedRegIo, int linkNumber)
        {
            this.regIo = regIo;
            this.pagedRegIo = pagedRegIo;
            this.LinkNumber = linkNumber;
            this.lanes = new List<IJesd204LaneController>();
        }

        #region IJesd204LinkController Members

        public void Reset()
        {
        }

        public int LinkNumber { get; private set; }

        /// <summary>
        /// Keeps the caller's list object itself rather than a copy, so later edits to that list
        /// show through GetActiveLanes.
        /// </summary>
        public void SetActiveLanes(List<IJesd204LaneController> lanes)
        {
            this.lanes = lanes;
        }

        /// <summary>
        /// Returns the live list, so changes a caller makes to it alter this controller's lane set.
        /// </summary>
        public List<IJesd204LaneController> GetActiveLanes()
        {
            return this.lanes;
        }

        #endregion

        public abstract SyncState SyncState { get; }
        public abstract bool IsEnabled { get; }
    }
}
