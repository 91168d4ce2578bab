using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;

namespace TORVOTEC.DAL
{
    /// <summary>
    /// replaces the dictionary in the backend, programmatically creates a dictionary
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class BaseDictionary<T> : BaseBackEnd<T> where T : BaseData, new()
    {
        /// <summary>
        /// send logging output
        /// </summary>
        private readonly ILogger _logger;
        /// <summary>
        /// Same per-type key as in the cache class, but these static dictionaries are separate, so
        /// the two classes never share entries.
        /// </summary>
        private Guid ClassUniqueId { get; }

        /// <summary>
        /// Base variant class
        /// </summary>
        /// <param name="httpClient"></param>
        /// <param name="jsRuntime"></param>
        /// <param name="logger"></param>
        /// <param name="librarySource"></param>
        /// <param name="url"></param>
        public BaseDictionary(HttpClient httpClient, IJSRuntime jsRuntime, ILogger logger, LibrarySource librarySource, string url) :
            base(httpClient, jsRuntime, logger, librarySource, url)
        {
            this._logger = logger;
            ClassUniqueId = GetType().GUID;
        }

        /// <summary>
        /// singleton cache data
        /// </summary>
        private static readonly ConcurrentDictionary<Guid, Dictionary<int, T>> Results = new ConcurrentDictionary<Guid, Dictionary<int, T>>();
        /// <summary>
        /// the dictionary is loaded in memory to allow for quicker retrieval
        /// </summary>
        /// <returns></returns>
        internal async Task<Dictionary<int, T>> GetDictionary()
        {
            if (Results.TryGetValue(ClassUniqueId, out Dictionary<int, T>? results))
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
                // No recheck after the wait: callers queued behind the first one rebuild the
                // dictionary, and TryAdd keeps only the first build.
                results = await CreateDictionary();
                Results.TryAdd(ClassUniqueId, results);
            }
            finally
            {
                semaphoreSlim.Release();
            }
            return results;
        }

        /// <summary>
        /// retrieve one value based upon an id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        internal async Task<T> GetData(int id)
        {
            // Ids of zero or below skip the lookup and the warning and return an empty new T.
            if (id > 0)
            {
                if ((await GetDictionary()).TryGetValue(id, out T? variant))
                {
                    return variant;
                }
                _logger.LogWarning("GetData({id}) has an unhandled value.", id);
            }
            return new T();
        }

        /// <summary>
        /// retrieve a list of values
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        internal async Task<IEnumerable<T>> GetDatas(IEnumerable<int> ids)
        {
            if ((ids != null) && (ids.Any()))
            {
                // Result order follows the dictionary, not the order of ids; duplicate or unknown
                // ids are ignored.
                return (await GetDictionary()).Where(x => ids.Contains(x.Key)).Select(x => x.Value);
            }
            return Array.Empty<T>();
        }

        /// <summary>
        /// create the internal dictionary
        /// </summary>
        /// <returns></returns>
        private async Task<Dictionary<int, T>> CreateDictionary()
        {
            DatabaseResults<T> results = await GetResultsFromBackend();
            Dictionary<string, int> unique = new Dictionary<string, int>();
            Dictionary<int, T> resultAsDictionary = new Dictionary<int, T>();
            if (results.Items.Any())
            {
                foreach (T variant in results.Items)
                {
                    // The first item with a name keeps it as UniqueName; later items with the same
                    // name get the id appended, e.g. "Pump" with id 42 becomes "Pump 42".
                    if (unique.TryAdd(variant.Name, variant.Id))
                    {
                        variant.UniqueName = variant.Name;
                    }
                    else
                    {
                        variant.UniqueName = variant.Name + " " + variant.Id;
                    }
                }
                // ToDictionary throws on a duplicate Id, so the backend must deliver unique ids.
                resultAsDictionary = results.Items.ToDictionary(x => x.Id, x => x);
            }
            return resultAsDictionary;
        }

        /// <summary>
        /// singleton locks
        /// </summary>
        private static readonly ConcurrentDictionary<Guid, SemaphoreSlim> HardtLock = new ConcurrentDictionary<Guid, SemaphoreSlim>();
    }
}
