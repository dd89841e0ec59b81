/*
 * Keeps a set of tooth-number strings in sorted string order with no duplicates, checking each
 * entry and trimming it before storing it. Build and AddRange pass entries through Add one at a
 * time, and Serialize joins the stored entries with a comma and space.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.Model.AnatomicRegion
{
    public class ClassicRegionCollection : IClassicRegionCollection, IEnumerable<string>
    {
        /// <summary>
        /// Builds an instance of this class with the given inputs.
        /// </summary>
        public static ClassicRegionCollection Build(IEnumerable<string> teeth)
        {
            ClassicRegionCollection figures = new ClassicRegionCollection();
            // An invalid entry makes Add throw, so Build returns no collection rather than a
            // partly filled one.
            figures.AddRange(teeth);
            return figures;
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        public IEnumerator<string> GetEnumerator()
        {
            return (IEnumerator<string>)_classicRegions.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _classicRegions.GetEnumerator();
        }

        public bool Add(string classicRegion)
        {
            if(!AnatomicRegionsHelper.IsValidToothNumber(classicRegion)) 
                throw new InvalidDataException();

            // The check runs on the untrimmed value but the trimmed value is stored, and a
            // duplicate returns false. Ordering compares strings, so "2" and "11" serialize as
            // "11, 2".
            return _classicRegions.Add(classicRegion.Trim());
        }

        public bool Remove(string classicRegion)
        {
            return _classicRegions.Remove(classicRegion.Trim());
        }

        public void AddRange(IEnumerable<string> classicRegions)
        {
            foreach (string item in classicRegions)
                Add(item);
        }

        public void Clear()
        {
            _classicRegions.Clear();
        }

        public string Serialize()
        {
            return string.Join(", ", _classicRegions);
        }

        private readonly SortedSet<string> _classicRegions = new SortedSet<string>();
    }
}
