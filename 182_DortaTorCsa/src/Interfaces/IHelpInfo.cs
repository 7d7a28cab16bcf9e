namespace DortaTor.Csa.Interfaces
{
    /// <summary>
    /// Interface for help items.
    /// </summary>
    public interface IHelpInfo
    {
        /// <summary>
        /// Help text of the item.
        /// </summary>
        string HelpText { get; set; }
    }
}
