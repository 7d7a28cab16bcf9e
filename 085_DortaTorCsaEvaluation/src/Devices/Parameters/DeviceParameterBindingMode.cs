/*
 * Lists the two directions a device parameter binding can take.
 */
namespace DortaTor.Csa.Evaluation.Devices.Parameters
{
    public enum DeviceParameterBindingMode
    {
        TwoWay,
        OneWay
    }
}
