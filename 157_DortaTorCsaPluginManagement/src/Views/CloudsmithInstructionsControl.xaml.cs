namespace DortaTor.Csa.PluginManagement.Views
{
    /// <summary>
    ///     Tells the user how to give the credentials of an authenticated plug-in source; shown by
    ///     <see cref="CloudsmithAuthenticationDialog"/>.
    /// </summary>
    public partial class CloudsmithInstructionsControl
    {
        public CloudsmithInstructionsControl()
        {
            this.InitializeComponent();
        }
    }
}
