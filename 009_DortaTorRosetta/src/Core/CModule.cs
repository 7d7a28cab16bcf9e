/*
 * C code module that writes the source as name.c through the base and the header as name.h. Each
 * file is skipped on its own when its text is blank, so a header can be written without a source
 * file.
 */
using System.IO;

namespace DortaTor.Rosetta.Core {
    public sealed class CModule : CodeModule {
        public ProcedureCallCodeBuilder Header { get; }

        public CModule(string name, ProcedureCallCodeBuilder header, ProcedureCallCodeBuilder source) : base(name, "c", source) {
            this.Header = header;
        }

        public override void WriteToFile(string directory) {
            base.WriteToFile(directory);

            var headerString = Header?.ToString() ?? "";
            if (string.IsNullOrWhiteSpace(headerString))
                return;

            if (!Directory.Exists(directory)) {
                Directory.CreateDirectory(directory);
            }

            File.WriteAllText(Path.Combine(directory, Name + ".h"), headerString);
        }
    }
}
