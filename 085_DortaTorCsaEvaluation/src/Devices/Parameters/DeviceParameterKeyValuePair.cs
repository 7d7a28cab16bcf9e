/*
 * Pairs a string key with a device parameter for display. ToString shows "Name (Key)", or only the
 * key when no parameter is set.
 */
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.ThreadSafe;
namespace DortaTor.Csa.Evaluation.Devices.Parameters {
  public class DeviceParameterKeyValuePair {
    private string key;

    public DeviceParameterKeyValuePair(string key, IDeviceParameter value) {
      // The public constructor rejects a null or empty key. Only the protected constructor, used
      // by Emtpy, allows an empty one.
      key.AssertNotNullOrEmpty("key");
      this.Key = key;
      this.Value = value;
    } // DeviceParameterKeyValuePair

    protected DeviceParameterKeyValuePair() {
    } // DeviceParameterKeyValuePair

    /// <summary>
    /// Each access builds a new instance.
    /// </summary>
    public static DeviceParameterKeyValuePair Emtpy =>
        new DeviceParameterKeyValuePair() { Key = string.Empty, Value = null };

    public string Key {
      get =>
          this.key;

      // A null assigned here is stored as an empty string.
      set =>
          this.key = value ?? string.Empty;

    } // Key

    public IDeviceParameter Value {
      get;
      protected set;
    } // Value

    public override string ToString() {
      if( this.Value != null) {
        return this.Value.Name + " (" + this.Key + ")";
      }

      return this.Key;
    } // ToString

  } // DeviceParameterKeyValuePair

} // DortaTor.Csa.Evaluation.Devices.Parameters
