namespace DortaTor.Csa.Hardware.Infrastructure
{
    /// <summary>
    /// Indicates the attachment state of a given <see cref="IController"/> instance.
    /// </summary>
    public enum ControllerAttachmentState
    {
        /// <summary>
        /// The controller is not attached.
        /// </summary>
        Detached = 0,

        /// <summary>
        /// The controller is attached.
        /// </summary>
        Attached = 1,
    }
}
