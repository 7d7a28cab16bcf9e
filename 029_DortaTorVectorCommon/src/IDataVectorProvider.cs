/*
 * Declares the contracts for sample vector sources. A provider exposes its real vectors and its
 * complex pairs, and raises VectorsChanged when they change. Each IDataVector carries a display
 * name and index, samples as doubles, a sample rate, a bit resolution and a number format. It
 * raises events when its format or resolution changes and when a count update is requested, and it
 * can return its count or a chunk given a start and a length.
 */
using System;
using System.Collections.Generic;

namespace DortaTor.Vector.Common
{
    public enum VectorType { IVector, QVector };
    public enum DataVectorNumberFormat { Unsigned, TwosCompliment, Unknown };
    public delegate void dCountUpdateRequested( DortaTor.Vector.Common.IDataVector sender );
    public delegate void dDataVectorEvent( DortaTor.Vector.Common.IDataVector sender );

    public interface IDataVectorProvider
    {
        event EventHandler VectorsChanged;

        IEnumerable<IDataVector> Vectors { get; }
        IEnumerable<ComplexDataVectorPair> ComplexVectors { get; }
    }

    public interface IDataVector
    {
        event dDataVectorEvent NumberFormatChanged;
        event dDataVectorEvent ResolutionChanged;
        event dCountUpdateRequested CountUpdateRequested;

        string DisplayName { get; }
        int DisplayIndex { get; }
        string SubIndex { get; }

        double[] Data { get; }
        string DataFormat { get; }
        double SampleRate { get; set; }
        int Resolution { get; set; } // in bits
        DataVectorNumberFormat NumberFormat { get; set; }

        int Count();
        double[] DataChunk( int start, int length );
    }
}
