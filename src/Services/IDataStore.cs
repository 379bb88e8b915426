/*
 * Declares a generic asynchronous store of T objects addressed by string ids, where add, update
 * and delete report success as bool.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ElvaRa.Services
{
    public interface IDataStore<T>
    {
        Task<bool> AddObjectAsync(T Object);
        Task<bool> UpdateObjectAsync(T Object);
        Task<bool> DeleteObjectAsync(string id);
        Task<T> GetObjectAsync(string id);
        Task<IEnumerable<T>> GetObjectsAsync(bool forceRefresh = false);
    }
}
