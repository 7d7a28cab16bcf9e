using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.DeviceApiSupport;
using DortaTor.Csa.DeviceApiSupport.Resources;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Settings;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware.DeviceApiSupport
{
	/// <summary>
	/// Provides a base for all device API controller finders.
	/// </summary>
	public abstract class DeviceApiControllerFinderBase<TServerResourceProvider, TSettingsProvider> : ControllerFinderBase, IDisposable
		where TServerResourceProvider : ServerResourceProviderBase
		where TSettingsProvider : ISettingsProvider
	{
		/// <summary>
		/// Upper bound in milliseconds on the wait between refresh passes, so the controller list
		/// is re-polled every 5000 ms even when no refresh is requested.
		/// </summary>
		private const int RefreshDueTime = 5000;

		private readonly List<DeviceApiController<TServerResourceProvider>> controllers = new List<DeviceApiController<TServerResourceProvider>>();
		private readonly TSettingsProvider configuration;
		private readonly PlatformProviderServices platformProviderServices;
		/// <summary>
		/// Auto-reset, so any number of requests made during a pass collapse into one extra pass.
		/// </summary>
		private readonly AutoResetEvent updateEvent = new AutoResetEvent(false);
		private readonly Thread updateThread;
		private volatile bool isDisposed;
		/// <summary>
		/// Cleared when settings change so the next pass rebuilds the controller list from
		/// configuration before refreshing the controllers.
		/// </summary>
		private volatile bool initDone;

		/// <summary>
		/// Initializes a new instance of the <see cref="DeviceApiControllerFinderBase{TServerResourceProvider, TSettingsProvider}"/> class.
		/// </summary>
		/// <param name="repo">The repo.</param>
		/// <param name="handlerBroker">The handler broker.</param>
		/// <param name="configuration">The configuration provider.</param>
		/// <param name="platformProviderServices">The platform provider services.</param>
		protected DeviceApiControllerFinderBase(IEvalComponentRepository repo, ITransactionBroker handlerBroker, TSettingsProvider configuration, PlatformProviderServices platformProviderServices)
			: base(repo, handlerBroker)
		{
			configuration.AssertNotNull("configuration");
			platformProviderServices.AssertNotNull("platformProviderServices");
			// The worker thread is created here but only started by the first refresh request.
			updateThread = new Thread(() => Update());
			this.configuration = configuration;
			// The finder subscribes to settings updates for its whole lifetime; Dispose does not
			// unsubscribe.
			this.configuration.Settings.SettingsUpdated += ServerSettingsChanged;
			this.platformProviderServices = platformProviderServices;
		}

		/// <summary>
		/// Is this finder enabled?
		/// </summary>
		/// <param name="configuration">The settings/configuration.</param>
		/// <returns>true if enabled.</returns>
		protected abstract bool IsEnabled(TSettingsProvider configuration);

		/// <summary>
		/// Creates the server resource providers.
		/// </summary>
		/// <param name="configuration">The settings/configuration.</param>
		/// <returns>List of created resource providers</returns>
		protected abstract IEnumerable<TServerResourceProvider> CreateServerResourceProviders(TSettingsProvider configuration);

		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The method invoked to request a refresh of the finder controllers.
		/// </summary>
		protected override void DoRefresh()
		{
			// Starting only while the thread is unstarted means the first request both starts the
			// thread and signals it. A thread that has already ended (after disposal) cannot be
			// started again, so a later request only signals.
			if ((updateThread.ThreadState & ThreadState.Unstarted) != 0)
			{
				updateThread.Start();
			}

			// Wakes the worker at once instead of waiting for the timeout.
			updateEvent.Set();
		}

		/// <summary>
		/// Releases managed and unmanaged resources handled by the finder.
		/// </summary>
		/// <param name="disposing">if set to <c>true</c> the service is disposing.</param>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Set before the event is signalled, so the woken worker sees the flag and leaves
				// its loop.
				isDisposed = true;
				updateEvent.Set();
			}
		}

		private void Update()
		{
			while (!isDisposed)
			{
				// The result is ignored: a signal and a timeout both lead to the same pass.
				updateEvent.WaitOne(RefreshDueTime);

				// Checked again after waking because disposal signals the same event.
				if (isDisposed)
					break;

				// The controller list is only read or changed under SyncObj.
				lock (SyncObj)
				{
					if (!initDone)
					{
						// The flag is set only if this completes; if it throws, the exception
						// leaves the loop and ends the worker thread.
						UpdateFromConfig();
						initDone = true;
					}

					foreach (var controller in controllers)
					{
						try
						{
							// Each controller is handled in its own try block, so one failing
							// controller does not stop the pass for the others.
							controller.RefreshSystemInfo();
						}
						// thrown if SystemInfo is null and controller can't get a valid id
						// breaks update of finder for every controller for multiple attempts!
						catch (InvalidOperationException ex) when (ex.InnerException is TimeoutException)
						{
							// Eat timeout exceptions - a controller timing out is common an acceptable for times where the
							// active controller is not fully established / probed by user but detected by the finder.
						}
						catch (Exception ex)
						{
							TraceLogger.WriteLine($"Exception occured while refreshing device api controller info:{Environment.NewLine}{ex}");
						}

						// Attach or Detach is called on every pass, whatever the previous state
						// was.
						if (controller.AttachmentState == ControllerAttachmentState.Attached)
							Attach(controller);
						else
							Detach(controller);
					}
				}
			}
		}

		private void UpdateFromConfig()
		{
			// When disabled, every existing controller is removed and disposed.
			if (IsEnabled(configuration))
			{
				// The query is lazy and is run again for each controller checked, so the providers
				// are rebuilt each time. The resulting instances are not the ones given to the new
				// controllers.
				var entries = CreateServerResourceProviders(configuration);
				// Materialised with ToList before removal, because the list cannot change while it
				// is being enumerated.
				var controllersToRemove = (from ctrl in controllers
									 where !entries.Any(t => t.IsMatch(ctrl.ServerResourceProvider))
									 select ctrl).ToList();
				// Removal runs before the add query, so the add query only compares against the
				// surviving controllers.
				RemoveControllers(controllersToRemove);

				// ToList runs CreateNewController for every unmatched entry before anything is
				// added to the list.
				var controllersToAdd = (from ctrl in entries
								  where !controllers.Any(t => ctrl.IsMatch(t.ServerResourceProvider))
								  select CreateNewController(ctrl)).ToList();

				AddControllers(controllersToAdd);
			}
			else
			{
				RemoveControllers(controllers.ToList());
			}
		}

		private void AddControllers(IEnumerable<DeviceApiController<TServerResourceProvider>> toAdd)
		{
			toAdd.ForEach(ctrl => controllers.Add(ctrl));
		}

		private void RemoveControllers(IEnumerable<DeviceApiController<TServerResourceProvider>> toRemove)
		{
			toRemove.ForEach(ctrl =>
				{
					// The controller is detached from the base before it is disposed, so no
					// disposed controller is left attached.
					controllers.Remove(ctrl);
					Detach(ctrl);
					ctrl.Dispose();
				});
		}

		private void ServerSettingsChanged(object sender, EventArgs e)
		{
			// This can run on any thread. Only the flag is written here; the rebuild itself
			// happens later on the worker thread under the lock.
			initDone = false;
			DoRefresh();
		}

		private DeviceApiController<TServerResourceProvider> CreateNewController(TServerResourceProvider serverResourceProvider)
		{
			return new DeviceApiController<TServerResourceProvider>(serverResourceProvider, ProtocolHandlerBroker, BoardRepository, platformProviderServices);
		}
	}
}
