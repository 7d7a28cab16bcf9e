/*
 * Holds one row of the decimation filter table, with its index, display name, the two selection
 * values, the real or complex output flag and the overall decimation factor, and derives a
 * DecimationBase from that factor when the row is built.
 */
namespace ADC.Helpers;

public struct DecimationFilterSettings
{
    private DecimationBase _decimationBase;

    public DecimationFilterSettings(int index, string name, int decimationSelection1, int decimationSelection2,
        bool complexToReal, int decimationFactor)
    {
        Index = index;
        Name = name;
        DecimationSelection1 = decimationSelection1;
        DecimationSelection2 = decimationSelection2;
        ComplexToReal = complexToReal;
        DecimationFactor = decimationFactor;
        // The checks run in order, so a factor divisible by 5 gives 3 even if it is also divisible
        // by 3. For example, 15 gives 3, 6 gives 2, and 8 or 1 gives 1.
        _decimationBase = (DecimationBase)(decimationFactor % 5 == 0 ? 3 : decimationFactor % 3 == 0 ? 2 : 1);
    }

    public bool ComplexToReal { get; private set; }
    public int DecimationFactor { get; private set; }
    public int DecimationSelection1 { get; private set; }
    public int DecimationSelection2 { get; private set; }
    public int Index { get; private set; }
    public string Name { get; private set; }

    public DecimationBase DecimationBase
    {
        get => _decimationBase;
    }
}
