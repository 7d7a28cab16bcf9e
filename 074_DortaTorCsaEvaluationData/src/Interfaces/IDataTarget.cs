/*
 * Sink for pushed data: ProcessData takes input, either untyped or as T, and the sink exposes a
 * DataProcessChange event.
 */
using System;

namespace DortaTor.Csa.Evaluation.Data.Interfaces
{
    public interface IDataTarget
    {
        event EventHandler<DataChangeEventArgs> DataProcessChange;
        void ProcessData(object data);

    }

    public interface IDataTarget<T> : IDataTarget
    {
        void ProcessData(T data);
    }
}
