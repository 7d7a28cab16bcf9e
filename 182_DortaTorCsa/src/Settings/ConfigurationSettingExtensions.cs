/*
 * Extension methods that build and edit a tree of configuration settings. They append a settings
 * group to a Configuration, find settings and child values by case-insensitive name, and add,
 * insert and remove child items. They also create "add row" functions that build a new row with
 * fixed child items and then attach a widget and validator to each child. Finally, they replace a
 * named group with a provider's current settings. Adds and removes never edit an array in place.
 * Each one builds a new array with LINQ from the Items view and assigns it back through Item. The
 * public AddItem overloads all go through the private AddItem helper at the end.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;
using DortaTor.Csa.Logging;

namespace DortaTor.Csa.Settings
{
    public static class ConfigurationSettingExtensions
	{
        /// <summary>
        /// Both arguments must be non-null. The group is always appended at the end, and a null
        /// Settings array becomes a one-element array. No name check is made, so adding a group
        /// whose name already exists leaves two entries with that name.
        /// </summary>
        public static void AddConfigurationSettings( this Configuration configuration, ConfigurationSettings settings )
        {
            configuration.AssertNotNull( "configuration" );
            settings.AssertNotNull( "settings" );

            var newSettings = new[] { settings };

            if (configuration.Settings == null)
            {
                configuration.Settings = newSettings;
            }
            else
            {
                configuration.Settings = configuration.Settings.Concat( newSettings ).ToArray();
            }
        }

		/// <summary>
		// Get the setting with a matching case-insensitive name
		/// </summary>
		/// <param name="name">The name of the setting being retrieved.</param>
		/// <returns>If a setting is found, the setting else <c>null</c></returns>
        public static ConfigurationSetting GetSetting( this IEnumerable<ConfigurationSetting> settings, string name )
		{
			// Returns the first match only, so with duplicate names the later entries are never
			// found. Because the match ignores case, "enabled" finds a child named "Enabled".
			return settings.FirstOrDefault( s => s.Name.EqualsOrdinal( name, true ) );
		}

		/// <summary>
		// Get the configuration setting value with a matching case-insensitive name
		/// </summary>
		/// <param name="name">The name of the setting being retrieved.</param>
		/// <returns>If a setting is found, the setting's value; otherwise <c>null</c></returns>
        [SuppressMessage( "Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Returns null if there is no setting with this name" )]
		public static string GetValue( this IEnumerable<ConfigurationSetting> settings, string name )
		{
			// Uses the same lookup as GetSetting. A null result means either that no setting
			// matched or that the matching setting's Value is null, and callers cannot tell these
			// apart.
			var setting = settings.FirstOrDefault( s => s.Name.EqualsOrdinal( name, true ) );
			return setting != null ? setting.Value : null;
		}

		/// <summary>
		// Get the configuration setting value with a matching case-insensitive name
		/// </summary>
		/// <param name="name">The name of the setting being retrieved.</param>
		/// <returns>If a setting is found, the setting's value; otherwise <c>null</c></returns>
        [SuppressMessage( "Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Returns null if there is no setting with this name" )]
		public static string GetValue( this ConfigurationSetting setting, string name )
		{
			// Searches only the direct children of this one setting, not deeper levels. A null
			// setting yields null rather than throwing.
			var item = setting == null ? null : setting.Items.FirstOrDefault( s => s.Name.EqualsOrdinal( name, true ) );
			return item != null ? item.Value : null;
        }
        #region IConfigurationSettingsItem

        /// <summary>
        /// Appends the setting at the end and returns it so calls can be chained. Unlike the
        /// ConfigurationSetting overload, this one does not assign Parent.
        /// </summary>
        public static ConfigurationSetting AddItem( this ConfigurationSettings item, ConfigurationSetting setting )
        {
            item.Item = AddItem( item.Items, setting, false ).ToArray();
            return setting;
        }

        /// <summary>
        /// When addToStart is true the setting becomes the first item; otherwise it is appended.
        /// </summary>
        public static ConfigurationSetting AddItem( this ConfigurationSettings item, ConfigurationSetting setting, bool addToStart )
        {
            item.Item = AddItem( item.Items, setting, addToStart ).ToArray();
            return setting;
        }

        public static void RemoveItem( this ConfigurationSettings item, ConfigurationSetting setting )
        {
            // Removes every item that Equals the given setting, so all duplicates go at once.
            item.Item = item.Items.Where( i => !i.Equals( setting ) ).ToArray();
        }

        public static void RemoveItem( this ConfigurationSettings item, string name )
        {
            // Removes every item whose name matches, ignoring case, not just the first one.
            item.Item = item.Items.Where( i => !i.Name.EqualsOrdinal( name, true ) ).ToArray();
        }
        #endregion

        #region ConfigurationSetting items
        public static ConfigurationSetting AddItem( this ConfigurationSetting item, ConfigurationSetting setting )
        {
            item.Item = AddItem( item.Items, setting, false ).ToArray();
            // Links the child back to this setting. Among the add and insert methods here, only
            // this one sets Parent.
            setting.Parent = item;
            return setting;
        }

        public static void InsertItem( this ConfigurationSetting item, int index, ConfigurationSetting setting )
        {
            // An index at or past the end appends the setting. Otherwise the first index items are
            // taken, then the setting, then the rest. For example, with items [a, b, c] and index
            // 1 the result is [a, new, b, c]. A negative index makes Take yield nothing and Skip
            // yield everything, so the setting lands first. Parent is not set.
            item.Item = index >= item.Item.Length
                ? item.Item.Concat( new[] { setting } ).ToArray()
                : item.Item.Take( index ).Concat( new[] { setting } ).Concat( item.Items.Skip( index ) ).ToArray();
        }

        public static void RemoveItem( this ConfigurationSetting item, ConfigurationSetting setting )
        {
            item.Item = item.Items.Where( i => !i.Equals( setting ) ).ToArray();
        }

        public static void RemoveItem( this ConfigurationSetting item, string name )
        {
            item.Item = item.Items.Where( i => !i.Name.EqualsOrdinal( name, true ) ).ToArray();
        }
        #endregion

        #region Add Row
        [SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Arguments are validated by SetWidgetsAndValidation" )]
        [SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Arguments are validated by SetWidgetsAndValidation" )]
        [SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "Arguments are validated by SetWidgetsAndValidation" )]
        [SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "3", Justification = "Arguments are validated by SetWidgetsAndValidation" )]
        public static Func<IEnumerable<ConfigurationSetting>, ConfigurationSetting> GetAddRowFunction( this string settingName, Func<string, ValidationResult> nameValidation, Func<string, ValidationResult> uriValidation,
            Widgets widget, string instructions )
        {
            // The returned function ignores its settings argument and builds a fresh row on every
            // call. The row has an empty Name and Source, and Enabled set to "True", which is the
            // text bool.ToString gives. Widgets are attached only after the children exist,
            // because the setter looks them up by name.
            return settings =>
            {
                var result = new ConfigurationSetting( settingName );
                result.AddItem( new ConfigurationSetting( "Name", string.Empty ) );
                result.AddItem( new ConfigurationSetting( "Source", string.Empty ) );
                result.AddItem( new ConfigurationSetting( "Enabled", true.ToString() ) );
                SetWidgetsAndValidation( nameValidation, uriValidation, widget, instructions, result );
                return result;
            };
        }

        /// <summary>
        /// Returns an authenticated Add Row Function for <seealso cref="ConfigurationSettingViewModel"/>
        /// </summary>
        /// <param name="settingName">The name of the configuration setting.</param>
        /// <param name="nameValidation">The name validation action.</param>
        /// <param name="uriValidation">The URI validation action.</param>
        /// <param name="instructions">The instructions displayed in the widget</param>
        /// <returns>A function to add a new setting</returns>
        public static Func<IEnumerable<ConfigurationSetting>, ConfigurationSetting> GetAuthenticatedAddRowFunction( this string settingName, Func<string, ValidationResult> nameValidation,
			Func<string, ValidationResult> uriValidation, string instructions)
		{
			// Builds the same row as GetAddRowFunction plus empty Username and ApiKey children. It
			// uses the authenticated setter, which takes no widget, so Source always gets a
			// TextBox.
			return settings =>
			{
				var result = new ConfigurationSetting( settingName );
				result.AddItem( new ConfigurationSetting( "Name", string.Empty ) );
				result.AddItem( new ConfigurationSetting( "Source", string.Empty ) );
				result.AddItem( new ConfigurationSetting( "Username", string.Empty ) );
				result.AddItem( new ConfigurationSetting( "ApiKey", string.Empty ) );
				result.AddItem( new ConfigurationSetting( "Enabled", true.ToString() ) );
				SetAuthenticatedWidgetsAndValidation( nameValidation, uriValidation, instructions, result );
				return result;
			};
		}
		#endregion

		#region Widget and Validation
        [SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "widget", Justification = "UI.Widgets is an enum so it can't be null" )]
        public static void SetWidgetsAndValidation( Func<string, ValidationResult> nameValidation, Func<string, ValidationResult> uriValidation,
            Widgets widget, string instructions, params ConfigurationSetting[] settings )
        {
            // A null params array is treated as empty. Name gets a TextBox checked by
            // nameValidation, Enabled gets a CheckBox with an EmptyValidator, and Source gets the
            // caller's widget checked by uriValidation.
            foreach (var setting in settings ?? Enumerable.Empty<ConfigurationSetting>())
            {
                setting.Items.GetSetting( "Name" ).RunIfType<ConfigurationSetting>( x => x.SetUnserializedProperties<string>( Widgets.TextBox, new ActionValidator<string>( nameValidation ) ) );
                setting.Items.GetSetting( "Enabled" ).RunIfType<ConfigurationSetting>( x => x.SetUnserializedProperties<string>( Widgets.CheckBox, new EmptyValidator<string>() ) );
                setting.Items.GetSetting( "Source" ).RunIfType<ConfigurationSetting>( x =>
                {
					x.SetUnserializedProperties<string>( widget, new ActionValidator<string>( uriValidation ) );
					x.Instructions = "Select a location on local disk, portable storage, or network share that ACE packages can be loaded from.";
				} );
            }
        }

        public static void SetAuthenticatedWidgetsAndValidation( Func<string, ValidationResult> nameValidation, Func<string, ValidationResult> uriValidation, string instructions,
            params ConfigurationSetting[] settings )
        {
            // A null params array is treated as empty. Name and Enabled are set up as in
            // SetWidgetsAndValidation. Source gets a TextBox checked by uriValidation and shows
            // the caller's instructions.
            foreach (var setting in settings ?? Enumerable.Empty<ConfigurationSetting>())
            {
                setting.Items.GetSetting("Name").RunIfType<ConfigurationSetting>( x => x.SetUnserializedProperties<string>( Widgets.TextBox, new ActionValidator<string>( nameValidation ) ) );
                setting.Items.GetSetting("Enabled").RunIfType<ConfigurationSetting>( x => x.SetUnserializedProperties<string>( Widgets.CheckBox, new EmptyValidator<string>() ) );
                setting.Items.GetSetting("Source").RunIfType<ConfigurationSetting>( x =>
                {
					x.SetUnserializedProperties<string>( Widgets.TextBox, new ActionValidator<string>( uriValidation ) );
                    x.Instructions = instructions;
                } );
				// Username and ApiKey get a TextBox with an EmptyValidator and fixed instruction
				// text.
				setting.Items.GetSetting("Username").RunIfType<ConfigurationSetting>( x =>
				{
                    x.SetUnserializedProperties<string>( Widgets.TextBox, new EmptyValidator<string>() );
                    x.Instructions = "Enter the username for authentication.";
                } );
				setting.Items.GetSetting("ApiKey").RunIfType<ConfigurationSetting>( x =>
				{
                    x.SetUnserializedProperties<string>( Widgets.TextBox, new EmptyValidator<string>() );
                    x.Instructions = "Set/Update your API key for authenticated access to this NuGet feed (Key stored as encrypted value, field will appear blank after being set)";
                } );
            }
        }
        #endregion

        /// <summary>
        /// Both arguments must be non-null. Groups that match the provider's settings name are
        /// swapped for the provider's own Settings object.
        /// </summary>
        public static void UpdateConfigurationSettings( this Configuration configuration, ISettingsProvider provider )
        {
            configuration.AssertNotNull( "configuration" );
            provider.AssertNotNull( "provider" );

            string providerName = provider.Settings.Name;

            int index = 0;
            // With no groups there is nothing to replace, so the method returns without adding
            // anything. The settings manager adds missing groups through AddConfigurationSettings
            // instead.
            if (configuration.Settings == null)
            {
                return;
            }
            // The index counts positions as the loop walks the array. Every group whose name
            // matches, ignoring case, is replaced in place, so duplicate entries all end up
            // pointing at the same provider instance.
            foreach (var setting in configuration.Settings)
            {
                if( setting.Name.EqualsOrdinal( providerName, true ) )
                {
                    configuration.Settings[index] = provider.Settings;
                }
                ++index;
            }
        }

        /// <summary>
        /// A null setting returns the items unchanged, and null items give a one-element array
        /// holding the setting. The items are copied with ToArray before the setting is placed at
        /// the start or the end.
        /// </summary>
        private static IEnumerable<ConfigurationSetting> AddItem( IEnumerable<ConfigurationSetting> items, ConfigurationSetting setting, bool addToStart )
        {
            if (setting == null)
            {
                return items;
            }
            var newSetting = new[] { setting };
            if (addToStart)
            {
                return items != null ? items.ToArray().Prepend( newSetting ).ToArray() : newSetting;
            }

            return items != null ? items.ToArray().Concat( newSetting ).ToArray() : newSetting;
        }
    }
}
