/*
 * Implements a WPF command that renders the results collected in the viewmodel's results wizard
 * into a bitmap, then either writes it to an image file the user picks or puts it on the
 * clipboard, depending on the saveFile flag given at construction. CanExecute is re-evaluated on
 * every PropertyChanged of the wrapped viewmodel. Execute checks the data again, then Results asks
 * for a path when saving. Export sizes and lays out an ExportResultsView, renders it at a DPI
 * raised by the monitor scaling factor, and passes the bitmap to SaveOrClipBmp. The chosen path is
 * kept in defaultpath, which SaveOrClipBmp reads to choose both the encoder and the target file.
 */
using Microsoft.Win32;
using DortaTor.Csa.Evaluation.Data.UI.Resources;
using DortaTor.Csa.Evaluation.Data.UI.Wizard.ViewModels;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using System.Drawing;
using Point = System.Windows.Point;
using DortaTor.Csa;
using DortaTor.Csa.Validation;
namespace DortaTor.Csa.Evaluation.Data.UI.ViewModels
{
    public class ExportResultsCommand : ViewModelBase, ICommand
    {
        private readonly DataSetViewModelBase viewmodel;
        /// <summary>
        /// Starts at the configured export folder and is used as the dialog's initial directory.
        /// After a successful save dialog it holds the full chosen file path, which SaveOrClipBmp
        /// writes to and which becomes the next initial directory.
        /// </summary>
        private string defaultpath = ApplicationDataPathSettings.DefaultExportDataFolder;
        private readonly bool saveFile;
        private bool enabled = true;

        public ExportResultsCommand(DataSetViewModelBase viewmodel, bool saveFile)
        {
            viewmodel.AssertNotNull(nameof(viewmodel));
            saveFile.AssertNotNull(nameof(saveFile));
            this.saveFile = saveFile;
            this.viewmodel = viewmodel;

            // Subscribes so that any property change on the viewmodel re-runs CanExecute, which
            // raises CanExecuteChanged when the result flips.
            this.viewmodel.PropertyChanged += ViewModelOnPropertyChanged;

        }

        #region ICommand Members

        public event EventHandler CanExecuteChanged;

        public ResultsWizardViewModel ResultsWizardVM { get; set; }
        public bool CanExecute(object parameter)
        {
            // The previous value is kept so CanExecuteChanged fires only on a real transition, not
            // on every re-evaluation.
            var prev = enabled;
            try
            {
                // Enabled only when at least one wizard step has parameters; a null wizard or null
                // Steps collection gives false.
                enabled = viewmodel.ResultsWizardVM?.Steps?.Any(s => s.Parameters.Any()) ?? false;
            }
            catch
            {
                // Any exception thrown while reading the wizard state disables the command instead
                // of propagating out.
                enabled = false;
            }

            if (enabled != prev && CanExecuteChanged != null)
            {
                CanExecuteChanged(this, EventArgs.Empty);
            }

            return enabled;
        }
        public void Execute(object parameter)
        {
            ResultsWizardVM = viewmodel.ResultsWizardVM;
            // An empty step list records a validation error against ResultsWizardVM and exports
            // nothing.
            if (!ResultsWizardVM.Steps.Any())
            {
                this.Validation.AddError(() => ResultsWizardVM, ValidationMessageCode.ModelValidationFailed, " No Data Collected, Please Collect Data first ");
                return;
            }
            // This check looks only at the first step; if it has no parameters, the same error is
            // recorded, whatever the other steps hold.
            if (!ResultsWizardVM.Steps.FirstOrDefault().Parameters.Any())
            {
                this.Validation.AddError(() => ResultsWizardVM, ValidationMessageCode.ModelValidationFailed, " No Data Collected, Please Collect Data first ");
                return;
            }


            Results();
        }

        #endregion

        #region Private

        #region Export Image
        private void Results()
        {
            var exportPath = string.Empty;

            // Clipboard mode skips the dialog entirely and leaves defaultpath untouched.
            if (saveFile)
            {
                try
                {
                    var sfd = new SaveFileDialog
                    {
                        Filter = "Bitmap Image(.bmp) | *.bmp | JPEG Image(.jpeg) | *.jpeg | Png Image(.png) | *.png",
                        Title = @"Save an Image File"
                    };
                    sfd.InitialDirectory = defaultpath;
                    // The dialog's return value is ignored; a cancelled dialog leaves FileName
                    // empty, which the next check turns into a validation error.
                    sfd.ShowDialog();
                    if (string.IsNullOrEmpty(sfd.FileName))
                    {
                        throw new FileNotFoundException("Invalid File Name entered");
                    }
                    exportPath = sfd.FileName;
                }
                catch (FileNotFoundException)
                {
                    this.Validation.AddError(() => defaultpath, ValidationMessageCode.ModelValidationFailed, " No File location Specified.");
                    return;
                }
                // Storing the full file path here lets SaveOrClipBmp read the extension and create
                // the file from it.
                defaultpath = exportPath;
            }


            Export();
        }

        // gets the scaling factor for the current monitor
        private float GetScalingFactor()
        {
            // Both values are GDI GetDeviceCaps indexes; their ratio is physical desktop height
            // over the logical height GDI reports. For example, 2160 over 1440 gives a factor of
            // 1.5.
            const int VERTRES = 10;   // Vertical height in pixels
            const int DESKTOPVERTRES = 117;   // Vertical height of the entire desktop in pixels
            using (var g = Graphics.FromHwnd(IntPtr.Zero))
            {
                IntPtr desktop = g.GetHdc();
                try
                {
                    return (float)GetDeviceCaps(desktop, DESKTOPVERTRES) / (float)GetDeviceCaps(desktop, VERTRES);
                }
                finally
                {
                    // The device context is released in finally so it is returned even if
                    // GetDeviceCaps throws.
                    g.ReleaseHdc(desktop);
                }
            }
        }
        // for getting native screen resolution, needed for scaling clipboard image on high dpi
        [DllImport("gdi32.dll")]
        static extern int GetDeviceCaps(IntPtr hdc, int nIndex);


        private void Export()
        {
            // the render target size and scaling factors are to compensate for high dpi
            int totalParameters = 0;
            // Each step counts once for its own row plus once per parameter. Two steps with 4 and
            // 5 parameters give 11.
            ResultsWizardVM.Steps.ForEach(s => totalParameters += 1 + s.Parameters.Count());
            var _SCALING_FACTOR = GetScalingFactor();
            // Height allows three entries per 24-unit row: 11 entries give ceil(11/3) = 4 rows, so
            // 96 units.
            var resultsView = new ExportResultsView(ResultsWizardVM)
            {
                Height = Math.Ceiling(totalParameters / 3d) * 24,
                Width = 750
            };
            if (resultsView.Height < 40)
            {
                resultsView.Height = 40;
            }

            // The view is populated, measured and arranged by hand because it is never shown in a
            // window; without this it would render empty.
            resultsView.PopulateResults();            
            resultsView.Measure(new System.Windows.Size(resultsView.Width, resultsView.Height));
            resultsView.Arrange(new Rect(new System.Windows.Size(resultsView.Width, resultsView.Height)));
            // Rendering at 250 DPI times the scaling factor makes the image sharper than the 96
            // DPI layout. At factor 1 the width becomes (int)(750 × 250 / 96) = 1953 pixels.
            double _RENDER_TARGET_WIDTH = 250 * _SCALING_FACTOR;
            double _RENDER_TARGET_HEIGHT = 250 * _SCALING_FACTOR;
            var loopCnt = 0;
            bool success = false;
            // Bitmap creation is retried after an OutOfMemoryException, with a forced garbage
            // collection between attempts.
            while (!success && loopCnt < 3)
            {
                try
                {
                    loopCnt++;
                    var bmp = new RenderTargetBitmap((int)(resultsView.Width * (_RENDER_TARGET_WIDTH / 96)), (int)(resultsView.Height * (_RENDER_TARGET_HEIGHT / 96)), _RENDER_TARGET_WIDTH,
                        _RENDER_TARGET_HEIGHT, PixelFormats.Pbgra32);
                    success = true;
                    if (success)
                    {
                        resultsView.UpdateLayout();
                        bmp.Render(resultsView);
                        SaveOrClipBmp(bmp);
                        bmp.Clear();
                    }
                }
                catch (OutOfMemoryException e)
                {
                    success = false;
                    GC.GetTotalMemory(false);
                    GC.Collect();
                    GC.GetTotalMemory(true);
                    if (loopCnt == 2)
                    {
                        // On the second failed attempt the error is rethrown as
                        // InsufficientMemoryException, with the original exception as inner.
                        throw new System.InsufficientMemoryException("Unable to Create Results View, Insufficent Memory", e);
                    }
                }

            }
        }

        private void SaveOrClipBmp(RenderTargetBitmap bmp)
        {
            BitmapEncoder encoder;
            // In save mode the encoder follows the chosen file's extension, compared
            // case-insensitively. Anything other than .bmp, .jpeg or .jpg is written as PNG, and
            // in clipboard mode the PNG encoder is created but unused.
            switch (saveFile ? Path.GetExtension(defaultpath).ToLowerInvariant() : string.Empty)
            {
                case ".bmp":
                    encoder = new BmpBitmapEncoder();
                    break;
                case ".jpeg":
                case ".jpg":
                    encoder = new JpegBitmapEncoder();
                    break;
                default:
                    encoder = new PngBitmapEncoder();
                    break;
            }
            encoder.Frames.Add(BitmapFrame.Create(bmp));
            if (saveFile)
            {
                // File.Create overwrites an existing file at the chosen path.
                using (Stream stm = File.Create(defaultpath))
                {
                    encoder.Save(stm);
                }

                defaultpath.TrimEnd(new[] { '/' });
            }
            else
            {
                // The clipboard receives the raw render-target bitmap, not encoded data.
                Clipboard.SetImage(bmp);
            }

            bmp = null;
            encoder = null;
        }
        #endregion




        /// <summary>
        /// Notifies that the view model has changed, recalculates the can execute
        /// </summary>
        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            CanExecute(viewmodel);
        }

        #endregion
    }
}
