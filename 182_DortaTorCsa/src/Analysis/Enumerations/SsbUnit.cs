/*
 * Internal enum choosing whether a value is measured in bins or MHz.
 */
namespace DortaTor.Csa.Analysis.Enumerations
{
    enum SsbUnit
    {
        Bins,
        MHz
    }
}
