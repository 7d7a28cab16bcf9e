/*
 * Extends Jesd204BDeviceDataSource with a link number. The constructor hands all other arguments
 * to the base and stores linkId as both LinkId and SourceId; both have public setters, so they can
 * differ later.
 */
using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Capture.Standard;
using DortaTor.Csa.Evaluation.Data;

namespace Chip.AD9694
{
    public class MultiJesd204XDataSource : Jesd204BDeviceDataSource
    {
        public MultiJesd204XDataSource(IDataCaptureDevice device, DataMetaInformation sourceInfo, int channelId, StandardJesd204BParameters parameters, string name, int linkId) 
            : base(device, sourceInfo, channelId, parameters, name)
        {
            LinkId = linkId;
            SourceId = linkId;
        }

        public int LinkId { get; set; }
        public int SourceId { get; set; }
    }
}
