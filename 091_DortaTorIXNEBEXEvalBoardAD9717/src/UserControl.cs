using DortaTor.Csa;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.Interfaces.Enumerations;
using DortaTor.Vector.Common;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DortaTor.IXNEBEX.EvalBoard.AD9717
{
  public partial class UserControl : EvalBoardDeviceUserControl
  {
    IDataVector noneFile = new NullVector();
    List<IDataVector> availableFilesI = new List<IDataVector>();
    List<IDataVector> availableFilesQ = new List<IDataVector>();

    /// <summary>
    /// Set once in the constructor. Every handler reads the synchronization mode from it, and the
    /// LVDS interface is taken from it.
    /// </summary>
    private IControllerDevice device;
    /// <summary>
    /// Stays null until InitializePanelAfterFpgaImageIsLoaded succeeds, so the button and timer
    /// handlers depend on that call having run first.
    /// </summary>
    private ILvds lvdsInterface;
    /// <summary>
    /// Last synchronization mode seen by the timer. It starts at the enum's default value, so the
    /// first tick calls device_SynchronizationModeChanged when the device reports a different mode.
    /// </summary>
    private SynchronizationMode syncMode;

    /// <summary>
    /// A null or empty name leaves this empty, so no part string in ShiftBits matches and samples
    /// are not pre-shifted.
    /// </summary>
    private string evalBoardResourceName = String.Empty;

    public UserControl(IControllerDevice ixnebexDevice, string resourceName)
    {
      InitializeComponent();
      device = ixnebexDevice;

      if (!String.IsNullOrEmpty(resourceName))
      {
        evalBoardResourceName = resourceName;
      }
    }

    #region EvalBoardDeviceUserControl Members
    /// <summary>
    /// The file names differ by controller (the SDPH1 entries carry a " DDR" suffix), while the
    /// display names are the same for both.
    /// </summary>
    public override PortConfiguration[] ValidPortConfigurations
    {
      get
      {
        if (device.FriendlyName.EqualsIgnoreCase("IXNEBEX3"))
        {
          return	new PortConfiguration[]
									{
										// IXNEBEX3
										new PortConfiguration() { FileName = "LVCMOS-3.3V", DisplayName = "LVCMOS 3.3V" },
										new PortConfiguration() { FileName = "LVCMOS-2.5V", DisplayName = "LVCMOS 2.5V" },
										new PortConfiguration() { FileName = "LVCMOS-1.8V", DisplayName = "LVCMOS 1.8V" }
									};
        }
        else if (device.FriendlyName.EqualsIgnoreCase("SDPH1"))
        {
          return new PortConfiguration[]
									{
										// SDP-H1
										new PortConfiguration() { FileName = "LVCMOS-3.3V DDR", DisplayName = "LVCMOS 3.3V" },
										new PortConfiguration() { FileName = "LVCMOS-2.5V DDR", DisplayName = "LVCMOS 2.5V" },
										new PortConfiguration() { FileName = "LVCMOS-1.8V DDR", DisplayName = "LVCMOS 1.8V" },
									};
        }
        else
        {
          // Controllers other than IXNEBEX3 and SDPH1 get no port configurations.
          return null;
        }
      }
    }

    public override IDataVector[] DataFilesI
    {
      get
      {
        return vectorSelectionBoxI.DataVectors;
      }
      set
      {
        vectorSelectionBoxI.DataVectors = value;
      }
    }

    public override IDataVector[] DataFilesQ
    {
      get
      {
        return vectorSelectionBoxQ.DataVectors;
      }
      set
      {
        vectorSelectionBoxQ.DataVectors = value;
      }
    }



    /// <summary>
    /// Shows a message box and then throws if the controller's converter interface is not ILvds. In
    /// that case no events are subscribed and lvdsInterface stays null.
    /// </summary>
    public override void InitializePanelAfterFpgaImageIsLoaded()
    {
      lvdsInterface = device.ConverterInterface as ILvds;
      if (lvdsInterface == null)
      {
        MessageBox.Show("LVDS Converter Interface is not supported by the controller board");
        throw new NotSupportedException("LVDS Converter Interface is not supported by the controller board");
      }

      lvdsInterface.DownloadDataVectorAsyncCompleted += new DownloadDataVectorCompletedEventHandler(device_DownloadDataVectorAsyncCompleted);
      lvdsInterface.DownloadDataVectorStatusUpdate += new DownloadDataVectorStatusUpdateEventHandler(device_DownloadDataVectorStatusUpdate);
      lvdsInterface.DownloadDataVectorError += new DownloadDataVectorErrorEventHandler(device_DownloadDataVectorError);

      // Applies the button visibility for the current mode once at setup; after that, the timer
      // keeps it current.
      device.RunIfType<IDPGControllerDevice>(d =>
      {
        var showButtons = d.SynchronizationMode != SynchronizationMode.Slave;
        button_play.Visible = showButtons;
        button_pause.Visible = showButtons;
        button_stop.Visible = showButtons;
      });
    }
    #endregion

    #region Dispose
    /// <summary>
    /// Unsubscribing with new delegate instances works because delegate equality compares target
    /// and method.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (lvdsInterface != null)
      {
        lvdsInterface.DownloadDataVectorAsyncCompleted -= new DownloadDataVectorCompletedEventHandler(device_DownloadDataVectorAsyncCompleted);
        lvdsInterface.DownloadDataVectorStatusUpdate -= new DownloadDataVectorStatusUpdateEventHandler(device_DownloadDataVectorStatusUpdate);
        lvdsInterface.DownloadDataVectorError -= new DownloadDataVectorErrorEventHandler(device_DownloadDataVectorError);
      }

      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
    #endregion

    #region Event Handlers

    /// <summary>
    /// In Slave mode the buttons are hidden, because the download-completion handler starts
    /// playback itself.
    /// </summary>
    private void device_SynchronizationModeChanged(SynchronizationMode newMode)
    {
      var showPlayButtons = newMode != SynchronizationMode.Slave;

      button_play.Visible = showPlayButtons;
      button_pause.Visible = showPlayButtons;
      button_stop.Visible = showPlayButtons;
    }

    /// <summary>
    /// The wait cursor and disabled controls stay in place until
    /// device_DownloadDataVectorAsyncCompleted, device_DownloadDataVectorError or the catch block
    /// below restores them.
    /// </summary>
    private void button_download_Click(object sender, EventArgs e)
    {
      Cursor = Cursors.WaitCursor;
      if (vectorSelectionBoxI.SelectedVector.Count() == 0 && vectorSelectionBoxQ.SelectedVector.Count() == 0)
      {
        MessageBox.Show("Please select at least one valid data vector to download", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        button_download.Enabled = false;
        Cursor = Cursors.Default;
        return;
      }

      // Stopping the timer keeps it from polling the interface while the download runs.
      timer_dcoDetect.Enabled = false;
      button_pause.Enabled = false;
      button_play.Enabled = false;
      button_stop.Enabled = false;
      button_download.Enabled = false;
      vectorSelectionBoxI.Enabled = false;
      vectorSelectionBoxQ.Enabled = false;

      try
      {
        lvdsInterface.LVDSPortWidth = LVDSPortWidth.Bit16;

        double[] IData = vectorSelectionBoxI.SelectedVector.Data;
        double[] QData = vectorSelectionBoxQ.SelectedVector.Data;
        int[,] data = new int[2, 2 * Math.Max(IData.Length, QData.Length)];
        int count = 0;
        int DATA16 = 0;
        // The loop body advances i a second time, so each pass writes one pair and count moves to
        // the next sample. The even column count keeps the second write in range.
        for (int i = 0; i < data.GetLength(1); i++)// DDR*2 - I0 Q0 I1 Q1 I2 Q2
        {
          if (comboBox_TX_QFIRST.SelectedIndex == 0) //Q First
          {
            if (count < QData.Length)
              data[DATA16, i] = ShiftBits(Convert.ToInt32(QData[count]));
            else
              data[DATA16, i] = 0;
            i++;
            if (count < IData.Length)
              data[DATA16, i] = ShiftBits(Convert.ToInt32(IData[count]));
            else
              data[DATA16, i] = 0;
            data[DATA16, i] |= 0xC000;
          }
          else //I First
          {
            if (count < IData.Length)
              data[DATA16, i] = ShiftBits(Convert.ToInt32(IData[count]));
            else
              data[DATA16, i] = 0;
            data[DATA16, i] |= 0xC000;
            i++;
            if (count < QData.Length)
              data[DATA16, i] = ShiftBits(Convert.ToInt32(QData[count]));
            else
              data[DATA16, i] = 0;
          }
          count++;
        }
        // Returns before the transfer ends. The lvdsInterface events report progress and the
        // result.
        lvdsInterface.DownloadDataVectorAsync(data);
      }
      catch (Exception ex)
      {
        MessageBox.Show("An error occured while attempting to download vectors into the IXNEBEX:\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        // This restores the cursor, the timer and the controls after a synchronous failure,
        // without starting playback.
        RestoreControlsAfterFailedDownload();
      }
    }
    /// <summary>
    /// Shuffles the inputed signal bits to make up for wire mismatch
    /// </summary>
    /// <param name="data">The data to be shuffled</param>
    /// <returns>Shuffled data</returns>
    private int ShiftBits(int data)
    {
      if (evalBoardResourceName.Contains("AD9716", true) ||
          evalBoardResourceName.Contains("AD9116", true))
        data <<= 2;
      else if (evalBoardResourceName.Contains("AD9715", true) ||
               evalBoardResourceName.Contains("AD9115", true))
        data <<= 4;
      else if (evalBoardResourceName.Contains("AD9714", true) ||
               evalBoardResourceName.Contains("AD9114", true))
        data <<= 6;

      int D0 = (data & 0x0001);
      int D1 = (data & 0x0002) >> 1;
      int D2 = (data & 0x0004) >> 2;
      int D3 = (data & 0x0008) >> 3;
      int D4 = (data & 0x0010) >> 4;
      int D5 = (data & 0x0020) >> 5;
      int D6 = (data & 0x0040) >> 6;
      int D7 = (data & 0x0080) >> 7;
      int D8 = (data & 0x0100) >> 8;
      int D9 = (data & 0x0200) >> 9;
      int D10 = (data & 0x0400) >> 10;
      int D11 = (data & 0x0800) >> 11;
      int D12 = (data & 0x1000) >> 12;
      int D13 = (data & 0x2000) >> 13;

      return D13 | (D12 << 1) | (D11 << 2) | (D10 << 3) | (D9 << 4) | (D8 << 5) | (D7 << 6) | (D6 << 7) | (D5 << 8) | (D4 << 9) | (D3 << 10) | (D2 << 11) | (D1 << 12) | (D0 << 13);
    }


    private void button_play_Click(object sender, EventArgs e)
    {
      // Checked before anything is disabled, so a missing clock leaves the buttons unchanged.
      if (!lvdsInterface.DataClockDetected)
      {
        MessageBox.Show("No Data Clock was detected. Playback cannot start.", "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return;
      }

      // Only a timeout is caught here; other exceptions propagate. The finally block still
      // re-enables download and restores the cursor.
      try
      {
        button_play.Enabled = false;
        button_download.Enabled = false;
        Cursor = Cursors.WaitCursor;

        lvdsInterface.StartPlayback();

        button_pause.Enabled = true;
        button_stop.Enabled = true;
      }
      catch (TimeoutException ex)
      {
        MessageBox.Show("A timeout error occured while attempting to start playback!\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        button_play.Enabled = true;
      }
      finally
      {
        button_download.Enabled = true;
        Cursor = Cursors.Default;
      }
    }

    private void button_pause_Click(object sender, EventArgs e)
    {
      // The pause and the button changes are passed through RunIfType for the extended interface
      // type, and nothing else in this handler changes the buttons.
      lvdsInterface.RunIfType<IConverterInterfaceIxnebexExtended>(d =>
      {
        d.PausePlayback();
        button_play.Enabled = true;
        button_stop.Enabled = true;
        button_pause.Enabled = false;
      });
    }

    private void button_stop_Click(object sender, EventArgs e)
    {
      lvdsInterface.StopPlayback();
      button_pause.Enabled = false;
      button_play.Enabled = true;
      button_stop.Enabled = false;
    }

    /// <summary>
    /// Raised by the interface, possibly off the UI thread, so it is marshalled with Invoke. The
    /// value must lie within the bar's range (0–100 by default), or setting it throws.
    /// </summary>
    private void device_DownloadDataVectorStatusUpdate(int percentComplete)
    {
      if (progressBar_downloadProgress.InvokeRequired)
      {
        progressBar_downloadProgress.Invoke(new Action(() =>
        {
          progressBar_downloadProgress.Value = percentComplete;
        }));
      }
      else
      {
        progressBar_downloadProgress.Value = percentComplete;
      }
    }

    private void device_DownloadDataVectorAsyncCompleted()
    {
      if (InvokeRequired)
      {
        // Re-enters this method on the UI thread, so the else branch always runs there.
        Invoke(new Action(() => { device_DownloadDataVectorAsyncCompleted(); }));
      }
      else
      {
        // restore cursor
        Cursor = Cursors.Default;

        timer_dcoDetect.Enabled = true;

        device.RunIfType<IDPGControllerDevice>(d =>
        {
          // In Slave mode playback starts right after the download. The return inside the lambda
          // only leaves the lambda, so the controls below are still restored.
          if (d.SynchronizationMode == SynchronizationMode.Slave)
          {
            if (!lvdsInterface.DataClockDetected)
            {
              MessageBox.Show("No Data Clock was detected. Slave download cannot finish.", "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
              return;
            }
            else
            {
              try
              {
                lvdsInterface.StartPlayback();
              }
              catch (TimeoutException ex)
              {
                MessageBox.Show("A timeout error occured while attempting to enter slave mode!\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
              }
            }
          }
        });

        // restore controls
        button_play.Enabled = true;
        button_download.Enabled = true;
        vectorSelectionBoxI.Enabled = true;
        vectorSelectionBoxQ.Enabled = true;

        // reset progress bar
        progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum;

        // resume playback if play button flat style is popup
        if (button_play.FlatStyle == FlatStyle.Popup)
        {
          // When right-click has switched the play button to Popup style, playback restarts after
          // each download. Any exception from that restart is reported to the user.
          try
          {
            button_play_Click(button_play, null);
          }
          catch (Exception ex)
          {
            MessageBox.Show("An error occured while attempting to start playback!\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            button_play.Enabled = true;
          }
        }
      }
    }

    /// <summary>
    /// Shared by the synchronous catch in button_download_Click and the error event. It marshals to
    /// the UI thread, and it leaves pause and stop disabled.
    /// </summary>
    private void RestoreControlsAfterFailedDownload()
    {
      if (InvokeRequired)
      {
        Invoke(new Action(RestoreControlsAfterFailedDownload));
        return;
      }
      Cursor = Cursors.Default;
      timer_dcoDetect.Enabled = true;
      button_play.Enabled = true;
      button_download.Enabled = true;
      vectorSelectionBoxI.Enabled = true;
      vectorSelectionBoxQ.Enabled = true;
      progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum;
    }

    private void device_DownloadDataVectorError(Exception ex)
    {
      MessageBox.Show("An error occured while attempting to download the data vector:\n\n" + ex.Message +
        "\n\nMany errors can be resolved by re-selecting the Port Configuration of the IXNEBEX, or by power-cycling the IXNEBEX.",
        "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
      RestoreControlsAfterFailedDownload();
    }

    /// <summary>
    /// Right-click toggles between Standard and Popup. Any other style becomes Standard.
    /// </summary>
    private void button_play_MouseUp(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Right)
        if (button_play.FlatStyle == FlatStyle.Standard)
          button_play.FlatStyle = FlatStyle.Popup;
        else
          button_play.FlatStyle = FlatStyle.Standard;
    }

    private void timer_dcoDetect_Tick(object sender, EventArgs e)
    {
      // Skips polling while the whole panel is disabled. The Designer starts the panel disabled.
      if (Enabled)
      {
        try
        {
          numericEdit_dataClockFreq.Value = lvdsInterface.DataClockFrequency;
          device.RunIfType<IDPGControllerDevice>(d =>
          {
            var mode = d.SynchronizationMode;
            if (syncMode != mode)
            {
              syncMode = mode;
              device_SynchronizationModeChanged(syncMode);
            }
          });
        }
        catch
        {
          // A failing read, such as a null lvdsInterface before initialisation, shows 0 Hz instead
          // of stopping the timer.
          numericEdit_dataClockFreq.Value = 0;
        }
      }
    }

    private void UserInterface_Load(object sender, EventArgs e)
    {
      timer_dcoDetect.Enabled = true;
      // Index 1 is "I First" in the Designer's item list, so that order is the default.
      comboBox_TX_QFIRST.SelectedIndex = 1;
    }
    #endregion

    /// <summary>
    /// Shared by both selection boxes. Download is enabled when either box holds a vector with at
    /// least one sample.
    /// </summary>
    private void vectorSelectionBox_VectorChangeCommitted(IDataVector newSelectedVector)
    {
      button_download.Enabled = (vectorSelectionBoxI.SelectedVector.Count() != 0) || (vectorSelectionBoxQ.SelectedVector.Count() != 0);
    }
  }
}
