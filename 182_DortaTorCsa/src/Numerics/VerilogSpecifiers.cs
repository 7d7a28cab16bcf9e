/*
 * A fixed, shared table pairing each Verilog-style base prefix with its radix. It is built once,
 * when the class is first used, and is exposed only for reading.
 */
using System.Collections.Generic;

namespace DortaTor.Csa.Numerics
{
  public sealed class NumericBaseSpecifier
  {
    public NumericBaseSpecifier(string prefix, int numericBase)
    {
      Prefix = prefix;
      Base = numericBase;
    }

    /// <summary>
    /// The private setters are used only by the constructor, so an entry never changes after it is
    /// created.
    /// </summary>
    public string Prefix { get; private set; }
    public int Base { get; private set; }
  }

  public class VerilogSpecifiers
  {
    private static readonly List<NumericBaseSpecifier> SpecifierList = CreateSpecifierList();
    /// <summary>
    /// A read-only view, so callers cannot add or remove entries. The order is binary, octal,
    /// decimal, hex.
    /// </summary>
    public static IEnumerable<NumericBaseSpecifier> Specifiers => SpecifierList.AsReadOnly();

    private static List<NumericBaseSpecifier> CreateSpecifierList()
    {
      var retList = new List<NumericBaseSpecifier>
      {
        new NumericBaseSpecifier("'b", 2),
        new NumericBaseSpecifier("'o", 8),
        new NumericBaseSpecifier("'d", 10),
        new NumericBaseSpecifier("'h", 16)
      };
      return retList;
    }
  }
}
