/*
 * Two .NET flavours: Framework with value 0 and Core with value 1.
 */
namespace DortaTor.Rosetta.Grafoi
{

    public enum DotNetVersion
    {

        Framework = 0,
        Core = 1

    }

}
