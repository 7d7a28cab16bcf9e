/*
 * Keeps a list of per-channel sample ranges as child rows of a parent configuration setting and
 * reads them back as UserDefinedRange values. The constructor checks its arguments, builds the
 * channel drop-down choices, then registers add, remove and validation callbacks on the parent and
 * re-applies editors to rows that already exist. Each row holds Name, StartIndex and
 * MaxSampleCount values. A dictionary records which channels a row has selected: RestoreRow sets
 * entries and RemoveRowAction clears them. Enumeration skips any row whose values are missing or
 * not integers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Settings;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.Analyzers
{
   /// <summary>
  /// User defined range settings for frequency range attenuation.
  /// </summary>
  public class UserDefinedRanges : ISettingsProviderDetails, IEnumerable<UserDefinedRange>
  {
    private const string ChannelNameSettingName = "ChannelName";
    private const string StartIndexSettingName = "StartIndex";
    private const string MaxSampleCountSettingName = "MaxSampleCount";
    private readonly UniqueNamer namer;
    private readonly IEnumerable<string> availableChannels;
    private Dictionary<string, bool> channelActiveDictionary = new Dictionary<string, bool>();
    private VirtualEnumerationValidator<string> channelNameValidator;
    private ConfigurationSetting parent;

    /// <summary>
    /// Initializes a new instance of the <see cref="UserDefinedRanges"/> class.
    /// </summary>
    /// <param name="parent">The parent for these settings</param>
    /// <param name="name">The name the ranges will assume.</param>
    /// <param name="availableChannels">The channels to which the ranges can be applied.</param>
    public UserDefinedRanges(ConfigurationSetting parent, string name, IEnumerable<string> availableChannels)
    {
      name.AssertNotNullOrEmpty(nameof(name));
      availableChannels.AssertNotNull(nameof(availableChannels));
      parent.AssertNotNull(nameof(parent));
      // The channel sequence is stored as given and is enumerated more than once inside
      // PopulateChannelValidator.
      this.availableChannels = availableChannels;
      this.PopulateChannelValidator();
      this.namer = new UniqueNamer();
      this.SettingsName = name;
      this.parent = parent;
      // This must run last, because RestoreRow uses the channel validator, the dictionary, the
      // namer and the parent, and all of these are set above.
      this.InitializeSettings();
    }

    /// <summary>
    /// Gets the <see cref="ConfigurationSettings"/>.
    /// </summary>
    public ConfigurationSettings Settings => new ConfigurationSettings(this.SettingsName, Enumerable.Repeat(this.parent, 1));

    /// <summary>
    /// Gets the description.
    /// </summary>
    public string SettingsDescription => "Configuration settings for frequency range attenuation. Configure ranges of frequencies for attenuation.";

    /// <summary>
    /// Gets the header.
    /// </summary>
    public string SettingsHeader => "Frequency Capture Ranges";

    /// <summary>
    /// Gets the settings name.
    /// </summary>
    public string SettingsName { get; }

    /// <summary>
    /// Gets the enumerator.
    /// </summary>
    /// <returns>the enumerator</returns>
    public IEnumerator<UserDefinedRange> GetEnumerator()
    {
      // A row is yielded only when its Name is non-empty and both numeric values parse as int. For
      // example, StartIndex "10" with MaxSampleCount "abc" is skipped without any error.
      foreach (var row in this.parent.Items)
      {
        var channelName = row.GetValue("Name");

        if (string.IsNullOrEmpty(channelName))
        {
          continue;
        }

        if (!int.TryParse(row.GetValue(StartIndexSettingName), out var startIndex))
        {
          continue;
        }

        if (!int.TryParse(row.GetValue(MaxSampleCountSettingName), out var maxSampleCount))
        {
          continue;
        }

        yield return new UserDefinedRange(channelName, startIndex, maxSampleCount);
      }
    }

    /// <summary>
    /// Gets the enumerator.
    /// </summary>
    /// <returns>the enumerator</returns>
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    /// <summary>
    /// Populates the channel validator.
    /// </summary>
    private void PopulateChannelValidator()
    {
      // The dictionary is rebuilt from scratch, so its keys are exactly the current channel
      // choices.
      this.channelActiveDictionary.Clear();

      // With no channels, the drop-down offers a single "None" entry, so a new row's default value
      // is still a valid choice.
      if (!this.availableChannels.Any())
      {
        this.channelActiveDictionary.Add("None", false);

        this.channelNameValidator = new VirtualEnumerationValidator<string>(new[] { new EnumerationElement<string>("None", "None") });
        return;
      }

      var channelEnums = this.availableChannels.Select(cha => new EnumerationElement<string>(cha, cha));

      this.channelNameValidator = new VirtualEnumerationValidator<string>(channelEnums);

      // Dictionary.Add throws if availableChannels contains the same name twice.
      this.availableChannels.ForEach(channel => this.channelActiveDictionary.Add(channel, false));
    }

    /// <summary>
    /// Initializes the settings.
    /// </summary>
    private void InitializeSettings()
    {
      this.parent.Instructions = "Range selection allows the user to specify a specific range per channel. Ensure that the channel name matches that of a specific channel.";
      // From here on, the parent calls these three methods whenever a row is added, removed or
      // validated.
      this.parent.SetCollectionInformation(true, true, this.AddRowFunction, this.RemoveRowAction, this.ValidationFunction);
      foreach (var item in this.parent.Items)
      {
        this.RestoreRow(item);
      }
    }

    private void RemoveRowAction(string setting)
    {
      // The row's channel is read before RemoveItem, because the row can no longer be found once
      // it has been removed.
      var channel = this.parent.Items.FirstOrDefault(x => string.Equals(x.Name, setting, StringComparison.Ordinal))?.GetValue("Name");
      this.parent.RemoveItem(setting);
      this.namer.RemoveName(setting);
      // The channel selected by the removed row is marked inactive; unknown channels add no entry.
      if (channel != null && this.channelActiveDictionary.ContainsKey(channel))
      {
        this.channelActiveDictionary[channel] = false;
      }
    }

    private void RestoreRow(ConfigurationSetting row)
    {
      var setting = row.Items.GetSetting("Name");

      if (setting != null)
      {
        setting.SetUnserializedProperties(Widgets.DropDownListBox, this.channelNameValidator);
        // The namer records the row's own name, not the channel it selects, so later rows added by
        // AddRowFunction get different row names.
        this.namer.AddUsedName(row.Name);
      }

      // StartIndex and MaxSampleCount both accept integers from 0 up to int.MaxValue.
      row.Items.GetSetting(StartIndexSettingName)
        ?.SetUnserializedProperties(Widgets.TextBox, new VirtualRangeValidator<int>(0, int.MaxValue, 1));

      var setting2 = row.Items.GetSetting(StartIndexSettingName)
        ?.SetUnserializedProperties(Widgets.NumericUpDown, new VirtualRangeValidator<int>(0, int.MaxValue, 1));

      if (setting2 != null)
      {
        setting2.DisplayName = StartIndexSettingName;
      }

      row.Items.GetSetting(MaxSampleCountSettingName)
        ?.SetUnserializedProperties(Widgets.TextBox, new VirtualRangeValidator<int>(0, int.MaxValue, 1));

      var setting3 = row.Items.GetSetting(MaxSampleCountSettingName)
        ?.SetUnserializedProperties(Widgets.NumericUpDown, new VirtualRangeValidator<int>(0, int.MaxValue, 1));

      if (setting3 != null)
      {
        setting3.DisplayName = MaxSampleCountSettingName;
      }

      // Any channel other than "None" (compared case-insensitively) is marked active. Setting
      // through the indexer adds a new key if the value is not among the available channels.
      if (!setting.Value.Equals("None", StringComparison.OrdinalIgnoreCase))
      {
        this.channelActiveDictionary[setting.Value] = true;
      }
    }

    private ConfigurationSetting AddRowFunction(IEnumerable<ConfigurationSetting> currentItems)
    {
      // Every new row starts from the base name "Channel_Name", which the namer makes unique
      // against the names it has already recorded.
      var name = "Channel_Name";
      name = this.namer.CheckAndRename(name);

      var newRowItem = new ConfigurationSetting(name);

      newRowItem.AddItem(new ConfigurationSetting("Name", "None"));
      newRowItem.AddItem(new ConfigurationSetting(StartIndexSettingName, "0"));
      newRowItem.AddItem(new ConfigurationSetting(MaxSampleCountSettingName, "1000"));

      // The new row gets the same editors and validators as restored rows. Its "None" channel
      // leaves the dictionary unchanged.
      this.RestoreRow(newRowItem);

      return newRowItem;
    }

    private ValidationResult ValidationFunction(ConfigurationSetting setting, string settingName)
    {
      // A null value is treated as empty, so it is compared against other rows' Name values as "".
      settingName = settingName ?? string.Empty;

      var rows = this.parent.Items
        .Select(x => x.Items.GetSetting("Name"));
      if (rows == null || !rows.Any())
      {
        return ValidationResult.Success;
      }

      // Only other rows' Name settings whose value equals the incoming string (ordinal) remain.
      // For example, with rows "ch1" and "ch2", setting the first row to "ch2" leaves one match,
      // which gives the duplicate error.
      rows = rows
        .Where(y => !Equals(y, setting) && settingName.EqualsOrdinal(y.Value)) ?? Enumerable.Empty<ConfigurationSetting>();
      if (!rows.Any())
      {
        return ValidationResult.Success;
      }

      return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.DuplicateError, $@"There is already range named {settingName}.");
    }
  }
}
