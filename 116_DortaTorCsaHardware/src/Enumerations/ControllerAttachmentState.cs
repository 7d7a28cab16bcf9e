/*
 * Two enumerations: how a controller is connected, and whether it is attached.
 */
namespace DortaTor.Csa.Hardware.Enumerations
{
    public enum ControllerAttachmentCategory
    {
        Usb,
        Network,
        Comm,
        Virtual,
        Unknown
    }

    public enum ControllerAttachmentState
    {
        Detached,
        Attached
    }
}
