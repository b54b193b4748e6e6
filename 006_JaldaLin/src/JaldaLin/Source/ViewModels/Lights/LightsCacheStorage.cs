/*
 * Keeps one LightCache per light, keyed by its Uuid, until ResetCache clears them all; ForEach
 * resolves each light through the indexer.
 */
using System.Collections.Generic;

namespace JaldaLin
{
    public class LightsCacheStorage
    {
        public LightCache this[ILight light]
        {
            get
            {
                // A known light gets its entries refreshed from the light on every lookup, while
                // an unknown one gets a new cache seeded from it.
                if (_caches.TryGetValue(light.Uuid, out var lightCache))
                {
                    lightCache.FillReferenceValues(light);
                    return lightCache;
                }
                
                var cache = LightCache.CreateCache(light);
                _caches[light.Uuid] = cache;
                return cache;
            }
        }

        public void ResetCache()
        {
            _caches.Clear();
        }

        public void ForEach(IEnumerable<ILight> keys, System.Action<LightCache> action)
        {
            foreach (var light in keys)
            {
                action.Invoke(this[light]);
            }
        }

        private readonly Dictionary<long, LightCache> _caches = new Dictionary<long, LightCache>();
    }
}
