/* Stand-in for adiclockeval.dll, the native driver library of the USB clock evaluation board
 * (FX2, VID 0x0456 / PID 0xEE25, 0xEE2B), which is not rebuilt here. It is a board that is never
 * attached: discovery finds no device, so no handle is handed out and the handle-based calls
 * (SPI, I2C, ports, LED, firmware...) and RALDAREN_CYUSB_USB4.dll's GetDeviceInstancePath are
 * never reached. Built into libadiclockeval.so by adiclockeval.csproj and mapped by
 * DortaTor.Csa.Hardware.dll.config. */

/* Scans for boards with one of the vendor/product id pairs; returns how many were found. */
int FindHardware(int *vids, int *pids, int length)
{
    (void)vids;
    (void)pids;
    (void)length;
    return 0;
}

/* Number of boards found by the last scan. */
int GetHardwareCount(void)
{
    return 0;
}

/* Fills one handle per board found by the last scan. */
void GetHardwareHandles(int *handles)
{
    (void)handles;
}
