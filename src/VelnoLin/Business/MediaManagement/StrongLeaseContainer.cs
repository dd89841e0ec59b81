using System;

namespace VelnoLin.Business.MediaManagement
{
    /// <summary>
    /// This is a short lived container to keep potentially unreferenced objects alive
    /// for a short amount of time
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal sealed class StrongLeaseContainer<T> where T : class {
        /// <summary>
        /// Uses local time, so lease ages compared against it shift across clock or daylight-saving
        /// changes.
        /// </summary>
        private DateTime lastUsage;
        private readonly T data;

        public StrongLeaseContainer(T data) {
            this.data = data;
            // A new lease counts as just used, so it starts with a full lifetime.
            this.LastUsage = DateTime.Now;
        }
        public DateTime LastUsage { get => lastUsage; private set => lastUsage = value; }

        public T Data => data;

        /// <summary>
        /// Call on each access to push back expiry of the held object.
        /// </summary>
        public void Refresh() { this.LastUsage = DateTime.Now;  }
    }
}
