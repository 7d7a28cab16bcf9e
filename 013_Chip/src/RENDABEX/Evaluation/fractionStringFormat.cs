namespace RENDABEX.Evaluation
{
    /// <summary>
    /// How <see cref="FractionExtensions.ToStringFormat"/> writes a fraction: as a decimal number, or a whole
    /// number with a proper fraction. Written for its callers; no copy of it stands in the project.
    /// </summary>
    public enum fractionStringFormat
    {
        Decimal_Number,
        Mixed_Number,
    }
}
