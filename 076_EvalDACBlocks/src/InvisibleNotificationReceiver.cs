/*
 * A borderless 1×1 form that hides itself once activated and relays each WM_DEVICECHANGE message
 * it receives to the DeviceChange subscribers, with no arguments. It must be shown so that its
 * window handle exists and the messages arrive.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace EvalDAC.Blocks
{
  public partial class InvisibleNotificationReceiver : Form
  {
    // Device notification messages
    public const int DEVICE_NOTIFY_WINDOW_HANDLE = 0x00000000;

    private const int WM_DEVICECHANGE = 0x0219;
    public delegate void dDeviceChange();
    /// <summary>
    /// Backing delegate for DeviceChange; the event accessors only combine handlers onto it and
    /// remove them from it.
    /// </summary>
    private dDeviceChange _DeviceChange;
    public event dDeviceChange DeviceChange
    {
      add { _DeviceChange += value; }
      remove { _DeviceChange -= value; }
    }
    [DllImport("user32.dll", SetLastError = true)]
    private static extern IntPtr RegisterDeviceNotification(
      IntPtr hRecipient,
      IntPtr NotificationFilter,
      uint Flags);
    public InvisibleNotificationReceiver()
    {
      InitializeComponent();
    }
    protected override void WndProc(ref Message m)
    {
      int msg = m.Msg;

      // Any WM_DEVICECHANGE fires the event whatever its wParam, so one plug or unplug can raise
      // it more than once.
      if (msg == WM_DEVICECHANGE)
      {
        if (_DeviceChange != null)
        {
          _DeviceChange();
        }
      }
      // Passed on afterwards so that default message handling still runs.
      base.WndProc(ref m);
    }

    private void InvisibleNotificationReceiver_Load(object sender, EventArgs e)
    {

    }

    private void InvisibleNotificationReceiver_Activated(object sender, EventArgs e)
    {
      // Hides the window on activation while its handle stays alive to keep receiving messages.
      Visible = false;
    }
  }
}
