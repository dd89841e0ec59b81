using System;
using System.Collections.Concurrent;

namespace VelnoLin.Business.MediaManagement
{
    /// <summary>
    /// Patient and media entries share one dictionary; the key prefixes keep a patient and a media
    /// with the same Guid from colliding.
    /// </summary>
    public class MediaSummarySetCache<T>
    {
        private readonly ConcurrentDictionary<string, T> _summarySetCache = new ConcurrentDictionary<string, T>();

        /// <summary>
        /// Returns default(T) when the key is absent, so a miss cannot be told apart from a stored
        /// default value type.
        /// </summary>
        protected T GetFromCache(string key) {
            return _summarySetCache.TryGetValue(key, out var value) ? value : default;
        }

        protected void PutToCache(string key, T value) {
            // Null or empty keys are ignored, so nothing is stored for them.
            if (key == null || key.Length <= 0) {
                return;
            }

            // A null value is never stored: putting null removes the entry, so a creator returning
            // null is called again on the next lookup.
            if(value != null) {
                _summarySetCache[key] = value;
            } else {
               _summarySetCache.TryRemove(key, out _);
            }            
        }


        protected string CreateMediaKey(Guid mediaGuid) {
            return "mediaGuid:" + mediaGuid.ToString();
        }

        protected string CreatePatientKey(Guid patientGuid) {
            return "patientKey:" + patientGuid.ToString();
        }       

        /// <summary>
        /// Gets the cached value for a given patient's <see cref="Guid"/>, creating it with <paramref name="creator"/> if it is missing
        /// </summary>
        /// <param name="patientGuid"></param>
        /// <param name="creator"></param>
        /// <returns></returns>
        public T GetFromPatientCache(Guid patientGuid, Func<T> creator) {
            string key = CreatePatientKey(patientGuid);

            // Lookup and insert are separate steps, so two threads missing at once may both run
            // the creator; the last write wins and each caller gets its own result.
            if (!_summarySetCache.TryGetValue(key, out var value)) {
                // With no creator a miss yields default and, for reference types, leaves the cache
                // unchanged.
                value = creator == null ? default : creator();
                PutToCache(key, value);
            }

            return value;
        }

        /// <summary>
        /// Gets the cached value for a given media's <see cref="Guid"/>, creating it with <paramref name="creator"/> if it is missing
        /// </summary>
        /// <param name="mediaGuid"></param>
        /// <param name="creator"></param>
        /// <returns></returns>
        public T GetFromMediaCache(Guid mediaGuid, Func<T> creator) {
            string key = CreateMediaKey(mediaGuid);

            if(!_summarySetCache.TryGetValue(key, out var value)) {
                value = creator == null ? default : creator();
                PutToCache(key, value);
            }

            return value;
        }

        /// <summary>
        /// Removes the cache entry mapped to the <paramref name="patientKGuid"/>
        /// </summary>
        /// <param name="patientKGuid"></param>
        public void ClearCacheForPatient(Guid? patientKGuid) {
            // A null patient Guid means there is nothing to clear.
            if (!patientKGuid.HasValue)
                return;

            string key = CreatePatientKey(patientKGuid.Value);

            _summarySetCache.TryRemove(key, out _);
            
        }

        /// <summary>
        /// Removes the cache entry mapped to the media's <paramref name="mediaGuid"/>
        /// </summary>
        /// <param name="mediaGuid"></param>
        public void ClearCacheForMedia(Guid mediaGuid) {
            string key = CreateMediaKey(mediaGuid);

            _summarySetCache.TryRemove(key, out var value);
        }

        /// <summary>
        /// Clears the cache
        /// </summary>
        public void ClearCache() {
            _summarySetCache.Clear();            
        }
    }
}
