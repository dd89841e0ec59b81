/*
 * Collects the outcome of a 3D reconstruction quality check: slice positions, geometry, MTF data,
 * two sets of regions of interest, and several ParamBaseClass parameters that each carry their own
 * tolerance check. The parameterless constructor fills every parameter and ROI, so the
 * ShouldSerialize methods and the reflection-based methods can read them without null checks.
 * GetResultString walks a chosen list of property names through reflection and formats each one as
 * text. Three wrappers pick the property sets for acceptance, annual constancy and monthly
 * constancy. AllPerformedTestsArePassed combines the pass flags of all parameter properties into
 * one verdict.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Serialization;

namespace Evvovik.Acquisition.Common.Defines
{
    [Serializable]
    [XmlRoot(ElementName = "Params")]
    [XmlInclude(typeof(QualityCheckDIN6868Result))]
    public class QualityCheckDIN6868RecoResult : QualityCheck3DResult
    {
        /// <summary>
        /// These are fields rather than properties because the struct is mutable. The constructor
        /// sets ROI members on the stored struct in place, which a property getter's copy would not
        /// allow.
        /// </summary>
        public QualityCheck3D_ROIDefinitions ROIs_8x8;

        public QualityCheck3D_ROIDefinitions ROIs_11x10;

        public override string OrderResultType
        {
            get { return "QualityCheckDIN68161RecoResult"; }
        }

        // f2_1
        public UInt32 CheckProjImageNo { get; set; }
        public float SlicePosX { get; set; }
        public float SlicePosY { get; set; }
        public float SlicePosZ { get; set; }
        public float SlicePosZHomogeneity { get; set; }

        private ParamBaseClass _doseReproductivityQualityParam;
        public ParamBaseClass DoseReproducibilityQualityParam
        {
            get { return _doseReproductivityQualityParam; }
            set { _doseReproductivityQualityParam = value; }
        }

        /// <summary>
        /// Leaves the element out of the XML while the value is unmeasured; the parameter object
        /// itself must exist, as the parameterless constructor ensures.
        /// </summary>
        public bool ShouldSerializeDoseReproducibilityQualityParam()
        {
            return DoseReproducibilityQualityParam.Value != null;
        }

        public float FocusDetectorDistanceMM { get; set; }
        public float FocusRotationCenterDistance { get; set; }

        public float RadiatedDetectorWidthMM { get; set; }

        /// <summary>
        /// Isozentrumsdosis
        /// </summary>
        private ParamBaseClass _isocenterDoseQualityParam;

        public ParamBaseClass IsoCenterDoseQualityParam
        {
            get { return _isocenterDoseQualityParam; }
            set { _isocenterDoseQualityParam = value; }
        }

        public bool ShouldSerializeIsoCenterDoseQualityParam()
        {
            return IsoCenterDoseQualityParam.Value != null;
        }

        /// <summary>
        /// Ortsaufloesung nach der Kantenmethode
        /// </summary>
        private ParamBaseClass _spatialresolutionQualityParam;

        public ParamBaseClass SpatialResolutionQualityParam
        {
            get { return _spatialresolutionQualityParam; }
            set { _spatialresolutionQualityParam = value; }
        }

        /// <summary>
        /// Modulationstransferfunktion (MTF)
        /// </summary>
        public List<Single> MTFCurve { get; set; }

        public List<Single> MTFFrequencies { get; set; }
        private ParamBaseClass _mtf10QualityParam;

        public ParamBaseClass MTF10QualityParam
        {
            get { return _mtf10QualityParam; }
            set { _mtf10QualityParam = value; }
        }

        public Single MTF50 { get; set; }
        public Single CNR { get; set; }

        /// <summary>
        /// Gesamtkennwert
        /// </summary>
        private ParamBaseClass _qualityIndicatorQualityParam;

        public ParamBaseClass QualityIndicatorQualityParam
        {
            get { return _qualityIndicatorQualityParam; }
            set { _qualityIndicatorQualityParam = value; }
        }

        /// <summary>
        /// Homogenität
        /// </summary>
        private ParamBaseClass _homogeneityQualityParam;

        public ParamBaseClass HomogeneityQualityParam
        {
            get { return _homogeneityQualityParam; }
            set { _homogeneityQualityParam = value; }
        }

        // Not in 6862-13 Qualilty Check but for inspection purposes
        public float[] AxialSlices_Inspection_zPosMM { get; set; }


        private ParamBaseClass _doseConstancyQualityParam;
        public ParamBaseClass DoseConstancyQualityParam
        {
            get { return _doseConstancyQualityParam; }
            set { _doseConstancyQualityParam = value; }
        }

        public bool ShouldSerializeDoseConstancyQualityParam()
        {
            return DoseConstancyQualityParam.Value != null;
        }

        private ParamBaseClass _mtf50ConstancyQualityParam;
        public ParamBaseClass MTF50ConstancyQualityParam
        {
            get { return _mtf50ConstancyQualityParam; }
            set { _mtf50ConstancyQualityParam = value; }
        }

        public bool ShouldSerializeMTF50ConstancyQualityParam()
        {
            return MTF50ConstancyQualityParam.Value != null;
        }

        private ParamBaseClass _CNRConstancyQualityParam;
        public ParamBaseClass CNRConstancyQualityParam
        {
            get { return _CNRConstancyQualityParam; }
            set { _CNRConstancyQualityParam = value; }
        }

        public bool ShouldSerializeCNRConstancyQualityParam()
        {
            return CNRConstancyQualityParam.Value != null;
        }

        /// <summary>
        /// Maps parameter property names to the captions used in result text. Every ParamBaseClass
        /// name passed to GetResultString needs an entry here, or the lookup throws
        /// KeyNotFoundException. Two constancy entries reuse the plain MTF50 and CNR captions.
        /// </summary>
        private readonly Dictionary<string, string> DisplayNameOfProperty = new Dictionary<string, string>()
        {
            {"MTF10QualityParam","MTF10"},
            {"MTF50","MTF50"},
            {"CNR","CNR"},
            {"SpatialResolutionQualityParam","spatial resolution"},
            {"QualityIndicatorQualityParam","acceptance indicator"},
            {"HomogeneityQualityParam","homogeneity"},
            {"IsoCenterDoseQualityParam", "iso center dose"},
            {"MTF50ConstancyQualityParam","MTF50"},
            {"CNRConstancyQualityParam","CNR"}
        };

        public QualityCheckDIN6868RecoResult()
        {
            DoseReproducibilityQualityParam = new ParamBaseClass();
            IsoCenterDoseQualityParam = new ParamBaseClass();
            SpatialResolutionQualityParam = new ParamBaseClass();
            MTF10QualityParam = new ParamBaseClass();
            QualityIndicatorQualityParam = new ParamBaseClass();
            HomogeneityQualityParam = new ParamBaseClass();

            // Each ROI set gets its own new RoiBaseClass instances, so the two sets start with
            // separate region objects.
            ROIs_8x8 = new QualityCheck3D_ROIDefinitions();
            ROIs_8x8.Spatial_ROI1 = new RoiBaseClass();
            ROIs_8x8.Spatial_ROI2 = new RoiBaseClass();
            ROIs_8x8.MTF_ROI1 = new RoiBaseClass();
            ROIs_8x8.MTF_ROI2 = new RoiBaseClass();
            ROIs_8x8.CNR_ROI1 = new RoiBaseClass();
            ROIs_8x8.CNR_ROI2 = new RoiBaseClass();
            ROIs_8x8.Homogeneity_ROICenter = new RoiBaseClass();
            ROIs_8x8.Homogeneity_ROIUp = new RoiBaseClass();
            ROIs_8x8.Homogeneity_ROIDown = new RoiBaseClass();
            ROIs_8x8.Homogeneity_ROILeft = new RoiBaseClass();
            ROIs_8x8.Homogeneity_ROIRight = new RoiBaseClass();

            ROIs_11x10 = new QualityCheck3D_ROIDefinitions();
            ROIs_11x10.Spatial_ROI1 = new RoiBaseClass();
            ROIs_11x10.Spatial_ROI2 = new RoiBaseClass();
            ROIs_11x10.MTF_ROI1 = new RoiBaseClass();
            ROIs_11x10.MTF_ROI2 = new RoiBaseClass();
            ROIs_11x10.CNR_ROI1 = new RoiBaseClass();
            ROIs_11x10.CNR_ROI2 = new RoiBaseClass();
            ROIs_11x10.Homogeneity_ROICenter = new RoiBaseClass();
            ROIs_11x10.Homogeneity_ROIUp = new RoiBaseClass();
            ROIs_11x10.Homogeneity_ROIDown = new RoiBaseClass();
            ROIs_11x10.Homogeneity_ROILeft = new RoiBaseClass();
            ROIs_11x10.Homogeneity_ROIRight = new RoiBaseClass();

            // Starts with one slice position left at the default 0, rather than with an empty
            // array.
            AxialSlices_Inspection_zPosMM = new float[1];
            DoseConstancyQualityParam = new ParamBaseClass();
            MTF50ConstancyQualityParam = new ParamBaseClass();
            CNRConstancyQualityParam = new ParamBaseClass();
        }

        /// <summary>
        /// Shallow copy: the parameter objects, the MTF lists and the slice array are shared with
        /// the source, so setting a parameter's Value on the copy also changes the original.
        /// ROIs_8x8 and ROIs_11x10 are not copied and keep default structs whose ROI properties are
        /// null.
        /// </summary>
        public QualityCheckDIN6868RecoResult(QualityCheckDIN6868RecoResult copyFrom)
        {
            if (copyFrom == null)
            {
                throw new ArgumentNullException("copyFrom");
            }
            AxialSlices_Inspection_zPosMM = copyFrom.AxialSlices_Inspection_zPosMM;
            CheckProjImageNo = copyFrom.CheckProjImageNo;
            CNR = copyFrom.CNR;
            CNRConstancyQualityParam = copyFrom.CNRConstancyQualityParam;
            DoseConstancyQualityParam = copyFrom.DoseConstancyQualityParam;
            DoseReproducibilityQualityParam = copyFrom.DoseReproducibilityQualityParam;
            FocusDetectorDistanceMM = copyFrom.FocusDetectorDistanceMM;
            FocusRotationCenterDistance = copyFrom.FocusRotationCenterDistance;
            HomogeneityQualityParam = copyFrom.HomogeneityQualityParam;
            IsoCenterDoseQualityParam = copyFrom.IsoCenterDoseQualityParam;
            MTF10QualityParam = copyFrom.MTF10QualityParam;
            MTF50 = copyFrom.MTF50;
            MTF50ConstancyQualityParam = copyFrom.MTF50ConstancyQualityParam;
            MTFCurve = copyFrom.MTFCurve;
            MTFFrequencies = copyFrom.MTFFrequencies;
            QualityIndicatorQualityParam = copyFrom.QualityIndicatorQualityParam;
            RadiatedDetectorWidthMM = copyFrom.RadiatedDetectorWidthMM;
            SlicePosX = copyFrom.SlicePosX;
            SlicePosY = copyFrom.SlicePosY;
            SlicePosZ = copyFrom.SlicePosZ;
            SlicePosZHomogeneity = copyFrom.SlicePosZHomogeneity;
            SpatialResolutionQualityParam = copyFrom.SpatialResolutionQualityParam;
        }

        /// <summary>
        /// Looks each name up as a public property of the runtime type. An unknown name gives a
        /// null property and then a NullReferenceException, so only existing property names may be
        /// passed.
        /// </summary>
        private string GetResultString(string[] wantedProperties)
        {
            var result = "";

            foreach (var propertyName in wantedProperties)
            {
                var property = GetType().GetProperty(propertyName);

                // A ParamBaseClass property produces a result line, a value line, a tolerance line
                // and a blank line. Any other property produces one value line under its raw
                // property name with two decimals.
                if (property.PropertyType == typeof(ParamBaseClass))
                {
                    string cap = DisplayNameOfProperty[propertyName];
                    ParamBaseClass param = property.GetValue(this, null) as ParamBaseClass;
                    // Passed.Value relies on Passed being filled whenever Value is, as the Value
                    // setter and the constructor both do.
                    if (param.Value != null)
                    {
                        result += string.Format("Result {0}: {1}\n", cap, param.Passed.Value);
                        result += string.Format("{0} value: {1}\n", cap, param.Value.Value);
                    }
                    else 
                    {
                        // An unmeasured parameter prints an empty result and an empty value, for
                        // example "Result CNR: " followed by "CNR value: ".
                        result += string.Format("Result {0}: {1}\n", cap, param.Passed);
                        result += string.Format("{0} value: {1}\n", cap, param.Value);
                    }
                    // The bounds are printed with the English culture so the decimal separator is
                    // a point. For example, reference 2, tolerances 10 and 10, and precision 2
                    // print as 1.8 - 2.2.
                    result += string.Format("- Tolerance range: {0} - {1}\n", Math.Round(param.Reference * (1 - param.LowerTolerance / 100), param.Precision).ToString(CultureInfo.CreateSpecificCulture("en")),
                                           Math.Round(param.Reference * (1 + param.UpperTolerance / 100), param.Precision).ToString(CultureInfo.CreateSpecificCulture("en")));
                    result += "\n";
                }
                else
                {
                    // Formatted in the current culture, unlike the tolerance lines above.
                    result += string.Format("{0} Value: {1:0.00}\n", propertyName, property.GetValue(this, null));
                    result += "\n";
                }
            }

            return result;
        }

        public string GetResultStringAcceptance()
        {
            // The acceptance report lists the plain MTF50 and CNR values together with spatial
            // resolution and the quality indicator.
            string[] wantedProperties = { "MTF10QualityParam", "MTF50", "CNR", 
                                          "SpatialResolutionQualityParam", "QualityIndicatorQualityParam", 
                                          "HomogeneityQualityParam", 
                                          "IsoCenterDoseQualityParam"};

            return GetResultString(wantedProperties);
        }

        public string GetResultStringConstancyAnnual()
        {
            // Annual constancy replaces MTF50 and CNR with their constancy parameters and leaves
            // out spatial resolution and the quality indicator.
            string[] wantedProperties = { "MTF10QualityParam", "MTF50ConstancyQualityParam", "CNRConstancyQualityParam", 
                                          "HomogeneityQualityParam", 
                                          "IsoCenterDoseQualityParam"};

            return GetResultString(wantedProperties);
        }

        public string GetResultStringConstancyMonthly()
        {
            // Monthly constancy is the annual set without the iso center dose.
            string[] wantedProperties = { "MTF10QualityParam", "MTF50ConstancyQualityParam", "CNRConstancyQualityParam", 
                                          "HomogeneityQualityParam"};

            return GetResultString(wantedProperties);
        }

        public bool AllPerformedTestsArePassed()
        {
            // Reflects over every public property of the runtime type, so ParamBaseClass
            // properties added in subclasses are checked too. This also covers the dose
            // reproducibility and dose constancy parameters, which no report string lists.
            foreach (var property in GetType().GetProperties())
            {
                if (property.PropertyType == typeof(ParamBaseClass) && property.CanRead)
                {
                    var ret = property.GetValue(this, null) as ParamBaseClass;
                    // A null Passed counts as a test not performed and is skipped, so a result
                    // with no measured values returns true.
                    if (ret.Passed != null)
                    {
                        if (!ret.Passed.Value) return false;
                    }
                }
            }
            return true;
        }
    }
}
