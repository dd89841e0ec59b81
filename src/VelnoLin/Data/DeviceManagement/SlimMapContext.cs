/*
 * Holds a repository plus an ordered list of routes walked so far; Continue returns a new context
 * with the route appended, leaving the current one unchanged, and Matches compares that list
 * against candidate paths.
 */
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Data.DeviceManagement
{
    internal class SlimMapContext
    {
        private readonly List<Route> _hops = new List<Route>();

        private SlimMapContext(SlimDtoRepository repository, IEnumerable<Route> routes)
        {
            Repository = repository;
            _hops.AddRange(routes);
        }

        public SlimDtoRepository Repository { get; }

        internal static SlimMapContext Start(SlimDtoRepository repository)
        {
            return new SlimMapContext(repository, Enumerable.Empty<Route>());
        }

        internal SlimMapContext Continue(Route route)
        {
            return new SlimMapContext(Repository, _hops.Concat(route.AsEnumerable()).ToList());
        }

        internal bool Matches(params IEnumerable<Route>[] possibleRoutes)
        {
            // True only when some candidate equals the hops element by element in order; no
            // candidates gives false.
            return possibleRoutes.Any(route => route.SequenceEqual(_hops));
        }
    }
}
