using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices.Parameters;

namespace Board.AD7616
{
    /// <summary>
    /// Board.AD7616 evaluation board driver.
    /// </summary>
    public class AD7616Board : BoardBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AD7616Board"/> class.
        /// </summary>
        /// <param name="chipFactory">The chip factory.</param>
        public AD7616Board(IChipFactory chipFactory)
            : base(chipFactory)
        {
            // maps the pin names from an SDP to the IIO device signals
            AddPortMapping("sdp-con*", "AD7616pins", new string[][] { new[] { "GPIO 2", "!RESET" } });
            // adds visibility parameter not associated with an actual hardware or software resource(stored in memory only)
            InternalParameters.Add(new VirtualParameter<bool>("MyVisibilityParameter", "MyVisibilityParameter", false));
        }
    }
}
