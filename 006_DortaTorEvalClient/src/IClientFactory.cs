/*
 * Contract for creating clients by id within an execution context, and for releasing them.
 */
using DortaTor.Peitho;

namespace DortaTor.EvalClient
{
    public interface IClientFactory<T>
    {
        T GetById(string id, ExecutionContextBase executionContext);
        void Release(T instance);
    }
}
