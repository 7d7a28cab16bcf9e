/*
 * A diagram block that takes real or complex waveform inputs and passes them to an evaluation
 * board reached through hardware plugins. On load it gathers the plugin interfaces, fills the
 * device combo box, and starts an InvisibleNotificationReceiver so that device changes rerun the
 * refresh. Choosing a device shows its unit control, and that control's board-change event sets
 * EvalBoard. NodeVectors holds one DataArray per input node: NodesChanged grows it and ProcessData
 * fills it, and whenever EvalBoard is set the same vectors go to both DataFilesI and DataFilesQ.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CustomForms;
using CustomDrawing;

using RALDAREN;
using RALDAREN.Scripting;
using RALDAREN.Forms;

using BaseBlockControls;


using WireDataTypes;

using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.UI;
using DortaTor.IXNEBEX.PluginFinder;
using DortaTor.Vector.Common;

namespace EvalDAC.Blocks
{
  #region class ConnectedDevice

  /// <summary>
  /// Combo-box item that pairs an attached device with its unit control; devices are matched by
  /// reference.
  /// </summary>
  public class ConnectedDevice : ToolStripMenuItem
  {
    public IndividualUnitControl control;
    public IHardwareDevice device;
    public override string ToString()
    {
      return base.ToString();
    }

    public override string Text
    {
      get
      {
        // For example, FriendlyName "Gen" with DeviceIndex 2 gives "Gen:2", and an index of 0 or
        // less gives just "Gen". The setter ignores assigned text.
        if (this.device.DeviceIndex > 0)
        {
          return this.device.FriendlyName + ":" + this.device.DeviceIndex;
        }
        else
        {
          return this.device.FriendlyName;
        }
      }
      // We get the text from the device, so set doesn't have to do anything
      set
      {
        
      }
    }
  }
  #endregion class ConnectedDevice

  #region class PatternGenerator

  [DisplayInfo("Data Pattern Generator","Downloads data to a Pattern Generator","Board Interfaces")]
  public partial class PatternGenerator : ResultsBlock
  {
    List<ConnectedDevice> ConnectedDevices = new List<ConnectedDevice>();
    private List<IHardwareInterface> HardwareInterfaces = new List<IHardwareInterface>();
    IEvalBoardDevice EvalBoard;

    /// <summary>
    /// Entry i belongs to input node i. Entries are only added, never removed.
    /// </summary>
    List<DataArray> NodeVectors = new List<DataArray>(); 

    #region  Block stuff

    public PatternGenerator()
      : base()
    {
      InitializeComponent();
      this.pnlInput.NodeAdd += pnlInput_NodeAdd;
      this.pnlInput.NodeRemove += pnlInput_NodeRemove;
    }

    void pnlInput_NodeRemove(object Sender, NodeEventArgs e)
    {
      NodesChanged();
    }

    void pnlInput_NodeAdd(object Sender, NodeEventArgs e)
    {
      NodesChanged();
    }

    void NodesChanged()
    {
      // Adds vectors only for nodes beyond the current count. With 2 vectors and 4 nodes, it adds
      // DisplayIndex 3 and 4.
      for (int i = this.NodeVectors.Count; i < this.pnlInput.NodeCount; i++)
      {
        this.NodeVectors.Add(new DataArray(){DisplayIndex = i+1 ,DisplayName="VisualAnalog Data Vector"});
      }
      if (this.EvalBoard != null)
      {
        this.EvalBoard.DataFilesI = this.NodeVectors.ToArray();
        this.EvalBoard.DataFilesQ = this.NodeVectors.ToArray();	
      }
    }

    public override bool CheckInputDataType(int Index, Type DataType)
    {
      // The same two waveform types are accepted on every port, whatever the index.
      if ((DataType == typeof(WD_WaveformReal) || DataType == typeof(WD_WaveformComplex)))
      {
        return true;
      }
      return false;
    }

    public override bool CheckInputData()
    {
      // Only node 0 must be connected and ready; the other nodes are handled in ProcessData.
      if (this.pnlInput.Node(0).ConnectState == PortNode.NodeConnectState.Connected && this.pnlInput.Node(0).DataReady)
      {
        return true;
      }
      return false;
    }

    public override bool CheckSetup()
    {
      return true;
    }

    public override bool ProcessData()
    {
      // Relies on NodesChanged having grown NodeVectors to at least NodeCount.
      for (int i = 0; i < this.pnlInput.NodeCount; i++)
      {
        if (this.pnlInput.Node(i).ConnectState == PortNode.NodeConnectState.Connected && this.pnlInput.Node(i).DataReady)
        {
          WD_Samples wfm = (WD_Samples)this.pnlInput.Node(i).Data;
          // Casts node data to WD_Samples, the type read for both accepted waveforms.
          this.NodeVectors[i].Data = wfm.Data;
          // SampleFreq is scaled by 1e6, so 125 becomes 125,000,000.
          this.NodeVectors[i].SampleRate = wfm.SampleFreq * 1e6;
        }
        else
        {
          // Unready or unconnected nodes are cleared to empty data and rate 0, so earlier samples
          // are not resent.
          this.NodeVectors[i].Data = new double[0];
          this.NodeVectors[i].SampleRate = 0;
        }
      }
      if (this.EvalBoard != null)
      {
        this.EvalBoard.DataFilesI = this.NodeVectors.ToArray();
        this.EvalBoard.DataFilesQ = this.NodeVectors.ToArray();
      }

      return true;
    }
    #endregion

    #region Form stuff

    private void IXNEBEX2_Load(object sender, EventArgs e)
    {
      // Plugins must be loaded first because the refresh walks HardwareInterfaces. NodesChanged
      // runs afterwards to create the vectors.
      FindHardwareInterfaceDlls();

      RefreshConnectedDevices();
      NodesChanged();

      var notificationReceiver = new InvisibleNotificationReceiver();
      notificationReceiver.DeviceChange += usb_DeviceChange;
      // Showing the receiver creates its handle. The Disposed handler unsubscribes and disposes it
      // so it does not outlive the block.
      notificationReceiver.Show();
      this.Disposed += (s, args) =>
      {
        notificationReceiver.DeviceChange -= usb_DeviceChange;
        notificationReceiver.Dispose();
      };

    }

    void usb_DeviceChange()
    {
      RefreshConnectedDevices();
    }

    private void FindHardwareInterfaceDlls()
    {
      var hardwarePluginFinder = new HardwarePluginFinder();
      var foundHardwareInterfaces = hardwarePluginFinder.FindPlugins();
      // Appends, so calling this again would add the interfaces twice.
      this.HardwareInterfaces.AddRange(foundHardwareInterfaces);
    }

    /// <summary>
    /// Two passes: first it drops listed devices no longer attached to any interface, then it adds
    /// attached devices not yet listed.
    /// </summary>
    private void RefreshConnectedDevices()
    {
      // Check to see if we need to remove devices in our list but not attached to the computer
      for (int i = 0; i < ConnectedDevices.Count; i++)
      {
        bool bFound = false;
        foreach (var Interface in HardwareInterfaces)
        {
          foreach (var device in Interface.AttachedDevices)
          {
            if (ConnectedDevices[i].device == device)
            {
              bFound = true;
            }
          }
        }
        if (!bFound)
        {
          try
          {
            this.toolStripComboBox_connectedDevices.Items.Remove(ConnectedDevices[i]);
          }
          catch (Exception ex)
          {
            throw new Exception("Could not remove device from device list", ex);
          }
          ConnectedDevices.RemoveAt(i);
          // Steps back so the element shifted into slot i by RemoveAt is checked too.
          i--;
          continue;
        }
      }

      foreach (var device in this.ConnectedDevices)
      {
        // Devices still attached refresh their own board lists.
        device.control.RefreshEvalBoards();
      }

      // check for new devices
      foreach (var Interface in HardwareInterfaces)
      {
        foreach (var device in Interface.AttachedDevices)
        {
          bool bFoundMatch = false;
          foreach (var connectedDevice in ConnectedDevices)
          {
            if (connectedDevice.device == device)
            {
              bFoundMatch = true;
            }
          }

          // If not add it to our list
          if (!bFoundMatch)
          {
            var connectedDevice = new ConnectedDevice();
            connectedDevice.device = device;
            // Each new device gets its unit control once; the control is reused whenever the
            // device is selected again.
            connectedDevice.control = device.UnitControl();
            connectedDevice.control.Dock = DockStyle.Top;
            this.ConnectedDevices.Add(connectedDevice);
            try
            {
              this.toolStripComboBox_connectedDevices.Items.Add(connectedDevice);
            }
            catch (Exception ex)
            {
              throw new Exception("Could not add new item to device list", ex);
            }
          }
        }
      }

      // If only one device, select it
      if (this.toolStripComboBox_connectedDevices.Items.Count == 1)
      {
        // Setting the index raises SelectedIndexChanged, which shows the control. It does not fire
        // if the index is already 0.
        this.toolStripComboBox_connectedDevices.SelectedIndex = 0;
      }
      // Show the default message if there are no devices
      if (this.toolStripComboBox_connectedDevices.Items.Count == 0)
      {
        // The "No devices found" label appears only when the list is empty.
        this.label1.Visible = true;
      }
      else
      {
        this.label1.Visible = false;
      }
    }


    private void toolStripButton_refreshConnectedDevices_Click(object sender, EventArgs e)
    {
      this.Cursor = Cursors.WaitCursor;
      RefreshConnectedDevices();
      this.Cursor = Cursors.Default;
    }

    private void toolStripComboBox_connectedDevices_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Reselecting the same device would otherwise add its handlers twice; removing them before
      // adding keeps exactly one of each.
      this.panel_container.Controls.Clear();
      var uiControl = ((ConnectedDevice)toolStripComboBox_connectedDevices.SelectedItem).control;
      uiControl.SizeChanged -= ui_SizeChanged;
      uiControl.EvaluationBoardChanged -= ui_EvaluationBoardChanged;
      uiControl.SizeChanged += ui_SizeChanged;
      uiControl.EvaluationBoardChanged += ui_EvaluationBoardChanged;
      this.panel_container.Controls.Add(uiControl);
    }

    void ui_EvaluationBoardChanged(IndividualUnitControl sender)
    {
      // NodesChanged then pushes the current vectors to the newly chosen board.
      this.EvalBoard = sender.EvalBoardDevice;
      NodesChanged();
    }

    void ui_SizeChanged(IndividualUnitControl sender)
    {
      try
      {
        
        // Block height is the control height plus 42, so a 300-pixel control gives 342. The resize
        // goes through the BlockView three parents up.
        var outline = new OutlineRectangle(this.Location.X, this.Location.Y, this.Width, sender.Height + 42);
        var moveList = new MoveList();
        moveList.Add(this);
        ((BlockView)this.Parent.Parent.Parent).MoveObjects(moveList, new OutlineBase[] { outline });
      }
      catch (Exception)
      {
        // If that move fails for any reason, the height is set directly instead.
        this.Height = sender.Height + 42;
      }
    }


    #endregion

    private void panel_container_ControlAdded(object sender, ControlEventArgs e)
    {
      
    }

    #region Properties

 

    #endregion

    private void pnlInput_NodeMouseDown(object Sender, NodeEventArgs e)
    {

    }

    private void pnlInput_NodeMouseUp(object Sender, NodeEventArgs e)
    {

    }
 
  }

  #endregion class PatternGenerator

}
