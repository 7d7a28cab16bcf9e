/*
 * Watches Windows device-change messages for chosen device interface classes and passes each
 * arrival or removal, with the device path, to the handlers registered for that class. Handlers
 * are stored per class GUID, along with one OS notification handle per class, and both
 * dictionaries are guarded by syncObj. Registration with the OS is deferred until a WPF window is
 * assigned as Listener and has an HWND. At that point a hook is added to the window's message loop
 * and every class whose handle is still zero is registered. Unbinding or dropping a class's last
 * handler unregisters its handle but keeps the entry, so a later bind or Register registers it
 * again.
 */
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;

namespace DortaTor.Csa.Hardware.UI
{
    /// <summary>
    /// Manager for USB attachment notifications.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1310:FieldNamesMustNotContainUnderscore", Justification = "Windows Library Definition")]
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1306:FieldNamesMustBeginWithLowerCaseLetter", Justification = "Windows Library Definition")]
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1305:FieldNamesMustNotUseHungarianNotation", Justification = "Windows Library Definition")]
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1307:AccessibleFieldsMustBeginWithUpperCaseLetter", Justification = "Windows Library Definition")]
    public class UsbAttachmentNotifier : IUsbAttachmentNotifier
    {
        private const int DBT_DEVTYP_DEVICEINTERFACE = 5;
        private const int DBT_DEVTYP_HANDLE = 6;
        private const int BROADCAST_QUERY_DENY = 0x424D5144;
        private static readonly Guid sdpGuid = new Guid(0x7EE362C2, 0xA453, 0x4976, 0xA1, 0x4A, 0x0C, 0x6A, 0x80, 0x1A, 0xD2, 0x1C);
        private static readonly Guid lrfGuid = new Guid("{D2958cfd-f0e1-4752-8aff-06d5b4411024}");
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEQUERYREMOVE = 0x8001;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        private const int DBT_DEVTYP_VOLUME = 0x00000002;

        private Window listener;
        private IntPtr listenerHandle;
        private bool isDisposed = false;

        /// <summary>
        /// Handler lists keyed by device interface class GUID. Entries are never removed before
        /// Dispose, so a class whose list became empty still matches in WndProc but calls nothing.
        /// </summary>
        private Dictionary<Guid, List<UsbAttachmentEvent>> registeredEvents = new Dictionary<Guid, List<UsbAttachmentEvent>>();
        /// <summary>
        /// Notification handle returned by RegisterDeviceNotification for each class, or
        /// IntPtr.Zero while that class is not registered with the OS. Every key here is also a key
        /// in registeredEvents.
        /// </summary>
        private Dictionary<Guid, IntPtr> registeredDevices = new Dictionary<Guid, IntPtr>();
        private object syncObj = new object();

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct DEV_BROADCAST_DEVICEINTERFACE
        {
            public int dbch_size;
            public int dbch_devicetype;
            public int dbch_reserved;
            public Guid dbch_classguid;
            public IntPtr dbch_name;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct DEV_BROADCAST_HANDLE
        {
            public int dbch_size;
            public int dbch_devicetype;
            public int dbch_reserved;
            public IntPtr dbch_handle;
            public IntPtr dbch_hdevnotify;
            public Guid dbch_eventguid;
            public long dbch_nameoffset;
            public byte dbch_data;
            public byte dbch_data1;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct DEV_BROADCAST_VOLUME
        {
            public int dbcv_size;
            public int dbcv_devicetype;
            public int dbcv_reserved;
            public int dbcv_unitmask;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UsbAttachmentNotifier"/> class.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public UsbAttachmentNotifier()
        {
            // A no-op handler gives both built-in classes an entry, so they are registered with
            // the OS as soon as a listener exists, even if no caller registers a handler for them.
            var defaultHandler = new UsbAttachmentEvent((devPath, state) => { });

            this.Register(lrfGuid, defaultHandler);
            this.Register(sdpGuid, defaultHandler);
        }

        /// <summary>
        /// Finalizes an instance of the UsbAttachmentNotifier class.
        /// </summary>
        ~UsbAttachmentNotifier()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Window providing a message pump for device notifications.
        /// </summary>
        public Window Listener
        {
            get
            {
                lock (this.syncObj)
                {
                    return this.listener;
                }
            }

            set
            {
                // Runs on the application dispatcher because Bind and UnBind touch the window, its
                // HwndSource and its events. Assigning the same window again does nothing.
                var bindAction = new Action(() =>
                {
                    lock (this.syncObj)
                    {
                        if (this.listener != value)
                        {
                            this.UnBind();
                            this.listener = value;
                            this.Bind();
                        }
                    }
                });
                Application.Current.Dispatcher.Invoke(bindAction);
            }
        }

        /// <summary>
        /// Gets a value indicating whether a listener handle has been obtained.
        /// </summary>
        protected bool HasListenerHandle => this.listenerHandle != IntPtr.Zero;

        /// <summary>
        /// Release unmanaged hardware resources.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Registers the specified instrument device classes and messages to receive.
        /// </summary>
        public void Register(Guid deviceClass, UsbAttachmentEvent handler)
        {
            lock (this.syncObj)
            {
                if (!this.registeredEvents.ContainsKey(deviceClass))
                {
                    // A new class starts with a zero handle so that CheckRegistration picks it up.
                    // A repeated handler for an existing class is not added twice.
                    this.registeredEvents[deviceClass] = new List<UsbAttachmentEvent>() { handler };
                    this.registeredDevices[deviceClass] = IntPtr.Zero;
                }
                else if (!this.registeredEvents[deviceClass].Contains(handler))
                {
                    this.registeredEvents[deviceClass].Add(handler);
                }

                // Has no effect until a listener handle exists; in that case the class is
                // registered later by HandleSourceInitialized.
                this.CheckRegistration();
            }
        }

        /// <summary>
        /// Deregisters the specified instrument device class and message to receive.
        /// </summary>
        public void Deregister(Guid deviceClass, UsbAttachmentEvent handler)
        {
            lock (this.syncObj)
            {
                if (this.registeredEvents.ContainsKey(deviceClass))
                {
                    var handlers = this.registeredEvents[deviceClass];
                    var deviceNotificationHandle = this.registeredDevices[deviceClass];

                    handlers.Remove(handler);

                    // The OS handle is released only when the last handler is gone. The class
                    // keeps its entries, so a later Register adds the handler and registers the
                    // class again.
                    if ((handlers.Count <= 0) && (deviceNotificationHandle != IntPtr.Zero))
                    {
#pragma warning disable CA1806 // Do not ignore method results
                        Native.UnregisterDeviceNotification(deviceNotificationHandle);
#pragma warning restore CA1806 // Do not ignore method results

                        this.registeredDevices[deviceClass] = IntPtr.Zero;
                    }
                }
            }
        }

        /// <summary>
        /// Release unmanaged hardware resources.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        protected virtual void Dispose(bool disposing)
        {
            if (this.isDisposed == false)
            {
                // Skips unbinding once the listener's dispatcher is shutting down, since Invoke
                // can no longer run work there. A TaskCanceledException from Invoke is only
                // traced.
                if (this.listener != null &&
                    !this.listener.Dispatcher.HasShutdownStarted &&
                    !this.listener.Dispatcher.HasShutdownFinished)
                {
                    try
                    {
                        this.listener.Dispatcher.Invoke(UnBind);
                    }
                    catch (TaskCanceledException ex)
                    {
                        Trace.WriteLine($"{nameof(UsbAttachmentNotifier)} failed to unbind the {nameof(this.Listener)}:\n{ex}");
                    }
                }

                this.registeredDevices.Clear();
                this.registeredEvents.Clear();
                this.isDisposed = true;
            }
        }

        private void Bind()
        {
            if (this.listener == null)
            {
                return;
            }

            // Stays subscribed so that a window whose HWND is created later still triggers the
            // hook. If the window already has a presentation source, the event has already fired,
            // so the handler is called directly.
            this.listener.SourceInitialized += this.HandleSourceInitialized;

            if (PresentationSource.FromVisual(this.listener) != null)
            {
                this.HandleSourceInitialized(null, null);
            }
        }

        private void UnBind()
        {
            if (this.listener != null)
            {
                this.listener.SourceInitialized -= this.HandleSourceInitialized;

                // ToArray snapshots the keys so the loop does not enumerate the dictionary it
                // writes to. Handles are reset to zero but the keys stay, so binding a new
                // listener registers the same classes again.
                foreach (var deviceClass in this.registeredDevices.Keys.ToArray())
                {
                    var deviceNotificationHandle = this.registeredDevices[deviceClass];
                    if (deviceNotificationHandle != IntPtr.Zero)
                    {
#pragma warning disable CA1806 // Do not ignore method results
                        Native.UnregisterDeviceNotification(deviceNotificationHandle);
#pragma warning restore CA1806 // Do not ignore method results
                        this.registeredDevices[deviceClass] = IntPtr.Zero;
                    }
                }

                var hwndSource = PresentationSource.FromVisual(this.listener) as HwndSource;
                hwndSource?.RemoveHook(this.WndProc);

                // Clearing the handle makes HasListenerHandle false, so CheckRegistration stops
                // registering and the next HandleSourceInitialized binds afresh.
                this.listenerHandle = IntPtr.Zero;
            }
        }

        private void CheckRegistration()
        {
            var broadcastDevice = new DEV_BROADCAST_DEVICEINTERFACE
            {
                dbch_size = Marshal.SizeOf(typeof(DEV_BROADCAST_DEVICEINTERFACE)),
                dbch_devicetype = DBT_DEVTYP_DEVICEINTERFACE,
                dbch_reserved = 0,
                dbch_name = IntPtr.Zero,
            };

            // Without a window handle there is no recipient to register, so classes stay pending
            // with zero handles.
            if (!this.HasListenerHandle)
            {
                return;
            }

            broadcastDevice.dbch_size = Marshal.SizeOf(broadcastDevice);
            broadcastDevice.dbch_devicetype = DBT_DEVTYP_DEVICEINTERFACE;
            broadcastDevice.dbch_reserved = 0;
            broadcastDevice.dbch_name = IntPtr.Zero;

            // One unmanaged buffer is reused for every class; only the class GUID changes between
            // iterations.
            var buffer = Marshal.AllocHGlobal(Marshal.SizeOf(broadcastDevice));

            foreach (var deviceClass in this.registeredDevices.Keys.ToArray())
            {
                if (this.registeredDevices[deviceClass] == IntPtr.Zero)
                {
                    broadcastDevice.dbch_classguid = deviceClass;

                    Marshal.StructureToPtr(broadcastDevice, buffer, true);
                    // Flags value 0 names hRecipient as a window handle, so notifications arrive
                    // as WM_DEVICECHANGE messages to the hooked window.
                    this.registeredDevices[deviceClass] = Native.RegisterDeviceNotification(this.listenerHandle, buffer, 0);
                }
            }

            Marshal.FreeHGlobal(buffer);
        }

        private void HandleSourceInitialized(object sender, EventArgs e)
        {
            lock (this.syncObj)
            {
                // Guards against adding a second hook when Bind calls this directly and the
                // SourceInitialized event also fires.
                if (!this.HasListenerHandle)
                {
                    var hwndSource = PresentationSource.FromVisual(this.listener) as HwndSource;
                    this.listenerHandle = hwndSource.Handle;
                    hwndSource.AddHook(this.WndProc);
                    // Registers every class that was added while there was no window handle.
                    this.CheckRegistration();
                }
            }
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case WM_DEVICECHANGE:
                    break;
                default:
                    return IntPtr.Zero;
            }

            // Only arrival and remove-complete raise events. Other device-change messages, such as
            // a query-remove, fall through to the final return.
            if (wParam == (IntPtr)DBT_DEVICEREMOVECOMPLETE ||
                wParam == (IntPtr)DBT_DEVICEARRIVAL)
            {
                try
                {
                    lock (this.syncObj)
                    {
                        var state = (wParam == (IntPtr)DBT_DEVICEARRIVAL)
                            ? ControllerAttachmentState.Attached
                            : ControllerAttachmentState.Detached;

                        // The broadcast header is read as a device-interface structure, and its
                        // class GUID selects the handler list; messages for classes that were
                        // never registered are ignored.
                        var deviceInterface = (DEV_BROADCAST_DEVICEINTERFACE)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_DEVICEINTERFACE));
                        if (false == this.registeredEvents.ContainsKey(deviceInterface.dbch_classguid))
                        {
                            return IntPtr.Zero;
                        }

                        var handlers = this.registeredEvents[deviceInterface.dbch_classguid];

                        // The device path string begins right after the class GUID. On 64-bit that
                        // offset is 12 + 16 = 28, while padding moves the dbch_name field to 32.
                        // On 32-bit the structure size is 32, and 32 − 4 = 28. Both branches
                        // therefore read the same text, which is uppercased.
                        var devPath = Environment.Is64BitProcess
                            ? Marshal.PtrToStringAuto(new IntPtr(lParam.ToInt64() + Marshal.OffsetOf(typeof(DEV_BROADCAST_DEVICEINTERFACE), nameof(DEV_BROADCAST_DEVICEINTERFACE.dbch_classguid)).ToInt64() + Marshal.SizeOf(typeof(Guid)))).ToUpperInvariant()
                            : Marshal.PtrToStringAuto(new IntPtr(lParam.ToInt32() + Marshal.SizeOf(deviceInterface) - 4)).ToUpperInvariant();

                        // Handlers run on the window's thread while syncObj is held, so a handler
                        // that waits for another thread needing this lock can stall message
                        // processing.
                        foreach (var handler in handlers)
                        {
                            handler(devPath, state);
                        }
                    }
                }
                catch (Exception)
                {
                    // If the HW removal fails, the only thing we can do is ignore the event.
                    // It is better than crashing the application.
                }
            }

            // The handled flag is never set, so other hooks on the window still receive every
            // message.
            return IntPtr.Zero;
        }

        /// <summary>
        /// P/Invoke declarations for the user32 functions that start and stop device notifications
        /// for a window.
        /// </summary>
        private static class Native
        {
            [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
            [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = false)]
            public static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, IntPtr notificationFilter, uint flags);

            [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
            [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = false)]
            public static extern uint UnregisterDeviceNotification(IntPtr hHandle);
        }
    }
}
