/*
 * In-memory cache guarded by a lock on the dictionary, storing values as JSON with an absolute
 * expiry. Add inserts or refreshes an entry. Get returns a fresh copy until the entry expires, and
 * the Remove methods drop keys matching a wildcard or regular expression.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using ServiceStack.Text;

namespace ServiceStack.CacheAccess.Providers
{
	internal class ControllerCache
    {
        private class CacheEntry
        {
            public CacheEntry (object value, DateTime expiresAt)
            {
				// Serializing when the value is stored means later changes to the caller's object
				// never reach the cache, and each read deserializes a separate copy.
				SerializedValue = JsonSerializer.SerializeToString<object>(value);
				ExpiresAt = expiresAt;
			}

			internal DateTime ExpiresAt { get; set; }

	        private string SerializedValue { get; set; }

	        internal T GetValue<T>()
	        {
				return String.IsNullOrWhiteSpace(SerializedValue) ? default(T) : JsonSerializer.DeserializeFromString<T>(SerializedValue);
	        }

	        internal void SetValue(object value)
	        {
				SerializedValue = JsonSerializer.SerializeToString<object>(value);
	        }
        }

		private Dictionary<string, CacheEntry> cache = new Dictionary<string, CacheEntry>();

        public void Add<T>(string key, T value, TimeSpan timeout)
        {
			CacheEntry item;
			lock (cache)
            {
                if (cache.ContainsKey(key))
                {
					item = cache[key];
					item.SetValue(value);
					// Updating an existing key also restarts its timeout from now.
					item.ExpiresAt = DateTime.UtcNow.Add(timeout);
                }
                else
					cache.Add(key, new CacheEntry(value, DateTime.UtcNow.Add(timeout)));
            }
        }

        public T Get<T>(string key)
        {
	        lock (cache)
	        {
		        if (cache.ContainsKey(key))
		        {
			        var item = cache[key];

			        if (item.ExpiresAt > DateTime.UtcNow)
				        return item.GetValue<T>();

			        // Expired entries leave the cache only when read here or when a removal
			        // pattern matches them.
			        cache.Remove(key);
		        }
	        }

	        return default(T);
        }

        public void RemoveByPattern(string pattern)
        {
            // Wildcards are turned into regex fragments, so "user:*" becomes "user:.*". The regex
            // is not anchored, so it matches anywhere within a key.
            RemoveByRegex(pattern.Replace("*", ".*").Replace("?", ".+"));
        }

	    public void RemoveByRegex(string pattern)
	    {
		    var regex = new Regex(pattern);

			List<string> itemsToRemove;
			lock (cache)
		    {
			    try
			    {
				    itemsToRemove = new List<string>();
					foreach (var cachedItem in cache)
					{
						if (regex.IsMatch(cachedItem.Key))
							itemsToRemove.Add(cachedItem.Key);
					}

					// Keys are collected first and removed afterwards, because removing entries
					// from a dictionary while enumerating it throws.
					foreach (var itemToRemove in itemsToRemove)
						cache.Remove(itemToRemove);
			    }
			    catch (Exception)
			    {
			    }
		    }

	    }
    }
}
