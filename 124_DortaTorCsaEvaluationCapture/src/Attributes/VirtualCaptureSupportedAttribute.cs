using System;

namespace DortaTor.Csa.Evaluation.Capture.Attributes
{
    /// <summary>
    /// Attribute that is used to determine if a capture controller supports virtual capture.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class VirtualCaptureSupportedAttribute : Attribute
    {
    }
}
