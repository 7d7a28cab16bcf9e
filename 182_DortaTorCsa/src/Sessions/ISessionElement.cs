using System;
using System.Collections.Generic;
using System.Xml.Linq;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Sessions {

    /// <summary>
    /// Elements in a session
    /// </summary>
    public interface ISessionElement
    {
        /// <summary>
        /// Event triggered when a session is opened or closed
        /// </summary>
        event EventHandler StateChanged;
        /// <summary>
        /// True if the session has been changed, false otherwise
        /// </summary>
        bool HasChanged { get; }
        /// <summary>
        /// Represents if the session is opend or closed
        /// </summary>
        bool IsOpen { get; }
        /// <summary>
        /// Unique identifier
        /// </summary>
        string UniqueId { get; }
        /// <summary>
        /// Index represents in which order a session is opened on a kit or system
        /// </summary>
        int Index { get; }
        /// <summary>
        /// Errors encountered during the loading of session
        /// </summary>
        IList<ValidationMessage> LoadErrors { get; }

        /// <summary>
        /// Closes the session
        /// </summary>
        void Close();
        /// <summary>
        /// Opins the session
        /// </summary>
        void Open();
        /// <summary>
        /// Opens a particular session element from an XML element
        /// </summary>
        /// <param name="element"></param>
        void Open(XElement element);
        /// <summary>
        /// Saves the session a particular session elemenet
        /// </summary>
        /// <param name="element"></param>
        void Save(XElement element);
    }
}
