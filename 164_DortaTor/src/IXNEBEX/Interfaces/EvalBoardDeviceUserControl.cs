/*
 * Base user control for a board panel. Subclasses override its virtual members; the base port list
 * throws and the FPGA-loaded hook does nothing. PortConfiguration pairs a file name with the text
 * a list shows.
 */
using System;
using System.Windows.Forms;
using DortaTor.Vector.Common;


namespace DortaTor.IXNEBEX.Interfaces
{
    public class EvalBoardDeviceUserControl : UserControl
    {
        /// <summary>
        /// Reading this on the base class throws, so a subclass must override it before any caller
        /// asks for it.
        /// </summary>
        public virtual PortConfiguration[] ValidPortConfigurations => throw new NotImplementedException();

        public virtual bool DevModeEnabled { get; set; }

        public virtual IDataVector[] DataFilesI { get; set; }
        public virtual IDataVector[] DataFilesQ { get; set; }

        public virtual void InitializePanelAfterFpgaImageIsLoaded() { }
    }

    public class PortConfiguration
    {
        public string FileName = string.Empty;
        public string DisplayName = string.Empty;

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
