namespace DortaTor.Csa.UI.Rad.Management
{
    using DortaTor.Csa.UI.Management;
    using Telerik.Windows.Controls;

    /// <summary>
    /// <see cref="ITab{T}"/> Implementation
    /// </summary>
    /// <typeparam name="T"><see cref="ITabView"/></typeparam>
    public class RadTab<T> : ITab<T>
        where T : ITabView
    {
        /// <summary>
        /// Gets or Sets The <see cref="RadPane"/>
        /// </summary>
        public RadPane RadPane { get; set; }

        /// <summary>
        /// Gets or Sets ToolWindow Header
        /// </summary>
        public string Header
        {
            get
            {
                // Returns null when there is no pane or no header; a non-string header comes back
                // as its ToString text.
                return this.RadPane?.Header?.ToString();
            }

            set
            {
                // Setting the header before RadPane is assigned does nothing, and the value is not
                // kept for later.
                if (this.RadPane is not null)
                {
                    this.RadPane.Header = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets tab state
        /// </summary>
        public TabState TabState { get; set; }

        /// <summary>
        /// Gets or sets View
        /// </summary>
        public T View { get; set; }
    }
}
