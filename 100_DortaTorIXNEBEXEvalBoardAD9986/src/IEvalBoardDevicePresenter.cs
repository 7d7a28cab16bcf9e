/*
 * Declares the requests that drive the evaluation board: initialise, read device status, choose a
 * DAC mode by id, download vectors with an option to play afterwards, play, stop, sync, start and
 * stop transmit, and read or set the receive skip-init flag. Each request returns a bool outcome.
 * Subclass, dual-link and complex settings can only be written, not read back.
 */
using System.Collections.Generic;
using DortaTor.HsxEvalPack.HsxEvalPackCommon;
using DortaTor.Vector.Common;
using DortaTor.Vector.Common.DataVectorExtension;

namespace DortaTor.IXNEBEX.EvalBoard.AD9986
{
    public interface IEvalBoardDevicePresenter
    {
        uint SubClass { set; }
        bool IsDualLink { set; }
        bool IsComplex { set; }
        IEnumerable<DataVectorX> DataVectorXs { get; }
        bool InitEvalBoardRequest(bool setDefaults);
        bool GetDeviceStatusRequest();
        bool SetCurrentDacModeParamsRequest(int dacModeId);
        bool DownloadVectorRequest(uint startByteAddress, IDataVector[] dataVectors, bool isPlayAfterDownload, IProgressReporter progressReporter);
        void SetDataVectors(IDataVector[] dataVectors);
        bool PlayRequest();
        bool PlayRequest(bool forceTransmitStart);
        bool PlayRequest2(bool useAltMethod);
        bool StopRequest();

        bool SyncRequest();
        bool TransmitStartRequest();
        bool TransmitStopRequest();
        bool RxSkipInitGetRequest();
        bool RxSkipInitSetRequest(bool isSkip);
    }
}
