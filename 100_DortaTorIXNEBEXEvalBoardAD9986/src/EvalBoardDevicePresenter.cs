/*
 * Runs each command for the board's JESD204 transmitter on a BackgroundWorker and reports the
 * result to the view. A request first claims a single busy flag through GetLock and is refused if
 * another command holds it. Its DoWork handler then changes the hardware through jesd204Tx or the
 * chunker, and ends by storing a fresh DeviceStatusViewModel snapshot in e.Result. The completion
 * handler shows that snapshot, or the error's message, and then releases the flag, so only one
 * command runs at a time. The current mode is an id into evalBoardDeviceModes.ModeMap, recomputed
 * from the hardware link parameters whenever a snapshot is taken.
 */
using DortaTor.IXNEBEX.EvalBoard.AD9986.Jesd204Control;
using DortaTor.HsxEvalPack.Jesd204HwCtrl;
using DortaTor.HsxEvalPack.Jesd204Lib;
using DortaTor.HsxEvalPack.HsxEvalPackCommon;
using DortaTor.Vector.Common;
using DortaTor.Vector.Common.DataVectorExtension;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace DortaTor.IXNEBEX.EvalBoard.AD9986
{
	/// <summary>
	/// This presenter executes the commands to/from the architectural device
	/// (via the Device Interface) and supports data exchange to/from the View
	/// (via the View Interface).
	/// </summary>
	public class EvalBoardDevicePresenter : IEvalBoardDevicePresenter
	{
		private readonly IAd9986Jesd204Tx jesd204Tx;
		private readonly EvalBoardDeviceModes evalBoardDeviceModes;
		private readonly IJesd204TxVectorDownloadByChunks chunker;
		/// <summary>
		/// Key into evalBoardDeviceModes.ModeMap for the mode in use. Worker threads write it
		/// during Init, during a mode change and on every DeviceStatus read, while SetDataVectors
		/// reads it through CurrentDacModeParams on the caller's thread.
		/// </summary>
		private int currentDacModeId;

		public EvalBoardDevicePresenter(
			IAd9986Jesd204Tx jesd204Tx,
			EvalBoardDeviceModes evalBoardDeviceModes,
			IJesd204TxVectorDownloadByChunks chunker)
		{
			this.jesd204Tx = jesd204Tx;
			this.evalBoardDeviceModes = evalBoardDeviceModes;
			this.chunker = chunker;
		}

		/// <summary>
		/// Write-only: the value is applied on a worker thread, and the view then gets a new
		/// status. If another command holds the busy flag, the value is dropped without any message
		/// to the caller.
		/// </summary>
		public uint SubClass
		{
			set
			{
				if (!GetLock("SubClass")) return;
				var bgw = new BackgroundWorker { WorkerReportsProgress = false, WorkerSupportsCancellation = false };
				bgw.DoWork += Bgw_SetSubClass;
				bgw.RunWorkerCompleted += Bgw_RunWorkerCompleted;
				bgw.RunWorkerAsync(value);
			}
		}

		/// <summary>
		/// Same pattern as SubClass: true asks for two links and false for one, and the request is
		/// dropped when busy.
		/// </summary>
		public bool IsDualLink
		{
			set
			{
				if (!GetLock("IsDualLink")) return;
				var bgw = new BackgroundWorker { WorkerReportsProgress = false, WorkerSupportsCancellation = false };
				bgw.DoWork += Bgw_IsDualLink;
				bgw.RunWorkerCompleted += Bgw_RunWorkerCompleted;
				bgw.RunWorkerAsync(value);
			}
		}

		/// <summary>
		/// Uses its own completion handler so the vector choices are rebuilt for the new complex or
		/// real setting before the status is shown.
		/// </summary>
		public bool IsComplex
		{
			set
			{
				if (!GetLock("IsComplex")) return;
				var bgw = new BackgroundWorker { WorkerReportsProgress = false, WorkerSupportsCancellation = false };
				bgw.DoWork += Bgw_IsComplex;
				bgw.RunWorkerCompleted += Bgw_RunWorkerCompleted_IsComplex;
				bgw.RunWorkerAsync(value);
			}
		}

		public IEnumerable<DataVectorX> DataVectorXs => dataVectorXCollection.DataVectorXs;

		/// <summary>
		/// Initialize
		/// </summary>
		public bool InitEvalBoardRequest(bool setDefaults)
		{
			// Returns false at once if another command is running. True only means the worker was
			// started; the result arrives later through View.ShowDeviceStatus or View.ShowMessage.
			if (!GetLock("InitEvalBoardRequest")) return false;
			var bgw = new BackgroundWorker { WorkerReportsProgress = false, WorkerSupportsCancellation = false };
			bgw.DoWork += Bgw_InitEvalBoardRequest;
			bgw.RunWorkerCompleted += Bgw_RunWorkerCompleted;
			bgw.RunWorkerAsync(setDefaults);
			return true;
		}

		/// <summary>
		/// Changes no hardware setting, though taking the snapshot still updates currentDacModeId.
		/// </summary>
		public bool GetDeviceStatusRequest()
		{
			if (!GetLock("GetDeviceStatusRequest")) return false;
			var bgw = new BackgroundWorker { WorkerReportsProgress = false, WorkerSupportsCancellation = false };
			bgw.DoWork += Bgw_GetDeviceStatusRequest;
			bgw.RunWorkerCompleted += Bgw_RunWorkerCompleted;
			bgw.RunWorkerAsync();
			return true;
		}

		/// <summary>
		/// The id is used as given: it is stored, its mode's parameters are written to the
		/// hardware, and then the status snapshot derives the id again from what the hardware
		/// reports.
		/// </summary>
		public bool SetCurrentDacModeParamsRequest(int dacModeId)
		{
			if (!GetLock("SetCurrentDacModeParamsRequest")) return false;
			var bgw = new BackgroundWorker { WorkerReportsProgress = false, WorkerSupportsCancellation = false };
			bgw.DoWork += Bgw_SetCurrentDacModeParamsRequest;
			bgw.RunWorkerCompleted += Bgw_RunWorkerCompleted;
			bgw.RunWorkerAsync(dacModeId);
			return true;
		}

		/// <summary>
		/// Returns the mode object held in ModeMap itself, so assignments through it, such as
		/// IsComplex in Bgw_IsComplex, change the stored mode.
		/// </summary>
		private EvalBoardJesd204ModeParams CurrentDacModeParams => evalBoardDeviceModes.ModeMap[currentDacModeId];

		/// <summary>
		/// All this function does is package up the dataVectors as a struct and passes it
		/// to the worker thread.
		/// </summary>
		/// <param name="dataVectors">The data vectors.</param>
		/// <param name="isPlayAfterDownload">if set to <c>true</c> [begin playing memory automatically after the vector vector downloads].</param>
		public bool DownloadVectorRequest(uint startByteAddress, IDataVector[] dataVectors, bool isPlayAfterDownload, IProgressReporter progressReporter)
		{
			// The busy flag is taken before the view and progress reporter are touched, so
			// anything thrown while starting lands in the catch, which shows the message and
			// releases the flag. Otherwise the flag is released only in
			// Bgw_RunWorkerCompleted_DownloadVector.
			if (!GetLock("DownloadVectorRequest")) return false;
			try
			{
				var bgw = new BackgroundWorker { WorkerReportsProgress = false, WorkerSupportsCancellation = false };
				bgw.DoWork += Bgw_DownloadVectorRequest;
				bgw.RunWorkerCompleted += Bgw_RunWorkerCompleted_DownloadVector;
				progressReporter.ProgressStart("Downloading vector...");
				View.ShowDownloadingVectorState(true);
				// RunWorkerAsync carries one argument, so the four inputs are bundled into
				// DownloadVectorParams.
				bgw.RunWorkerAsync(new DownloadVectorParams
				{
					StartByteAddress = startByteAddress,
					DataVectors = dataVectors,
					IsPlayAfterDownload = isPlayAfterDownload,
					ProgressReporter = progressReporter
				});
			}
			catch (Exception ex)
			{
				View.ShowMessage(ex.Message);
				ReleaseLock();
				return false;
			}
			return true;
		}

		/// <summary>
		/// Given a set of vectors, create and display a list of tx/rx combos that can be played out on the device
		/// </summary>
		/// <param name="dataVectors">The data vectors.</param>
		public void SetDataVectors(IDataVector[] dataVectors)
		{
			// Runs on the caller's thread and does not take the busy flag, so it can run while a
			// worker is changing the mode. The collection receives the current mode's IsComplex
			// value at that moment.
			dataVectorXCollection.SetDataVectors(dataVectors, CurrentDacModeParams.IsComplex );
			View.RefreshDataVectorSelections(dataVectorXCollection.DataVectorXs.ToArray());
		}

		public bool PlayRequest()
		{
			// Plays without forcing a transmit start.
			return PlayRequest(false);
		}

		public bool PlayRequest(bool forceTransmitStart)
		{
			if (!GetLock("PlayRequest")) return false;
			var bgw = new BackgroundWorker { WorkerReportsProgress = false, WorkerSupportsCancellation = false };
			bgw.DoWork += Bgw_Play;
			bgw.RunWorkerCompleted += Bgw_RunWorkerCompleted;
			bgw.RunWorkerAsync(forceTransmitStart);
			return true;
		}

		public bool PlayRequest2(bool useAltMethod)
		{
			// Passes useAltMethod straight to PlayStart2, under the same busy-flag rule as the
			// other requests.
			if (!GetLock("PlayRequest2")) return false;
			var bgw = new BackgroundWorker { WorkerReportsProgress = false, WorkerSupportsCancellation = false };
			bgw.DoWork += Bgw_Play2;
			bgw.RunWorkerCompleted += Bgw_RunWorkerCompleted;
			bgw.RunWorkerAsync(useAltMethod);
			return true;
		}

		public bool StopRequest()
		{
			if (!GetLock("StopRequest")) return false;
			var bgw = new BackgroundWorker { WorkerReportsProgress = false, WorkerSupportsCancellation = false };
			bgw.DoWork += Bgw_Stop;
			bgw.RunWorkerCompleted += Bgw_RunWorkerCompleted;
			bgw.RunWorkerAsync();
			return true;
		}

		public bool SyncRequest()
		{
			// Its worker issues the same TransmitStart call as TransmitStartRequest.
			if (!GetLock("SyncRequest")) return false;
			var bgw = new BackgroundWorker { WorkerReportsProgress = false, WorkerSupportsCancellation = false };
			bgw.DoWork += Bgw_Sync;
			bgw.RunWorkerCompleted += Bgw_RunWorkerCompleted;
			bgw.RunWorkerAsync();
			return true;
		}

		public bool TransmitStartRequest()
		{
			if (!GetLock("TransmitStartRequest")) return false;
			var bgw = new BackgroundWorker { WorkerReportsProgress = false, WorkerSupportsCancellation = false };
			bgw.DoWork += Bgw_TransmitStart;
			bgw.RunWorkerCompleted += Bgw_RunWorkerCompleted;
			bgw.RunWorkerAsync();
			return true;
		}

		public bool TransmitStopRequest()
		{
			if (!GetLock("TransmitStopRequest")) return false;
			var bgw = new BackgroundWorker { WorkerReportsProgress = false, WorkerSupportsCancellation = false };
			bgw.DoWork += Bgw_TransmitStop;
			bgw.RunWorkerCompleted += Bgw_RunWorkerCompleted;
			bgw.RunWorkerAsync();
			return true;
		}

		public bool RxSkipInitGetRequest()
		{
			// Its worker only takes a snapshot; IsRxSkipInit in that snapshot carries the current
			// setting.
			if (!GetLock("RxSkipInitGetRequest")) return false;
			var bgw = new BackgroundWorker { WorkerReportsProgress = false, WorkerSupportsCancellation = false };
			bgw.DoWork += Bgw_RxSkipInitGet;
			bgw.RunWorkerCompleted += Bgw_RunWorkerCompleted;
			bgw.RunWorkerAsync();
			return true;
		}

		public bool RxSkipInitSetRequest(bool isSkip)
		{
			if (!GetLock("RxSkipInitSetRequest")) return false;
			var bgw = new BackgroundWorker { WorkerReportsProgress = false, WorkerSupportsCancellation = false };
			bgw.DoWork += Bgw_RxSkipInitSet;
			bgw.RunWorkerCompleted += Bgw_RunWorkerCompleted;
			bgw.RunWorkerAsync(isSkip);
			return true;
		}

		/// <summary>
		/// Must be set before any request completes, since every completion handler and
		/// DownloadVectorRequest call into it.
		/// </summary>
		public IEvalBoardDeviceView View { get; set; }

		private DeviceStatusViewModel DeviceStatus
		{
			get
			{
				// Reads live hardware on every access, so each use is a fresh snapshot. ErrorMsg
				// starts empty and stays empty unless the mode lookup fails.
				var deviceStatus = new DeviceStatusViewModel { ErrorMsg = string.Empty };
				deviceStatus.CurrentDacParmas = GetAllModesAvail();
				var m = (int)jesd204Tx.LinkParams0.M;
				var l = (int)jesd204Tx.LinkParams0.L;
				var f = (int)jesd204Tx.LinkParams0.F;
				var s = (int)jesd204Tx.LinkParams0.S;
				var protocol = jesd204Tx.DataProtocol;
				try
				{
					// Side effect: a successful lookup overwrites the shared currentDacModeId. On
					// failure the previous id is kept, CurrentDacModeId stays 0 in the snapshot,
					// and the flags below still come from that previous mode.
					currentDacModeId = evalBoardDeviceModes
						.DetermineModeFromJESDParams(m, l, s, f, protocol)
						.Id;
					deviceStatus.CurrentDacModeId = currentDacModeId;
				}
				catch
				{
					deviceStatus.ErrorMsg = "Unknown JESD204 configuration.";
				}
				deviceStatus.IsDualLink = jesd204Tx.NumLinks > 1;
				// Dual link can be toggled only when the mode allows both single and dual link.
				deviceStatus.IsDualLinkSelectable = CurrentDacModeParams.DualLinkSelections == Enumerations.SingleDualLink.BOTH;

				// Both complex/real selectability and the complex flag come from the mode's own
				// CalcComplexRealVM result for its stored dual-link and complex values, not from
				// the hardware.
				deviceStatus.IsComplexRealSelectable = CurrentDacModeParams.CalcComplexRealVM(
					CurrentDacModeParams.IsDualLink,
					CurrentDacModeParams.IsComplex).Enable;

				deviceStatus.IsComplex = CurrentDacModeParams.CalcComplexRealVM(
					CurrentDacModeParams.IsDualLink,
					CurrentDacModeParams.IsComplex).RCSelect == Enumerations.ComplexReal.COMPLEX;

				// Example: M=4, complex, single link gives 4/2*1 = 2 channels; M=4, real, dual
				// link gives 4*2 = 8. An odd M in complex mode rounds down by integer division.
				deviceStatus.NumActiveChans = (deviceStatus.IsComplex ? m / 2 : m) * (deviceStatus.IsDualLink ? 2 : 1);
				// Only link 0's parameters are summarized.
				deviceStatus.JESD204Params = GetJESD204ParamStatus(0);
				deviceStatus.Subclass = jesd204Tx.Subclass;
				deviceStatus.SyncState0 = jesd204Tx.SyncState0;
				deviceStatus.SyncState1 = jesd204Tx.SyncState1;
				deviceStatus.LaneRate = jesd204Tx.LaneRate;
				deviceStatus.PatternStartAddress = jesd204Tx.PatternByteAddress;
				deviceStatus.IsRxSkipInit = jesd204Tx.IsRxSkipInit;
				return deviceStatus;
			}
		}

		private DataVectorXCollection dataVectorXCollection = new DataVectorXCollection();

		/// <summary>
		/// Handling multi-threaded calls from a singled instance of
		/// a single-threaded View. We must guarantee that only
		/// one call gets thru and the others are rejected.
		///
		/// If it's passed, we enter the lock so that no othe call
		/// can sneak in on us and screw the pooch.
		/// </summary>
		///
		private readonly object lockObj = new object();
		/// <summary>
		/// One flag guarded by lockObj. GetLock sets it and returns true only when it was clear, so
		/// a second request made while a worker runs gets false. It is cleared only by the
		/// completion handlers and by the catch in DownloadVectorRequest.
		/// </summary>
		bool isBusy;
		private bool GetLock(string id)
		{
			lock (lockObj)
			{
				if (isBusy)
				{
					return false;
				}
			
				isBusy = true;
				return true;
			}
		}

		/// <summary>
		/// Called at the end of each completion handler, after the view has been updated, so the
		/// next request can start only once the previous result is shown.
		/// </summary>
		private void ReleaseLock()
		{
			lock (lockObj)
			{
				isBusy = false;
			}
		}

		private void Bgw_InitEvalBoardRequest(object sender, DoWorkEventArgs e)
		{
			// With setDefaults false the hardware is left as it is, and only its current
			// configuration is read.
			if ((bool) e.Argument)
			{
				jesd204Tx.Init();
			}
			var m = (int) jesd204Tx.LinkParams0.M;
			var l = (int) jesd204Tx.LinkParams0.L;
			var f = (int) jesd204Tx.LinkParams0.F;
			var s = (int) jesd204Tx.LinkParams0.S;
			var protocol = jesd204Tx.DataProtocol;
			int idefined;
			try
			{
				idefined = evalBoardDeviceModes
					.DetermineModeFromJESDParams(m, l, s, f, protocol)
					.Id;
				currentDacModeId = idefined;
			}
			catch
			{
				// An unknown hardware configuration falls back to mode id 0, so
				// CurrentDacModeParams below still has a mode to read.
				currentDacModeId = 0;
			}

			// When the current mode allows either link count, every mode that allows both is set
			// to match the hardware's link count. Later switches between such modes therefore keep
			// it.
			if (CurrentDacModeParams.DualLinkSelections == Enumerations.SingleDualLink.BOTH)
				foreach (var item in evalBoardDeviceModes.GetAllModes().Where(t => t.DualLinkSelections ==
				                                                                   Enumerations.SingleDualLink.BOTH))
					item.IsDualLink = jesd204Tx.NumLinks > 1;

			var result = DeviceStatus;
			e.Result = result;
		}

		private void Bgw_GetDeviceStatusRequest(object sender, DoWorkEventArgs e)
		{
			var result = DeviceStatus;
			e.Result = result;
		}

		private void Bgw_SetCurrentDacModeParamsRequest(object sender, DoWorkEventArgs e)
		{
			currentDacModeId = (int)e.Argument;
			// Writes the whole mode, including its DataProtocol and link count, to both link
			// parameter sets.
			SetHwDeviceForMode(CurrentDacModeParams);
			var result = DeviceStatus;
			e.Result = result;
		}

		private void Bgw_SetSubClass(object sender, DoWorkEventArgs e)
		{
			// The value goes straight to the hardware; nothing in the mode list records it.
			jesd204Tx.Subclass = (uint)e.Argument;
			e.Result = DeviceStatus;
		}

		private void Bgw_IsDualLink(object sender, DoWorkEventArgs e)
		{
			// Mode objects are updated only when the current mode allows both link counts, but the
			// hardware link count below is set either way: true gives 2, false gives 1.
			if (CurrentDacModeParams.DualLinkSelections == Enumerations.SingleDualLink.BOTH)
				foreach (var item in evalBoardDeviceModes.GetAllModes().Where(t => t.DualLinkSelections ==
				                                                                   Enumerations.SingleDualLink.BOTH))
					item.IsDualLink = (bool)e.Argument;
			jesd204Tx.NumLinks = (uint) ((bool) e.Argument ? 2 : 1);
			e.Result = DeviceStatus;
		}

		private void Bgw_IsComplex(object sender, DoWorkEventArgs e)
		{
			// Order matters: the mode object is changed first so SetHwDeviceForMode writes the new
			// setting. The vector collection is told afterwards so
			// Bgw_RunWorkerCompleted_IsComplex can rebuild the list.
			CurrentDacModeParams.IsComplex = (bool)e.Argument;
			SetHwDeviceForMode(CurrentDacModeParams);
			// We value-set, so when we get a new list of vectors to present, they'll reflect the change
			dataVectorXCollection.SetComplexMode(CurrentDacModeParams.IsComplex);
			e.Result = DeviceStatus;
		}
		private void Bgw_Play(object sender, DoWorkEventArgs e)
		{
			var forceTransmitStart = (bool) e.Argument;
			jesd204Tx.PlayStart(forceTransmitStart);
			e.Result = DeviceStatus;
		}

		private void Bgw_Play2(object sender, DoWorkEventArgs e)
		{
			var useAltMethod = (bool) e.Argument;
			jesd204Tx.PlayStart2(useAltMethod);
			e.Result = DeviceStatus;
		}

		private void Bgw_Stop(object sender, DoWorkEventArgs e)
		{
			jesd204Tx.PlayStop();
			e.Result = DeviceStatus;
		}

		private void Bgw_Sync(object sender, DoWorkEventArgs e)
		{
			jesd204Tx.TransmitStart();
			e.Result = DeviceStatus;
		}

		private void Bgw_TransmitStart(object sender, DoWorkEventArgs e)
		{
			jesd204Tx.TransmitStart();
			e.Result = DeviceStatus;
		}

		private void Bgw_TransmitStop(object sender, DoWorkEventArgs e)
		{
			jesd204Tx.TransmitStop();
			e.Result = DeviceStatus;
		}
		private void Bgw_RxSkipInitGet(object sender, DoWorkEventArgs e)
		{
			e.Result = DeviceStatus;
		}
		private void Bgw_RxSkipInitSet(object sender, DoWorkEventArgs e)
		{
			jesd204Tx.IsRxSkipInit = (bool) e.Argument;
			e.Result = DeviceStatus;
		}
		private void Bgw_DownloadVectorRequest(object sender, DoWorkEventArgs e)
		{
			var par = (DownloadVectorParams) e.Argument;
			// When isPlayAfterDownload is true, playback is stopped before the download and
			// started again with PlayStart(false) after it. When it is false, playback state is
			// left untouched.
			if (par.IsPlayAfterDownload)
				jesd204Tx.PlayStop();
			// The current mode's complex flag goes to the chunker along with the vectors. An
			// exception here skips the restart and reaches the completion handler as e.Error.
			chunker.DownloadVector(
				par.StartByteAddress,
				par.DataVectors,
				CurrentDacModeParams.IsComplex,
				par.ProgressReporter,
				33,
				0.6666666666666666);
			if (par.IsPlayAfterDownload)
				jesd204Tx.PlayStart(false);
			e.Result = DeviceStatus;
		}

		/// <summary>
		/// co-opt the same RunWorkerCompleted Callback...
		/// </summary>
		private void Bgw_RunWorkerCompleted_DownloadVector(object sender, RunWorkerCompletedEventArgs e)
		{
			// Progress is ended through the view, not through the reporter passed in. The
			// downloading state is cleared and the flag released on both outcomes.
			if (e.Error == null)
			{
				View.ProgressEnd("Download completed.");
				View.ShowDeviceStatus(e.Result as DeviceStatusViewModel);

			}
			else
			{
				View.ProgressEnd("Download error.");
				View.ShowMessage(e.Error.Message);
			}
			View.ShowDownloadingVectorState(false);
			ReleaseLock();
		}

		/// <summary>
		/// co-opt the same RunWorkerCompleted Callback...
		/// </summary>
		private void Bgw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// Shared by most requests: it shows the snapshot from e.Result or, when DoWork threw,
			// the exception's message, then releases the busy flag either way.
			if (e.Error == null)
			{
				View.ShowDeviceStatus(e.Result as DeviceStatusViewModel);

			}
			else
			{
				View.ShowMessage(e.Error.Message);
			}
			ReleaseLock();
		}

		/// <summary>
		/// co-opt the same RunWorkerCompleted Callback...
		/// </summary>
		private void Bgw_RunWorkerCompleted_IsComplex(object sender, RunWorkerCompletedEventArgs e)
		{
			// On error the message is shown, and the lock is still released.
			if (e.Error == null)
			{
				// Vector choices are refreshed from the collection updated in Bgw_IsComplex before
				// the new status is shown.
				View.RefreshDataVectorSelections(dataVectorXCollection.DataVectorXs.ToArray());
				View.ShowDeviceStatus(e.Result as DeviceStatusViewModel);
			}
			else
			{
				View.ShowMessage(e.Error.Message);
			}
			ReleaseLock();
		}

		/// <summary>
		/// Call the board class to get the available modes.
		/// </summary>
		/// <returns></returns>
		private List<EvalBoardJesd204ModeParams> GetAllModesAvail()
		{
			return evalBoardDeviceModes.GetAllModes();
		}

		private void SetHwDeviceForMode(EvalBoardJesd204ModeParams evalBoardJesd204ModeParams)
		{
			// Note that we set both link params the same ... just in case they need to be matched
			// later...
			jesd204Tx.LinkParams0.M = jesd204Tx.LinkParams1.M = evalBoardJesd204ModeParams.M;
			jesd204Tx.LinkParams0.L = jesd204Tx.LinkParams1.L = evalBoardJesd204ModeParams.L;
			jesd204Tx.LinkParams0.S = jesd204Tx.LinkParams1.S = evalBoardJesd204ModeParams.S;
			jesd204Tx.LinkParams0.F = jesd204Tx.LinkParams1.F = evalBoardJesd204ModeParams.F;
			jesd204Tx.LinkParams0.K = jesd204Tx.LinkParams1.K = evalBoardJesd204ModeParams.K;
			jesd204Tx.LinkParams0.HD = jesd204Tx.LinkParams1.HD = evalBoardJesd204ModeParams.HD;
			jesd204Tx.LinkParams0.N = jesd204Tx.LinkParams1.N = evalBoardJesd204ModeParams.N;
			jesd204Tx.LinkParams0.Np = jesd204Tx.LinkParams1.Np = evalBoardJesd204ModeParams.Np;
			jesd204Tx.DataProtocol = evalBoardJesd204ModeParams.DataProtocol;
			// The link count comes from the mode's IsDualLink, which Bgw_IsDualLink and Init keep
			// in step for modes that allow both.
			jesd204Tx.NumLinks = (uint) (evalBoardJesd204ModeParams.IsDualLink ? 2 : 1);
		}

		private string GetJESD204ParamStatus(int link)
		{
			// Values above 1 throw; any value other than 0, including a negative one, reads
			// LinkParams1.
			if (link > 1)
				throw new ArgumentException("Invalid link index");

			var msg = new System.Text.StringBuilder();
			var linkParams = link == 0 ? jesd204Tx.LinkParams0 : jesd204Tx.LinkParams1;
			// Example output: "M:4  L:8  S:1  F:2  K:32  N:16  Np:16  HD:F  Scram:T  Sub:1  B".
			// Each field is followed by two spaces, and the final letter is B only for
			// BASE_JESD204R2, otherwise C.
			msg.AppendFormat("M:{0}  ", linkParams.M);
			msg.AppendFormat("L:{0}  ", linkParams.L);
			msg.AppendFormat("S:{0}  ", linkParams.S);
			msg.AppendFormat("F:{0}  ", linkParams.F);
			msg.AppendFormat("K:{0}  ", linkParams.K);
			msg.AppendFormat("N:{0}  ", linkParams.N);
			msg.AppendFormat("Np:{0}  ", linkParams.Np);
			msg.AppendFormat("HD:{0}  ", linkParams.HD ? "T" : "F");
			msg.AppendFormat("Scram:{0}  ", linkParams.Scrambling ? "T" : "F");
			msg.AppendFormat("Sub:{0}  ", jesd204Tx.Subclass.ToString());
			msg.AppendFormat("{0}",
				jesd204Tx.DataProtocol == Jesd204ProtocolEnum.BASE_JESD204R2 ? "B" : "C");
			return msg.ToString();
		}

		/// <summary>
		/// Bundles the download inputs into the single argument a BackgroundWorker accepts.
		/// </summary>
		private class DownloadVectorParams
		{
			public uint StartByteAddress;
			public IDataVector[] DataVectors;
			public bool IsPlayAfterDownload;
			public IProgressReporter ProgressReporter;
		}
	}
}
