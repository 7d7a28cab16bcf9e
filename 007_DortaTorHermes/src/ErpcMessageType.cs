namespace DortaTor.Hermes
{
    /// <summary>
    /// Kind of a message, carried in the lowest byte of its header.
    /// </summary>
    public enum ErpcMessageType
    {
        kInvocationMessage = 0,
        kOnewayMessage = 1,
        kReplyMessage = 2,
    }
}
