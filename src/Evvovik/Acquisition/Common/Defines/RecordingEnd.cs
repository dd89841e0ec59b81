namespace Evvovik.Acquisition.Common.Defines
{
    using System;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// The recording end
    /// </summary>
    [XmlRoot("IMAGEDESCRIPTION")]
    public class RecordingEnd
    {

        /// <summary>
        /// Defines the dose information
        /// </summary>
        public class DoseType
        {
            /// <summary>
            /// Gets or sets the termination state
            /// </summary>
            [XmlElement("TerminationState")]
            public long TerminationStateLong { get; set; }

            /// <summary>
            /// Gets the termination state
            /// </summary>
            [XmlIgnore]
            public P2K_TAKE_TERMINATION_STATE TerminationState
            {
                // The cast is unchecked, so values outside the enum pass through unchanged.
                get { return (P2K_TAKE_TERMINATION_STATE)this.TerminationStateLong; }
            }

            /// <summary>
            /// Gets or sets xray duration
            /// </summary>
            public long XrayDuration { get; set; }

            /// <summary>
            /// Gets or sets the total dose
            /// </summary>
            public long TotalDose { get; set; }

            /// <summary>
            /// Gets or sets the dose area product
            /// </summary>
            [XmlElement("DoseAreaProduct")]
            public long DoseAreaProductLong { get; set; }

            /// <summary>
            /// Gets the dose area product
            /// </summary>
            [XmlIgnore]
            public float DoseAreaProduct
            {
                // The stored integer is scaled by 1/100000. For example, 250000 reads as 2.5.
                // Dividing by a double literal avoids integer truncation before the result is
                // narrowed to float.
                get { return (float)(DoseAreaProductLong / 100000.0); }
            }

            /// <summary>
            /// Gets or sets the count of CRCErrors 
            /// </summary>
            public long CRCErrorCount { get; set; }


            /// <summary>
            /// default ctor to define all default values
            /// </summary>
            public DoseType()
            {
                // The default termination state is 2, not 0. It applies when the element is
                // missing.
                this.TerminationStateLong = (long)P2K_TAKE_TERMINATION_STATE.P2K_TERMINATION_ERROR;
                this.XrayDuration = 0;
                this.TotalDose = 0;
                this.DoseAreaProductLong = 0;
                this.CRCErrorCount = 0;
            }
        }

        /// <summary>
        /// Recording end image type
        /// </summary>
        public class ImageType
        {
            /// <summary>
            /// no of columns
            /// </summary>
            public long NoOfColums;

            /// <summary>
            /// no of rows
            /// </summary>
            public long NoOfRows;

            /// <summary>
            /// default ctor to define all default values
            /// </summary>
            public ImageType()
            {
                // Column and row counts start at 0 until the XML supplies them.
                this.NoOfColums = 0;
                this.NoOfRows = 0;
            }
        }

        /// <summary>
        /// Gets or sets the version
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the dos
        /// </summary>
        [XmlElement("DOSE")]
        public DoseType Dose { get; set; }

        /// <summary>
        /// Gets or sets the image
        /// </summary>
        [XmlElement("IMAGE")]
        public ImageType Image { get; set; }
    }
}
