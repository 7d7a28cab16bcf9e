/*
 * Names the standard transactions: register and bitfield reads and writes, page and chip
 * selection, subsystem deletion, context, session and device queries, and opening, running, saving
 * and stopping scripts.
 */
namespace DortaTor.Csa.Transactions
{
    public enum StandardTransactionId
    {
        /// <summary>
        /// Values count from zero in declaration order, so GetBitfieldCount is 0 and GetDevices is
        /// 32; adding a member anywhere except the end renumbers the rest.
        /// </summary>
        GetBitfieldCount,
        GetBitfieldNames,
        GetBitfields,
        GetBitfield,
        GetRegisterAddresses,
        GetRegisterCount,
        GetRegisters,
        GetRegister,
        RawReadRegisterMap,
        RawReadRegister,
        RawWriteRegister,
        ReadBitfield,
        ReadRegisterMap,
        ReadRegister,
        SelectPage,
        SetBitfield,
        SetRegister,
        WriteBitfield,  
        WriteRegisterMap, 
        WriteRegister,
        SelectChip,
        DeleteSubsystem,
        ListAvailableContexts,
        CreateNewSession,
        SetToSoftwareDefaults,
        OpenScript,
        CloseScript,
        RunScript,
        SaveScript,
        StopScript,
        ListSupportedScripts,
        SelectScriptRunner,
        GetDevices,
    }
}
