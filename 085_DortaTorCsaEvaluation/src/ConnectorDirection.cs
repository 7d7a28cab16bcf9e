/*
 * Declares an enum whose only two members are Source and Target.
 */
namespace DortaTor.Csa.Evaluation
{
    public enum ConnectorDirection
    {
        /// <summary>
        /// Source is the first member, so it equals zero and is the enum's default value.
        /// </summary>
        Source,
        Target
    }
}
