namespace DortaTor.Csa.Hardware.UsbiSupport
{
	/// <summary>
	/// These are the board-level operations of the USBi adapter. Callers obtain this interface
	/// through UsbiController.TryGetInterface.
	/// </summary>
	public interface IADIUSBi
	{ 
		#region Properties
		/// <summary>
		/// Get the maximum number of data bytes that can be sent in a single transfer
		/// </summary>
		int MaxTransferBytes { get; }
		#endregion

		#region Methods
		/// <summary>
		/// Turn the Board LED on/off. Returns true if command succeeds.
		/// </summary>
		bool EnableLED( bool bEnable );
		/// <summary>
		/// Check if a device is still connected.
		/// </summary>
		bool IsDeviceConnected { get; }

		/// <summary>
		/// Turn the supply power on/off.
		/// </summary>
		bool PowerBoard( bool bEnablePower );
		/// <summary>
		/// Reset the system in its entirety. Initializes IO and power supply, following pre-defined sequence.
		/// NOTE: Ensure BootStrap LED is turned off before calling reset.
		/// </summary>
		bool Reset();
		/// <summary>
		/// Reset the IO Board
		/// </summary>
		bool ResetDevice();
		/// <summary>
		/// Enable/disable output on feedback pin (diagnostics)
		/// </summary>
		bool ResetDeviceToggle( bool bEnabled );
		void SpiWrite( byte[] writeData, int slaveSelect );
		byte[] SpiRead( int slaveSelect, int readLength );
		/// <summary>
		/// SpiWriteRead is also one of the handler names the controller registers with its
		/// ProtocolHandlerManager.
		/// </summary>
		byte[] SpiWriteRead( byte[] writeData, int slaveSelect, int readLength );
		void I2CWrite( byte[] writeData, int slaveAddress, bool restart );
		byte[] I2CRead( int slaveAddress, int readLength );
		#endregion
	};
}
