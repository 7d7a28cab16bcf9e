/*
 * Lock taken with an explicit or default millisecond timeout and released by Unlock.
 */
namespace DortaTor.Csa
{
    public interface IResourceLocker
    {
        bool IsLocked { get; }
        int DefaultMilliTimeout { get; set; }
        void Lock();
        void Lock(int milliTimeout);
        void Unlock();
    }   
}
