namespace DortaTor.Csa.Objects
{
    /// <summary>
    /// Class interface supporting an override method for the Display naming convention for object nodes.
    /// </summary>
    public interface IObjectNodeNameOverride
    {
        /// <summary>
        /// Gets or sets the string that should be used instead of the value returned by Name.
        /// </summary>
        string DisplayNameOverride { get; set; }
    }
}
