using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;

using DortaTor.IXNEBEX.Interfaces;
using Enumerations = DortaTor.IXNEBEX.Interfaces.Enumerations;
using DortaTor.Csa;
using DortaTor.Vector.Common;
using System.Linq;
using System.Drawing;

namespace DortaTor.IXNEBEX.EvalBoard.AD9142
{
 /// <summary>
 /// Implements ITxEnablePanel so the TX enable designer dialog, opened with this panel as its
 /// argument, can reach both vector boxes and edit TxEnableVector.
 /// </summary>
 internal class UserInterface_72pin : EvalBoardDeviceUserControl, AD9146.ITxEnablePanel
 {
  #region Private Fields
  private IControllerDevice device;
  /// <summary>
  /// Null until InitializePanelAfterFpgaImageIsLoaded, which is why Dispose checks it before
  /// unsubscribing.
  /// </summary>
  private ILvds lvdsInterface;
  private ushort numChannels;
  /// <summary>
  /// Last synchronization mode seen by the timer; device_SynchronizationModeChanged is called only
  /// when the polled mode differs from it.
  /// </summary>
  private Enumerations.SynchronizationMode syncMode;
  /// <summary>
  /// Resource name.
  /// ex: "AD9142-EBZ" or "AD9162-M1147-EBZ"
  /// </summary>
  private string evalBoardResourceName = String.Empty;

  /// <summary>
  /// One entry per TX enable group; an entry equal to 1 sets bit 1 of four consecutive row-1
  /// columns at download. ResizeTxEnableVector keeps its length equal to the longer selected
  /// vector.
  /// </summary>
  internal List<double> TxEnableVector { get; set; } = new List<double>();

  /// <summary>
  /// Explicit interface members that hand the dialog the same boxes and list this panel uses.
  /// </summary>
  VectorSelectionBox AD9146.ITxEnablePanel.vectorSelectionBoxI => this.vectorSelectionBoxI;
  VectorSelectionBox AD9146.ITxEnablePanel.vectorSelectionBoxQ => this.vectorSelectionBoxQ;
  List<double> AD9146.ITxEnablePanel.TxEnableVector => this.TxEnableVector;
  #endregion

  #region Form Controls
  private System.Windows.Forms.Button button_stop;
  private System.Windows.Forms.NumericUpDown numericUpDown_startOffset;
  private System.Windows.Forms.Label label_playModeCount;
  private System.Windows.Forms.NumericUpDown numericUpDown_playModeCount;
  private System.Windows.Forms.Label lPlayMode;
  private System.Windows.Forms.ComboBox comboBox_playMode;
  private System.Windows.Forms.ProgressBar progressBar_downloadProgress;
  private System.Windows.Forms.Label label26;
  private System.Windows.Forms.Label label_qdatavector;
  private System.Windows.Forms.Label label_Idatavector;
  private System.Windows.Forms.Button button_download;
  private System.Windows.Forms.Button button_pause;
  private System.Windows.Forms.Button button_play;
  private System.Windows.Forms.Label label27;
  private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_DCOfreq;
  private System.Windows.Forms.Label label28;
  private System.Windows.Forms.Timer timer_dcoDetect;
  private System.Windows.Forms.ComboBox comboBox_dataWidth;
  private System.Windows.Forms.Label label1;
  private System.Windows.Forms.Label label2;
  private System.Windows.Forms.ComboBox comboBox_frameSyncMode;
  internal VectorSelectionBox vectorSelectionBoxI;
  internal VectorSelectionBox vectorSelectionBoxQ;
  private System.Windows.Forms.Button button_idlePattern;
  private System.Windows.Forms.Button button_txe_designer;
  private System.Windows.Forms.CheckBox checkBox_txe;
  private System.ComponentModel.IContainer components;
  #endregion

  #region Public Constructor
  /// <summary>
  /// Standard constructor for the UserInterface...
  /// </summary>
  /// <param name="ixnebexDevice">The IXNEBEX to interface with via the lvds interface</param>
  public UserInterface_72pin(IControllerDevice ixnebexDevice, string resourceName)
  {
   // Must run first: every control touched below is created here.
   InitializeComponent();

   evalBoardResourceName = resourceName;

   device = ixnebexDevice;
   
   vectorSelectionBoxI.Initialize(device.FriendlyName);
   vectorSelectionBoxQ.Initialize(device.FriendlyName);
   // Dual boards drive two DACs from one channel, with Dac2 data written into row 1. Frame sync is
   // locked at index 5 ("None (Fixed Low)"), which has no case in the download switch, so row 1 is
   // left holding the Dac2 samples.
   if( evalBoardResourceName.Contains("AD9138-DUAL", true) || evalBoardResourceName.Contains("AD9139-DUAL", true))
   {
     label_Idatavector.Text = "Dac1";
     label_qdatavector.Text = "Dac2";
     numChannels = 1;
     comboBox_frameSyncMode.SelectedIndex = 5;
     comboBox_frameSyncMode.Enabled = false;

     // AD9138 vectors are 11-bit; the download shifts them left by 5 to fill a 16-bit word.
     if (evalBoardResourceName.Contains("AD9138", true))
     {
       vectorSelectionBoxI.Resolution = 11;
       vectorSelectionBoxQ.Resolution = 11;
     }
     else
     {
       vectorSelectionBoxI.Resolution = 16;
       vectorSelectionBoxQ.Resolution = 16;
     }
 
   }
   else if(evalBoardResourceName.Contains("AD9138", true) || evalBoardResourceName.Contains("AD9139", true))
   {
     vectorSelectionBoxQ.Visible = false;
     label_qdatavector.Visible = false;
     numChannels = 1;
     comboBox_frameSyncMode.SelectedIndex = 0;
     if (evalBoardResourceName.Contains("AD9138", true))
     {
       vectorSelectionBoxI.Resolution = 11;
     }
   }
   else
   {
     vectorSelectionBoxI.Resolution = 16;
     vectorSelectionBoxQ.Resolution = 16;
     numChannels = 2;
     comboBox_frameSyncMode.SelectedIndex= 0;
   }
		// The parity items are appended after the seven designer items, at indices 7 and 8.
		if (evalBoardResourceName.Contains("AD9138", true) || evalBoardResourceName.Contains("AD9139", true) || evalBoardResourceName.Contains("AD9142A", true) || evalBoardResourceName.Contains("MSDPD25", true))
		{
			comboBox_frameSyncMode.Items.AddRange(new object[] {"Parity Even","Parity Odd"});
		}
   // The idle pattern tool needs an IDPGControllerDevice, so the button stays hidden for any other
   // controller.
   device.RunIfType<IDPGControllerDevice>(d => {
    button_idlePattern.Visible = true;
      });
  }
  #endregion

  #region Private Methods
  #region Form Initialization and Disposal methods
  /// <summary>
  /// Setting either vector list resizes TxEnableVector so it tracks the longest selected vector.
  /// </summary>
  public override IDataVector[] DataFilesI
  {
   get
   {
    return vectorSelectionBoxI.DataVectors;
   }
   set
   {
    vectorSelectionBoxI.DataVectors = value;
    this.ResizeTxEnableVector();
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
    this.ResizeTxEnableVector();
   }
  }
  /// <summary>
  /// Specifies other configuration settings that are valid for use with this eval board.
  /// </summary>
  public override PortConfiguration[] ValidPortConfigurations
  {
   get
   {
    // The port configuration file name depends on whether the controller's friendly name contains
    // "ADS7-V2"; the display name is the same in both cases.
    if (device.FriendlyName.Contains("ADS7-V2", true))
     return new PortConfiguration[] { new PortConfiguration() { FileName = "LVDS", DisplayName = "LVDS" } };
    else
     return new PortConfiguration[] { new PortConfiguration() { FileName = "LVDS (DCO) Std", DisplayName = "LVDS" } };
   }
  }

  /// <summary>
  /// Must be called after the FPGA image is loaded. It fails loudly, with a message box and then a
  /// NotSupportedException, when the controller's converter interface is not ILvds.
  /// </summary>
  public override void InitializePanelAfterFpgaImageIsLoaded()
  {
   //Initialize the LVDS interface...
   lvdsInterface = device.ConverterInterface as ILvds;
   if (lvdsInterface == null)
   {
    MessageBox.Show("LVDS Converter Interface is not supported by the controller board");
    throw new NotSupportedException("LVDS Converter Interface is not supported by the controller board");
   }

   lvdsInterface.DownloadDataVectorAsyncCompleted += new DownloadDataVectorCompletedEventHandler(device_DownloadDataVectorAsyncCompleted);
   lvdsInterface.DownloadDataVectorStatusUpdate += new DownloadDataVectorStatusUpdateEventHandler(device_DownloadDataVectorStatusUpdate);
   lvdsInterface.DownloadDataVectorError += new DownloadDataVectorErrorEventHandler(device_DownloadDataVectorError);

   // Play mode controls appear only for the extended interface. Any mode other than Loop selects
   // index 1 (Count) and enables the count box.
   lvdsInterface.RunIfType<IConverterInterfaceIxnebexExtended>(e => {
    lPlayMode.Visible = true;
    comboBox_playMode.Visible = true;
    label_playModeCount.Visible = true;
    numericUpDown_playModeCount.Visible = true;
    button_pause.Visible = true;
    bool isCountMode = e.PlayMode != Enumerations.PlayMode.Loop;
    comboBox_playMode.SelectedIndex = (isCountMode ? 1 : 0);
    label_playModeCount.Enabled = isCountMode;
    numericUpDown_playModeCount.Enabled = isCountMode;
      });
   // Setting index 0 fires comboBox_dataWidth_SelectedIndexChanged, which adds the parity items if
   // they are missing.
   comboBox_dataWidth.SelectedIndex = 0;
   // In slave mode playback is started by the download-completed handler, so the manual play,
   // pause and stop buttons are hidden.
   device.RunIfType<IDPGControllerDevice>(d => {
    bool isMaster = (d.SynchronizationMode != Enumerations.SynchronizationMode.Slave);
    button_play.Visible = isMaster;
    button_pause.Visible = isMaster;
    button_stop.Visible = isMaster;
      });

   timer_dcoDetect.Enabled = true;
  }

  /// <summary>
  /// Frees resources when the UI panel is about to be unloaded...
  /// </summary>
  protected override void Dispose(bool disposing)
  {
   // lvdsInterface is only set in InitializePanelAfterFpgaImageIsLoaded.
   if (lvdsInterface != null)
   {
   // Removing a freshly built delegate works because delegate equality compares target and method,
   // not instance.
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

  /// <summary>
  /// Mirrors the low 16 bits: bit n moves to bit 15-n, and bits above 15 are dropped. Examples:
  /// 0x0001 becomes 0x8000, and 0x0012 becomes 0x4800. A negative input such as -1 yields 0xFFFF.
  /// </summary>
  private static Int32 BusReverse(Int32 data)
  {
   Int32 bit0 = data & 0x0001;
   Int32 bit1 = (data & 0x0002) >> 1;
   Int32 bit2 = (data & 0x0004) >> 2;
   Int32 bit3 = (data & 0x0008) >> 3;
   Int32 bit4 = (data & 0x0010) >> 4;
   Int32 bit5 = (data & 0x0020) >> 5;
   Int32 bit6 = (data & 0x0040) >> 6;
   Int32 bit7 = (data & 0x0080) >> 7;
   Int32 bit8 = (data & 0x0100) >> 8;
   Int32 bit9 = (data & 0x0200) >> 9;
   Int32 bit10 = (data & 0x0400) >> 10;
   Int32 bit11 = (data & 0x0800) >> 11;
   Int32 bit12 = (data & 0x1000) >> 12;
   Int32 bit13 = (data & 0x2000) >> 13;
   Int32 bit14 = (data & 0x4000) >> 14;
   Int32 bit15 = (data & 0x8000) >> 15;

   return 0
    | bit0 << 15
    | bit1 << 14
    | bit2 << 13
    | bit3 << 12
    | bit4 << 11
    | bit5 << 10
    | bit6 << 9
    | bit7 << 8
    | bit8 << 7
    | bit9 << 6
    | bit10 << 5
    | bit11 << 4
    | bit12 << 3
    | bit13 << 2
    | bit14 << 1
    | bit15;
  }

  #region Eventhandlers
  /// <summary>
  /// Packs the selected vectors, adds the row-1 control bits, applies board-specific bit mapping,
  /// then starts the asynchronous download.
  /// </summary>
  private void button_download_Click(object sender, EventArgs e)
  {
   this.Cursor = Cursors.WaitCursor;
   // With nothing selected, the download button is disabled until a vector is chosen again.
   if (vectorSelectionBoxI.NoneVectorSelected &&
    vectorSelectionBoxQ.NoneVectorSelected)
   {
    MessageBox.Show("Please select at least one valid data vector to download",
     "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);

    button_download.Enabled = false;
    this.Cursor = Cursors.Default;
    return;
   }

   // These controls are disabled while the transfer runs so the data and the offset cannot change
   // mid-download.
   timer_dcoDetect.Enabled = false;
   button_pause.Enabled = false;
   button_play.Enabled = false;
   button_stop.Enabled = false;
   button_download.Enabled = false;
   vectorSelectionBoxI.Enabled = false;
   vectorSelectionBoxQ.Enabled = false;
   numericUpDown_startOffset.Enabled = false;
   comboBox_playMode.Enabled = false;

   try
   {
    //copy the data...
    double[] rawI = vectorSelectionBoxI.SelectedVector.Data;
    double[] rawQ = vectorSelectionBoxQ.SelectedVector.Data;

    //pad data here to accomodate non-128 divisor data vectors
    //Get the larger of the vectors...
    ulong maxlen = (ulong)Math.Max(rawI.Length, rawQ.Length);
    //Extrapolate the nearest larger multiple of 128 as this is needed for the LVDS interface
    maxlen = (ulong)System.Math.Ceiling(maxlen / (double)128) * 128;

    // Two rows indexed [row, column]. The column count is numChannels * maxlen in 16-bit mode and
    // twice that in 8-bit mode, so it is always a multiple of 128.
    Int32[,] lvds_dataI = new Int32[0, 0];
    if (evalBoardResourceName.Contains("AD9138-DUAL") || evalBoardResourceName.Contains("AD9139-DUAL"))
    {
     //set LVDS width to 16 bits per channel
     lvdsInterface.LVDSPortWidth = Enumerations.LVDSPortWidth.Bit16;
    }

    // Moves 11-bit values to the top of the 16-bit word. Example: 1023 << 5 = 32736, and -1024 <<
    // 5 = -32768. For AD9138 the Q vector is shifted only on the dual board, where it is sent.
    if (evalBoardResourceName.Contains("AD9138"))
    {
     for (int i = 0; i < rawI.Length; i++)
     {
      rawI[i] = Convert.ToInt32(rawI[i]) << 5;
     }
     if (evalBoardResourceName.Contains("AD9138-DUAL"))
     {
      for (int i = 0; i < rawQ.Length; i++)
      {
       rawQ[i] = Convert.ToInt32(rawQ[i]) << 5;
      }
     }
    }

    UInt64 index;
    // In 16-bit mode each sample takes one column. With two channels the order is I0, Q0, I1, Q1,
    // and so on.
    if (comboBox_dataWidth.SelectedIndex == 0)
    {
     lvds_dataI = new Int32[2, numChannels * maxlen];

     int counter = 0;
     for (index = 0; index < maxlen; index++)
     {
      //I Channel:
      if ((int)index < rawI.Length)
       lvds_dataI[0, counter++] = Convert.ToInt32(rawI[index]);
      else
       lvds_dataI[0, counter++] = 0;

      //Q Channel:
      if (numChannels == 2)
      {
       if ((int)index < rawQ.Length)
        lvds_dataI[0, counter++] = (Convert.ToInt32(rawQ[index]));
       else
        lvds_dataI[0, counter++] = 0;
      }
     }

     //Handle DualMode DAC data
     if (evalBoardResourceName.Contains("AD9138-DUAL") || evalBoardResourceName.Contains("AD9139-DUAL"))
     {
      counter = 0;
      for (index = 0; index < maxlen; index++)
      {
       if ((int)index < rawQ.Length)
        lvds_dataI[1, counter++] = (Convert.ToInt32(rawQ[index]));
       else
        lvds_dataI[1, counter++] = 0;
      }
     }

    }
    else if (comboBox_dataWidth.SelectedIndex == 1)
    {
     lvds_dataI = new Int32[2, 2UL * numChannels * maxlen];

     int counter = 0;
     for (index = 0; index < maxlen; index++)
     {
      //I Channel:
      if ((int)index < rawI.Length)
      {
       lvds_dataI[0, counter++] = ((Convert.ToInt32(rawI[index]) >> 8) & 0xFF);
       lvds_dataI[0, counter++] = ((Convert.ToInt32(rawI[index]) >> 0) & 0xFF);
      }
      else
      {
       lvds_dataI[0, counter++] = 0;
       lvds_dataI[0, counter++] = 0;
      }

      //Q Channel:
      if (numChannels == 2)
      {
       if ((int)index < rawQ.Length)
       {
        lvds_dataI[0, counter++] = ((Convert.ToInt32(rawQ[index]) >> 8) & 0xFF);
        lvds_dataI[0, counter++] = ((Convert.ToInt32(rawQ[index]) >> 0) & 0xFF);
       }
       else
       {
        lvds_dataI[0, counter++] = 0;
        lvds_dataI[0, counter++] = 0;
       }
      }
     }

     //Handle DualMode DAC data
     if (evalBoardResourceName.Contains("AD9138-DUAL") || evalBoardResourceName.Contains("AD9139-DUAL"))
     {
      counter = 0;
      for (index = 0; index < maxlen; index++)
      {
       if ((int)index < rawQ.Length)
       {
        lvds_dataI[1, counter++] = ((Convert.ToInt32(rawQ[index]) >> 8) & 0xFF);
        lvds_dataI[1, counter++] = ((Convert.ToInt32(rawQ[index]) >> 0) & 0xFF);
       }
       else
       {
        lvds_dataI[1, counter++] = 0;
        lvds_dataI[1, counter++] = 0;
       }
      }
     }
    }

    //
    //FrameSync installation
    //
    String frameSyncMode = comboBox_frameSyncMode.SelectedItem.ToString();
    // Frame sync patterns write 1s into row 1. Because the column count is a multiple of 128, the
    // fixed offsets up to i + 15 never run past the end.
    switch (frameSyncMode)
    {
     // Marks only the first eight columns, once per pass through the vector.
     case "One-Shot Per Loop":
      //Setup the Master FrameSync (1/loop)
      lvds_dataI[1, 0] = 1;
      lvds_dataI[1, 1] = 1;
      lvds_dataI[1, 2] = 1; lvds_dataI[1, 3] = 1;
      lvds_dataI[1, 4] = 1; lvds_dataI[1, 5] = 1;
      lvds_dataI[1, 6] = 1; lvds_dataI[1, 7] = 1;
      break;
     case "DCI":
      for (int i = 0; i < lvds_dataI.GetLength(1); i += 2)
      {
       lvds_dataI[1, i] = 1;
      }
      break;
     // High for 2 of every 4 columns. The DCI / 4, / 8 and / 16 cases double both the high run and
     // the period each step (4 of 8, 8 of 16, 16 of 32).
     case "DCI / 2":
      for (int i = 0; i < lvds_dataI.GetLength(1); i += 4)
      {
       lvds_dataI[1, i + 0] = 1;
       lvds_dataI[1, i + 1] = 1;
      }
      break;
     case "DCI / 4":
      for (int i = 0; i < lvds_dataI.GetLength(1); i += 8)
      {
       lvds_dataI[1, i + 0] = 1;
       lvds_dataI[1, i + 1] = 1;
       lvds_dataI[1, i + 2] = 1;
       lvds_dataI[1, i + 3] = 1;
      }
      break;
     case "DCI / 8":
      for (int i = 0; i < lvds_dataI.GetLength(1); i += 16)
      {
       lvds_dataI[1, i + 0] = 1;
       lvds_dataI[1, i + 1] = 1;
       lvds_dataI[1, i + 2] = 1;
       lvds_dataI[1, i + 3] = 1;
       lvds_dataI[1, i + 4] = 1;
       lvds_dataI[1, i + 5] = 1;
       lvds_dataI[1, i + 6] = 1;
       lvds_dataI[1, i + 7] = 1;
      }
      break;
     case "DCI / 16":
      for (int i = 0; i < lvds_dataI.GetLength(1); i += 32)
      {
       lvds_dataI[1, i + 0] = 1;
       lvds_dataI[1, i + 1] = 1;
       lvds_dataI[1, i + 2] = 1;
       lvds_dataI[1, i + 3] = 1;
       lvds_dataI[1, i + 4] = 1;
       lvds_dataI[1, i + 5] = 1;
       lvds_dataI[1, i + 6] = 1;
       lvds_dataI[1, i + 7] = 1;
       lvds_dataI[1, i + 8] = 1;
       lvds_dataI[1, i + 9] = 1;
       lvds_dataI[1, i + 10] = 1;
       lvds_dataI[1, i + 11] = 1;
       lvds_dataI[1, i + 12] = 1;
       lvds_dataI[1, i + 13] = 1;
       lvds_dataI[1, i + 14] = 1;
       lvds_dataI[1, i + 15] = 1;
      }
      break;
     case "None (Fixed High)":
      for (int i = 0; i < lvds_dataI.GetLength(1); i++)
      {
       lvds_dataI[1, i] = 1;
      }
      break;
     // Parity is packed only in 16-bit mode, mirroring the row-0 interleave: one parity bit per
     // column, padded with 0. It is computed from rawI and rawQ after the AD9138 shift, so it
     // matches the words actually sent.
     case "Parity Even":
     case "Parity Odd":
      {
       var parityI = CalculateParity(rawI);
       var parityQ = CalculateParity(rawQ);
       int count = 0;
       if (comboBox_dataWidth.SelectedIndex == 0) // 16-bit mode, both channels
       {
        for (index = 0; index < maxlen; index++)
        {
         //I Channel
         if (index < (ulong)parityI.Length)
          lvds_dataI[1, count++] = Convert.ToInt16(parityI[index]);
         else
          lvds_dataI[1, count++] = 0;

         //Q Channel:
         if (numChannels == 2)
         {
          if (index < (ulong)parityQ.Length)
           lvds_dataI[1, count++] = Convert.ToInt16(parityQ[index]);
          else
           lvds_dataI[1, count++] = 0;
         }
        }
       }
       break;
      }
    }

    #region Tx Enable pattern
    // TX enable uses bit 1 (0x0002), ORed so the frame sync or parity bit 0 is kept. With toggling
    // on, each TxEnableVector entry covers four columns: entry k controls columns 4k to 4k+3.
    if (checkBox_txe.Checked)
    {
      /** apply Tx Enable Vector */
      var _index = 0;
      for (var i = 0; i < lvds_dataI.GetLength(1); i += 4)
      {
        if (TxEnableVector[_index++] == 1)
        {
          lvds_dataI[1, i + 0] |= 0x0002;
          lvds_dataI[1, i + 1] |= 0x0002;
          lvds_dataI[1, i + 2] |= 0x0002;
          lvds_dataI[1, i + 3] |= 0x0002;
        }
      }
    }
    else if (!evalBoardResourceName.Contains("AD9138-DUAL") && !evalBoardResourceName.Contains("AD9139-DUAL"))
    {
      /* enable TXEN all the time */
      for (var i = 0; i < lvds_dataI.GetLength(1); i++)
      {
        lvds_dataI[1, i] |= 0x0002;
      }
    }
    #endregion

    #region Bit endianness adjustments
    // Only row 0 is remapped; row-1 control bits keep their positions.
    if (evalBoardResourceName.Contains("AD9142-EBZ"))
    {
      for (var i = 0; i < lvds_dataI.GetLength(1); i++)
      {
        lvds_dataI[0, i] = BusReverse(lvds_dataI[0, i]);
      }
    }
    else if (evalBoardResourceName.Contains("MSDPD25-FMC"))
    {
      for (var i = 0; i < lvds_dataI.GetLength(1); i++)
      {
        lvds_dataI[0, i] = FMCAdapter(lvds_dataI[0, i]);
      }
    }
    #endregion

    // The download is asynchronous. The controls disabled above are turned back on in
    // device_DownloadDataVectorAsyncCompleted on completion, or in RestoreControlsAfterFailedDownload
    // after an error.
    lvdsInterface.DownloadDataVectorAsync<Int32>(lvds_dataI);
    // The start address comes from the hexadecimal offset box.
    lvdsInterface.PlayStartAddress = (ulong)numericUpDown_startOffset.Value;

    this.Cursor = Cursors.Default;
   }
   catch (Exception ex)
   {
    MessageBox.Show("An error occurred while attempting to download vectors into the IXNEBEX:\n\n" + ex.Message,
     "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);


    // Covers exceptions thrown while packing or starting the transfer. Errors reported later by
    // the interface arrive through device_DownloadDataVectorError instead.
    this.Cursor = Cursors.Default;
    // Re-enables the controls after a packing failure, without starting playback.
    RestoreControlsAfterFailedDownload();
   }

  }
  #region AD9142-EBZ
  /// <summary>
  /// Permutes the low 16 bits and drops any higher bits. Bits 15 to 13 stay in place, input bits 10
  /// and 12 swap, and bits 6 to 9 reverse within 6 to 9. The low six output bits take inputs 2, 1,
  /// 0, 5, 3, 4 from bit 5 down to bit 0. Example: 0x0001 becomes 0x0008, and 0x0010 becomes
  /// 0x0001.
  /// </summary>
  int FMCAdapter(Int32 data)
  {

   Int32 bit0 = data & 0x0001;
   Int32 bit1 = (data & 0x0002) >> 1;
   Int32 bit2 = (data & 0x0004) >> 2;
   Int32 bit3 = (data & 0x0008) >> 3;
   Int32 bit4 = (data & 0x0010) >> 4;
   Int32 bit5 = (data & 0x0020) >> 5;
   Int32 bit6 = (data & 0x0040) >> 6;
   Int32 bit7 = (data & 0x0080) >> 7;
   Int32 bit8 = (data & 0x0100) >> 8;
   Int32 bit9 = (data & 0x0200) >> 9;
   Int32 bit10 = (data & 0x0400) >> 10;
   Int32 bit11 = (data & 0x0800) >> 11;
   Int32 bit12 = (data & 0x1000) >> 12;
   Int32 bit13 = (data & 0x2000) >> 13;
   Int32 bit14 = (data & 0x4000) >> 14;
   Int32 bit15 = (data & 0x8000) >> 15;

   return 0
    | bit15 << 15
    | bit14 << 14
    | bit13 << 13
    | bit10 << 12
    | bit11 << 11
    | bit12 << 10
    | bit6 << 9
    | bit7 << 8
    | bit8 << 7
    | bit9 << 6
    | bit2 << 5
    | bit1 << 4
    | bit0 << 3
    | bit5 << 2
    | bit3 << 1
    | bit4;
  }
  /// <summary>
  /// Returns one flag per sample: the XOR of its low 16 bits, inverted unless "Parity Even" is
  /// selected. Example: 7 has three set bits, so XOR is 1; Even yields true and Odd yields false.
  /// -1 has sixteen set bits, so XOR is 0.
  /// </summary>
  bool[] CalculateParity(double[] data)
  {
   bool[] data_parity = new bool[data.Length];
   for (int i = 0; i < data.Length; i++)
   {
    // Convert.ToInt32 rounds a fractional sample to the nearest integer, with ties going to the
    // even value, before the bits are counted.
    int val = Convert.ToInt32(data[i]);
    int xor = 0;
    for (byte x = 0; x < 16; x++)
    {
     xor ^= ((val >> x) & 0x01);
    }

		if((String.Compare(comboBox_frameSyncMode.SelectedItem.ToString(), "Parity Even", StringComparison.OrdinalIgnoreCase) == 0))
		{
			data_parity[i] = Convert.ToBoolean(xor);
		}
		else
		{
    		data_parity[i] = !Convert.ToBoolean(xor);
   		}
  }
   return data_parity;
  }
  #endregion

  /// <summary>
  /// Runs only for DPG controllers and opens the idle pattern tool as a modal dialog.
  /// </summary>
  private void button_idlePattern_Click(object sender, EventArgs e)
  {
   device.RunIfType<IDPGControllerDevice>(d =>
   {
    using (var idleForm = new IdlePatternTool.Form_idlePattern(d))
     idleForm.ShowDialog(this);
   });
  }

  private void button_pause_Click(object sender, EventArgs e)
  {
   lvdsInterface.RunIfType<IConverterInterfaceIxnebexExtended>(d =>
   {
    d.PausePlayback();
    button_play.Enabled = true;
    button_stop.Enabled = true;
    button_pause.Enabled = false;
   });
  }

  /// <summary>
  /// Playback is refused while no data clock is detected. The finally block re-enables download
  /// after success or a timeout; any other exception propagates after it runs.
  /// </summary>
  private void button_play_Click(object sender, EventArgs e)
  {
   if (!lvdsInterface.DataClockDetected)
   {
    MessageBox.Show("No Data Clock was detected. Playback cannot start.",
     "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
    return;
   }

   try
   {
    button_play.Enabled = false;
    button_download.Enabled = false;
    this.Cursor = Cursors.WaitCursor;
    lvdsInterface.StartPlayback();
    button_pause.Enabled = true;
    button_stop.Enabled = true;
   }
   catch (TimeoutException ex)
   {
    MessageBox.Show("A timeout error occurred while attempting to start playback!\n\n" + ex.Message,
     "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
    button_play.Enabled = true;
   }
   finally
   {
    button_download.Enabled = true;
    this.Cursor = Cursors.Default;
   }

  }

  /// <summary>
  /// A right click toggles the play button between Standard and Popup style. Popup marks auto-play,
  /// which the download-completed handler checks.
  /// </summary>
  private void button_play_MouseUp(object sender, MouseEventArgs e)
  {
   if (e.Button == MouseButtons.Right)
   {
    if (button_play.FlatStyle == FlatStyle.Standard)
     button_play.FlatStyle = FlatStyle.Popup;
    else
     button_play.FlatStyle = FlatStyle.Standard;
   }
  }

  private void button_stop_Click(object sender, EventArgs e)
  {
   lvdsInterface.StopPlayback();
   button_pause.Enabled = false;
   button_play.Enabled = true;
   button_stop.Enabled = false;
  }

  /// <summary>
  /// Passes this panel as the ITxEnablePanel whose TxEnableVector the dialog edits.
  /// </summary>
  private void button_txe_designer_Click(object sender, EventArgs e)
  {
    using (var form = new AD9146.TxEnable(this))
     form.ShowDialog(this);
  }

  private void checkBox_txe_CheckedChanged(object sender, EventArgs e)
  {
    button_txe_designer.Enabled = checkBox_txe.Checked;
  }

  /// <summary>
  /// Index 0 sets Loop and disables the count box; any other index sets Count.
  /// </summary>
  private void comboBox_playMode_SelectionChangeCommitted(object sender, EventArgs e)
  {
   lvdsInterface.RunIfType<IConverterInterfaceIxnebexExtended>(d => {
    if (comboBox_playMode.SelectedIndex == 0)
    {
     numericUpDown_playModeCount.Enabled = false;
     d.PlayMode = Interfaces.Enumerations.PlayMode.Loop;
    }
    else
    {
     numericUpDown_playModeCount.Enabled = true;
     d.PlayMode = Interfaces.Enumerations.PlayMode.Count;
    }
      });
  }

  /// <summary>
  /// Marshals to the UI thread because the interface may raise this event from a worker thread.
  /// </summary>
  private void device_DownloadDataVectorAsyncCompleted()
  {
   if (this.InvokeRequired == true)
   {
    this.Invoke(new Action(device_DownloadDataVectorAsyncCompleted));
    return;
   }

   //If we are in "slave mode", start the playback now...
   device.RunIfType<IDPGControllerDevice>(d => {
    if (d.SynchronizationMode == Enumerations.SynchronizationMode.Slave)
    {
     if (!lvdsInterface.DataClockDetected)
     {
      MessageBox.Show("No Data Clock was detected. Slave download cannot finish.",
       "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
      return;
     }
     try
     {
      lvdsInterface.StartPlayback();
     }
     catch (TimeoutException ex)
     {
      MessageBox.Show("A timeout error occurred while attempting to enter slave mode!\n\n" + ex.Message,
       "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
     }
    }
      });

   button_play.Enabled = true;
   button_download.Enabled = true;
   vectorSelectionBoxI.Enabled = true;
   vectorSelectionBoxQ.Enabled = true;
   numericUpDown_startOffset.Enabled = true;
   progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum;
   comboBox_playMode.Enabled = true;
   timer_dcoDetect.Enabled = true;

   //Start the playback?
   if (button_play.FlatStyle == FlatStyle.Popup)
   {
    try { button_play_Click(button_play, null); }
    catch (Exception ex)
    {
     MessageBox.Show("An error occurred while attempting to start playback!\n\n" + ex.Message,
      "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
     button_play.Enabled = true;
    }
   }
  }
  /// <summary>
  /// Restores the same controls as a successful completion but starts no playback. It can be
  /// reached from the interface's error event, so it marshals to the UI thread.
  /// </summary>
  private void RestoreControlsAfterFailedDownload()
  {
   if (this.InvokeRequired == true)
   {
    this.Invoke(new Action(RestoreControlsAfterFailedDownload));
    return;
   }
   this.Cursor = Cursors.Default;
   button_play.Enabled = true;
   button_download.Enabled = true;
   vectorSelectionBoxI.Enabled = true;
   vectorSelectionBoxQ.Enabled = true;
   numericUpDown_startOffset.Enabled = true;
   progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum;
   comboBox_playMode.Enabled = true;
   timer_dcoDetect.Enabled = true;
  }
  /// <summary>
  /// The message box is shown on whichever thread raised the error; only the control restore is
  /// marshaled.
  /// </summary>
  private void device_DownloadDataVectorError(Exception ex)
  {
   MessageBox.Show("An error occurred while attempting to download the data vector:\n\n" +
    ex.Message + "\n\nMany errors can be resolved by re-selecting the Port Configuration of the IXNEBEX, or by power-cycling the IXNEBEX.",
    "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

   Trace.WriteLine(ex);
   this.RestoreControlsAfterFailedDownload();
  }
  /// <summary>
  /// percentComplete must lie within the bar's range, which keeps the default 0 to 100 because the
  /// designer does not set Maximum; ProgressBar.Value throws outside it.
  /// </summary>
  private void device_DownloadDataVectorStatusUpdate(int percentComplete)
  {
   if (progressBar_downloadProgress.InvokeRequired == true)
   {
    progressBar_downloadProgress.Invoke(new Action(() => progressBar_downloadProgress.Value = percentComplete));
    return;
   }
   progressBar_downloadProgress.Value = percentComplete;
  }

  private void device_SynchronizationModeChanged(Enumerations.SynchronizationMode newMode)
  {
   if (newMode == Interfaces.Enumerations.SynchronizationMode.Slave)
   {
    button_play.Visible = false;
    button_pause.Visible = false;
    button_stop.Visible = false;
   }
   else
   {
    button_play.Visible = true;
    button_pause.Visible = true;
    button_stop.Visible = true;
   }
  }

  /// <summary>
  /// The count box ranges from 1 to 65535, so PlayCount is never 0.
  /// </summary>
  private void numericUpDown_playModeCount_ValueChanged(object sender, EventArgs e)
  {
   lvdsInterface.RunIfType<IConverterInterfaceIxnebexExtended>(d => {
    d.PlayCount = (UInt64)numericUpDown_playModeCount.Value;
      });
  }

  /// <summary>
  /// Grows the list with zeros (TX disabled) or trims its tail to match the longer selected vector.
  /// Example: 100 entries with vectors of 256 and 128 samples appends 156 zeros. The list is left
  /// unchanged when nothing is selected.
  /// </summary>
  private void ResizeTxEnableVector()
  {
   if (!vectorSelectionBoxI.NoneVectorSelected || !vectorSelectionBoxQ.NoneVectorSelected)
   {
    var newSize = Math.Max(vectorSelectionBoxI.SelectedVector?.Count() ?? 0, vectorSelectionBoxQ.SelectedVector?.Count() ?? 0);

    if (newSize > TxEnableVector.Count)
    {
     TxEnableVector.InsertRange(TxEnableVector.Count, new double[newSize - TxEnableVector.Count]);
    }
    else if (TxEnableVector.Count > newSize)
    {
     TxEnableVector.RemoveRange(newSize, TxEnableVector.Count - newSize);
    }
   }
  }

  /// <summary>
  /// Skipped while the panel is disabled, which is its designer default. Any exception while
  /// reading the clock, including before lvdsInterface is set, shows 0 Hz.
  /// </summary>
  private void timer_dcoDetect_Tick(object sender, EventArgs e)
  {
   if (base.Enabled)
   {
    try
    {
     numericEdit_DCOfreq.Value = lvdsInterface.DataClockFrequency;
     device.RunIfType<IDPGControllerDevice>(d => {
      Enumerations.SynchronizationMode mode = d.SynchronizationMode;
      if (syncMode != mode)
      {
       syncMode = mode;
       device_SynchronizationModeChanged(syncMode);
      }
       });
    }
    catch (Exception)
    {
     numericEdit_DCOfreq.Value = 0;
    }
   }
  }

  private void UserInterface_72pin_Load(object sender, EventArgs e)
  {

  }

  /// <summary>
  /// Gives the same right-click toggle when the click lands on the panel inside the play button's
  /// bounds, with the edges excluded.
  /// </summary>
  private void UserInterface_72pin_MouseUp(object sender, MouseEventArgs e)
  {
   if (( e.X > button_play.Left) && (e.X < (button_play.Left + button_play.Width)) && (e.Y > button_play.Top) && (e.Y < (button_play.Top + button_play.Height))
      && (e.Button == MouseButtons.Right))
   {
    if (button_play.FlatStyle == FlatStyle.Standard)
     button_play.FlatStyle = FlatStyle.Popup;
    else
     button_play.FlatStyle = FlatStyle.Standard;
   }
  }

  private void vectorSelectionBoxQ_VectorChangeCommitted(IDataVector newSelectedVector)
  {
    if (!vectorSelectionBoxI.NoneVectorSelected || !vectorSelectionBoxQ.NoneVectorSelected)
      button_download.Enabled = true;
    else
      button_download.Enabled = false;
    this.ResizeTxEnableVector();
  }

  /// <summary>
  /// Parity is computed only in 16-bit mode, so the parity items are removed for 8-bit mode and
  /// restored, without duplicates, for any other index.
  /// </summary>
  private void comboBox_dataWidth_SelectedIndexChanged(object sender, EventArgs e)
  {
   if (((ComboBox)sender).SelectedIndex == 1)
   {
    comboBox_frameSyncMode.Items.Remove("Parity Even");
    comboBox_frameSyncMode.Items.Remove("Parity Odd");
   }
   else
   {
    if (!comboBox_frameSyncMode.Items.Contains("Parity Even"))
    {
     comboBox_frameSyncMode.Items.AddRange(new object[] { "Parity Even", "Parity Odd" });
    }
   }
  }
  #endregion
  #endregion

  #region Form Initialization and Disposal methods
  /// <summary>
  /// Designer layout. The frame sync item order sets the indices used by the constructor. The timer
  /// ticks every 1000 ms, and the panel starts disabled. Both vector boxes require lengths that are
  /// multiples of 128. The hexadecimal start offset allows up to 2^32, from the decimal layout {0,
  /// 1, 0, 0}.
  /// </summary>
  private void InitializeComponent()
  {
   components = new System.ComponentModel.Container();
			DortaTor.Vector.Common.NullVector nullVector3 = new DortaTor.Vector.Common.NullVector();
			DortaTor.Vector.Common.NullVector nullVector4 = new DortaTor.Vector.Common.NullVector();
   this.numericUpDown_startOffset = new System.Windows.Forms.NumericUpDown();
   this.label_playModeCount = new System.Windows.Forms.Label();
   this.numericUpDown_playModeCount = new System.Windows.Forms.NumericUpDown();
   this.lPlayMode = new System.Windows.Forms.Label();
   this.comboBox_playMode = new System.Windows.Forms.ComboBox();
   this.progressBar_downloadProgress = new System.Windows.Forms.ProgressBar();
   this.label26 = new System.Windows.Forms.Label();
   this.label_qdatavector = new System.Windows.Forms.Label();
   this.label_Idatavector = new System.Windows.Forms.Label();
   this.label27 = new System.Windows.Forms.Label();
   this.numericEdit_DCOfreq = new NationalInstruments.UI.WindowsForms.NumericEdit();
   this.label28 = new System.Windows.Forms.Label();
   this.timer_dcoDetect = new System.Windows.Forms.Timer(this.components);
   this.comboBox_dataWidth = new System.Windows.Forms.ComboBox();
   this.label1 = new System.Windows.Forms.Label();
   this.label2 = new System.Windows.Forms.Label();
   this.comboBox_frameSyncMode = new System.Windows.Forms.ComboBox();
   this.vectorSelectionBoxI = new DortaTor.IXNEBEX.Interfaces.VectorSelectionBox();
   this.vectorSelectionBoxQ = new DortaTor.IXNEBEX.Interfaces.VectorSelectionBox();
   this.button_idlePattern = new System.Windows.Forms.Button();
   this.button_txe_designer = new System.Windows.Forms.Button();
   this.checkBox_txe = new System.Windows.Forms.CheckBox();
   this.button_stop = new System.Windows.Forms.Button();
   this.button_download = new System.Windows.Forms.Button();
   this.button_pause = new System.Windows.Forms.Button();
   this.button_play = new System.Windows.Forms.Button();
   ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_startOffset)).BeginInit();
   ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_playModeCount)).BeginInit();
   ((System.ComponentModel.ISupportInitialize)(this.numericEdit_DCOfreq)).BeginInit();
   this.SuspendLayout();
   // 
   // numericUpDown_startOffset
   // 
   this.numericUpDown_startOffset.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
   this.numericUpDown_startOffset.Hexadecimal = true;
   this.numericUpDown_startOffset.Location = new System.Drawing.Point(82, 111);
   this.numericUpDown_startOffset.Maximum = new decimal(new int[] {
            0,
            1,
            0,
            0});
   this.numericUpDown_startOffset.Name = "numericUpDown_startOffset";
   this.numericUpDown_startOffset.Size = new System.Drawing.Size(119, 20);
   this.numericUpDown_startOffset.TabIndex = 27;
   this.numericUpDown_startOffset.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
   // 
   // label_playModeCount
   // 
   this.label_playModeCount.AutoSize = true;
   this.label_playModeCount.Enabled = false;
   this.label_playModeCount.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
   this.label_playModeCount.Location = new System.Drawing.Point(184, 87);
   this.label_playModeCount.Name = "label_playModeCount";
   this.label_playModeCount.Size = new System.Drawing.Size(38, 13);
   this.label_playModeCount.TabIndex = 40;
   this.label_playModeCount.Text = "Count:";
   this.label_playModeCount.Visible = false;
   // 
   // numericUpDown_playModeCount
   // 
   this.numericUpDown_playModeCount.Enabled = false;
   this.numericUpDown_playModeCount.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
   this.numericUpDown_playModeCount.Location = new System.Drawing.Point(228, 85);
   this.numericUpDown_playModeCount.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
   this.numericUpDown_playModeCount.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
   this.numericUpDown_playModeCount.Name = "numericUpDown_playModeCount";
   this.numericUpDown_playModeCount.Size = new System.Drawing.Size(117, 20);
   this.numericUpDown_playModeCount.TabIndex = 26;
   this.numericUpDown_playModeCount.TabStop = false;
   this.numericUpDown_playModeCount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
   this.numericUpDown_playModeCount.ThousandsSeparator = true;
   this.numericUpDown_playModeCount.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
   this.numericUpDown_playModeCount.Visible = false;
   this.numericUpDown_playModeCount.ValueChanged += new System.EventHandler(this.numericUpDown_playModeCount_ValueChanged);
   // 
   // lPlayMode
   // 
   this.lPlayMode.AutoSize = true;
   this.lPlayMode.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
   this.lPlayMode.Location = new System.Drawing.Point(3, 87);
   this.lPlayMode.Name = "lPlayMode";
   this.lPlayMode.Size = new System.Drawing.Size(60, 13);
   this.lPlayMode.TabIndex = 39;
   this.lPlayMode.Text = "Play Mode:";
   this.lPlayMode.Visible = false;
   // 
   // comboBox_playMode
   // 
   this.comboBox_playMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
   this.comboBox_playMode.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
   this.comboBox_playMode.FormattingEnabled = true;
   this.comboBox_playMode.Items.AddRange(new object[] {
            "Loop",
            "Count"});
   this.comboBox_playMode.Location = new System.Drawing.Point(82, 84);
   this.comboBox_playMode.Name = "comboBox_playMode";
   this.comboBox_playMode.Size = new System.Drawing.Size(96, 21);
   this.comboBox_playMode.TabIndex = 24;
   this.comboBox_playMode.TabStop = false;
   this.comboBox_playMode.Visible = false;
   this.comboBox_playMode.SelectionChangeCommitted += new System.EventHandler(this.comboBox_playMode_SelectionChangeCommitted);
   // 
   // progressBar_downloadProgress
   // 
   this.progressBar_downloadProgress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
   this.progressBar_downloadProgress.Location = new System.Drawing.Point(82, 169);
   this.progressBar_downloadProgress.Name = "progressBar_downloadProgress";
   this.progressBar_downloadProgress.Size = new System.Drawing.Size(119, 20);
   this.progressBar_downloadProgress.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
   this.progressBar_downloadProgress.TabIndex = 38;
   // 
   // label26
   // 
   this.label26.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
   this.label26.AutoSize = true;
   this.label26.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
   this.label26.Location = new System.Drawing.Point(3, 163);
   this.label26.Name = "label26";
   this.label26.Size = new System.Drawing.Size(55, 26);
   this.label26.TabIndex = 35;
   this.label26.Text = "Download\r\nProgress:";
   // 
   // label_qdatavector
   // 
   this.label_qdatavector.AutoSize = true;
   this.label_qdatavector.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
   this.label_qdatavector.Location = new System.Drawing.Point(3, 33);
   this.label_qdatavector.Name = "label_qdatavector";
   this.label_qdatavector.Size = new System.Drawing.Size(78, 13);
   this.label_qdatavector.TabIndex = 32;
   this.label_qdatavector.Text = "Q Data Vector:";
   // 
   // label_Idatavector
   // 
   this.label_Idatavector.AutoSize = true;
   this.label_Idatavector.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
   this.label_Idatavector.Location = new System.Drawing.Point(3, 6);
   this.label_Idatavector.Name = "label_Idatavector";
   this.label_Idatavector.Size = new System.Drawing.Size(73, 13);
   this.label_Idatavector.TabIndex = 29;
   this.label_Idatavector.Text = "I Data Vector:";
   // 
   // label27
   // 
   this.label27.AutoSize = true;
   this.label27.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
   this.label27.Location = new System.Drawing.Point(3, 113);
   this.label27.Name = "label27";
   this.label27.Size = new System.Drawing.Size(63, 13);
   this.label27.TabIndex = 23;
   this.label27.Text = "Start Offset:";
   // 
   // numericEdit_DCOfreq
   // 
   this.numericEdit_DCOfreq.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
   this.numericEdit_DCOfreq.BackColor = System.Drawing.SystemColors.Control;
   this.numericEdit_DCOfreq.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
   this.numericEdit_DCOfreq.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S'Hz'", true);
   this.numericEdit_DCOfreq.InteractionMode = NationalInstruments.UI.NumericEditInteractionModes.Indicator;
   this.numericEdit_DCOfreq.Location = new System.Drawing.Point(467, 134);
   this.numericEdit_DCOfreq.Name = "numericEdit_DCOfreq";
   this.numericEdit_DCOfreq.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.Adjust;
   this.numericEdit_DCOfreq.Range = new NationalInstruments.UI.Range(0, double.PositiveInfinity);
   this.numericEdit_DCOfreq.Size = new System.Drawing.Size(102, 20);
   this.numericEdit_DCOfreq.TabIndex = 44;
   this.numericEdit_DCOfreq.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
   // 
   // label28
   // 
   this.label28.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
   this.label28.AutoSize = true;
   this.label28.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
   this.label28.Location = new System.Drawing.Point(375, 138);
   this.label28.Name = "label28";
   this.label28.Size = new System.Drawing.Size(86, 13);
   this.label28.TabIndex = 45;
   this.label28.Text = "DCO Frequency:";
   // 
   // timer_dcoDetect
   // 
   this.timer_dcoDetect.Interval = 1000;
   this.timer_dcoDetect.Tick += new System.EventHandler(this.timer_dcoDetect_Tick);
   // 
   // comboBox_dataWidth
   // 
   this.comboBox_dataWidth.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
   this.comboBox_dataWidth.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
   this.comboBox_dataWidth.FormattingEnabled = true;
   this.comboBox_dataWidth.Items.AddRange(new object[] {
            "16-bits (Word)",
            "8-bits (Byte)"});
   this.comboBox_dataWidth.Location = new System.Drawing.Point(421, 84);
   this.comboBox_dataWidth.Name = "comboBox_dataWidth";
   this.comboBox_dataWidth.Size = new System.Drawing.Size(147, 21);
   this.comboBox_dataWidth.TabIndex = 46;
   this.comboBox_dataWidth.SelectedIndexChanged += new System.EventHandler(this.comboBox_dataWidth_SelectedIndexChanged);
   // 
   // label1
   // 
   this.label1.AutoSize = true;
   this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
   this.label1.Location = new System.Drawing.Point(351, 87);
   this.label1.Name = "label1";
   this.label1.Size = new System.Drawing.Size(64, 13);
   this.label1.TabIndex = 47;
   this.label1.Text = "Data Width:";
   // 
   // label2
   // 
   this.label2.AutoSize = true;
   this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
   this.label2.Location = new System.Drawing.Point(3, 60);
   this.label2.Name = "label2";
   this.label2.Size = new System.Drawing.Size(66, 13);
   this.label2.TabIndex = 52;
   this.label2.Text = "Frame Sync:";
   // 
   // comboBox_frameSyncMode
   // 
   this.comboBox_frameSyncMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
   this.comboBox_frameSyncMode.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
   this.comboBox_frameSyncMode.FormattingEnabled = true;
   this.comboBox_frameSyncMode.Items.AddRange(new object[] {
            "One-Shot Per Loop",
            "DCI / 2",
            "DCI / 4",
            "DCI / 8",
            "DCI / 16",
            "None (Fixed Low)",
            "None (Fixed High)"});
   this.comboBox_frameSyncMode.Location = new System.Drawing.Point(82, 57);
   this.comboBox_frameSyncMode.Name = "comboBox_frameSyncMode";
   this.comboBox_frameSyncMode.Size = new System.Drawing.Size(119, 21);
   this.comboBox_frameSyncMode.TabIndex = 51;
   // 
   // vectorSelectionBoxI
   // 
			this.vectorSelectionBoxI.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.vectorSelectionBoxI.DataVectors = new DortaTor.Vector.Common.IDataVector[0];
			this.vectorSelectionBoxI.FixedVector = false;
			this.vectorSelectionBoxI.FixedVectorText = "";
   this.vectorSelectionBoxI.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.vectorSelectionBoxI.Location = new System.Drawing.Point(82, 3);
   this.vectorSelectionBoxI.Name = "vectorSelectionBoxI";
			this.vectorSelectionBoxI.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.TwosCompliment;
   this.vectorSelectionBoxI.Resolution = 16;
			this.vectorSelectionBoxI.SampleFrequency = 0;
			this.vectorSelectionBoxI.SampleFrequencyTolerance = 0;
			nullVector3.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.TwosCompliment;
			nullVector3.Resolution = 2147483647;
			nullVector3.SampleRate = double.NaN;
			nullVector3.SubIndex = "";
			this.vectorSelectionBoxI.SelectedVector = nullVector3;
			this.vectorSelectionBoxI.Size = new System.Drawing.Size(486, 21);
			this.vectorSelectionBoxI.TabIndex = 54;
			this.vectorSelectionBoxI.VectorLengthDivisor = 128;
			this.vectorSelectionBoxI.VectorLengthMaximum = 1073741824;
			this.vectorSelectionBoxI.VectorLengthMinimum = 128;
			this.vectorSelectionBoxI.VectorLengthPaddUpTo = 0;
			this.vectorSelectionBoxI.VectorChangeCommitted += new DortaTor.IXNEBEX.Interfaces.VectorSelectionBox.dVectorChangeCommitted(this.vectorSelectionBoxQ_VectorChangeCommitted);
   // 
   // vectorSelectionBoxQ
   // 
			this.vectorSelectionBoxQ.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.vectorSelectionBoxQ.DataVectors = new DortaTor.Vector.Common.IDataVector[0];
			this.vectorSelectionBoxQ.FixedVector = false;
			this.vectorSelectionBoxQ.FixedVectorText = "";
   this.vectorSelectionBoxQ.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.vectorSelectionBoxQ.Location = new System.Drawing.Point(82, 30);
   this.vectorSelectionBoxQ.Name = "vectorSelectionBoxQ";
			this.vectorSelectionBoxQ.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.TwosCompliment;
   this.vectorSelectionBoxQ.Resolution = 16;
			this.vectorSelectionBoxQ.SampleFrequency = 0;
			this.vectorSelectionBoxQ.SampleFrequencyTolerance = 0;
			nullVector4.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.TwosCompliment;
			nullVector4.Resolution = 2147483647;
			nullVector4.SampleRate = double.NaN;
			nullVector4.SubIndex = "";
			this.vectorSelectionBoxQ.SelectedVector = nullVector4;
			this.vectorSelectionBoxQ.Size = new System.Drawing.Size(486, 21);
			this.vectorSelectionBoxQ.TabIndex = 55;
			this.vectorSelectionBoxQ.VectorLengthDivisor = 128;
			this.vectorSelectionBoxQ.VectorLengthMaximum = 1073741824;
			this.vectorSelectionBoxQ.VectorLengthMinimum = 128;
			this.vectorSelectionBoxQ.VectorLengthPaddUpTo = 0;
			this.vectorSelectionBoxQ.VectorChangeCommitted += new DortaTor.IXNEBEX.Interfaces.VectorSelectionBox.dVectorChangeCommitted(this.vectorSelectionBoxQ_VectorChangeCommitted);
   // 
   // button_idlePattern
   // 
   this.button_idlePattern.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
   this.button_idlePattern.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
   this.button_idlePattern.Location = new System.Drawing.Point(467, 57);
   this.button_idlePattern.Name = "button_idlePattern";
   this.button_idlePattern.Size = new System.Drawing.Size(101, 21);
   this.button_idlePattern.TabIndex = 58;
   this.button_idlePattern.TabStop = false;
   this.button_idlePattern.Text = "Idle Pattern";
   this.button_idlePattern.UseVisualStyleBackColor = true;
   this.button_idlePattern.Visible = false;
   this.button_idlePattern.Click += new System.EventHandler(this.button_idlePattern_Click);
   // 
   // button_txe_designer
   // 
   this.button_txe_designer.Enabled = false;
   this.button_txe_designer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
   this.button_txe_designer.Location = new System.Drawing.Point(183, 137);
   this.button_txe_designer.Name = "button_txe_designer";
   this.button_txe_designer.Size = new System.Drawing.Size(173, 23);
   this.button_txe_designer.TabIndex = 60;
   this.button_txe_designer.Text = "TX ENABLE Waveform Designer";
   this.button_txe_designer.UseVisualStyleBackColor = true;
   this.button_txe_designer.Click += new System.EventHandler(this.button_txe_designer_Click);
   // 
   // checkBox_txe
   // 
   this.checkBox_txe.AutoSize = true;
   this.checkBox_txe.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
   this.checkBox_txe.Location = new System.Drawing.Point(6, 141);
   this.checkBox_txe.Name = "checkBox_txe";
   this.checkBox_txe.Size = new System.Drawing.Size(171, 17);
   this.checkBox_txe.TabIndex = 59;
   this.checkBox_txe.Text = "Enable \"TX ENABLE\" toggling";
   this.checkBox_txe.UseVisualStyleBackColor = true;
   this.checkBox_txe.CheckedChanged += new System.EventHandler(this.checkBox_txe_CheckedChanged);
   // 
   // button_stop
   // 
   this.button_stop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
   this.button_stop.Enabled = false;
   this.button_stop.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9142.Properties.Resources.StopHS;
   this.button_stop.Location = new System.Drawing.Point(539, 159);
   this.button_stop.Name = "button_stop";
   this.button_stop.Size = new System.Drawing.Size(30, 30);
   this.button_stop.TabIndex = 37;
   this.button_stop.UseVisualStyleBackColor = true;
   this.button_stop.Click += new System.EventHandler(this.button_stop_Click);
   // 
   // button_download
   // 
   this.button_download.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
   this.button_download.Enabled = false;
   this.button_download.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9142.Properties.Resources.FillDownHS;
   this.button_download.Location = new System.Drawing.Point(431, 159);
   this.button_download.Name = "button_download";
   this.button_download.Size = new System.Drawing.Size(30, 30);
   this.button_download.TabIndex = 33;
   this.button_download.UseVisualStyleBackColor = true;
   this.button_download.Click += new System.EventHandler(this.button_download_Click);
   // 
   // button_pause
   // 
   this.button_pause.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
   this.button_pause.Enabled = false;
   this.button_pause.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9142.Properties.Resources.PauseHS;
   this.button_pause.Location = new System.Drawing.Point(503, 159);
   this.button_pause.Name = "button_pause";
   this.button_pause.Size = new System.Drawing.Size(30, 30);
   this.button_pause.TabIndex = 36;
   this.button_pause.TabStop = false;
   this.button_pause.UseVisualStyleBackColor = true;
   this.button_pause.Visible = false;
   this.button_pause.Click += new System.EventHandler(this.button_pause_Click);
   // 
   // button_play
   // 
   this.button_play.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
   this.button_play.Enabled = false;
   this.button_play.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9142.Properties.Resources.PlayHS;
   this.button_play.Location = new System.Drawing.Point(467, 159);
   this.button_play.Name = "button_play";
   this.button_play.Size = new System.Drawing.Size(30, 30);
   this.button_play.TabIndex = 34;
   this.button_play.UseVisualStyleBackColor = true;
   this.button_play.Click += new System.EventHandler(this.button_play_Click);
   this.button_play.MouseUp += new System.Windows.Forms.MouseEventHandler(this.button_play_MouseUp);
   // 
   // UserInterface_72pin
   // 
   this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
   this.AutoScroll = true;
   this.Controls.Add(this.button_txe_designer);
   this.Controls.Add(this.checkBox_txe);
   this.Controls.Add(this.button_idlePattern);
   this.Controls.Add(this.vectorSelectionBoxQ);
   this.Controls.Add(this.vectorSelectionBoxI);
   this.Controls.Add(this.comboBox_frameSyncMode);
   this.Controls.Add(this.label2);
   this.Controls.Add(this.label1);
   this.Controls.Add(this.comboBox_dataWidth);
   this.Controls.Add(this.label28);
   this.Controls.Add(this.numericEdit_DCOfreq);
   this.Controls.Add(this.button_stop);
   this.Controls.Add(this.numericUpDown_startOffset);
   this.Controls.Add(this.label_playModeCount);
   this.Controls.Add(this.numericUpDown_playModeCount);
   this.Controls.Add(this.lPlayMode);
   this.Controls.Add(this.comboBox_playMode);
   this.Controls.Add(this.progressBar_downloadProgress);
   this.Controls.Add(this.label26);
   this.Controls.Add(this.label_qdatavector);
   this.Controls.Add(this.label_Idatavector);
   this.Controls.Add(this.button_download);
   this.Controls.Add(this.button_pause);
   this.Controls.Add(this.button_play);
   this.Controls.Add(this.label27);
   this.Enabled = false;
   this.MinimumSize = new System.Drawing.Size(572, 166);
   this.Name = "UserInterface_72pin";
   this.Size = new System.Drawing.Size(572, 192);
   this.Load += new System.EventHandler(this.UserInterface_72pin_Load);
   this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.UserInterface_72pin_MouseUp);
   ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_startOffset)).EndInit();
   ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_playModeCount)).EndInit();
   ((System.ComponentModel.ISupportInitialize)(this.numericEdit_DCOfreq)).EndInit();
   this.ResumeLayout(false);
   this.PerformLayout();

  }
  #endregion
 }
}
