namespace DortaTor.Csa.UI.Services
{
    /// <summary>
    /// Blocks and unblocks user input in every window.
    /// </summary>
    public interface IUiBlockService
    {
        void BlockUi();

        void UnblockUi();
    }
}
