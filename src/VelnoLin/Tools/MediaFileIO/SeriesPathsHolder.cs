/*
 * Keeps file paths grouped by series name and gathers the paths of every series whose name matches
 * a search.
 */
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Tools.MediaFileIO
{
    #pragma warning disable 1591
    public class SeriesPathsHolder
    {
        /// <summary>
        /// Paths to the files, grouped by series.
        /// </summary>
        private readonly Dictionary<string, List<string>> _pathsBySeries;

        internal SeriesPathsHolder(Dictionary<string, List<string>> pathsBySeries)
        {
            _pathsBySeries = pathsBySeries;
        }

        /// <summary>
        /// Hands out the held dictionary, not a copy.
        /// </summary>
        public Dictionary<string, List<string>> GetPathsDictionary()
        {
            return _pathsBySeries;
        }

        public IList<string> GetAllPathsBySeries(string series)
        {
            // A key matches when it contains the searched text, so searching "ser1" collects the
            // paths of "ser1" and "ser10" into one list.
            return _pathsBySeries.Keys.Where(path => Matches(path, series)).SelectMany(path => _pathsBySeries[path]).ToList();
        }

        private static bool Matches(object storedSeries, object searchedSeries)
        {
            return (string)storedSeries == (string)searchedSeries || ((string)storedSeries).Contains((string)searchedSeries);
        }
    }
    #pragma warning restore 1591
}
