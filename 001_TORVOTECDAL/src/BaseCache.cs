/*
 * Caches one backend item result and one backend list result per concrete subclass in static
 * dictionaries, which every instance of that subclass and T shares. Callers go through
 * GetItemInternal or GetItemsInternal. On a miss, the call takes a per-key SemaphoreSlim from
 * HardtLock, fetches from the backend and stores the result. ClearCache drops both entries, so the
 * next call fetches again.
 */
using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;

namespace TORVOTEC.DAL
{
    /// <summary>
    /// caching is done in this class
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class BaseCache<T> : BaseBackEnd<T> where T : class, new()
    {
        private Guid ClassUniqueId { get; }

        /// <summary>
        /// constructor of the cache
        /// </summary>
        /// <param name="httpClient"></param>
        /// <param name="jsRuntime"></param>
        /// <param name="logger"></param>
        /// <param name="librarySource"></param>
        /// <param name="url"></param>
        public BaseCache(HttpClient httpClient, IJSRuntime jsRuntime, ILogger logger, LibrarySource librarySource, string url) : base(httpClient, jsRuntime, logger, librarySource, url)
        {
            // GetType().GUID comes from the runtime type, so two subclasses with the same T keep
            // separate entries while instances of one subclass share theirs.
            ClassUniqueId = GetType().GUID;
        }

        public void ClearCache()
        {
            // Only the cached results are removed; the semaphore in HardtLock stays and is reused.
            Result.TryRemove(ClassUniqueId, out _);
            Results.TryRemove(ClassUniqueId, out _);
        }

        /// <summary>
        /// singleton cache data
        /// </summary>
        private static readonly ConcurrentDictionary<Guid, DatabaseResult<T>> Result = new ConcurrentDictionary<Guid, DatabaseResult<T>>();
        /// <inheritdoc cref="IApiBase.GetItem"/>
        protected async Task<DatabaseResult<T>> GetItemInternal()
        {
            // Fast path without the lock; only a successful result is kept in the cache.
            if (Result.TryGetValue(ClassUniqueId, out DatabaseResult<T> result) && result.Successfull)
            {
                return result;
            }

            if (!HardtLock.TryGetValue(ClassUniqueId, out SemaphoreSlim? semaphoreSlim))
            {
                // GetOrAdd may build a SemaphoreSlim that loses the race and is dropped, but every
                // caller gets the one stored instance.
                semaphoreSlim = HardtLock.GetOrAdd(ClassUniqueId, new SemaphoreSlim(1));
            }
            await semaphoreSlim.WaitAsync();
            try
            {
                // Checked again under the lock, so a caller that waited behind a successful fetch
                // returns that result instead of calling the backend.
                if (!Result.TryGetValue(ClassUniqueId, out result) || !result.Successfull)
                {
                    result = await GetResultFromBackend();
                    // Overwrites a failed result stored earlier.
                    Result[ClassUniqueId] = result;
                }
            }
            finally
            {
                semaphoreSlim.Release();
            }
            return result;
        }

        /// <summary>
        /// singleton cache data
        /// </summary>
        private static readonly ConcurrentDictionary<Guid, DatabaseResults<T>> Results = new ConcurrentDictionary<Guid, DatabaseResults<T>>();
        /// <inheritdoc cref="IApiBase.GetItems"/>
        protected async Task<DatabaseResults<T>> GetItemsInternal()
        {
            if (Results.TryGetValue(ClassUniqueId, out DatabaseResults<T> results))
            {
                return results;
            }

            if (!HardtLock.TryGetValue(ClassUniqueId, out SemaphoreSlim? semaphoreSlim))
            {
                semaphoreSlim = HardtLock.GetOrAdd(ClassUniqueId, new SemaphoreSlim(1));
            }
            await semaphoreSlim.WaitAsync();
            try
            {
                // Unlike the item path, there is no second cache check here, so each caller that
                // waited on the lock fetches again.
                results = await GetResultsFromBackend();
                // TryAdd leaves an entry that is already stored in place, while this caller still
                // returns its own fetched list.
                Results.TryAdd(ClassUniqueId, results);
            }
            finally
            {
                semaphoreSlim.Release();
            }
            return results;
        }

        /// <summary>
        /// singleton locks
        /// </summary>
        private static readonly ConcurrentDictionary<Guid, SemaphoreSlim> HardtLock = new ConcurrentDictionary<Guid, SemaphoreSlim>();
    }
}
