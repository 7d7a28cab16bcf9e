/*
 * Exposes an append toggle, mutability, a compatibility test, and two append calls: one returns an
 * object, the other changes the instance itself.
 */
namespace DortaTor.Csa.Evaluation.Data.Interfaces
{
    public interface IAppendable
    {
        bool AppendEnabled
        {
            get;
            set;
        }

        bool IsMutable { get; }

        bool IsAppendable(object other);

        object AppendFrom(object other);

        void AppendToSelf(object other);
    }
}
