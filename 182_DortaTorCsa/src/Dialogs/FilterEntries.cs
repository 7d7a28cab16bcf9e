// ReSharper disable InconsistentNaming
namespace DortaTor.Csa.Dialogs
{
    /// <summary>
    /// Holds a group of common file types that can be used to help construct the "Filter" string that guides what type of files will be loaded by a dialog (Open or Save).
    /// </summary>
    public static class FilterEntries
    {
        #region Public Properties
        /// <summary>
        /// The "all" entry represents the " * .* " specification that accepts any type of file.
        /// </summary>
        public static FilterEntry All
        {
            // Each property returns a shared instance created once per AppDomain, so callers must
            // not rely on the entries differing between calls.
            get { return all; }
        }

        /// <summary>
        /// The "sdpk1" entry holds a filter that catches firmware files with an ending of ".sdpk1".
        /// </summary>
        public static FilterEntry SdpK1
        {
            get { return sdpk1Firmware; }
        }

        /// <summary>
        /// The "hex" entry holds a filter that catches files with an ending of ".hex".
        /// </summary>
        public static FilterEntry Hex
        {
            get { return hexFiles; }
        }

        /// <summary>
        /// The "oldmacros" entry holds a filter that catches files with an ending of ".adimacro".
        /// </summary>
        public static FilterEntry OldMacros
        {
            get { return oldmacros; }
        }

        /// <summary>
        /// The "allmacros" entry holds a filter that catches files with an ending of ".acemacro" or ".adimacro".
        /// </summary>
        public static FilterEntry AllMacros
        {
            get { return allmacros; }
        }

        /// <summary>
        /// The "macro" entry holds a filter that catches files with an ending of ".acemacro".
        /// </summary>
        public static FilterEntry Macro
        {
            get { return macro; }
        }

        /// <summary>
        /// The "session" entry will hold a filter that catches files with an ending of ".cso".
        /// </summary>
        public static FilterEntry Session
        {
            get { return session; }
        }

        /// <summary>
        /// The "text" entry will hold a filter that catches files with an ending of ".txt".
        /// </summary>
        public static FilterEntry Text
        {
            get { return text; }
        }

        /// <summary>
        /// The "xml" entry will hold a filter that catches files with an ending of ".xml".
        /// </summary>
        public static FilterEntry Xml
        {
            get { return xml; }
        }

        /// <summary>
        /// The "deviceviewxml" entry will hold a filter that catches files with the ".aceview" and ".xml" extensions.
        /// </summary>
        public static FilterEntry DeviceViewXml
        {
            get { return deviceViewXml; }
        }

        /// <summary>
        /// The "deviceviewaceplugin" entry will hold a filter that catches files with ".aceview", ".xml" or ".aceplugin" extensions.
        /// </summary>
        /// <value>
        /// The device view ace plugin.
        /// </value>
        public static FilterEntry DeviceViewAcePlugin
        {
            get { return deviceViewAcePlugin; }
        }

        /// <summary>
        /// The "extensionsxml" entry will hold a filter that catches files with the ".aceext" or ".Extensions.xml" extensions.
        /// </summary>
        public static FilterEntry ExtensionsXml
        {
            get { return extensionsXml; }
        }

        /// <summary>
        /// The "pdsworkspace" entry will hold a filter that catches files with the ".pdsworkspace" extension.
        /// </summary>
        public static FilterEntry PdsWorkspace
        {
            get { return pdsworkspace; }
        }

        /// <summary>
        /// The "aceplugin" entry will hold a filter that catches files with the ".aceplugin" extension.
        /// </summary>
        /// <value>
        /// The ace plugin.
        /// </value>
        public static FilterEntry AcePlugin
        {
            get { return aceplugin; }
        }

        /// <summary>
        /// The "csproj" entry will hold a filter that catches files with the ".csproj" extension.
        /// </summary>
        /// <value>
        /// The C# project.
        /// </value>
        public static FilterEntry CSharpProject
        {
            get { return csproj; }
        }

        /// <summary>
        /// The "acezip" entry will hold a filter that catches files with the ".acezip" extension.
        /// </summary>
        /// <value>
        /// The ace zip.
        /// </value>
        public static FilterEntry AceZip
        {
            get { return acezip; }
        }

        /// <summary>
        /// The "datFiles" entry holds a filter that catches files with an ending of ".dat".
        /// </summary>
        /// <value>
        /// The type of the dat.
        /// </value>
        public static FilterEntry DatFile
        {
            get { return datFiles; }
        }

        /// <summary>
        /// The "csv" entry holds a filter that catches files with an ending of ".csv".
        /// </summary>
        public static FilterEntry Csv
        {
            get { return csv; }
        }

        /// <summary>
        /// The "VirtualParametersXml" entry holds a filter that catches files with an ending of ".VirtualParameters.xml", or an ending of ".aceparams".
        /// </summary>
        public static FilterEntry VirtualParameterXml
        {
            get { return virtualParametersXml; }
        }

        /// <summary>
        /// The "WizardsXML" entry holds a filter that catches both ".Wizard.xml" and ".Wizards.xml", and ".acewizards".
        /// </summary>
        /// <value>
        /// The type of the wizards.
        /// </value>
        public static FilterEntry WizardsXml
        {
            get { return wizardsXml; }
        }

        /// <summary>
        /// The "sp" entry will hold a filter that catches files with the ".space" extension.
        /// </summary>
        public static FilterEntry Space { get; } = FilterEntry.Create("Sp for ACE file", "*.space");

        /// <summary>
        /// The "sp1" entry will hold a filter that catches files with the ".sp1" extension.
        /// </summary>
        public static FilterEntry Sp1 { get; } = FilterEntry.Create("Sp1 file", "*.sp1");

        /// <summary>
        /// The "zip" entry will hold a filter that catches files with the ".zip" extension.
        /// </summary>
        public static FilterEntry Zip { get; } = FilterEntry.Create("Zip file", "*.zip");

        /// <summary>
        /// The "csharp" entry will hold a filter that catches files with a ".cs" extension.
        /// </summary>
        public static FilterEntry CSharp
        {
            get { return cSharp; }
        }

        /// <summary>
        /// The "matlab" entry will hold a filter that catches files with a ".m" extension.
        /// </summary>
        public static FilterEntry MATLAB
        {
            get { return matlab; }
        }

        /// <summary>
        /// The "acehex" entry will hold a filter that catches files with a ".acehex" extension.
        /// </summary>
        public static FilterEntry ACEHex
        {
            get { return acehex; }
        }
        #endregion

        #region Fields
        /// <summary>
        /// Static field initializers run in textual order, before any property getter returns a
        /// value.
        /// </summary>
        private static FilterEntry all = FilterEntry.Create("All Files", "*.*");
        private static FilterEntry oldmacros = FilterEntry.Create("Macro Files", "*.adimacro");
        /// <summary>
        /// Lists both macro extensions so older and newer macro files appear in one filter.
        /// </summary>
        private static FilterEntry allmacros = FilterEntry.Create("Macro Files", "*.acemacro", "*.adimacro");
        private static FilterEntry macro = FilterEntry.Create("Macro Files", "*.acemacro");
        private static FilterEntry session = FilterEntry.Create("Session Files", "*.cso");
        private static FilterEntry text = FilterEntry.Create("Text Files", "*.txt");
        private static FilterEntry xml = FilterEntry.Create("XML Files", "*.xml");
        /// <summary>
        /// Same patterns as deviceViewXml plus plugins, so one filter covers all three.
        /// </summary>
        private static FilterEntry deviceViewAcePlugin = FilterEntry.Create("Device View, ACE Plugin", "*.aceview", "*.xml", "*.aceplugin");
        private static FilterEntry deviceViewXml = FilterEntry.Create("Device View", "*.aceview", "*.xml");
        /// <summary>
        /// The longer "*.Extensions.xml" pattern matches only files ending that way, not every XML
        /// file.
        /// </summary>
        private static FilterEntry extensionsXml = FilterEntry.Create("Extensions File", "*.aceext", "*.Extensions.xml");
        private static FilterEntry virtualParametersXml = FilterEntry.Create("Virtual Parameters XML Files", "*.VirtualParameters.xml", "*.aceparams");
        /// <summary>
        /// Both the singular and plural wizard file suffixes are matched, plus the packed form.
        /// </summary>
        private static FilterEntry wizardsXml = FilterEntry.Create("Wizard XML Files", "*.Wizard.xml", "*.Wizards.xml", "*.acewizards");
        private static FilterEntry aceplugin = FilterEntry.Create("ACE Plugin", "*.aceplugin");
        private static FilterEntry pdsworkspace = FilterEntry.Create("PDS workspace", "*.pdsworkspace");
        private static FilterEntry csproj = FilterEntry.Create("C# Project", "*.csproj");
        private static FilterEntry acezip = FilterEntry.Create("Zipped Plug-ins", "*.acezip");
        private static FilterEntry datFiles = FilterEntry.Create("DAT Files", "*.dat");
        private static FilterEntry hexFiles = FilterEntry.Create("Hex Files", "*.hex");
        private static FilterEntry sdpk1Firmware = FilterEntry.Create("SDP-K1 Firmware Files", "*.sdpk1");
        private static FilterEntry csv = FilterEntry.Create("CSV", "*.csv");
        /// <summary>
        /// These three patterns have a leading "*", like every entry above.
        /// </summary>
        private static FilterEntry cSharp = FilterEntry.Create("C#", "*.cs");
        private static FilterEntry matlab = FilterEntry.Create("MATLAB", "*.m");
        private static FilterEntry acehex = FilterEntry.Create("ACE Hex", "*.acehex");
        #endregion
    }
}
