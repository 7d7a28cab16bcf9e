using DortaTor.Csa.Evaluation.Data.UI.ViewModels;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Management;

using System;

using SciChart.Core;

namespace DortaTor.Csa.Evaluation.Data.UI.Graphing.Transactions
{
    /// <summary>
    /// Saves a chart as a BMP.
    /// </summary>
    [Serializable]
    [Transaction(IsScriptable = true, ScriptedName = "SaveGraphAsBitmap", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = false, HelpText = "Save graph to file as a BMP image. Place file path in double quotes E.g (\"filepath\")")]
    public class SaveGraphAsBmpTransaction : SaveGraphToFileTransactionBase
    {
        /// <summary>
        ///     Initialise an instance of <see cref="SaveGraphAsBmpTransaction" />.
        /// </summary>
        public SaveGraphAsBmpTransaction(ObjectStore store, ViewStore viewStore, IContentViewFactory contentFactory)
            : base(store, viewStore, contentFactory)
        {
        }

        /// <summary>
        /// Saves the chart as a BMP.
        /// </summary>
        /// <param name="analysis">The target chart.</param>
        /// <param name="filePath">The path for the saved image.</param>
        protected override void SaveImage(DataSetViewModelBase analysis, string filePath)
        {
            // Scripts call this transaction by the name SaveGraphAsBitmap, not SaveGraphAsBmp. The
            // path has already passed the FilePath setter's null check.
            analysis.AssertNotNull("analysis");
            filePath.AssertNotNull("filePath");

            // Writes the image in BMP format. Afterwards the base class throws
            // FileNotFoundException if no file exists at this path.
            analysis.ChartExporter.ExportImage(filePath, ExportType.Bmp);
        }
    }
}
