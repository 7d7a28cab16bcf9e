using System;
using System.IO;
using DortaTor.Vector.Common;

namespace DortaTor.VectorFile.Legacy
{
    /// <summary>
    /// Panel of one legacy vector file: the file panel of DortaTor.Vector.Common showing a
    /// LegacyHexFile for *.hex and a LegacyTxtFile for any other file.
    /// </summary>
    public class LegacyFileVectorGenerator : DataFileLoader_File
    {
        public LegacyFileVectorGenerator(string filePath, IVectorGeneratorParent parent)
            : base(filePath)
        {
            if (string.Equals(Path.GetExtension(filePath), ".hex", StringComparison.OrdinalIgnoreCase))
            { Vector = new LegacyHexFile(filePath); }
            else
            { Vector = new LegacyTxtFile(filePath); }
        }

        /// <summary>
        /// The number the loader gives this panel is also the number of its vector.
        /// </summary>
        public override int DisplayIndex
        {
            get { return base.DisplayIndex; }
            set
            {
                base.DisplayIndex = value;
                ((DataFile)Vector).DisplayIndex = value;
            }
        }

        /// <summary>
        /// The file has been read by now, so the panel leaves its "Processing..." state.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            DoneProcessing(((DataFile)Vector).FilePath, Vector.DataFormat);
        }
    }
}
