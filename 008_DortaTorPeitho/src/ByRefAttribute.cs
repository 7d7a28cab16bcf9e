namespace DortaTor.Peitho
{
    /// <summary>
    /// Indicates that a given argument should be passed by reference to a DLL
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class ByRefAttribute : System.Attribute
    {
    }
}
