/*
 * Groups 37 short-name string constants under a nested static class, so callers write
 * MediaBaseDescriptorDefines.ShortNames.SHORT_NAME_X; nothing here is computed or can change at
 * run time.
 */
namespace Evvovik.Acquisition.Common.Defines.Media
{
    #region MediaBaseDescriptorDefines


    public static class MediaBaseDescriptorDefines
    {
        /// <summary>
        /// Each value is exactly the text after SHORT_NAME_ in its constant's name, and all 37
        /// values differ. Because these are const, callers compile the literal into their own code,
        /// so editing a value means rebuilding every assembly that uses it.
        /// </summary>
        public static class ShortNames
        {
            /// <summary>
            /// P1 is a leading substring of P1A, P1C, P10, P10A, P10C and P12, as P2 is of P2A and
            /// P2C, so code that matched these by prefix instead of by whole string would treat
            /// them as one.
            /// </summary>
            public const string SHORT_NAME_P1 = "P1";
            public const string SHORT_NAME_P1A = "P1A";
            public const string SHORT_NAME_P1C = "P1C";
            public const string SHORT_NAME_P10 = "P10";
            public const string SHORT_NAME_P10A = "P10A";
            public const string SHORT_NAME_P10C = "P10C";
            public const string SHORT_NAME_P2 = "P2";
            public const string SHORT_NAME_P2A = "P2A";
            public const string SHORT_NAME_P2C = "P2C";
            public const string SHORT_NAME_P12 = "P12";

            public const string SHORT_NAME_BW1 = "BW1";
            public const string SHORT_NAME_BW2 = "BW2";

            /// <summary>
            /// TM1A1 and TM2A1 differ from TM11 and TM21 only by the inserted A.
            /// </summary>
            public const string SHORT_NAME_TM11 = "TM11";
            public const string SHORT_NAME_TM1A1 = "TM1A1";
            public const string SHORT_NAME_TM21 = "TM21";
            public const string SHORT_NAME_TM2A1 = "TM2A1";
            public const string SHORT_NAME_TM3 = "TM3";
            public const string SHORT_NAME_TM4 = "TM4";
            public const string SHORT_NAME_TM5 = "TM5";
            public const string SHORT_NAME_TM6 = "TM6";

            public const string SHORT_NAME_S1 = "S1";
            public const string SHORT_NAME_S2 = "S2";
            public const string SHORT_NAME_S3 = "S3";
            public const string SHORT_NAME_S4 = "S4";

            public const string SHORT_NAME_MS1 = "MS1";

            public const string SHORT_NAME_C1 = "C1";
            public const string SHORT_NAME_C2 = "C2";
            public const string SHORT_NAME_C3 = "C3";
            public const string SHORT_NAME_C4 = "C4";
            public const string SHORT_NAME_C3F = "C3F";

            public const string SHORT_NAME_VO1 = "VO1";
            public const string SHORT_NAME_VO2 = "VO2";
            public const string SHORT_NAME_VO3 = "VO3";
            public const string SHORT_NAME_VO4 = "VO4";
            public const string SHORT_NAME_VO5 = "VO5";
            public const string SHORT_NAME_VO6 = "VO6";
            public const string SHORT_NAME_VOG = "VOG";
        }
    }
    #endregion
}
