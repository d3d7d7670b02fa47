/*
 * Contract for objects retained with arguments and released later.
 */
namespace Framework
{
    public interface IPoolable
    {
        void Retain(params object[] args);
        void Release();
    }
}
