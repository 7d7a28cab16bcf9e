/*
 * Declares the display side of the board UI: device status, messages, download state and
 * data-vector choices. Because it is an IProgressReporter, the same view can be passed to
 * DownloadVectorRequest to report progress, and SelectedDataVectors has the array type that
 * request takes.
 */
using DortaTor.HsxEvalPack.HsxEvalPackCommon;
using DortaTor.Vector.Common;
using DortaTor.Vector.Common.DataVectorExtension;

namespace DortaTor.IXNEBEX.EvalBoard.AD9986
{
    public interface IEvalBoardDeviceView : IProgressReporter
    {
        void ShowDeviceStatus(DeviceStatusViewModel deviceStatusViewModel);
        void ShowMessage(string message);
        void ShowDownloadingVectorState(bool state);
        void RefreshDataVectorSelections(DataVectorX[] dataVectorX);

        IDataVector[] SelectedDataVectors { get; }
    }
}
