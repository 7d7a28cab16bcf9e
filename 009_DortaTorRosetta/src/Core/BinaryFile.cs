/*
 * Code module that writes raw bytes to name.bin instead of builder text. It passes no code builder
 * to the base, and it skips writing when the bytes are null or empty, creating the directory only
 * when a file will be written.
 */
using System.IO;

namespace DortaTor.Rosetta.Core {
    public sealed class BinaryFile : CodeModule {
        public byte[] Bytes { get; }

        public BinaryFile(string name, byte[] bytes) : base (name, "bin", null) {
            this.Bytes = bytes;
        }

        public override void WriteToFile(string directory) {
            if (Bytes == null)
                return;

            if(Bytes.Length == 0) {
                return;
            }

            if(!Directory.Exists(directory)) {
                Directory.CreateDirectory(directory);
            }

            File.WriteAllBytes(Path.Combine(directory, Name + "." + Extension), Bytes);
        }
    }
}
