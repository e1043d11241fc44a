/*
 * Hooks a cache pool calls on objects when taken and released.
 */
namespace JalmeDexEngine
{
    public interface ICachePool<T> where T : class
    {
        bool on_get(T o);
        bool on_release(T o, bool ret);
    }
}
