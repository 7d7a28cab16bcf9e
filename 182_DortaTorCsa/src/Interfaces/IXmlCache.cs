using DortaTor.Csa.Validation;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace DortaTor.Csa.Interfaces
{
    /// <summary>
    /// Class interface for caching XML files to improve read performance from disk with XElement.Load().
    /// </summary>
    public interface IXmlCache
    {
        /// <summary>
        /// Starts encaching a number of XML files asynchronously.
        /// </summary>
        /// <param name="xmlFiles">The XML files to encache. They may be encached in parallel in any order, so they should
        /// be as independent as possible.
        /// </param>
        /// <returns>A task to capture progress toward encaching all files.</returns>
        Task BeginEncaching(IEnumerable<string> xmlFiles);

        /// <summary>
        /// Clears all caches out.
        /// </summary>
        void Clear();

        /// <summary>
        /// Encaches a number of XML files synchronously.
        /// </summary>
        /// <param name="xmlFiles">The XML files to cache. The order of encacheing is implementation specific.</param>
        void Encache(IEnumerable<string> xmlFiles);

        /// <summary>
        /// Reads an XML file. If the file is encached it will be read from memory. Otherwise it will be
        /// read from disk.
        /// </summary>
        /// <param name="xmlFile">The XML file to read.</param>
        /// <returns>The read XML file as an XElement.</returns>
        XElement ReadXml(string xmlFile);

        /// <summary>
        /// Validates an XML file against its schema. If the file has not already been validated it will be validated and cached.
        /// </summary>
        /// <param name="xmlFile">The xml file to validate.</param>
        /// <returns>The results of the validation. If the file is unable to be validated then a null reference will be returned.</returns>
        XsdValidator ValidateXml(string xmlFile);
    }

}
