/*
 * Forwards every IDataCaptureController member to one inner controller chosen by the string value
 * of a selector parameter. On each selector change the controller for that context is taken from a
 * cache or created once, from a factory registered for that context or else from the default
 * factory. Its status and access events are then re-raised through this object's own events. Until
 * a value other than the ContextParameter default is selected there is no inner controller, so
 * delegating members have nothing to call.
 */
using System;
using System.Collections.Generic;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Capture.Attributes;
using DortaTor.Csa.Evaluation.Capture.Enumerations;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Objects;


namespace DortaTor.Csa.Evaluation.Capture
{
    [VirtualCaptureSupported]
    public class SelectableDataCaptureController : IDataCaptureController
    {
        /// <summary>
        /// Its Data, cast to string, is the context key that picks the inner controller.
        /// </summary>
        private readonly IDeviceParameter selector;
        /// <summary>
        /// Fallback for any context without its own factory; may be null, and then selecting such a
        /// context throws.
        /// </summary>
        private readonly IDataCaptureControllerFactory defaultFactory;
        /// <summary>
        /// Target of every delegating member; stays null until the first non-default selection.
        /// </summary>
        private IDataCaptureController currentController;
        /// <summary>
        /// Reselecting a context reuses the instance cached here instead of calling a factory
        /// again.
        /// </summary>
        private readonly Dictionary<string, IDataCaptureController> controllersByContext =
            new Dictionary<string, IDataCaptureController>();
        private readonly Dictionary<string, IDataCaptureControllerFactory> factoriesByContext =
            new Dictionary<string, IDataCaptureControllerFactory>();

        public SelectableDataCaptureController(IDeviceParameter selector, IDataCaptureControllerFactory defaultFactory = null)
        {
            this.selector = selector;
            this.selector.DataChanged += Selector_DataChanged;
            this.defaultFactory = defaultFactory;
        }

        public IDataCaptureDevice Parent => currentController.Parent;

        /// <summary>
        /// Dictionary.Add throws if the context is already registered. A factory added after its
        /// context was selected is never used, because the cached controller is found first.
        /// </summary>
        public void AddFactory(string context, IDataCaptureControllerFactory factory)
        {
            factoriesByContext.Add(context, factory);
        }

        /// <summary>
        /// Sender is the inner controller, since HandleCaptureStatusChanged passes the original
        /// sender through.
        /// </summary>
        public event EventHandler<DataCaptureEventArgs> CaptureStatusChanged;

        public event EventHandler AccessChanged;

        public CaptureStatus Status => currentController.Status;

        public bool CanStream => currentController.CanStream;

        public IByteProcessor RawStreamProcessor
        {
            get => currentController.RawStreamProcessor;
            set => currentController.RawStreamProcessor = value;
        }

        public DeviceControllerAccess Access => currentController.Access;

        [Obsolete("Use string CaptureImmediate(string) instead")]
        public void CaptureImmediate()
        {
            currentController.CaptureImmediate();
        }

        public string CaptureImmediate(string tag)
        {
            return currentController.CaptureImmediate(tag);
        }

        [Obsolete("Use string StartCapture(string) instead")]
        public void StartCapture()
        {
            currentController.StartCapture();
        }

        public string StartCapture(string tag)
        {
            return currentController.StartCapture(tag);
        }

        [Obsolete("Use void StopCapture(string) instead")]
        public void StopCapture()
        {
            currentController.StopCapture();
        }

        public void StopCapture(string tag)
        {
            currentController.StopCapture(tag);
        }

        [Obsolete("Use bool WaitOnCapture(string, int) instead")]
        public bool WaitOnCapture(int waitTimeout)
        {
            return currentController.WaitOnCapture(waitTimeout);
        }

        public bool WaitOnCapture(int waitTimeout, string tag)
        {
            return currentController.WaitOnCapture(waitTimeout, tag);
        }

        private void HandleAccessChanged(object sender, EventArgs e)
        {
            AccessChanged?.Invoke(sender, e);
        }

        private void HandleCaptureStatusChanged(object sender, DataCaptureEventArgs e)
        {
            CaptureStatusChanged?.Invoke(sender, e);
        }

        private void Selector_DataChanged(object sender, DeviceDataChangedEventArgs e)
        {
            // Detaching before switching keeps events from a previously selected controller from
            // reaching this object's subscribers.
            if (currentController != null)
            {
                currentController.CaptureStatusChanged -= HandleCaptureStatusChanged;
                currentController.AccessChanged -= HandleAccessChanged;
            }

            var control = (string)selector.Data;
            // This return comes after the unsubscribe above, so the previous controller stays
            // current but no longer has its events forwarded.
            if (control == ContextParameter.DefaultValue)
            {
                return;
            }

            // Example: the selector changes to "abc", which is neither cached nor registered, so
            // defaultFactory.Create() is stored under "abc" and reused on the next switch back.
            if (!controllersByContext.ContainsKey(control))
            {
                if (!factoriesByContext.ContainsKey(control))
                {
                    if (defaultFactory == null)
                    {
                        // The handlers were already detached, so the old controller is still
                        // current but silent.
                        throw new InvalidOperationException("No factory provided for this context, and no default factory provided");
                    }
                    controllersByContext[control] = defaultFactory.Create();
                }
                else
                {
                    controllersByContext[control] = factoriesByContext[control].Create();
                }
            }
            currentController = controllersByContext[control];
            currentController.CaptureStatusChanged += HandleCaptureStatusChanged;
            currentController.AccessChanged += HandleAccessChanged;
        }
    }
}
