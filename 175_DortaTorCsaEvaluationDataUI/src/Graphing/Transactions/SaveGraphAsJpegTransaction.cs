using DortaTor.Csa.Evaluation.Data.UI.ViewModels;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Management;

using System;

using SciChart.Core;

namespace DortaTor.Csa.Evaluation.Data.UI.Graphing.Transactions
{
    /// <summary>
    /// Saves a chart as a JPEG.
    /// </summary>
    [Serializable]
    [Transaction(IsScriptable = true, ScriptedName = "SaveGraphAsJpeg", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = false, HelpText = "Save graph to file as a JPEG image. Place file path in double quotes E.g (\"filepath\")")]
    public class SaveGraphAsJpegTransaction : SaveGraphToFileTransactionBase
    {
        /// <summary>
        ///     Initialise an instance of <see cref="SaveGraphAsJpegTransaction" />.
        /// </summary>
        public SaveGraphAsJpegTransaction(ObjectStore store, ViewStore viewStore, IContentViewFactory contentFactory)
            : base(store, viewStore, contentFactory)
        {
        }

        /// <summary>
        /// Saves the chart as a JPEG.
        /// </summary>
        /// <param name="analysis">The target chart.</param>
        /// <param name="filePath">The path for the saved image.</param>
        protected override void SaveImage(DataSetViewModelBase analysis, string filePath)
        {
            // The base DoInvoke passes the selected chart and the FilePath value here. The
            // FilePath setter already rejects null, so these checks matter mainly for callers that
            // bypass DoInvoke.
            analysis.AssertNotNull("analysis");
            filePath.AssertNotNull("filePath");

            // Writes the image in JPEG format. Afterwards the base class throws
            // FileNotFoundException if no file exists at this path.
            analysis.ChartExporter.ExportImage(filePath, ExportType.Jpeg);
        }
    }
}
