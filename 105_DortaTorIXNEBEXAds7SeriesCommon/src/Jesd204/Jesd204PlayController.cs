/*
 * Declares a start/stop contract for vector playback and a class that implements it holding a
 * register accessor passed in at construction.
 */
using System;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    public interface IJesd204PlayContoller
    {
        void Start();
        void Stop();
    }

    public class Jesd204PlayController : IJesd204PlayContoller
    {
        /// <summary>
        /// Register accessor supplied by the constructor; the shown members never read it.
        /// </summary>
        Ads7FpgaRegIo jesdRegIo;

        public Jesd204PlayController(Ads7FpgaRegIo jesdRegIo)
        {
            this.jesdRegIo = jesdRegIo;
        }

        #region IJesd204PlayContoller Members

        public void Start()
        {
            throw new NotImplementedException();
        }

        public void Stop()
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
