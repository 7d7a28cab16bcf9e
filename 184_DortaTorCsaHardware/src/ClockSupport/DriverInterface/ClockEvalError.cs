/*
 * Lists the status codes that the native clock-evaluation calls return as int. Most wrapper
 * methods cast each result to this enum, accept only SUCCESS (0) and throw otherwise. Error codes
 * sit in blocks starting at 0x3E9, 0x7D1 and 0xBB9.
 */
namespace DortaTor.Csa.Hardware.ClockSupport.DriverInterface
{
    public enum ClockEvalError
    {
        SUCCESS = 0x000,
        ERR_NO_DEVICES_FOUND = 0x3E9,
        ERR_CONNECTION_ERROR = 0x3EA,
        ERR_GET_STRING_DESC_FAILED = 0x3EB,
        ERR_INVALID_PATH = 0x3EC,
        ERR_PATH_NOT_MATCHING = 0x3ED,
        ERR_NO_MATCHING_DEVICE = 0x7D1,
        ERR_NO_DEVICE_CONNECTED_TO_DRIVER = 0xBB9,
        ERR_FIRMWARE_FILE_NOT_FOUND = 0xBBA,
        ERR_FIRMWARE_FILE_CORRUPTED = 0xBBB,
        ERR_FIRMWARE_DL_FAILED = 0xBBC,
        ERR_XFER_INCOMPLETE = 0xBBD,
        ERR_UNEXPECTED_ENDPOINT_ERROR = 0xBBE,
        ERR_RESET_FAILED = 0xBBF,
        ERR_INVALID_EP_ADDRESS = 0xBC0,
        ERR_BULK_TRANSFER = 0xBC1,
		NO_FIRMWARE_PRESENT = 0xbc2,
        ERR_VENDOR_REQ = 0xbc3,
    }
}
