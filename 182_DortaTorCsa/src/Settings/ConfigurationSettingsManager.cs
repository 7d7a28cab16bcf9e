using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.Settings;
using DortaTor.Csa.UI;

namespace DortaTor.Csa.Settings
{
#pragma warning disable 1591

    #region Configuration Settings Viewmodel
    /// <summary>
    /// Wraps one settings provider for the settings dialog and reports item errors from its nested
    /// view models.
    /// </summary>
    public sealed class ConfigurationSettingsViewModel : ViewModelBase
    {
        readonly ISettingsProvider provider;
        readonly List<ConfigurationSettingViewModel> settingItems;
        readonly ISettingsProviderDetails providerDetails;

        public ConfigurationSettingsViewModel( ISettingsProvider provider )
        {
            provider.AssertNotNull( "provider" );
            ValidationPath = "Application.Settings";
            ((System.Collections.Specialized.INotifyCollectionChanged)Validation.ValidationMessages).CollectionChanged += OnValidationMessagesChanged;
            this.provider = provider;
            providerDetails = provider as ISettingsProviderDetails;
            // View models are built once from the current items; items added to the provider later
            // are not shown.
            settingItems = provider.Settings.Items.Select( s => s.CreateViewModel() ).ToList();
        }

        /// <summary>
        ///Gets the name of the settings provider.
        /// </summary>
        public string SettingsName
        {
            get { return provider.SettingsName; }
        }

        /// <summary>
        /// Gets the settings header.
        /// </summary>
        /// <remarks>
        /// For the SettingsDialog, the value is the Content property of the GroupBox containing the settings provider view.
        /// </remarks>
        public string SettingsHeader
        {
            get { return providerDetails == null ? null : providerDetails.SettingsHeader; }
        }

        /// <summary>
        /// Gets the settings description to put in the SettingsDialog's HTML validation summary.
        /// </summary>
        public string SettingsDescription
        {
            get { return providerDetails == null ? null : providerDetails.SettingsDescription; }
        }

        /// <summary>
        /// Gets the settings's content to display.
        /// </summary>
        public IEnumerable<ConfigurationSettingViewModel> SettingItems
        {
            get { return settingItems.AsEnumerable(); }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has settings item error.
        /// </summary>
        public bool HasItemError
        {
            get
            {
                // Walks the tree depth first with a stack, stopping at the first item with an
                // error.
                var items = new Stack<ConfigurationSettingViewModel>( settingItems );
                while (items.Any())
                {
                    var item = items.Pop();
                    if (item.HasError)
                    {
                        return true;
                    }
                    item.SettingItems.ForEach( items.Push );
                }
                return false;
            }
        }

        /// <summary>
        /// Causes the Settings Manager  to save the settings
        /// </summary>
        public void Save()
        {
            // Items write their values back into the provider settings first, so SaveSettings sees
            // the edited values.
            settingItems.ForEach( i => i.Save() );
            provider.Settings.SaveSettings();
        }

        protected override void Dispose( bool disposing )
        {
            if (disposing)
            {
                ((System.Collections.Specialized.INotifyCollectionChanged)Validation.ValidationMessages).CollectionChanged -= OnValidationMessagesChanged;
                settingItems.ForEach( s => s.Dispose() );
                settingItems.Clear();
            }
            base.Dispose( disposing );
        }

        void OnValidationMessagesChanged( object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args )
        {
            OnPropertyChanged( "HasItemError" );
        }
    }
    #endregion

    /// <summary>
    /// Provides a settings manager
    /// </summary>
    public class ConfigurationSettingsManager : ExtensionPoint
    {
        /// <summary>
        /// Holds providers marked with GlobalSettingsAttribute, from the constructor or registered
        /// later by CheckExtension.
        /// </summary>
        private readonly List<ISettingsProvider> providers = new List<ISettingsProvider>();
        private readonly IGenericFactory factory;
        private bool initDone;
        private Configuration restoredSettings;
        /// <summary>
        /// Maps extension ids to settings names so later lookups and removals can match without
        /// creating a provider again.
        /// </summary>
        private readonly StringKeyDictionary<String> settingsNameLookup = new StringKeyDictionary<string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationSettingsManager"/> class.
        /// </summary>
        public ConfigurationSettingsManager( IGenericFactory factory, IEnumerable<ISettingsProvider> settingsProviders )
            :base( typeof( ISettingsProvider ) )
        {
            factory.AssertNotNull( "factory" );
            this.factory = factory;

            if(settingsProviders != null)
            {
                foreach( var provider in settingsProviders )
                {
                    // Only providers whose type carries GlobalSettingsAttribute, inherited or not,
                    // are kept; others are dropped silently.
                    if(provider.GetType().GetCustomAttributes( typeof( GlobalSettingsAttribute ), true ).Any())
                    {
                        providers.Add( provider );
                    }
                }
            }
        }

        /// <summary>
        /// Gets the loaded settings providers.
        /// </summary>
        public IEnumerable<ISettingsProvider> Providers
        {
            get
            {
                CheckExtensions();
                return providers.AsReadOnly();
            }
        }

        /// <summary>
        /// Gets the settings provider with the provided settings name.
        /// </summary>
        /// <param name="settingsName">Name of the settings to retrieve.</param>
        /// <returns>A settings provider instance or null if one could not be found</returns>
        public ISettingsProvider GetProvider( string settingsName )
        {
            settingsName.AssertNotNullOrEmpty( "settingsName" );
            CheckExtensions();
            // Already loaded providers are tried first; extensions are searched only when none
            // matches.
            ISettingsProvider provider = providers.FirstOrDefault( p => p.SettingsName.EqualsOrdinal( settingsName, true ) );
            if (provider != null)
            {
                return provider;
            }

            var name = string.Empty;
            foreach (var ext in Extensions)
            {
                try
                {
                    // An unseen extension is created once to learn its name; a known one is
                    // compared by its stored name and created again only on a match.
                    if(!settingsNameLookup.TryGetValue(ext.ExtensionId, out name))
                    {
                        provider = factory.GetById<ISettingsProvider>( ext.ExtensionId );
                        settingsNameLookup[ext.ExtensionId] = provider.SettingsName;
                        if (provider.SettingsName.EqualsOrdinal( settingsName, true ))
                            return provider;
                    }

                    // When the lookup missed, name is still empty, so this only matches an empty
                    // settings name, which the check above rules out.
                    if (name.EqualsOrdinal( settingsName, true ))
                        return factory.GetById<ISettingsProvider>( ext.ExtensionId );
                }
                catch (Exception e)
                {
                    // Errors from one extension are logged and the search goes on, unless
                    // RequiresThrow says the error must not be caught.
                    if (e.RequiresThrow())
                    {
                        throw;
                    }
                    TraceLogger.WriteLine( "Error occurred creating a settings provider in extension {0}\n{1}", ext.ExtensionId, e );
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the settings provider that implements <typeparamref name="T"/>.
        /// </summary>
        /// <typeparam name="T">The settings provider type.</typeparam>
        /// <returns>A loaded settings provider of that type, or a newly created one</returns>
        public T GetProvider<T>() where T : ISettingsProvider
        {
            CheckExtensions();
            T provider = providers.OfType<T>().FirstOrDefault();
            // When no loaded provider has this type, a new instance is made, which callers hand
            // back through ReleaseProvider.
            return (provider != null) ? provider : factory.Create<T>();
        }

        /// <summary>
        /// Releases a settings provider.
        /// </summary>
        /// <param name="provider">The provider.</param>
        public void ReleaseProvider( ISettingsProvider provider )
        {
            provider.AssertNotNull( "provider" );
            // Only providers that are not held in the list go back to the factory; releasing a
            // loaded one would break later lookups.
            if (!providers.Contains( provider ))
            {
                factory.Release<ISettingsProvider>( provider );
            }
        }

        /// <summary>
        /// Saves all loaded settings to the provided path.
        /// </summary>
        /// <param name="settingsFilePath">The path to save the settings.</param>
        /// <exception cref="InvalidOperationException">Thrown when settings cannot not be saved</exception>
        public void SaveSettings( string settingsFilePath )
        {
            var preparations = new List<ISavePreparation>();
            try
            {
                var configuration = GetConfiguration( settingsFilePath );
                foreach ( var provider in providers )
                {
                    var prep = provider as ISavePreparation;
                    if (prep != null)
                    {
                        // Each provider is prepared just before its settings are read and always
                        // completed in the finally block, even on failure.
                        prep.PrepareForSave();
                        preparations.Add( prep );
                    }

                    // This match ignores case, as UpdateConfigurationSettings does.
                    if (configuration.Settings.Any( s => s.Name.EqualsOrdinal( provider.Settings.Name, true ) ))
                    {
                        configuration.UpdateConfigurationSettings( provider );
                    }
                    else
                    {
                        configuration.AddConfigurationSettings( provider.Settings );
                    }
                }
                // The file is overwritten in full; settings of providers not loaded remain only
                // because they were read from it in GetConfiguration.
                using (var writer = new StreamWriter( settingsFilePath ))
                {
                    writer.Write( configuration.SerializeToXElement() );
                }
            }
            catch (Exception e)
            {
                // Any failure, including a failed read or write, becomes an
                // InvalidOperationException holding only the inner message.
                throw new InvalidOperationException( StringExtensions.FormatCurrent( "Could not save configuration settings to {0}: {1}", settingsFilePath, e.Message ) );
            }
            finally
            {
                foreach ( var prep in preparations )
                {
                    prep.CompleteSave();
                }
            }
        }

        /// <summary>
        /// Restores all loaded settings to the provided path.
        /// </summary>
        /// <param name="settingsFilePath">The path to save the settings.</param>
        /// <exception cref="InvalidOperationException">Thrown when settings cannot not be saved</exception>
        public void RestoreSettings( string settingsFilePath )
        {
            // This is here due to a delayed extension load taking place, and
            // ExtensionLoaded being raised, prior to the settings file being full loaded. Duh.
            restoredSettings = GetConfiguration( settingsFilePath );
            // The configuration is kept in a field so providers that load later are restored in
            // CheckExtension.
            foreach (var provider in providers)
            {
                TryRestoreSettings( provider );
            }
        }

        /// <summary>
        /// Handles the processing of the extension as it is loaded into the in-memory extension list.
        /// </summary>
        /// <param name="extension">The extension.</param>
        /// <remarks>
        /// Once all extensions are loaded into the <see cref="CSA.Plugins.Extension.ExtensionManager" />,
        /// the process will raise the <see cref="CSA.Plugins.Extension.ExtensionPoint.ExtensionLoaded" />
        /// for any listeners. It will also raise the <see cref="CSA.Plugins.Extension.ExtensionPoint.ExtensionsLoaded" />
        /// event so that any listeners can begin processing all in all loaded extensions.
        /// </remarks>
        protected override void DoProcess( Extension extension )
        {
            // Before the first CheckExtensions pass, newly loaded extensions are left for that
            // pass.
            if (initDone)
            {
                CheckExtension( extension );
            }
        }

        /// <summary>
        /// Handles processing when the extension is removed from the plugin manager.
        /// </summary>
        /// <param name="extension">The extension.</param>
        /// <returns>
        /// true if the extension should be removed from the in-memory extension list
        /// or false if the extension should be served from the in-memory extension
        /// list.
        /// </returns>
        protected override bool DoRemoveExtension( Extension extension )
        {
            string settingsName;
            if (settingsNameLookup.TryGetValue( extension.ExtensionId, out settingsName ))
            {
                // Removes by settings name with ordinal, case-sensitive equality; the list is
                // copied first because providers is changed inside the loop.
                providers.Where( p => p.SettingsName == settingsName ).ToList().ForEach( x => { providers.Remove( x ); } );
                settingsNameLookup.Remove( extension.ExtensionId );
            }
            return true;
        }

        private void TryRestoreSettings( ISettingsProvider provider )
        {
            try
            {
                // Nothing happens until RestoreSettings has run, so providers found earlier keep
                // their defaults.
                if (restoredSettings == null)
                {
                    return;
                }
                // A provider missing from the file is restored from an empty settings block with
                // its own name.
                var setting = restoredSettings.Settings.FirstOrDefault( s => provider.SettingsName.EqualsOrdinal( s.Name, true ) ) ??
                              new ConfigurationSettings( provider.SettingsName );
                provider.Settings.RestoreSettings( setting.SerializeToXElement() );
            }
            catch (Exception e)
            {
                if (e.RequiresThrow())
                {
                    throw;
                }
                TraceLogger.WriteLine( "Error restoring {0} settings: {1}", provider.SettingsName, e );
            }
        }

        private Configuration GetConfiguration( string path )
        {
            Configuration configuration = null;
            try
            {
                // A missing or unreadable file gives a fresh Configuration; read errors are
                // logged, not thrown.
                if (File.Exists( path ))
                {
                    using (var reader = new StreamReader( path ))
                    {
                        configuration = reader.ReadToEnd().DeserializeFromXmlString<Configuration>();
                    }
                }
            }
            catch (Exception e)
            {
                if (e.RequiresThrow())
                {
                    throw;
                }
                TraceLogger.WriteLine( "Error loading settings file \"{0}\": {1}", path, e.Message );
            }
            configuration = configuration ?? new Configuration();

            foreach ( var provider in providers )
            {
                // Every loaded provider is given at least an empty entry, so later lookups by name
                // find one.
                if (configuration.Settings == null || !configuration.Settings.Any( s => provider.SettingsName.EqualsIgnoreCase( s.Name ) ))
                {
                    configuration.AddConfigurationSettings( new ConfigurationSettings( provider.SettingsName ) );
                }
            }
            return configuration;
        }

        private void CheckExtensions()
        {
            if (initDone)
            {
                return;
            }
            foreach (var extension in Extensions)
            {
                try
                {
                    CheckExtension( extension );
                }
                catch (Exception e)
                {
                    if (e.RequiresThrow())
                    {
                        throw;
                    }
                    TraceLogger.WriteLine( "Error occurred registering a settings provider in extension {0}\n{1}", extension.ExtensionId, e );
                }
            }
            // Set only after the pass, so an exception that must be rethrown leaves the pass to
            // run again on the next call.
            initDone = true;
        }

        private void CheckExtension( Extension ext )
        {
            // An extension whose implementation is already loaded is skipped, so no provider is
            // added twice.
            if (providers.Any( p => ext.IsImplemention( p.GetType() ) ))
            {
                return;
            }

            var t = ext.Implementation.GetCustomAttributes( typeof( GlobalSettingsAttribute ), true ).Any();

            // We are only concerned with settings that are global in nature
            if (!t)
            {
                return;
            }

            var provider = factory.GetById<ISettingsProvider>( ext.ExtensionId );
            // Restored before being added to the list, so providers are never seen with unrestored
            // settings.
            TryRestoreSettings( provider );
            providers.Add( provider );
            if (!settingsNameLookup.ContainsKey( ext.ExtensionId ))
                settingsNameLookup[ext.ExtensionId] = provider.SettingsName;
        }
    }
}
#pragma warning restore 1591
