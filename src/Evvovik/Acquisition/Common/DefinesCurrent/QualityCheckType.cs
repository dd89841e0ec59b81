using System;
using Evvovik.Acquisition.Common.Defines;

namespace Evvovik.Acquisition.Common.DefinesCurrent
{
    /// <summary>
    /// Descriptor for QC
    /// </summary>
    [Serializable]
    public class QualityCheckType : ICloneable
    {
        #region Fields

        /// <summary>
        /// Version number for following member availabilites.
        /// </summary>
        public double Version;

        /// <summary>
        /// Main type of QC (Acceptance, Maintenance)
        /// </summary>
        public MainTypeEnum MainType;

        /// <summary>
        /// Subtype of QC (Hardware, Acceptance)
        /// </summary>
        public HARDWARE_SET_TYPE SubType;

        /// <summary>
        /// Type of the check (Evvovik / Din 6868)
        /// </summary>
        public CheckTypeEnum CheckType;

        /// <summary>
        /// Interval checks will be performed
        /// </summary>
        public Interval Interval;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="QualityCheckType"/> class.
        /// </summary>
        public QualityCheckType()
        {
            // MainType and CheckType keep their first enum members, AcceptanceTest and Evvovik.
            // Only SubType gets an explicit default.
            SubType = HARDWARE_SET_TYPE.Unknown;
        }

        /// <summary>
        /// This constructor leaves SubType as given and CheckType at Evvovik. Version and Interval
        /// keep their default values.
        /// </summary>
        public QualityCheckType(MainTypeEnum mainType, HARDWARE_SET_TYPE subType)
        {
            MainType = mainType;
            SubType = subType;
        }

        /// <summary>
        /// Check if QC is equal
        /// </summary>
        /// <param name="obj">QC to compare to</param>
        /// <returns>True if equal</returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            QualityCheckType qc = obj as QualityCheckType;
            if (qc == null)
            {
                return false;
            }

            // Equality ignores Version and Interval, so checks that differ only in interval count
            // as equal.
            if (qc.CheckType == this.CheckType
               && qc.MainType == this.MainType
               && qc.SubType == this.SubType)
            {
                return true;
            }

            return false;
        }

        #region ICloneable Members

        public object Clone()
        {
            // Shallow copy. Interval is copied as it stands, so a reference type would be shared
            // with the original.
            return this.MemberwiseClone();
        }

        #endregion

        /// <summary>
        /// Hash
        /// </summary>
        /// <returns>0</returns>
        public override int GetHashCode()
        {
            // A constant hash stays consistent with Equals whatever fields it compares, but every
            // instance lands in the same hash bucket.
            return 0;
        }

        [Serializable]
        public enum MainTypeEnum
        {
            /// <summary>
            /// Stored by name in XML, so renaming a member breaks reading existing data.
            /// </summary>
            AcceptanceTest,
            ConstancyTest
        }

        [Serializable]
        public enum CheckTypeEnum
        {
            /// <summary>
            /// Stored by name in XML, so renaming a member breaks reading existing data.
            /// </summary>
            Evvovik,
            DIN161_6868
        }
    }
}
