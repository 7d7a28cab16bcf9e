namespace DortaTor.Csa.UI.Management
{
    using System;

    /// <summary>
    /// A tab view whose header changes while it is shown.
    /// </summary>
    public interface IDynamicTabView : ITabView
    {
        /// <summary>
        /// Raised with the new header text.
        /// </summary>
        event EventHandler<EventArgs<string>> HeaderChanged;
    }
}
