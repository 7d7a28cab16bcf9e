using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DortaTor.Csa.Dialogs;
using SciChart.Charting.Visuals;
using SciChart.Core;

namespace DortaTor.Csa.Evaluation.Data.UI.ViewModels
{
    /// <summary>
    /// Saves the picture of a chart surface to an image file.
    /// </summary>
    public class ChartExporterViewModel : ViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChartExporterViewModel"/> class.
        /// </summary>
        public ChartExporterViewModel(IFileDialogService fileDialogService, IMessageBoxService messageBoxService)
        {
            this.FileDialogService = fileDialogService;
            this.MessageBoxService = messageBoxService;
        }

        public IFileDialogService FileDialogService { get; }

        public IMessageBoxService MessageBoxService { get; }

        /// <summary>
        /// Gets or sets the surface whose picture is exported.
        /// </summary>
        public SciChartSurface SciChartSurface { get; set; }

        /// <summary>
        /// Renders the surface as it is laid out and writes it to the file in the given format.
        /// </summary>
        public void ExportImage(string filePath, ExportType exportType)
        {
            if (this.SciChartSurface == null)
            {
                throw new InvalidOperationException("There is no chart to export.");
            }

            var bitmap = new RenderTargetBitmap(
                Math.Max(1, (int)Math.Ceiling(this.SciChartSurface.ActualWidth)),
                Math.Max(1, (int)Math.Ceiling(this.SciChartSurface.ActualHeight)),
                96,
                96,
                PixelFormats.Pbgra32);
            bitmap.Render(this.SciChartSurface);

            BitmapEncoder encoder;
            switch (exportType)
            {
                case ExportType.Jpeg:
                    encoder = new JpegBitmapEncoder();
                    break;
                case ExportType.Bmp:
                    encoder = new BmpBitmapEncoder();
                    break;
                default:
                    encoder = new PngBitmapEncoder();
                    break;
            }

            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (var stream = File.Create(filePath))
            {
                encoder.Save(stream);
            }
        }
    }
}
