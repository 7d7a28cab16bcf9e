/*
 * Keeps user-defined spur rows under a parent configuration setting and reads them back as
 * UserDefinedSpur values for FFT analysis. Each row has Name, Frequency, SingleSideBand, Units and
 * two flags. The constructor installs add, remove and validation callbacks on the parent and
 * re-applies editors to existing rows. The validation callback rejects empty values and duplicate
 * spur names. It also keeps three caches, keyed by row name, of each row's last validated Units,
 * SingleSideBand and Name, so that editing one field can be checked against its sibling, for
 * example requiring an integer band when units are Bins. RemoveRowAction drops a row's cache
 * entries and its name in the namer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Settings;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;
using DortaTor.Csa.Analysis.Enumerations;

namespace DortaTor.Csa.Evaluation.Analyzers
{
  /// <summary>
  /// User defined spur settings provider.
  /// </summary>
  internal class UserDefinedSpurs : ISettingsProviderDetails, IEnumerable<UserDefinedSpur>
  {
    /// <summary>
    /// These three caches are keyed by the parent row's name, such as "Spur_Parent". They are
    /// filled on a row's first validation and updated by later validations.
    /// </summary>
    private Dictionary<string, string> spurUnits = new Dictionary<string, string>();

    private Dictionary<string, string> spurSsbValues = new Dictionary<string, string>();
    private Dictionary<string, string> spurNames = new Dictionary<string, string>();

    /// <summary>
    /// The one static validator is shared by all instances. Its values are SsbUnit names, which is
    /// the text GetEnumerator parses back with Enum.TryParse.
    /// </summary>
    private static readonly VirtualEnumerationValidator<string> UnitValidator = new VirtualEnumerationValidator<string>(new List<EnumerationElement<string>>
      {
        new EnumerationElement<string>("Bins", SsbUnit.Bins.ToString()),
        new EnumerationElement<string>("MHz", SsbUnit.MHz.ToString())
      });

    private readonly ConfigurationSetting parent;
    private readonly UniqueNamer namer;

    /// <summary>
    /// Initializes a new instance of the <see cref="UserDefinedSpurs"/> class.
    /// </summary>
    /// <param name="parent">
    /// The parent.
    /// </param>
    /// <param name="name">
    /// name
    /// </param>
    public UserDefinedSpurs(ConfigurationSetting parent, string name)
    {
      name.AssertNotNullOrEmpty(nameof(name));
      // Spur names are tracked with invariant-culture comparison, and "_" is passed as the namer's
      // separator.
      this.namer= new UniqueNamer(StringComparer.InvariantCulture, "_");
      this.parent = parent;
      // SettingsName is not read during initialization, so it can be assigned afterwards.
      this.InitializeSettings();
      this.SettingsName = name;
    }

    /// <summary>
    /// Gets settings in a collection.
    /// </summary>
    public ConfigurationSettings Settings => new ConfigurationSettings(this.SettingsName, Enumerable.Repeat(this.parent, 1));

    /// <summary>
    /// Gets the description.
    /// </summary>
    public string SettingsDescription => "Configure spurs to be included in the FFT analysis and define how spurs affect analysis.";

    /// <summary>
    /// Gets the header.
    /// </summary>
    public string SettingsHeader => "Custom FFT Spur Settings";

    /// <summary>
    /// Gets the settings name.
    /// </summary>
    public string SettingsName { get; }

    /// <summary>
    /// The spur settings.
    /// </summary>
    /// <returns>The spur settings</returns>
    public IEnumerator<UserDefinedSpur> GetEnumerator()
    {
      // A row is skipped unless Units parses as an SsbUnit, SingleSideBand as a double and both
      // flags as bool. The defaults written by AddRowFunction ("Bins", "5", "True") all pass.
      foreach (var row in this.parent.Items)
      {
        if (!Enum.TryParse(row.GetValue("Units"), out SsbUnit units))
        {
          continue;
        }

        if (!double.TryParse(row.GetValue("SingleSideBand"), out var singleSideBand))
        {
          continue;
        }

        if (!bool.TryParse(row.GetValue("IsExcludedFromNoise"), out var isExcludedFromNoise))
        {
          continue;
        }

        if (!bool.TryParse(row.GetValue("IsEnabled"), out var isEnabled))
        {
          continue;
        }

        // Name and Frequency are passed on as raw text without parsing, because the instructions
        // allow the frequency to be an expression such as "2F1".
        yield return new UserDefinedSpur(row.GetValue("Name"), row.GetValue("Frequency (MHz)"), singleSideBand, units, isExcludedFromNoise, isEnabled);
      }
    }

    /// <summary>
    /// The get enumerator.
    /// </summary>
    /// <returns>
    /// The <see cref="IEnumerator"/>.
    /// </returns>
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }

    /// <summary>
    /// Initializes the settings.
    /// </summary>
    private void InitializeSettings()
    {
      this.parent.Instructions = 
        "Add custom spurs to the FFT analysis and define how they should affect the analysis calculations. " +
        "Worst other will not be included in the results when custom spurs are enabled. "+
        "You can write an expression for the frequency including spur names such as \"F1\" for the first " +
        "harmonic and \"2F1\" for the second harmonic. The frequencies are in MHz.";
      // From here on, the parent calls these three methods whenever a row is added, removed or
      // validated.
      this.parent.SetCollectionInformation(
        true,
        true,
        this.AddRowFunction,
        this.RemoveRowAction,
        this.CustomSpurValidationFunction);
      // Each existing row gets its editors re-applied, and its spur name is recorded in the namer.
      foreach (var item in this.parent.Items)
      {
        this.RestoreRow(item);
      }
    }

    /// <summary>
    /// The restore row.
    /// </summary>
    /// <param name="row">
    /// The row.
    /// </param>
    private void RestoreRow(ConfigurationSetting row)
    {
      row.Items.GetSetting("Name")
        ?.SetUnserializedProperties(Widgets.TextBox, new EmptyValidator<string>());

      var setting = row.Items.GetSetting("Name");

      if (setting != null)
      {
        // The namer holds spur Name values, not row names. RemoveRowAction frees a name the same
        // way, by reading the row's Name value.
        this.namer.AddUsedName(setting.Value);
      }

      row.Items.GetSetting("Frequency (MHz)")
        ?.SetUnserializedProperties(Widgets.TextBox, new EmptyValidator<string>());

      // The band accepts doubles from 0 upward here. Whether it must be an integer, when units are
      // Bins, is checked separately in CustomSpurValidationFunction.
      var setting2 = row.Items.GetSetting("SingleSideBand")
        ?.SetUnserializedProperties(
          Widgets.NumericUpDown,
          new VirtualRangeValidator<double>(0d, double.MaxValue, 1d));

      if (setting2 != null)
      {
        setting2.DisplayName = "Single Side Band";
      }

      row.Items.GetSetting("Units")
        ?.SetUnserializedProperties(Widgets.DropDownListBox, UnitValidator);

      var setting3 = row.Items.GetSetting("IsExcludedFromNoise")
        ?.SetUnserializedProperties(Widgets.CheckBox, new EmptyValidator<bool>());

      if (setting3 != null)
      {
        setting3.DisplayName = "Excluded From Noise";
      }

      var setting4 = row.Items.GetSetting("IsEnabled")
        ?.SetUnserializedProperties(Widgets.CheckBox, new EmptyValidator<bool>());

      if (setting4 != null)
      {
        setting4.DisplayName = "Enabled";
      }

      // Names are listed in reverse display order and given indices counting down from 5, so Name
      // targets index 0 and IsEnabled index 5.
      var settings = new[] { "IsEnabled", "IsExcludedFromNoise", "Units", "SingleSideBand", "Frequency (MHz)", "Name" };
      var i = settings.Length - 1;

      foreach (var settingName in settings)
      {
        row.SwapToIndex(settingName, i--);
      }
    }

    /// <summary>
    /// The remove row action.
    /// </summary>
    /// <param name="setting">
    /// The setting.
    /// </param>
    private void RemoveRowAction(string setting)
    {
      // The row is looked up and its spur name read before removal, because neither can be reached
      // once RemoveItem has run.
      var row = this.parent.Items.GetSetting(setting);
      var spurName = row.Items.GetSetting("Name").Value;
      this.parent.RemoveItem(row);
      // The spur name is freed in the namer, and the row's entries in the three caches, keyed by
      // parent row name, are dropped.
      this.namer.RemoveName(spurName);
      this.spurUnits.Remove(setting);
      this.spurSsbValues.Remove(setting);
      this.spurNames.Remove(setting);
    }

    /// <summary>
    /// The add row function.
    /// </summary>
    /// <param name="currentItems">
    /// The current items.
    /// </param>
    /// <returns>
    /// The <see cref="ConfigurationSetting"/>.
    /// </returns>
    private ConfigurationSetting AddRowFunction(IEnumerable<ConfigurationSetting> currentItems)
    {
      // The base name "Spur" is made unique by the namer. That unique name becomes the spur's Name
      // value.
      var name = "Spur";
      name = this.namer.CheckAndRename(name);

      // The row's own name adds "_Parent", and the validation caches are keyed by this row name.
      var newRowItem = new ConfigurationSetting(name + "_Parent");

      newRowItem.AddItem(new ConfigurationSetting("Name", name));
      newRowItem.AddItem(new ConfigurationSetting("Frequency (MHz)", "0"));
      newRowItem.AddItem(new ConfigurationSetting("SingleSideBand", "5"));
      newRowItem.AddItem(new ConfigurationSetting("Units", SsbUnit.Bins.ToString()));
      newRowItem.AddItem(new ConfigurationSetting("IsExcludedFromNoise", true.ToString()));
      var toggleSetting = newRowItem.AddItem(new ConfigurationSetting("IsEnabled", true.ToString()));
      toggleSetting.DisplayName = "Enabled";

      // RestoreRow records the new spur name in the namer, so the next added row gets a different
      // name.
      this.RestoreRow(newRowItem);

      return newRowItem;
    }

    /// <summary>
    /// The custom spur validation function.
    /// </summary>
    /// <param name="setting">
    /// The setting.
    /// </param>
    /// <param name="s">
    /// The value to validate.
    /// </param>
    /// <returns>
    /// The <see cref="ValidationResult"/>.
    /// </returns>
    private ValidationResult CustomSpurValidationFunction(ConfigurationSetting setting, string s)
    {
      // A null or empty value fails before any other check, whichever field is being validated.
      if (string.IsNullOrEmpty(s))
      {
        return new ValidationResult(
          ValidationMessageType.Error,
          ValidationMessageCode.ValueRequired,
          $@"Value is Required!");
      }

      var rows =
        this.parent.Items.Select(x => x.Items.GetSetting("Name"))
          .Where(y => !Equals(y, setting) && s.EqualsOrdinal(y.Value))
        ;
      // The scan over all rows' Name values applies when a Name field is validated, or when the
      // setting sits directly under "UserDefinedSpurs". Any other row with the same value
      // (ordinal) gives the duplicate error.
      if ((setting.Name.EqualsOrdinal("Name") || setting.Parent.Name.EqualsOrdinal("UserDefinedSpurs")) && rows.Any())
      {
        return new ValidationResult(
          ValidationMessageType.Error,
          ValidationMessageCode.DuplicateError,
          $@"There is already spur named {s}.");
      }

      var parentName = setting.Parent.Name;

      // Settings directly under "UserDefinedSpurs" have no row caches, so validation ends here for
      // them.
      if (parentName.EqualsOrdinal("UserDefinedSpurs"))
      {
        return ValidationResult.Success;
      }

      if (!this.spurUnits.ContainsKey(parentName))
      {
        // The caches for a row are seeded once, from the row found in parent.Items, or from the
        // setting's own parent if that row is not found.
        var parentSetting = this.parent.Items.GetSetting(parentName) ?? setting.Parent;
        this.spurUnits.Add(parentName, parentSetting.Items.GetSetting("Units").Value);
        this.spurSsbValues.Add(parentName, parentSetting.Items.GetSetting("SingleSideBand").Value);
        this.spurNames.Add(parentName, parentSetting.Items.GetSetting("Name") .Value);
      }

      // This second name check uses the cache, so it also compares against names that other rows
      // have passed validation with.
      if (setting.Name.EqualsOrdinal("Name"))
      {
        // The row's own cached name is removed first so it cannot clash with itself, then put back
        // with the new value when it does not clash, or with the previous value when it does.
        this.spurNames.TryGetValue(parentName, out var previousName);
        this.spurNames.Remove(parentName);

        foreach (var entry in this.spurNames)
        {
          if (!entry.Value.EqualsOrdinal(s))
          {
            continue;
          }

          this.spurNames.Add(parentName, previousName);

          return new ValidationResult(
            ValidationMessageType.Error,
            ValidationMessageCode.DuplicateError,
            $@"There is already spur named {s}.");
        }

        this.spurNames.Add(parentName, s);

        return ValidationResult.Success;
      }

      if (setting.Name.EqualsOrdinal("Units"))
      {
        // The cached units are replaced with the new value before the check, so a later
        // SingleSideBand validation sees them.
        this.spurUnits.Remove(parentName);
        this.spurUnits.Add(parentName, s);

        // For example, switching to "Bins" while the cached band is "2.5" fails, because
        // int.TryParse rejects "2.5". Switching to "MHz" always passes.
        if (this.spurSsbValues.TryGetValue(parentName, out var ssbV)
            && s.EqualsOrdinal(SsbUnit.Bins.ToString()) && !int.TryParse(ssbV, out _))
        {
          return new ValidationResult(
            ValidationMessageType.Error,
            ValidationMessageCode.DuplicateError,
            $@"Single Side Band must be an integer value when units are Bins.");
        }

        return ValidationResult.Success;
      }

      if (setting.Name.EqualsOrdinal("SingleSideBand"))
      {
        // The new band is cached even when it fails the check below, so a later Units change is
        // tested against this value.
        this.spurSsbValues.Remove(parentName);
        this.spurSsbValues.Add(parentName, s);

        // For example, with cached units "Bins", a band of "3" passes and "3.5" returns an error.
        if (this.spurUnits.TryGetValue(parentName, out var units) &&
            units.EqualsOrdinal(SsbUnit.Bins.ToString()) && !int.TryParse(s, out _))
        {
          return new ValidationResult(
            ValidationMessageType.Error,
            ValidationMessageCode.DuplicateError,
            $@"Single Side Band must be an integer value when units are Bins.");
        }

        return ValidationResult.Success;
      }

      // Frequency and the two flags pass this check whenever they are non-empty.
      return ValidationResult.Success;
    }
  }
}
