/*
 * Decides whether a given object should be treated as a string.
 */
namespace DortaTor.Rosetta.Core
{
    using System.Diagnostics.Contracts;

    public interface IStringDiscriminator
    {
        bool ObjectIsString(object obj);
    }
}
