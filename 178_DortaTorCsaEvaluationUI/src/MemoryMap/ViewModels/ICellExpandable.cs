namespace DortaTor.Csa.Evaluation.UI.MemoryMap.ViewModels
{
    /// <summary>
    /// Interface used to identify model which can expand
    /// </summary>
    internal interface ICellExpandable
    {
        /// <summary>
        /// Flag used to identify if model is expanded or not
        /// </summary>
        bool IsExpanded { get; set; }

        /// <summary>
        /// Flag used to identify if model can be expanded or not
        /// </summary>
        bool CanExpand { get; }
    }
}
