using DortaTor.Csa.Evaluation;
using System.Collections.Generic;

namespace DortaTor.Csa.Hardware.LinduinoSupport
{
    /// <summary>
    /// Linduino eval system info
    /// </summary>
    public class LinduinoEvalSystemInfo : SimpleEvalSystemInfo
    {
        /// <summary>
        /// Sketch reported by the board when the info was built; fixed for the life of this object.
        /// </summary>
        private ActiveSketch currentSketch;

        /// <summary>
        /// New instance
        /// </summary>
        public LinduinoEvalSystemInfo(List<IEvalComponent> comps,
            List<EvalConnection> conns, ActiveSketch currentSketch)
            : base(comps, conns)
        {
            this.currentSketch = currentSketch;
        }

        /// <summary>
        /// The current sketch being run
        /// </summary>
        public ActiveSketch CurrentSketch
        {
            get
            {
                return currentSketch;
            }
        }
    }
}
