/*
 * Describes a sample series: its source, creation and modification times, binary sample layout,
 * display scaling and units, and any extra named items. Every member is a getter, and the type is
 * cloneable and XElement-serializable.
 */
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Numerics;
using System;
using System.Collections.Generic;
using System.Numerics;

namespace DortaTor.Csa.Evaluation.Data.Interfaces
{
    public interface IDataMetaInformation : ICloneable, IXElementSerializable
    {
        bool IsReadOnly { get; }

        IEnumerable<string> MetaInfoNames { get; }

        DateTime CreationDate { get; }
        DateTime ModifiedDate { get; }
        string SourcePath { get; }
        SourcePathType SourcePathType { get; }
        int SourceId { get; }

        string Tag { get; }
        int Resolution { get; }
        double DisplayScale { get; }
        double DisplayOffset { get; }
        BinaryNumberFormat Format { get; }
        Units Unit { get; }
        Prefixes Prefix { get; }
        string ConversionNotes { get; }
         bool IsComplex { get; }

         /// <summary>
         /// BigInteger, so this count is not limited to int the way ISampleData.SampleCount is.
         /// </summary>
         BigInteger SampleCount { get;  }
         int BytesPerSample { get;  }
         int BitOffset { get;  }


        Guid UniqueId { get; }

        string DisplayNameOverride { get; }

        /// <summary>
        /// Untyped lookup of extra items; TryGetMetaInfo is the typed form.
        /// </summary>
        object this[string name] { get; } 

        bool TryGetMetaInfo<T>(string name, out T infoItem);
    }
}
