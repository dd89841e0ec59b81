namespace Evvovik.Acquisition.Common.Defines
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Result class for QualityCheckEvvovik3DReco - uses the structure of Evvovik tomograms
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(QualityCheckEvvovik3DResult))]
    public class QualityCheckEvvovik3DRecoResult : QualityCheck3DResult
    {

        /// <summary>
        /// Gets order result type
        /// </summary>
        public override string OrderResultType
        {
            // The XML type discriminator for this result; derived classes that do not override it
            // report the same value.
            get
            {
                // Kept equal to the class name so the string can be matched back to the type.
                return "QualityCheckEvvovik3DRecoResult";
            }
        }

        /// <summary>
        /// No. of the projection image where the values were checked
        /// </summary>
        [XmlElement(ElementName = "CheckProjImageNo")]
        public int CheckProjImageNo;

        /// <summary>
        /// GW: ROI in projection image
        /// </summary>
        [XmlElement(ElementName = "ProjImageRoi")]
        public RoiBaseClass ProjImageRoi = new RoiBaseClass();

        /// <summary>
        /// GW: Gray value in projection image
        /// </summary>
        [XmlElement(ElementName = "ProjImageQualityParam")]
        public ParamBaseClass ProjImageQualityParam = new ParamBaseClass();

        /// <summary>
        /// Tomogram position in which the pixel value is measured [mm] - in "Sideways" direction
        /// </summary>
        [XmlElement(ElementName = "SlicePosX")]
        public double SlicePosX;

        /// <summary>
        /// Tomogram position in which the pixel value is measured [mm] - in "Slice height" direction
        /// </summary>
        [XmlElement(ElementName = "SlicePosY")]
        public double SlicePosY;

        /// <summary>
        /// Tomogram position in which the pixel value is measured [mm] - in "Direction soft wave"
        /// </summary>
        [XmlElement(ElementName = "SlicePosZ")]
        public double SlicePosZ;

        /// <summary>
        /// Low Contrast ROI (gray value inside ROI-1 and -2 are compared)
        /// Contrast sensitivity: ROI-1 in tomogram
        /// </summary>
        [XmlElement(ElementName = "ContrastROI1")]
        public RoiBaseClass ContrastROI1 = new RoiBaseClass();

        /// <summary>
        /// Low Contrast ROI (gray value inside ROI-1 and -2 are compared)
        /// Contrast sensitivity: ROI-2 in tomogram
        /// </summary>
        [XmlElement(ElementName = "ContrastROI2")]
        public RoiBaseClass ContrastROI2 = new RoiBaseClass();

        /// <summary>
        /// Low Contrast Contrast sensitivity
        /// </summary>
        [XmlElement(ElementName = "ContrastQualityParam")]
        public ParamBaseClass ContrastQualityParam = new ParamBaseClass();

        /// <summary>
        /// MTF10: ROI for MTF10 computing (linepairs group 1.0mm)
        /// </summary>
        [XmlElement(ElementName = "MTF10_ROI")]
        public RoiBaseClass MTF10_ROI = new RoiBaseClass();

        /// <summary>
        /// MTF10 resolution
        /// </summary>
        [XmlElement(ElementName = "MTF10QualityParam")]
        public ParamBaseClass MTF10QualityParam = new ParamBaseClass();

        /// <summary>
        /// SNR: ROI for detail visibility computing 
        /// </summary>
        [XmlElement(ElementName = "SNR_ROI")]
        public RoiBaseClass SNR_ROI = new RoiBaseClass();

        /// <summary>
        /// SNR quality parameter
        /// </summary>
        [XmlElement(ElementName = "SNRQualityParam")]
        public ParamBaseClass SNRQualityParam = new ParamBaseClass();

        /// <summary>
        /// Length measurement - Alignment of Phantom algorithm
        /// </summary>
        [XmlElement(ElementName = "LengthMeasurementQualityParam")]
        public ParamBaseClass LengthMeasurementQualityParam = new ParamBaseClass();

        /// <summary>
        /// Dose measurement - statistic in the center ROI
        /// </summary>
        [XmlElement(ElementName = "DoseMeasurementQualityParam")]
        public ParamBaseClass DoseMeasurementQualityParam = new ParamBaseClass();

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="copyFrom"></param>
        public QualityCheckEvvovik3DRecoResult(QualityCheckEvvovik3DRecoResult copyFrom)
        {
            // A null source is rejected before any field is read.
            if (copyFrom == null)
                throw new ArgumentNullException("copyFrom");
            
            // Only fields declared in this class are copied. Any base-class state keeps its
            // default.
            CheckProjImageNo = copyFrom.CheckProjImageNo;
            // ROI and parameter objects are assigned by reference, so the copy and the source
            // share them and a change through one shows in the other.
            ProjImageRoi = copyFrom.ProjImageRoi;
            ProjImageQualityParam = copyFrom.ProjImageQualityParam;
           
            // Slice positions are value types and are copied independently.
            SlicePosX = copyFrom.SlicePosX;
            SlicePosY = copyFrom.SlicePosY;
            SlicePosZ = copyFrom.SlicePosZ;
  
            ContrastROI1 = copyFrom.ContrastROI1;
            ContrastROI2 = copyFrom.ContrastROI2;
            ContrastQualityParam = copyFrom.ContrastQualityParam;

            MTF10_ROI = copyFrom.MTF10_ROI;
            MTF10QualityParam = copyFrom.MTF10QualityParam;

            SNR_ROI = copyFrom.SNR_ROI;
            SNRQualityParam = copyFrom.SNRQualityParam;

            LengthMeasurementQualityParam = copyFrom.LengthMeasurementQualityParam;
            DoseMeasurementQualityParam = copyFrom.DoseMeasurementQualityParam;
        }

        /// <summary>
        /// Default ctor 
        /// </summary>
        public QualityCheckEvvovik3DRecoResult()
        {
        }

        /// <summary>
        /// ToString only for LOG purpose
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Placeholders {0} to {14} must stay in step with the argument list; reordering or
            // removing an argument shifts every later label.
            return string.Format("GWImageNo: {0}\r\nGWRoi: \r\n{1}\r\nGW:\r\n{2}\r\nSlicePosX: {3}\r\nSlicePosY: {4}\r\nSlicePosZ: {5}\r\nContrastROI1:\r\n{6}\r\nContrastROI2:\r\n{7}\r\nLow Contrast:\r\n{8}\r\nMTF10_ROI:\r\n{9}\r\nMTF10QualityParam:\r\n{10}\r\nSNR_ROI:\r\n{11}\r\nSNRQualityParam:\r\n{12}\r\nLengthMeasurementQualityParam:\r\n{13}\r\nDoseMeasurementQualityParam:\r\n{14}\r\n", CheckProjImageNo, ProjImageRoi, ProjImageQualityParam, SlicePosX, SlicePosY, SlicePosZ, ContrastROI1, ContrastROI2, ContrastQualityParam, MTF10_ROI, MTF10QualityParam, SNR_ROI, SNRQualityParam, LengthMeasurementQualityParam, DoseMeasurementQualityParam);
        }

        /// <summary>
        /// ToString only for LOG purpose
        /// </summary>
        /// <returns></returns>
        public string GetResultString()
        {
            // Only the four gray-value, contrast, MTF10 and SNR parameters are included. ROIs,
            // slice positions, length and dose are left out.
            return string.Format("GW:\r\n{0}\r\nLow Contrast:\r\n{1}\r\nMTF10:\r\n{2}\r\nSNR:\r\n{3}", ProjImageQualityParam, ContrastQualityParam, MTF10QualityParam, SNRQualityParam);
        }
    }
}
