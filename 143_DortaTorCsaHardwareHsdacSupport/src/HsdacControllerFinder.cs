using System;
using System.Linq;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Exceptions;
using DortaTor.Csa.Hardware.HsdacSupport.Protocol;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Transactions;
using DortaTor.IXNEBEX.EvaluationBoards;

namespace DortaTor.Csa.Hardware.HsdacSupport
{
	/// <summary>
	/// <see cref="IControllerFinder"/> for HSDAC Controllers attached by USB.
	/// </summary>
	public sealed class HsdacControllerFinder : ControllerFinderBase, IDisposable
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="HsdacControllerFinder"/> class.
		/// </summary>
		/// <param name="repo"> The repo. </param>
		/// <param name="handlerBroker">The handler broker.</param>
		public HsdacControllerFinder(IEvalComponentRepository repo, ITransactionBroker handlerBroker)
			: base(repo, handlerBroker)
		{
			// The builder keeps its repository in a static instance shared by every controller, so
			// it has to be set before any board is attached. Otherwise, LookupProduct throws
			// InvalidOperationException.
			HsdacSystemInfoBuilder.SetComponentRepo(BoardRepository);
			TraceLogger.WriteLine("HsdacControllerFinder is using IXNEBEX assembly " + typeof(Client).Assembly.Location + " ");
		}

		#region IDisposable Members

		/// <summary>
		/// Performs the dispose.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		#region ControllerFinderBase Overrides

		/// <summary>
		/// Forces a refresh of the controller list.
		/// </summary>
		protected override void DoRefresh()
		{
			// Both the attach-change event and explicit refreshes serialize on SyncObj, so attach
			// and detach never interleave.
			lock (SyncObj)
			{
				// After Dispose, ixnebexClient is null, so refresh must stop here.
				if (disposed)
				{
					return;
				}
				// If the IXNEBEX client can't be created, the failure is logged and this pass is
				// skipped, leaving the controller list as it was.
				try
				{
					CheckInit();
				}
				catch (Exception ex)
				{
					TraceLogger.WriteLine("Could not initialise IXNEBEX Client {0}", ex.ToString());
					return;
				}

				EvalBoardReference[] handles = ixnebexClient.AttachedBoards;
				string[] ctrlIds = handles.Select(board => board.DevicePath).ToArray();
				// Drops controllers whose device path is no longer reported or that already report
				// Detached. ToList takes a snapshot before any Detach runs.
				ControllerList.Where(ctrl => !ctrlIds.Contains(ctrl.HardwareId) || (ctrl.AttachmentState == ControllerAttachmentState.Detached)).ToList().ForEach(Detach);

				foreach (EvalBoardReference board in handles)
				{
					IController ctrlr;
					// A known device path only gets its system info rebuilt. Only unknown paths
					// create a new controller.
					if (TryLookupController(board.DevicePath, out ctrlr))
					{
						TryRefreshSystemInfo(ctrlr);
						continue;
					}
					try
					{
						Attach(new HsdacEvbController(board, board.DevicePath, ProtocolHandlerBroker));
					}
					catch (Exception ex)
					{
						// A board that fails to build is logged and skipped, so the remaining
						// boards are still attached.
						TraceLogger.WriteLine("Failed to create HSDAC controller on refresh:\r\n" + ex.ToString());
					}
				}
			}
		}
		#endregion

		#region Internal Methods

		/// <summary>
		/// The client is created lazily on the first refresh. initDone is set only after creation
		/// and subscription succeed, so a failing constructor is retried on the next refresh.
		/// </summary>
		private void CheckInit()
		{
			if (!initDone)
			{
				ixnebexClient = new Client();
				ixnebexClient.AttachedBoardsChanged += HandlerDeviceStateChanged;
				initDone = true;
			}
		}

		private void Dispose(bool disposing)
		{
			try
			{
				lock (SyncObj)
				{
					if (disposing)
					{
						if (!disposed)
						{
							if (ixnebexClient != null)
							{
								// Unsubscribe before Unload so no board event can start a refresh
								// during teardown.
								ixnebexClient.AttachedBoardsChanged -= HandlerDeviceStateChanged;
								ixnebexClient.Unload();
								ixnebexClient = null;
							}
							int count = ControllerList.Count();
							for (int i = 0; i < count; ++i)
							{
								Detach(ControllerList.First());
							}
						}
					}
				}
			}
			catch (System.IO.FileNotFoundException ex)
			{
				// Raised when the IXNEBEX assembly can't be loaded. Disposal still completes through
				// the finally block.
				TraceLogger.WriteLine("IXNEBEX Software interface is not available:\n{0}", ex.ToString());
			}
			finally
			{
				disposed = true;
			}
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// The board list passed in is ignored. DoRefresh queries the client again under the lock.
		/// </summary>
		private void HandlerDeviceStateChanged(EvalBoardReference[] attachedBoards)
		{
			DoRefresh();
		}

		#endregion

		#region Fields

		private Client ixnebexClient;

		private bool initDone;

		private bool disposed;

		#endregion
	}
}
