using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace VelnoLin.Tools.Types
{
    /// <summary>
    ///     A collection of classic dental regions, like "18-O". As opposed to digital dental regions, like "7-2009-001000",
    ///     which need a reference model to represent a specific region.
    /// </summary>
    /// <remarks>Each item adheres to a single <see cref="ToothString"/> standard so we can internationalize.</remarks>
    public class ClassicRegionCollection : IEnumerable<string>
    {
        /// <summary>
        /// Entries are unique and kept in sorted order, and every output and the representative
        /// tooth follow that order.
        /// </summary>
        private readonly SortedSet<string> _classicRegions;
        private event EventHandler _collectionChanged;

        /// <summary>
        ///     Parses a collection of classic regions from a CSV in the FDI system.
        /// </summary>
        /// <param name="regionsCsv">A standard CSV of regions.</param>
        public static ClassicRegionCollection SafeDeserialize(string regionsCsv)
        {
            // Null, empty or whitespace-only input gives an empty collection instead of an error.
            return string.IsNullOrWhiteSpace(regionsCsv) ? new ClassicRegionCollection() : SafeBuild(GetTeethStrings(regionsCsv));
        }

        /// <summary>
        ///     Fire whenever the collection changes.
        /// </summary>
        public event EventHandler CollectionChanged
        {
            add => _collectionChanged += value;
            remove => _collectionChanged -= value;
        }

        /// <summary>
        /// Splits on commas or semicolons, drops empty tokens and trims the rest. For example,
        /// "18-O; 37-F,," yields "18-O" and "37-F".
        /// </summary>
        private static IEnumerable<string> GetTeethStrings(object fdiCsv) => 
            ((string)fdiCsv).Split(new[] { ",", ";" }, StringSplitOptions.RemoveEmptyEntries).Select(token => token.Trim()).ToList();

        /// <summary>
        ///     Fetch the only valid tooth strings and add them to a new collection.
        /// </summary>
        public static ClassicRegionCollection SafeBuild(IEnumerable<string> teeth)
        {
            var collection = new ClassicRegionCollection();
            // Invalid tokens are dropped here, so the exception in Add is never reached from this
            // path.
            collection.AddRange(teeth.Where(ToothString.IsValid));
            return collection;
        }

        /// <summary>
        ///     Builds a collection of the given regions. Unlike <see cref="SafeBuild"/>, an invalid region throws.
        /// </summary>
        public static ClassicRegionCollection Build(IEnumerable<string> teeth)
        {
            var collection = new ClassicRegionCollection();
            collection.AddRange(teeth);
            return collection;
        }

        /// <summary>
        ///     This constructor should only be accessible to derived classes for loading from storage. Avoid using this
        ///     when you can. Prefer using the static <see cref="SafeDeserialize"/> method to create an instance.
        /// </summary>
        public ClassicRegionCollection()
        {
            // The empty handler keeps the event non-null, so raising it needs no subscribers.
            _collectionChanged += delegate { };
            _classicRegions = new SortedSet<string>();
        }

        /// <summary>
        ///     Get an enumerator for each dental region in the collection.
        /// </summary>
        /// <returns>An enumerator for the dental regions.</returns>
        public IEnumerator<string> GetEnumerator() => _classicRegions.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _classicRegions.GetEnumerator();

        /// <summary>
        ///     Add a classic region to this collection.
        /// </summary>
        /// <param name="classicRegion">A classic dental region, like "18-O".</param>
        /// <returns>True, if the region was not already a member; false, otherwise.</returns>
        public bool Add(string classicRegion)
        {
            // Only strings that ToothString accepts are stored. Anything else throws instead of
            // being skipped.
            if (!ToothString.IsValid(classicRegion))
                throw new InvalidDataException();

            // Validation runs on the untrimmed input, but the trimmed form is stored, so " 18-O"
            // and "18-O" become one entry.
            var result = _classicRegions.Add(classicRegion.Trim());
            // This fires even when the region was already present and nothing changed.
            OnCollectionChanged();
            return result;
        }

        /// <summary>
        ///     Remove a classic region from this collection.
        /// </summary>
        /// <param name="classicRegion">A classic dental region, like "18-O".</param>
        /// <returns>True, if the region was part of this collection; false, otherwise.</returns>
        public bool Remove(string classicRegion)
        {
            // A null argument throws on Trim. The event fires even when nothing was removed.
            var result = _classicRegions.Remove(classicRegion.Trim());
            OnCollectionChanged();
            return result;
        }

        /// <summary>
        ///     Add classic regions to this collection.
        /// </summary>
        /// <param name="classicRegions">A collection of regions, like "18-O" or "18-O, 37-F".</param>
        public void AddRange(IEnumerable<string> classicRegions)
        {
           // The sequence is enumerated twice, once by Any and once by the loop, so a lazy query
           // such as the one from SafeBuild is evaluated twice.
           if (classicRegions == null || !classicRegions.Any()) 
               return;

           foreach (var classicRegion in classicRegions)
               Add(classicRegion);

           // Subscribers get one notification per item from Add plus this extra one.
           OnCollectionChanged();
        }

        /// <summary>
        ///     Remove any and all dental regions from the collection.
        /// </summary>
        public void Clear()
        {
            _classicRegions.Clear();
            OnCollectionChanged();
        }

        /// <summary>
        ///     Convert this collection of regions to the FDI CSV format.
        /// </summary>
        /// <example>"18-O, 37-F, 46, 47, 48, 36-PF"</example>
        /// <returns>
        ///     The list of regions, like "18-O", separated by commas.
        /// </returns>
        public string ToFdiCsv() => string.Join(", ", _classicRegions);

        /// <summary>
        ///     The stored form of the regions: the FDI CSV of <see cref="ToFdiCsv"/>.
        /// </summary>
        public string Serialize() => ToFdiCsv();

        /// <summary>
        ///     Stringify the classic regions as a localized CSV.
        /// </summary>
        /// <param name="isDentalSchemaFdi">True if the schema families are FDI; false in USA or UK dental systems.</param>
        public string ToLocalizedCsv(bool isDentalSchemaFdi)
        {
            var localized = _classicRegions.Select(classicRegion => ToothString.Localize(classicRegion, isDentalSchemaFdi));
            return string.Join(", ", localized);
        }

        /// <summary>
        ///     Each site can only have one dental region. This method returns the most representative of the regions
        ///     for this site.
        /// </summary>
        /// <returns>The central tooth, like "36".</returns>
        public string GetRepresentativeTooth()
        {
            if (_classicRegions.Count <= 0)
                return null;

            var teeth = _classicRegions.ToArray();
            if (teeth.Length == 1)
                return teeth[0];
            // Two entries return the first. Otherwise the middle index is taken, which is the
            // upper middle for even counts: 3 entries give index 1, 4 give index 2. The stored
            // entry is returned as is, surface suffix included.
            return teeth.Length == 2 ? teeth[0] : teeth[teeth.Length / 2];
        }

        private void OnCollectionChanged()
        {
            _collectionChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
