/*
 * Contract for a key-value object store with per-key deletion, full clearing, key lookup and
 * reference adding.
 */
namespace BelreTo.Interface
{
    public interface IImageStorage
    {
        void SetObject(string key, object objValue);
        object GetObject(string key);
        void DeleteObject(string key);
        void DeleteAll();
        bool ContainsKey(string filePath);
        void AddObjectRef(string key);
    }
}
