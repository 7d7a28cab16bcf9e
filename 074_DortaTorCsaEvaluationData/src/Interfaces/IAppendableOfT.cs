/*
 * Typed appending: check compatibility, append returning a T, or append in place.
 */
namespace DortaTor.Csa.Evaluation.Data.Interfaces
{
    public interface IAppendable<T> : IAppendable
    {
        bool IsAppendable(T other);

        T AppendFrom(T other);

        void AppendToSelf(T other);
    }
}
