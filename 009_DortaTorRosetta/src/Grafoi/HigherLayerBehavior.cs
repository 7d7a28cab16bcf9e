/*
 * Three choices for higher layers: preserve, flatten, or flatten with comments.
 */
namespace DortaTor.Rosetta.Grafoi
{
    public enum HigherLayerBehavior
    {

        Preserve = 2,
        Flatten = 1,
        FlattenWithComments = 5

    }

}
