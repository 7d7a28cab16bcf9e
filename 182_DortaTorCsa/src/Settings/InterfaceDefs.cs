namespace DortaTor.Csa.Settings
{
    public interface IIncrementable
    {
        /// <summary>
        /// Decrement undoes one Increment.
        /// </summary>
        void Increment();
        void Decrement();
    }

    public interface ISavePreparation
    {
        /// <summary>
        /// Ensures that the properties in the settings elements can be saved without error since they must be
        /// strings to meet the requirements of the XML 'hierarchy' RuntimeSettings class
        /// </summary>
        void PrepareForSave();
        /// <summary>
        /// Called after the save is complete. Can be used to  undo things from the PrepareForSave if needed.
        /// </summary>
        void CompleteSave();
    }

    public interface ISettingsProvider
    {
        string SettingsName { get; }
        /// <summary>
        /// The settings block saved and loaded under SettingsName.
        /// </summary>
        ConfigurationSettings Settings { get; }
    }


    public interface ISettingsProviderDetails : ISettingsProvider
    {
        /// <summary>
        /// Header and description shown to the user next to the settings.
        /// </summary>
        string SettingsHeader { get; }
        string SettingsDescription { get; }
    }


}
