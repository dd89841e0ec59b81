/*
 * Maps series UIDs to lists of file paths, each stored with a fixed prefix, and finds them by
 * exact or substring key match.
 */
namespace Evvovik.MediaImExport.FileImport.Directory
{
    using System.Collections.Generic;
    using System.Linq;

    public class SeriesPathsHolder
    {
        private readonly Dictionary<string, List<string>> _pathsBySeries;
        private readonly string _pathPrefix;

        public SeriesPathsHolder(string pathPrefix)
        {
            _pathPrefix = pathPrefix;
            _pathsBySeries = new Dictionary<string, List<string>>();
        }

        public void AddSeriesPaths(string series, IEnumerable<string> paths)
        {
            // The prefix is applied once when stored, so lookups return paths ready to open.
            var addPrefix = paths.Select(it => _pathPrefix + @"\\" + it).ToList();
            // Dictionary.Add throws when the same series is added twice.
            _pathsBySeries.Add(series, addPrefix);
        }

        public IList<string> GetAllPathsBySeries(string series)
        {
            // Paths of every matching key are merged into one list, which is empty when no key
            // matches.
            return _pathsBySeries.Keys
                                 .Where(it => Matches(it, series))
                                 .SelectMany(it => _pathsBySeries[it])
                                 .ToList();
        }

        private static bool Matches(string storedSeries, string searchedSeries)
        {
            // Exact match
            if (storedSeries == searchedSeries)
            {
                return true;
            }

            // Searched series occurs inside stored series, for example CorrectedImages
            if (storedSeries.Contains(searchedSeries))
            {
                return true;
            }

            // Different
            return false;
        }
    }
}
