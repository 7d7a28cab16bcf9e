using System;
namespace DortaTor.Csa.Evaluation.Chips.Attributes;
/// <summary>
/// Use to indicate that a class should include virtual registers.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
public class VirtualRegistersSupportedAttribute : Attribute {
}
