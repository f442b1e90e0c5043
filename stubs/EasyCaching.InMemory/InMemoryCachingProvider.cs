// Stand-in for the EasyCaching in-memory provider (not served here), on
// Microsoft.Extensions.Caching.Memory: Get, Set, Exists and Remove work, the rest is not supported.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using EasyCaching.Core;
using Microsoft.Extensions.Caching.Memory;

namespace EasyCaching.InMemory
{
    public class InMemoryCachingProvider : IEasyCachingProvider
    {
        readonly MemoryCache cache = new MemoryCache(new MemoryCacheOptions());

        public Task<CacheValue<T>> GetAsync<T>(string cacheKey, CancellationToken cancellationToken = default)
        {
            return Task.FromResult(cache.TryGetValue(cacheKey, out T value) ? new CacheValue<T>(value, true) : CacheValue<T>.NoValue);
        }

        public Task SetAsync<T>(string cacheKey, T cacheValue, TimeSpan expiration, CancellationToken cancellationToken = default)
        {
            // This stub keeps the expiration exactly and checks neither key nor expiration. The
            // EasyCaching provider throws on an empty key or a zero or negative expiration, and
            // adds a random number of seconds up to MaxRdSecond. Here MemoryCache throws on a
            // non-positive expiration.
            cache.Set(cacheKey, cacheValue, expiration);
            return Task.CompletedTask;
        }

        public Task<bool> ExistsAsync(string cacheKey, CancellationToken cancellationToken = default)
        {
            return Task.FromResult(cache.TryGetValue(cacheKey, out _));
        }

        public Task RemoveAsync(string cacheKey, CancellationToken cancellationToken = default)
        {
            cache.Remove(cacheKey);
            return Task.CompletedTask;
        }

        #region not supported

        /// <summary>
        /// Every member from here on throws NotSupportedException, even Name, while the EasyCaching
        /// provider carries each of them out.
        /// </summary>
        public string Name => throw new NotSupportedException();
        public bool IsDistributedCache => throw new NotSupportedException();
        public bool UseLock => throw new NotSupportedException();
        public int MaxRdSecond => throw new NotSupportedException();
        public CachingProviderType CachingProviderType => throw new NotSupportedException();
        public CacheStats CacheStats => throw new NotSupportedException();
        public object Database => throw new NotSupportedException();
        public void Set<T>(string cacheKey, T cacheValue, TimeSpan expiration) => throw new NotSupportedException();
        public CacheValue<T> Get<T>(string cacheKey) => throw new NotSupportedException();
        public CacheValue<T> Get<T>(string cacheKey, Func<T> dataRetriever, TimeSpan expiration) => throw new NotSupportedException();
        public Task<CacheValue<T>> GetAsync<T>(string cacheKey, Func<Task<T>> dataRetriever, TimeSpan expiration, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task<object> GetAsync(string cacheKey, Type type, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public void Remove(string cacheKey) => throw new NotSupportedException();
        public bool Exists(string cacheKey) => throw new NotSupportedException();
        public bool TrySet<T>(string cacheKey, T cacheValue, TimeSpan expiration) => throw new NotSupportedException();
        public Task<bool> TrySetAsync<T>(string cacheKey, T cacheValue, TimeSpan expiration, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public void SetAll<T>(IDictionary<string, T> value, TimeSpan expiration) => throw new NotSupportedException();
        public Task SetAllAsync<T>(IDictionary<string, T> value, TimeSpan expiration, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public void RemoveAll(IEnumerable<string> cacheKeys) => throw new NotSupportedException();
        public Task RemoveAllAsync(IEnumerable<string> cacheKeys, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public void RemoveByPrefix(string prefix) => throw new NotSupportedException();
        public Task RemoveByPrefixAsync(string prefix, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public void RemoveByPattern(string pattern) => throw new NotSupportedException();
        public Task RemoveByPatternAsync(string pattern, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public IEnumerable<string> GetAllKeysByPrefix(string prefix) => throw new NotSupportedException();
        public Task<IEnumerable<string>> GetAllKeysByPrefixAsync(string prefix, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public IDictionary<string, CacheValue<T>> GetAll<T>(IEnumerable<string> cacheKeys) => throw new NotSupportedException();
        public Task<IDictionary<string, CacheValue<T>>> GetAllAsync<T>(IEnumerable<string> cacheKeys, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public IDictionary<string, CacheValue<T>> GetByPrefix<T>(string prefix) => throw new NotSupportedException();
        public Task<IDictionary<string, CacheValue<T>>> GetByPrefixAsync<T>(string prefix, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public int GetCount(string prefix = "") => throw new NotSupportedException();
        public Task<int> GetCountAsync(string prefix = "", CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public void Flush() => throw new NotSupportedException();
        public Task FlushAsync(CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public TimeSpan GetExpiration(string cacheKey) => throw new NotSupportedException();
        public Task<TimeSpan> GetExpirationAsync(string cacheKey, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public ProviderInfo GetProviderInfo() => throw new NotSupportedException();

        #endregion
    }
}
