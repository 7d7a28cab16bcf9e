/*
 * Exposes SDP-H1 boards to the IXNEBEX hardware layer in two ways. AttachedDevices probes
 * DeviceController for paths containing the SDP-H1 vendor/product string and keeps one SDPH1Device
 * per path that is present. RegisterDevice and UnregisterDevice keep an explicit, path-keyed set
 * of devices shared by all instances under a static lock. The constructor must initialize
 * DeviceController; if that throws, probing is disabled for the life of the instance. The two
 * collections are independent, so the same path can have one device object in each.
 */
using DortaTor.Csa;
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.IXNEBEX.HardwareControl;
using System.Windows.Forms;
using System.Net.Mime;
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.Hardware.SDPH1
{
  /// <summary>
  /// Implements a hardware interface for the SDP-H1 device.
  /// </summary>
  /// <seealso cref="DortaTor.IXNEBEX.Interfaces.IHardwareInterface" />
  public class IXNEBEX : IHardwareInterface
  {
    // Plug and play vendor/product id combinations are unique descriptors for each piece of hardware in the world.
    private const string SDPH1Desc = "VID_0456&PID_B62B";

    /// <summary>
    /// Set only by the constructor when DeviceController.Init throws. AttachedDevices then returns
    /// an empty array on every read.
    /// </summary>
    private bool InitFailed;

    /// <summary>
    /// Static, so registrations are shared by every IXNEBEX instance, and so is lockObject.
    /// </summary>
    private static readonly Dictionary<string, SDPH1Device> registeredDevices = new Dictionary<string, SDPH1Device>();
    private static readonly object lockObject = new object();
    /// <summary>
    /// Per-instance cache of probed devices, brought up to date on each read of AttachedDevices. It
    /// is separate from registeredDevices and is not guarded by lockObject.
    /// </summary>
    private readonly List<SDPH1Device> attachedDevices = new List<SDPH1Device>();

    /// <inheritdoc/>
    public string FriendlyName
    {
      get { return "SDP-H1 Interface"; }
    }

    /// <inheritdoc/>
    public IControllerDevice[] AttachedDevices
    {
      get
      {
        // don't probe for hardware if the init failed
        if (InitFailed)
          return new IControllerDevice[0];
        string[] pathList = new string[0];
        try
        {
          // Only ArgumentException is handled here; any other exception from ListAllDevices leaves
          // the getter.
          pathList = DeviceController.ListAllDevices();
        }
        catch (ArgumentException)
        {
          // if Init has not been called on the DeviceController, remove all attached devices!
          attachedDevices.Clear();
          return new IControllerDevice[0];
        }

        // Drops each cached device whose path is no longer listed, disposing it first. The index
        // steps back after a removal so the element that shifted into the freed slot is not
        // skipped. An exception while comparing moves on to the next path.
        for (int attachedIndex = 0; attachedIndex < attachedDevices.Count; attachedIndex++)
        {
          bool found = false;
          foreach (var devPath in pathList)
          {
            try
            {
              if (devPath == attachedDevices[attachedIndex].DevicePath)
              {
                found = true;
                break;
              }
            }
            catch (Exception)
            {
              continue;
            }
          }
          if (!found)
          {
            attachedDevices[attachedIndex].Dispose();
            attachedDevices.Remove(attachedDevices[attachedIndex]);
            attachedIndex--;
          }
        }

        // Adds a new SDPH1Device for each listed SDP-H1 path not already cached. Null or empty
        // paths, and paths without the vendor/product string, are skipped.
        foreach (var devPath in pathList)
        {
          try
          {
            if (string.IsNullOrEmpty(devPath) || !devPath.Contains(SDPH1Desc, true))
              continue;
            bool added = false;
            foreach (var dev in attachedDevices)
            {
              if (dev.DevicePath == devPath)
                added = true;
            }
            if (!added)
            {
              var newDev = new SDPH1Device(devPath);
              attachedDevices.Add(newDev);
            }
          }
          catch (Exception ex)
          {
            // A path whose device fails to construct is reported in a warning box and skipped.
            // Since it was never cached, it is tried again on the next read.
            MessageBox.Show(ex.Message, "Error Loading SDP-H1", MessageBoxButtons.OK, MessageBoxIcon.Warning);
          }
        }
        // Returns a copy, so later probes do not change arrays already handed out.
        return attachedDevices.ToArray();
      }
    }

    public IControllerDevice[] AttachedDevicesFromPaths(string[] connectedDevicePaths)
    {
      // The given paths are ignored; the call re-probes through AttachedDevices.
      return ((IHardwareInterface)this).AttachedDevices;
    }

    /// <inheritdoc/>
    public IControllerDevice[] GetRegisteredDevices()
    {
      lock (lockObject)
      {
        return registeredDevices.Values.ToArray();
      }
    }

    /// <inheritdoc/>
    public IControllerDevice RegisterDevice(string devicePath)
    {
      lock (lockObject)
      {
        // Duplicate paths are rejected. A constructor failure is rethrown before Add, so the
        // dictionary only holds devices that were constructed.
        if (registeredDevices.ContainsKey(devicePath))
          throw new Exception($"The device {devicePath} has already been registered");

        SDPH1Device newDevice = null;
        try
        {
          newDevice = new SDPH1Device(devicePath);
        }
        catch (Exception)
        {
          throw;
        }
        registeredDevices.Add(devicePath, newDevice);
        return newDevice;
      }
    }

    /// <inheritdoc/>
    public IControllerDevice UnregisterDevice(string devicePath)
    {
      lock (lockObject)
      {
        if (!registeredDevices.ContainsKey(devicePath))
          throw new Exception($"The device {devicePath} has not been registered. No device to remove.");

        var tempDevice = registeredDevices[devicePath];
        // The device is disposed before it is removed and returned, so the caller receives an
        // already disposed object.
        tempDevice.Dispose();
        registeredDevices.Remove(devicePath);
        return tempDevice;
      }
    }

    /// <inheritdoc/>
    public IControllerDevice UnregisterDevice(IControllerDevice hwDevice)
    {
      lock (lockObject)
      {
        // Accepts only SDPH1Device instances, since the cast throws for other types, and delegates
        // by path. The nested lock on lockObject is re-entered by the same thread.
        return ((IHardwareInterface)this).UnregisterDevice(((SDPH1Device)hwDevice).DevicePath);
      }
    }

    bool IHardwareInterface.IsSupportedDevice(string devicePath)
    {
      // The same vendor/product test that AttachedDevices uses to filter paths.
      return devicePath.Contains(SDPH1Desc, true);
    }

    public IXNEBEX()
    {
      try
      {
        // Init has to succeed before ListAllDevices can be used. A failure is recorded in
        // InitFailed rather than thrown, so construction continues.
        DeviceController.Init();
      }
      catch (Exception)
      {
        InitFailed = true;
      }
    }

    ~IXNEBEX()
    {
      // Only the list slots are cleared; no device is disposed here.
      for (int i = 0; i < attachedDevices.Count; i++)
        attachedDevices[i] = null;
    }
  }
}
