/*
 * Lets callers subscribe and unsubscribe, per USB device class GUID, to attachment changes that
 * are reported with a device instance path and attachment state.
 */
using System;
using DortaTor.Csa.Hardware.Enumerations;

namespace DortaTor.Csa.Hardware.Interfaces
{
    public delegate void UsbAttachmentEvent(string deviceInstancePath, ControllerAttachmentState state);

    public interface IUsbAttachmentNotifier
    {
        void Register(Guid deviceClass, UsbAttachmentEvent handler);
        void Deregister(Guid deviceClass, UsbAttachmentEvent handler);
    }
}
