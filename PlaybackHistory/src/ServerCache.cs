using System.Collections.Generic;

namespace PlaybackHistory
{
    /// <summary>
    /// Least-recently-used cache capped at 50 entries; the dictionary holds the values and the
    /// linked list holds the keys in use order, oldest first, so both must always contain the same
    /// keys.
    /// </summary>
    public abstract class ServerCache<TKey, TValue> where TValue: class
    {
        private object cacheLock = new object();
        private Dictionary<TKey, TValue> cache = new Dictionary<TKey, TValue>();
        private LinkedList<TKey> cacheIndex = new LinkedList<TKey>();
        private const int MAX_SIZE = 50;

        public TValue TryGetFromCache(TKey sessionId)
        {
            TValue result = null;

            lock (cacheLock)
            {
                // A miss returns null, which is why TValue is constrained to reference types; a
                // hit moves the key to the end of the list.
                if (cache.TryGetValue(sessionId, out result))
                {
                    // Mark this entry as the most recently used
                    cacheIndex.Remove(sessionId);
                    cacheIndex.AddLast(sessionId);
                }
            }

            return result;
        }

        public void AddToCache(TKey sessionId, TValue details)
        {
            lock (cacheLock)
            {
                // Adding a key that is already cached does nothing, so the stored value is not
                // replaced and its place in the use order is unchanged.
                if (!cache.ContainsKey(sessionId))
                {
                    if (cacheIndex.Count >= MAX_SIZE)
                    {
                        // Least recently used entry goes at the beginning, so remove it
                        TKey lruEntry = cacheIndex.First.Value;
                        RemoveFromCache(lruEntry);
                    }

                    cacheIndex.AddLast(sessionId);
                    cache[sessionId] = details;
                }
            }
        }

        /// <summary>
        /// This takes cacheLock, which is reentrant, so it can also be called from a block that
        /// already holds it. LinkedList.Remove searches the list, so the cost grows with the number
        /// of entries.
        /// </summary>
        public void RemoveFromCache(TKey sessionId)
        {
            lock (cacheLock)
            {
                cache.Remove(sessionId);
                cacheIndex.Remove(sessionId);
            }
        }
    }
}
