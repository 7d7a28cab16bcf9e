namespace DortaTor.Csa.Evaluation.Enumerations
{
    /// <summary>
    /// Represents the possible states for a <see cref="IBoard"/> connection.
    /// </summary>
    public enum ConnectionStatus
    {
        /// <summary>
        /// Represents when a <see cref="IBoard"/> is added.
        /// </summary>
        Added,

        /// <summary>
        /// Represents when a <see cref="IBoard"/> is removed.
        /// </summary>
        Removed
    }
}
