using DortaTor.Csa;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Importers;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;
using DortaTor.Csa.VectorGenerator;
using System;
using System.IO;
using System.Linq;

namespace Vector.File
{
    public class AceFileVector : VectorBuilderBase<ISampleData>
    {
        /// <summary>
        /// Shown when the build fails; the detail goes to the trace log rather than the dialog.
        /// </summary>
        private const string AceFileVectorBuildErrorMessage = "An error occurred building ACE File Vector! The file may be unsupported or the data invalid.\nSee AppTrace.log for additional details.";
        public override string BuildErrorMessage { get; set; } = AceFileVectorBuildErrorMessage;

        private readonly FileFormatterFactory formatterFactory;
        /// <summary>
        /// Offers the suite's own sample formats; the validator is given false, which the hex
        /// builder's second path contrasts with true where a blank path is acceptable.
        /// </summary>
        private VectorParameter<string> fileNameParam = new VectorParameter<string> (
            "File Path", string.Empty,
            new FilePathValidator(false, new[] { FilterEntry.Create("ACE ACESAMPLES", "*.acesamples"),
                                FilterEntry.Create("ACE CSV", "*.csv"), FilterEntry.Create("ACE XML", "*.xml"),
                                FilterEntries.All }));
        private bool hasError = false;

        public AceFileVector(FileFormatterFactory formatterFactory)
        {
            this.formatterFactory = formatterFactory;
            InternalParameters.Add(fileNameParam);

            //by default the vector preview should be false, unless the file name param has changed
            CanPreview = false;
        }
        /// <summary>
        /// Returns an empty SampleData when the path is blank or missing, and otherwise the data
        /// pulled from the first importer matching the file's extension.
        /// </summary>
        protected override ISampleData DoBuildVector()
        {
            //Determine if the file path being used exists or not, setting CanCopy to true is not valid if it doesnt exist a placeholder vector will be used
            string filePath = fileNameParam.Data;
            // A missing file still marks the vector copyable, because an empty placeholder is
            // returned below.
            if (!System.IO.File.Exists(filePath))
                CanCopy = true;


            // Blank or missing path: return an empty placeholder instead of failing the build.
            if (string.IsNullOrEmpty(filePath) || !System.IO.File.Exists(filePath))
                return new SampleData();

            //Meta files need to be handled, if we have a meta file then remove _meta from name, and set extension to csv
            if (filePath.EndsWithOrdinal("xml", true))
            {
                //remove the _meta and the .xml 
                var index = filePath.IndexOfOrdinal("_meta");
                // Only the first "_meta" is removed; a name without it keeps its stem and only the
                // extension changes.
                filePath = index < 0 ? filePath : filePath.Remove(index, "_meta".Length);
                // The samples live beside the meta file with a csv extension, so "run_meta.xml"
                // becomes "run.csv".
                filePath = Path.ChangeExtension(filePath, "csv");
            }
            
            var fileExtension = Path.GetExtension(filePath);
            // Builds the search filter from the extension, for example ".csv" becomes ".csv,
            // *csv"; an unlisted extension is passed on alone.
            var filters = fileExtension.Contains("acesamples") ? (fileExtension + ", *acesamples") : 
                               fileExtension.Contains("csv", true) ? (fileExtension + ", *csv") :
                               fileExtension.Contains("xml", true) ? (fileExtension + ", *xml") :
                               fileExtension.Contains("bin", true) ? (fileExtension + ", *bin") : fileExtension;
                        
            try
            {

                // Any failure inside is rethrown as InvalidOperationException wrapping the cause,
                // after hasError is set.
                return ExceptionExtensions.ThrowOnError<InvalidOperationException, ISampleData>(() =>
                {
                    //set hasError back to false to ensure that if a user has previously added a path that they cant load a vector with 
                    //after a path change
                    hasError = false;
                    //Check importers that support the file extension
                    var formatDescriptor = formatterFactory.SearchFormats(filters, typeof(ISampleData)).FirstOrDefault();
                    // If no format matches, formatDescriptor is null and this line throws, which
                    // ends in the handler below.
                    var importer = formatterFactory.GetImporter<ISampleData>(formatDescriptor.FormatName);
                    importer.ImportSettings.RunIfType<SampleDataImporterSettings>(s =>
                    {
                        s.Path = Path.GetDirectoryName(filePath);
                        s.FileName = Path.GetFileName(filePath);
                    });

                    // Load must run before PullData, and both need the path set just above.
                    importer.Load();
                    return importer.PullData();
                }, ex => //catch exception and give feed back on whats wrong
                {
                    hasError = true;
                    return new InvalidOperationException("No supporting File Format(s)", ex);
                });
            }
            finally
            {
                // Runs after success or failure, so the flags always reflect the latest build: an
                // error turns off preview and copy, success turns both on.
                if (hasError)
                {
                    //reset the previewability and make it not copyable due to a build error
                    CanPreview = false;
                    CanCopy = false;
                }
                else
                {
                    CanPreview = true;
                    CanCopy = true;
                }
            }
        }
    }
}
