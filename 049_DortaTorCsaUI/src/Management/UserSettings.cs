namespace DortaTor.Csa.UI.Management
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Security;
    using System.Text;
    using System.Windows;
    using System.Windows.Input;
    using System.Xml;
    using System.Xml.Linq;

    using DortaTor.Csa.Logging;
    using DortaTor.Csa.Scripting;
    using DortaTor.Csa.Settings;
    using DortaTor.Csa.Sessions;
    using DortaTor.Csa.Transactions;
    using DortaTor.Csa.UI.Transactions;

    /// <summary>
    /// Encapsulates UI User-specific settings.
    /// </summary>
    public class UserSettings
    {
        /// <summary>
        /// The cached configuration settings path.
        /// </summary>
        private static string configSettingsPath;

        /// <summary>
        /// The path of the user settings file.
        /// </summary>
        private readonly string userSettingsFile;

        /// <summary>
        /// Encapsulates logic for saving and restoring dock panel layout.
        /// </summary>
        private readonly IDockingAdapter dockingAdapter;

        /// <summary>
        /// Encapsulates logic for saving and restoring recent sessions list.
        /// </summary>
        private readonly ISessionManager sessionManager;

        /// <summary>
        /// Encapsulates logic for saving and restoring recent scripts list.
        /// </summary>
        private readonly IScriptManager scriptManager;

        /// <summary>
        /// The config settings manager.
        /// </summary>
        private readonly ConfigurationSettingsManager configurationSettingsManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserSettings"/> class.
        /// </summary>
        /// <param name="dockingAdapter">
        /// The docking adapter.
        /// </param>
        /// <param name="sessionManager">
        /// The session manager.
        /// </param>
        /// <param name="configurationSettingsManager">
        /// The configuration settings manager.
        /// </param>
        public UserSettings(IDockingAdapter dockingAdapter, ISessionManager sessionManager, ConfigurationSettingsManager configurationSettingsManager)
        {
            dockingAdapter.AssertNotNull(nameof(dockingAdapter));
            sessionManager.AssertNotNull(nameof(sessionManager));
            configurationSettingsManager.AssertNotNull(nameof(configurationSettingsManager));

            this.dockingAdapter = dockingAdapter;
            this.sessionManager = sessionManager;
            this.configurationSettingsManager = configurationSettingsManager;

            // The user settings file always lives in the per-user settings folder, unlike the
            // configuration file, whose folder depends on the entry assembly.
            this.userSettingsFile = Path.Combine(ApplicationDataPathSettings.UserSettingsFolder, "Evaluation.Settings.xml");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UserSettings"/> class.
        /// </summary>
        /// <param name="dockingAdapter">
        /// The docking adapter.
        /// </param>
        /// <param name="sessionManager">
        /// The session manager.
        /// </param>
        /// <param name="scriptManager">
        /// The script manager.
        /// </param>
        /// <param name="configurationSettingsManager">
        /// The configuration settings manager.
        /// </param>
        public UserSettings(
            IDockingAdapter dockingAdapter,
            ISessionManager sessionManager,
            ConfigurationSettingsManager configurationSettingsManager,
            IScriptManager scriptManager)
            : this(dockingAdapter, sessionManager, configurationSettingsManager)
        {
            // Only this constructor sets the script manager; the other leaves it unassigned.
            scriptManager.AssertNotNull(nameof(scriptManager));

            this.scriptManager = scriptManager;
        }

        /// <summary>
        /// Gets the configuration settings path.
        /// </summary>
        public static string ConfigurationSettingsPath
        {
            get
            {
                // The path is computed once and then cached in a static, so every instance in the
                // process shares it.
                if (configSettingsPath == null)
                {
                    // An exact, case-sensitive match on the entry assembly's product name selects
                    // the plug-in designer folder; every other product uses the user settings
                    // folder.
                    if (Assembly.GetEntryAssembly().GetProductName().Equals("ACE Plug-in Designer Studio", StringComparison.Ordinal))
                    {
                        configSettingsPath = Path.Combine(ApplicationDataPathSettings.PluginDesignerFolder, "Configuration.Settings.xml");
                    }
                    else
                    {
                        configSettingsPath = Path.Combine(ApplicationDataPathSettings.UserSettingsFolder, "Configuration.Settings.xml");
                    }
                }

                return configSettingsPath;
            }
        }

        /// <summary>
        /// Saves the user specific settings.
        /// </summary>
        public void Save()
        {
            var mainWindow = Application.Current.MainWindow;

            var xml = new XmlDocument();
            // The declaration is ChildNodes[0], so ChildNodes[1] is the UserSettings root that all
            // later appends target.
            xml.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?><UserSettings />");

            // save position and size of the main window
            xml.ChildNodes[1].InnerXml =
                string.Format(
                    "<MainWindow State='{4}' Left='{0}' Top='{1}' Height='{2}' Width='{3}' />",
                    mainWindow.Left,
                    mainWindow.Top,
                    mainWindow.ActualHeight,
                    mainWindow.ActualWidth,
                    mainWindow.WindowState == WindowState.Maximized ? "Maximized" : "Normal");


            // save the layout, skipping the first line which contains the current time and date
            var layout = this.dockingAdapter.GetLayout();
            // The adapter's layout text starts with a line before the docking root element, and
            // this drops it. If the marker is absent, IndexOf returns -1, Substring throws, and
            // nothing is written.
            layout = layout.Substring(layout.IndexOf("<RadDocking", StringComparison.OrdinalIgnoreCase));

            // Each InnerXml append reparses the whole root content, so the layout must be
            // well-formed XML or this throws.
            xml.ChildNodes[1].InnerXml += "<DockingAdapter>" + layout + "</DockingAdapter>";

            // SecurityElement.Escape turns the five XML special characters into entities so paths
            // are valid inside the quoted attribute. The query is lazy and only runs in
            // string.Join.
            var sessions = this.sessionManager.RecentSessions.Select(
                s => string.Format(
                    "<Session FilePath=\"{0}\"/>",
                    SecurityElement.Escape(s.FilePath)));

            var scripts = this.scriptManager?.RecentScripts.Select(
                s =>
                {
                    var sb = new StringBuilder();

                    sb.AppendLine();
                    sb.Append("      <Script");
                    // LocalPath is stored, not the URI string, and restore turns it back into a
                    // Uri.
                    sb.Append(" FilePath=\"" + SecurityElement.Escape(s.FilePath.LocalPath) + "\"");
                    sb.Append(" ScriptTypeId=\"" + s.ScriptTypeId + "\"");
                    sb.Append(" ScriptLanguage=\"" + s.ScriptLanguage + "\"");
                    // WebName is written so that Encoding.GetEncoding can rebuild the same
                    // encoding on restore.
                    sb.Append(" Encoding=\"" + s.TextEncoding.WebName + "\"");
                    sb.Append("/>");

                    return sb.ToString();
                });

            xml.ChildNodes[1].InnerXml += "<SessionManager><Sessions>" + string.Join(string.Empty, sessions) + "</Sessions></SessionManager>";

            // The line breaks and spaces only indent the saved file; restore reads elements and
            // ignores this whitespace.
            xml.ChildNodes[1].InnerXml += "\r\n" +
                  "  <ScriptManager>\r\n" +
                  "    <Scripts>" + string.Join(string.Empty, scripts ?? Enumerable.Empty<string>()) + "\r\n" +
                  "    </Scripts>\r\n" +
                  "  </ScriptManager>\r\n";

            // Append all changes to the UI settings
            File.WriteAllText(this.userSettingsFile, xml.OuterXml);

            // Save all configurations changes to a different file
            this.configurationSettingsManager.SaveSettings(ConfigurationSettingsPath);
        }

        /// <summary>
        /// Restores the user interface and configuration settings.
        /// </summary>
        public void Restore()
        {
            // The finally block makes configuration settings restore even if the UI restore
            // throws.
            try
            {
                this.RestoreUISettings();
            }
            finally
            {
                this.RestoreConfigurationSettings();
            }
        }

        /// <summary>
        /// Restores the user interface settings.
        /// </summary>
        public void RestoreUISettings()
        {
            // Any failure, such as a missing file on first run or malformed XML, is logged and
            // skips the remaining UI steps, so later sections keep their defaults.
            try
            {
                var xml = XDocument.Load(this.userSettingsFile);

                // Main window and floating window sizes are bounded by the primary screen.
                // Floating positions are checked against the virtual screen.
                var maxHeight = SystemParameters.FullPrimaryScreenHeight;
                var maxWidth = SystemParameters.FullPrimaryScreenWidth;

                // restore main window
                this.RestoreMainWindowState(maxHeight, maxWidth, xml);

                // restore layout
                this.RestoreDockingLayout(maxHeight, maxWidth, xml);

                // restore recent sessions list
                this.RestoreRecentSessionsList(xml);

                // restore recent scripts list
                this.RestoreRecentScriptsList(xml);
            }
            catch (Exception ex)
            {
                TraceLogger.WriteLine("Error restoring user settings: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Restores the configuration settings.
        /// </summary>
        public void RestoreConfigurationSettings()
        {
            TraceLogger.WriteLine("Restoring configuration settings from " + ConfigurationSettingsPath);
            this.configurationSettingsManager.RestoreSettings(
                ConfigurationSettingsPath);
        }

        /// <summary>
        /// Restores the main window.
        /// </summary>
        /// <param name="xml">
        /// The user settings document.
        /// </param>
        private void RestoreMainWindowState(double maxHeight, double maxWidth, XDocument xml)
        {
            var mainWindow = Application.Current.MainWindow;

            var settings = xml.Descendants("MainWindow").FirstOrDefault();
            if (settings != null)
            {
                // A missing or unreadable State defaults to Maximized, so saved bounds apply only
                // when Normal is stored explicitly.
                if (settings.AttributeValue("State", WindowState.Maximized) == WindowState.Normal)
                {
                    mainWindow.WindowState = WindowState.Normal;
                    mainWindow.Left = settings.AttributeValue("Left", mainWindow.Left);
                    mainWindow.Top = settings.AttributeValue("Top", mainWindow.Top);
                    mainWindow.Height = settings.AttributeValue("Height", mainWindow.Height);
                    mainWindow.Width = settings.AttributeValue("Width", mainWindow.Width);
                }
                else
                {
                    mainWindow.WindowState = WindowState.Maximized;
                }
            }

            // after adjusting the height/width, make sure that the window is in view (off the screen and centered if so)
            mainWindow.Top = mainWindow.Top + mainWindow.Height > maxHeight ? (maxHeight - mainWindow.Height) / 2 : mainWindow.Top;
            // A window running past the edge is centered. For example, maxWidth 1920, Width 1000,
            // Left 1200 gives 2200 > 1920, so Left = (1920 - 1000) / 2 = 460.
            mainWindow.Left = mainWindow.Left + mainWindow.Width > maxWidth ? (maxWidth - mainWindow.Width) / 2 : mainWindow.Left;
            // A window larger than the screen gets a negative centered value, and these clamps pin
            // it to 0. For example, Width 2000 on 1920 gives -40, which becomes 0.
            mainWindow.Top = Math.Max(mainWindow.Top, 0);
            mainWindow.Left = Math.Max(mainWindow.Left, 0);
        }

        /// <summary>
        /// Restores the dock panel layout.
        /// </summary>
        /// <param name="xml">
        /// The user settings document.
        /// </param>
        private void RestoreDockingLayout(double maxHeight, double maxWidth, XDocument xml)
        {
            // Virtual screen bounds span all monitors, so a floating window can stay on a
            // secondary monitor.
            var maxScreenHeight = SystemParameters.VirtualScreenHeight;
            var maxScreenWidth = SystemParameters.VirtualScreenWidth;

            var dockingAdapter = xml.Descendants("DockingAdapter").FirstOrDefault();

            if (dockingAdapter == null)
            {
                return;
            }

            var floatingSplitContainers = dockingAdapter.Descendants("RadSplitContainer").Where(
                c => c.Attributes("InitialPosition").Any(
                        a => "FloatingDockable".EqualsOrdinal(a.Value, true))).ToList();

            // clear any serialized tool windows because we will rebuild them ourselves
            foreach (var container in floatingSplitContainers)
            {
                // Panes without a SerializationTag are dropped. Tagged panes stay and are reopened
                // by the show-tool command below.
                container.Descendants("RadDocumentPane").Union(container.Descendants("RadPane")).Where(
                    x => x.Attribute("SerializationTag") == null).ToList().ForEach(
                        p => p.Remove());
            }

            // restore the position and size for floating tool windows within available screen bound.
            foreach (var container in floatingSplitContainers)
            {
                // val is reused for both Y and X, and NaN marks it as not yet parsed.
                double val = double.NaN;
                double height = double.NaN;
                double width = double.NaN;

                // height
                var att = container.Attributes("FloatingHeight")
                    .FirstOrDefault(a => double.TryParse(a.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out height));

                // The first FloatingHeight that parses wins. If none parses, both the height and
                // FloatingY are left untouched.
                if (att != null)
                {
                    height = Math.Min(height, maxHeight);
                    // The value is written back with two decimals in invariant format, for example
                    // 812.5 becomes "812.50".
                    att.Value = "{0:0.00}".FormatInvariant(height);

                    // position
                    att = container.Attributes("FloatingY")
                        .FirstOrDefault(a => double.TryParse(a.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out val));
                    if (att != null)
                    {
                        // For example, screen 1080, height 600, Y 700 gives 1300 > 1080, so Y =
                        // (1080 - 600) / 2 = 240, and negatives become 0.
                        val = val + height > maxScreenHeight ? (maxScreenHeight - height) / 2 : val;
                        att.Value = "{0:0.00}".FormatInvariant(Math.Max(val, 0));
                    }
                }

                // width
                att = container.Attributes("FloatingWidth")
                    .FirstOrDefault(a => double.TryParse(a.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out width));
                if (att != null)
                {
                    // The width is capped at the primary screen width and only then used to check
                    // FloatingX.
                    width = Math.Min(width, maxWidth);
                    att.Value = "{0:0.00}".FormatInvariant(width);

                    // position
                    att = container.Attributes("FloatingX")
                        .FirstOrDefault(a => double.TryParse(a.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out val));
                    if (att != null)
                    {
                        val = val + width > maxScreenWidth ? (maxScreenWidth - width) / 2 : val;
                        att.Value = "{0:0.00}".FormatInvariant(Math.Max(val, 0));
                    }
                }
            }

            // Only the children are concatenated, so the DockingAdapter wrapper added in Save is
            // not passed back to the adapter.
            var layout = string.Concat(dockingAdapter.Nodes().Select(x => x.ToString()));

            // The layout must be applied before the tool windows are opened below.
            this.dockingAdapter.SetLayout(layout);

            // Open all of the tool windows in the layout
            var showToolTran = TransactionManager.TransactionBroker.Create<ShowToolTabTransaction>();
            // Every tagged pane, floating or docked, gets the show command with its tag as the
            // parameter.
            dockingAdapter.Descendants("RadPane").Attributes("SerializationTag").ForEach(
                attr => showToolTran.Command.Execute(attr.Value));
        }

        /// <summary>
        /// Restores the recent sessions list.
        /// </summary>
        /// <param name="xml">
        /// The user settings document.
        /// </param>
        private void RestoreRecentSessionsList(XDocument xml)
        {
            var element = xml.Descendants("SessionManager").FirstOrDefault();
            // A missing SessionManager or Sessions element leaves the recent list unchanged.
            var sessionsSetting = element?.Element("Sessions");
            if (sessionsSetting != null)
            {
                // A Session without FilePath yields an empty path. Entries are added to the
                // existing list with no duplicate check.
                var sessions = sessionsSetting.Elements("Session").Select(e => e.AttributeValue("FilePath", string.Empty));
                foreach (var session in sessions)
                {
                    this.sessionManager.RecentSessions.Add(new Session(session));
                }
            }
        }

        /// <summary>
        /// Restores the recent scripts list.
        /// </summary>
        /// <param name="xml">
        /// The user settings document.
        /// </param>
        private void RestoreRecentScriptsList(XDocument xml)
        {
            var element = xml.Descendants("ScriptManager").FirstOrDefault();
            var scriptsSetting = element?.Element("Scripts");

            if (scriptsSetting != null)
            {
                var scriptItems = scriptsSetting.Elements("Script");

                foreach (var scriptInfo in scriptItems)
                {
                    string filePath = scriptInfo.AttributeValue("FilePath", string.Empty);
                    string scriptTypeId = scriptInfo.AttributeValue("ScriptTypeId", string.Empty);
                    string scriptLanguage = scriptInfo.AttributeValue("ScriptLanguage", string.Empty);
                    string encoding = scriptInfo.AttributeValue("Encoding", string.Empty);
                    // An empty or invalid path makes the Uri constructor throw, and an empty or
                    // unknown encoding makes GetEncoding throw. Either stops the loop, and the
                    // caller logs it.
                    var uri = new Uri(filePath);
                    this.scriptManager.AddScript(uri, scriptTypeId, scriptLanguage, System.Text.Encoding.GetEncoding(encoding));
                }
            }
        }
    }
}
