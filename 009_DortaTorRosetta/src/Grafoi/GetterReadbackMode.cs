/*
 * Getter readback choices: none, as a comment, or as a print.
 */
namespace DortaTor.Rosetta.Grafoi
{

    public enum GetterReadbackMode
    {

        None = 0,
        Comment = 1,
        Print = 2

    }

}
