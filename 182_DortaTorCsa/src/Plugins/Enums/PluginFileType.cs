/*
 * Names the kinds of files a plug-in can supply; IPluginArtefact.GetPluginFiles takes one to
 * choose which file paths to return.
 */
namespace DortaTor.Csa.Plugins.Enums
{
    public enum PluginFileType
    {
        CustomView,
        GPIO,
        ChannelDefinitions,
        Wizards,
        DeviceModel,
        SubDevices,
        Macros,
        Space,
        Extensions,
        FpgaImage,
        Firmware,
        CustomBlocks,
    }
}
