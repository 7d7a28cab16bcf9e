/*
 * Selects between a Power and a Linear mode for APH.
 */
namespace DortaTor.Csa.Analysis.Enumerations
{
    public enum APHMode
    {
        Power,
        Linear
    }
}
