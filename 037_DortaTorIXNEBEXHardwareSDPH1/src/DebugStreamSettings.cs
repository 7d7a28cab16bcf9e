/*
 * Holds the options for dumping a debug data stream to a file and opens that file. Raw bytes go to
 * a .bin file; with OutputAsHex they go to a .hex file through a HexWriter with 8 bytes per row.
 */
using System;
using System.IO;

namespace DortaTor.IXNEBEX.Hardware.SDPH1
{
  internal class DebugStreamSettings
  {
    public string OutputFolder { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
    public bool UseDebugStream { get; set; }
    public bool EnableOverwrite { get; set; }
    public bool OutputAsHex { get; set; }
    public string BaseFileName { get; set; }

    public Stream GetNewStream()
    {
      string baseName = Path.GetFileNameWithoutExtension(BaseFileName);
      string ext = OutputAsHex ? "hex" : "bin";
      string path = Path.Combine(OutputFolder, Path.ChangeExtension(baseName, ext));
      int index = 1;
      // Without overwrite, numbered names are tried until one is free. For BaseFileName "dump.dat"
      // and hex output, that is dump.hex, then dump_1.hex, then dump_2.hex.
      while (!EnableOverwrite && File.Exists(path))
      {
        path = Path.Combine(OutputFolder, Path.ChangeExtension($"{baseName}_{index}", ext));
        index++;
      }
      // With overwrite, an existing file is truncated by FileMode.Create; otherwise CreateNew
      // opens the free name found above.
      var fileStream = new FileStream(path, EnableOverwrite ? FileMode.Create : FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None);
      if (OutputAsHex)
        return new HexWriter(8, fileStream);
      return fileStream;
    }
  }
}
