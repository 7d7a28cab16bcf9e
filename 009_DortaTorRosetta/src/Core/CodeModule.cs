/*
 * Named output file whose text comes from a procedure-call code builder; WriteToFile renders the
 * builder and writes name.extension into the given directory. Subclasses fix the extension, and
 * they can replace the writing step.
 */
using System;
using System.IO;

namespace DortaTor.Rosetta.Core {
    public class CodeModule {
        public string Name { get; }

        public string Extension { get; }

        public ProcedureCallCodeBuilder CodeBuilder { get; }

        public CodeModule(string name, string extension, ProcedureCallCodeBuilder codeBuilder) {
            // Null, empty and whitespace names are rejected because the name becomes the file
            // name.
            if (string.IsNullOrWhiteSpace(name)) {
                throw new ArgumentException("Name cannot be empty.");
            }

            this.Name = name;
            this.Extension = extension;
            this.CodeBuilder = codeBuilder;
        }

        public virtual void WriteToFile(string directory) {
            var text = (CodeBuilder?.ToString()) ?? string.Empty;

            // A null builder, or one rendering only whitespace, writes nothing and creates no
            // directory.
            if (string.IsNullOrWhiteSpace(text))
                return;

            if (!Directory.Exists(directory)) {
                Directory.CreateDirectory(directory);
            }

            // File.WriteAllText replaces any existing file with the same name.
            File.WriteAllText(Path.Combine(directory, Name + "." + Extension), text);
        }
    }
}
