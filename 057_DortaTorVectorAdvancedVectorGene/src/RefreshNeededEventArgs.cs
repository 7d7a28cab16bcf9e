/*
 * Declares an internal callback type that takes no arguments and returns nothing.
 */
namespace DortaTor.Vector.AdvancedVectorGenerator
{
    internal delegate void dRefreshNeeded();
}
