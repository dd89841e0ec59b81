namespace Evvovik.Acquisition.Common.Defines
{
    using System;

    /// <summary>
    /// Base class for all ROI within the DICON result
    /// </summary>
    [Serializable]
    public class RoiBaseClass
    {
        /// <summary>
        /// x-Position of ROI in [mm]
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "XPosMM")]
        public double XPosMM;

        /// <summary>
        /// y-Position of ROI in [mm]leftupper edge
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "YPosMM")]
        public double YPosMM;

        /// <summary>
        /// width in [mm]
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "WidthMM")]
        public double WidthMM;

        /// <summary>
        /// height in [mm]
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "HeightMM")]
        public double HeightMM;

        /// <summary>
        /// Default constructor
        /// </summary>
        public RoiBaseClass()
        {
        }

        /// <summary>
        /// Constructor - sets all members of ROI
        /// </summary>
        /// <param name="xposMM">x-Position of ROI in [mm]</param>
        /// <param name="yposMM">y
        /// Position of ROI in [mm]</param>
        /// <param name="widthMM">width in [mm]</param>
        /// <param name="heightMM">height in [mm]</param>
        public RoiBaseClass(double xposMM, double yposMM, double widthMM, double heightMM)
        {
            // No check is made on the values, so a negative or zero width or height is stored as
            // given.
            this.XPosMM = xposMM;
            this.YPosMM = yposMM;
            this.WidthMM = widthMM;
            this.HeightMM = heightMM;
        }

        /// <summary>
        /// ToString only for LOG purpose
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Every line ends with CRLF, so this text can be nested inside the parent result's
            // ToString without extra separators.
            return string.Format("XPosMM: {0}\r\nYPosMM: {1}\r\nWidthMM: {2}\r\nHeightMM: {3}\r\n", XPosMM, YPosMM, WidthMM, HeightMM);
        }
    }
}
