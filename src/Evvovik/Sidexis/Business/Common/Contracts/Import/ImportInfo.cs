using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Evvovik.Sidexis.Business.Common.Contracts.Import
{
    /// <summary>
    /// Describes the outcome of an import, including whether it ran in the background and which
    /// media it produced.
    /// </summary>
    public class ImportInfo
    {
        public ImportInfo(bool isLogicalImportContextIdentical, bool isPhysicalImportContextIdentical,
            bool wasBackgroundImport, IEnumerable<Guid> importedMedia)
        {
            IsLogicalImportContextIdentical = isLogicalImportContextIdentical;
            IsPhysicalImportContextIdentical = isPhysicalImportContextIdentical;
            WasBackgroundImport = wasBackgroundImport;
            // Copied once, so ToString and later readers see a fixed list; null input throws.
            ImportedMedia = importedMedia.ToList();
        }

        /// <summary>
        /// Gets a value indicating whether this instance is logical import context identical.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is logical import context identical; otherwise, <c>false</c>.
        /// </value>
        public bool IsLogicalImportContextIdentical { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is physical import context identical.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is physical import context identical; otherwise, <c>false</c>.
        /// </value>
        public bool IsPhysicalImportContextIdentical { get; private set; }

        /// <summary>
        /// Gets a value indicating whether [was background import].
        /// </summary>
        /// <value>
        /// <c>true</c> if [was background import]; otherwise, <c>false</c>.
        /// </value>
        public bool WasBackgroundImport { get; private set; }

        /// <summary>
        /// Gets or sets the imported media.
        /// </summary>
        /// <value>The imported media.</value>
        public IEnumerable<Guid> ImportedMedia { get; private set; }

        /// <summary>
        /// Invariant culture keeps the text the same on every locale, for example
        /// "...WasBackgroundImport: False, ImportedMedia: " when no media were imported.
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "IsLogicalImportContextIdentical: {0}, IsPhysicalImportContextIdentical: {1}, WasBackgroundImport: {2}, ImportedMedia: {3}", new object[] { IsLogicalImportContextIdentical, IsPhysicalImportContextIdentical, WasBackgroundImport, string.Join(", ", ImportedMedia) });
        }
    }
}
