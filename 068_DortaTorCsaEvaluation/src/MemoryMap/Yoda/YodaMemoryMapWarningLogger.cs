/*
 * Collects the messages produced while a YODA memory map is processed into a list. The logger
 * factory swaps in a support subclass whose DoLog override adds each message to its list. After
 * ProcessYodaMemoryMap returns, the factory exposes that list as ResultsFromValidation.
 */
using System.Collections.Generic;
using System.IO;
using DortaTor.Csa.Evaluation.MemoryMap.Yoda.Serialization;
using DortaTor.Csa.Exceptions;

namespace DortaTor.Csa.Evaluation.MemoryMap.Yoda
{
    internal class YodaMemoryMapSupportLogger : YodaMemoryMapFactorySupport
    {
        public List<string> LoggedIssues { get; private set; } = new List<string>();

        /// <summary>
        /// Passes an empty module file name to the base constructor.
        /// </summary>
        public YodaMemoryMapSupportLogger(string pluginId, Module module, PageSelectors pageSelectors) : base(pluginId, string.Empty, module, pageSelectors)
        {
        }

        public YodaMemoryMapSupportLogger(string pluginId, string moduleFileName, Module module, PageSelectors pageSelectors)
            : base(pluginId, moduleFileName, module, pageSelectors)
        {
        }

        protected internal override void DoLog(string logThisMessage)
        {
            // Messages are kept in call order, and duplicates are kept.
            LoggedIssues.Add(logThisMessage);
        }
    }
    /// <summary>
    /// Converts an YODA memory map into corresponding DPP classes.
    /// </summary>
    public class YodaMemoryMapWarningLogger : YodaMemoryMapFactory
    {
        /// <summary>
        /// Starts empty, so reading the results before any processing gives an empty list.
        /// </summary>
        private List<string> resultsFromValidation = new List<string>();

        public List<string> ResultsFromValidation
        {
            get
            {
                return resultsFromValidation;
            }
        }

        internal override void GenerateSupportAndProcess(string pluginId, string filePath, Module module, PageSelectors pageSelectors, out YodaMemoryMapFactorySupport yodaMemoryMapFactorySupport, out IMemoryMap memoryMap)
        {
            yodaMemoryMapFactorySupport = new YodaMemoryMapSupportLogger(pluginId, Path.GetFileName(filePath), module, pageSelectors);
            memoryMap = yodaMemoryMapFactorySupport.ProcessYodaMemoryMap();
            // Runs only after processing returns, so if processing throws, the results from the
            // previous run stay in place.
            resultsFromValidation = (yodaMemoryMapFactorySupport as YodaMemoryMapSupportLogger).LoggedIssues;
        }
    }
}
