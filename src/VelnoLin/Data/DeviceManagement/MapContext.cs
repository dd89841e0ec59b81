/*
 * Records the sequence of routes walked while mapping, next to the repository the mapping works
 * on. Start begins with an empty path. Continue builds a new context with the route appended and
 * leaves the current one unchanged, so each branch keeps its own path. Matches tests that path
 * against candidate route sequences.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Data.DeviceManagement
{
    internal class MapContext : IDisposable
    {
        private readonly List<Route> _hops;

        public SlimDtoRepository Repository { get; }

        internal static MapContext Start(SlimDtoRepository repository)
        {
            return new MapContext(repository, Enumerable.Empty<Route>());
        }

        private MapContext(SlimDtoRepository repository, IEnumerable<Route> routes)
        {
            _hops = new List<Route>();
            Repository = repository;
            _hops.AddRange(routes);
        }

        internal MapContext Continue(Route route)
        {
            // The hops are copied into a new list, so extending one context never alters another.
            return new MapContext(Repository, _hops.Concat(route.AsEnumerable()).ToList());
        }

        /// <summary>
        /// A candidate matches only if it has the same routes in the same order, so a prefix of the
        /// path does not count.
        /// </summary>
        internal bool Matches(params IEnumerable<Route>[] possibleRoutes) =>
            possibleRoutes.Any(route => route.SequenceEqual(_hops));

        /// <summary>
        /// A context holds no more than its hops: the callers' using blocks have nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
