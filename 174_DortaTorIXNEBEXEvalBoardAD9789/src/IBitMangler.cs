namespace DortaTor.IXNEBEX.EvalBoard.AD9789
{
    /// <summary>Forms the unit's two LVDS data rows from the words of the DAC's data bus, or from I and Q.</summary>
    internal interface IBitMangler
    {
        double[,] Mangle(uint[] raw_output);

        double[,] Mangle(double[] DataI, double[] DataQ);
    }
}
