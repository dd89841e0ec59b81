namespace Evvovik.Acquisition.Common.Defines
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// This class represents the type of the quality check
    /// </summary>
    [Serializable]
    public class QualityCheckType : ICloneable
    {

        /// <summary>
        /// Enum for the main types of quality checks
        /// </summary>
        [Serializable]
        public enum MainTypeEnum
        {

            /// <summary>
            /// Acceptance test. Is used for Config designer 
            /// </summary>
            AcceptanceTest,

            /// <summary>
            /// Constancy test. Is used for Config designer 
            /// </summary>
            ConstancyTest
        };

        /// <summary>
        /// Enum for the check types of quality checks
        /// </summary>
        [Serializable]
        public enum CheckTypeEnum
        {

            /// <summary>
            /// EVVOVIK 3D test. 
            /// </summary>
            Evvovik,

            /// <summary>
            /// DIN
            /// </summary>
            DIN161_6868
        };

        /// <summary>
        /// The version
        /// </summary>
        public Version Version;

        /// <summary>
        /// The main type. 
        /// </summary>
        public MainTypeEnum MainType;

        /// <summary>
        /// The sub type
        /// </summary>
        public HARDWARE_SET_TYPE SubType;

        /// <summary>
        /// The check type
        /// </summary>
        public CheckTypeEnum CheckType;

        /// <summary>
        /// Gets or sets the interval.
        /// </summary>
        /// <value>
        /// The interval.          
        /// </value>
        public Interval Interval;

        /// <summary>
        /// default ctor
        /// </summary>
        public QualityCheckType()
        {
        }

        /// <summary>
        /// Used by Desinger
        /// </summary>
        /// <param name="mainType"></param>
        /// <param name="subType"></param>
        public QualityCheckType(MainTypeEnum mainType, HARDWARE_SET_TYPE subType)
        {
            // Version, CheckType and Interval keep their defaults: null for the references and the
            // first enum member for CheckType.
            this.MainType = mainType;
            this.SubType = subType;
        }

        /// <summary>
        /// Equals
        /// </summary>
        /// <param name="obj">Object to compare with</param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // A null argument, or one of another type, is never equal.
            if (obj == null)
            {
                return false;
            }
            QualityCheckType qc = obj as QualityCheckType;
            if (qc == null)
            {
                return false;
            }
            // Only CheckType, MainType and SubType are compared. Two checks that differ only in
            // Version or Interval count as equal.
            if (qc.CheckType == this.CheckType && qc.MainType == this.MainType && qc.SubType == this.SubType)
            {
                return true;
            }
            return false;
        }


        #region ICloneable-Implementierung

        /// <summary>
        /// Cloned Method
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // MemberwiseClone copies field values, so the clone shares the same Version and
            // Interval instances with the original.
            return this.MemberwiseClone();
        }


        /// <summary>
        /// Gives the hashcode
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // A constant hash always agrees with Equals, whichever fields Equals compares.
            // Hash-based collections then place every instance in the same bucket.
            return 0;
        }
        #endregion
    }
}
