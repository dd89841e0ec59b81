/*
 * Migrates stored quality-check reports from the older SirCommon.Defines report model to the
 * SirCommon.DefinesCurrent model. MigrateReport reads the main type, sub type and check type and
 * hands the old report to one of six private converters. Each converter casts the report to its
 * concrete old type and builds a new report field by field: it copies values or casts them to the
 * new enums, and turns measurement text into doubles through MagicConvertStringToDoubleLog. Each
 * converter ends with the shared helpers ConvertSerials and ConvertDeviceTypes. The class keeps no
 * state apart from one constant, and a type combination it does not handle is logged and thrown as
 * an ArgumentException.
 */
using Evvovik.Api.Common.V1.CoreServices;
using System;
using Evvovik.Acquisition.Common.DefinesCurrent;
using SirCommon = global::Evvovik.Acquisition.Common;
using SirWeb = global::Evvovik.Acquisition.Web.Main;
using System.Globalization;

namespace Evvovik.EO2RawDataMigration
{
    /// <summary>
    /// Stateless static converters, so calls can run in any order and reports can be migrated one
    /// at a time.
    /// </summary>
    public static class MigrateReports
    {
        /// <summary>
        /// Stored when an old DIN 6868 report has no value for its nullable diaphragm-edge result,
        /// so a missing answer becomes false in the new report.
        /// </summary>
        private const bool DiaphragmEdgeVisibleResultDefault = false;

        /// <summary>
        /// Parses measurement text to a double. Commas count as decimal separators, and success
        /// reports whether parsing worked. Null or empty text counts as success and yields
        /// errorValue, so blank fields migrate silently. Examples: "12,5" becomes "12.5" and
        /// returns 12.5 with success true; "" returns errorValue with success true; "abc" returns
        /// errorValue with success false.
        /// </summary>
        public static double MagicConvertStringToDouble(string text, out bool success, double errorValue = 0)
        {
            // Empty input is treated as a deliberate blank, not a failure, so the logging wrapper
            // never reports it.
            if (String.IsNullOrEmpty(text))
            {
                success = true;
                return errorValue;
            }
            // Every comma becomes a dot before parsing with the invariant culture. A value such as
            // "1.234,5" therefore turns into "1.234.5" and fails rather than being read as a
            // thousands-grouped number.
            text = text.Replace(',', '.');
            // Only surrounding whitespace and a decimal point are allowed. With no sign, exponent
            // or thousands flag, "-3", "+3" and "1e3" all fail and fall back to errorValue.
            NumberStyles style = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowDecimalPoint;
            double doubleResult;
            if (Double.TryParse(text, style, CultureInfo.InvariantCulture, out doubleResult))
            {
                success = true;
                return doubleResult;
            }
            else
            {
                // On failure the caller gets errorValue, which defaults to 0, so a bad string
                // cannot be told apart from a real zero unless success or the log is checked.
                success = false;
                return errorValue;
            }
        }

        /// <summary>
        /// Wraps MagicConvertStringToDouble and writes an error naming the report whenever
        /// non-empty text cannot be parsed. The converted value, or errorValue, is returned either
        /// way, so one bad field never stops a migration.
        /// </summary>
        public static double MagicConvertStringToDoubleLog(string text, ILogger logger, SirCommon.Defines.ReportDataResult context, double errorValue = 0)
        {
            // The context is checked before any conversion, so a null report throws even when the
            // text is valid or empty. The report's Name, Id and Date are needed for the log
            // message.
            if (context == null)
                throw new ArgumentNullException("context");

            bool isSuccess;
            double doubleResult = MagicConvertStringToDouble(text, out isSuccess, errorValue);

            // Logging is skipped when the logger is null. The conversion result is then returned
            // without any trace of the failure.
            if (!isSuccess && logger != null)
            {
                // The message shows the raw text, the value that was returned instead (errorValue,
                // 0 by default), and the report's name, id and date converted to UTC in the
                // sortable "u" format. For text "abc" it reads: Converted string "abc" to double
                // 0.
                string message = String.Format(CultureInfo.InvariantCulture, "MigrateReport: Conversion failed. Converted string \"{0}\" to double {1}. Report \"{2}\" (Id={3} Date(UTC)={4:u}).", text, doubleResult, context.Name, context.Id, context.Date.ToUniversalTime());
                logger.Error("{0}", message);
            }

            return doubleResult;
        }

        /// <summary>
        /// Entry point for migrating one report. qualityCheckType decides which converter runs, and
        /// oldReport must really be the concrete old class that converter casts to, or the cast
        /// throws InvalidCastException. Returns the new report, or logs and throws
        /// ArgumentException for a combination not handled below.
        /// </summary>
        public static SirCommon.DefinesCurrent.ReportDataResult MigrateReport(SirCommon.Defines.ReportDataResult oldReport,
                                                                              SirCommon.Defines.QualityCheckType qualityCheckType,
                                                                              ILogger logger)
        {
            SirCommon.DefinesCurrent.ReportDataResult result = null;
            // Acceptance and constancy tests share the same sub-type split. 3D reports are split
            // again by check type into the Evvovik and DIN 6868 layouts.
            if (qualityCheckType.MainType == SirCommon.Defines.QualityCheckType.MainTypeEnum.AcceptanceTest)
            {
                // For 3D, any check type other than Evvovik or DIN161_6868 leaves result null and
                // falls through to the error below.
                if (qualityCheckType.SubType == SirCommon.Defines.HARDWARE_SET_TYPE.THREEDEE)
                {
                    if (qualityCheckType.CheckType == SirCommon.Defines.QualityCheckType.CheckTypeEnum.Evvovik)
                        result = ConvertReportAcceptanceEvvovik3D(oldReport, logger);
                    else if (qualityCheckType.CheckType == SirCommon.Defines.QualityCheckType.CheckTypeEnum.DIN161_6868)
                        result = ConvertReportAcceptanceEvvovikDIN(oldReport, logger);
                }
                else if (qualityCheckType.SubType == SirCommon.Defines.HARDWARE_SET_TYPE.PAN
                    || qualityCheckType.SubType == SirCommon.Defines.HARDWARE_SET_TYPE.CEPH)
                {
                    // PAN and CEPH both map to the single 2D acceptance layout, and the check type
                    // is not consulted for them.
                    result = ConvertReportAcceptanceEvvovik2D(oldReport, logger);
                }
            }
            else if (qualityCheckType.MainType == SirCommon.Defines.QualityCheckType.MainTypeEnum.ConstancyTest)
            {
                // Mirrors the acceptance branch for constancy tests.
                if (qualityCheckType.SubType == SirCommon.Defines.HARDWARE_SET_TYPE.THREEDEE)
                {
                    if (qualityCheckType.CheckType == SirCommon.Defines.QualityCheckType.CheckTypeEnum.Evvovik)
                        result = ConvertReportConstancyEvvovik3D(oldReport, logger);
                    else if (qualityCheckType.CheckType == SirCommon.Defines.QualityCheckType.CheckTypeEnum.DIN161_6868)
                        result = ConvertReportConstancyEvvovikDIN(oldReport, logger);
                }
                else if (qualityCheckType.SubType == SirCommon.Defines.HARDWARE_SET_TYPE.PAN
                    || qualityCheckType.SubType == SirCommon.Defines.HARDWARE_SET_TYPE.CEPH)
                {
                    // PAN and CEPH share the 2D constancy converter here as well, whatever the
                    // check type.
                    result = ConvertReportConstancyEvvovik2D(oldReport, logger);
                }
            }

            // A null result means no branch matched. A converter that fails instead throws its own
            // exception, which is passed up unchanged.
            if (result == null)
            {
                string message = String.Format("Unknown type Main/Sub/Check = {0}/{1}/{2}", qualityCheckType.MainType, qualityCheckType.SubType, qualityCheckType.CheckType);
                ArgumentException exception = new ArgumentException(message, "old");
                // The exception is written to the log before it is thrown, so the unsupported
                // Main/Sub/Check triple appears in the log even if the caller swallows the
                // exception.
                logger.Error("MigrateReports.MigrateReport", exception);
                throw exception;
            }
            return result;
        }

        /// <summary>
        /// Builds a current 2D constancy report. The six kV and mA exposure values stored as text
        /// are parsed to doubles, and the per-modality Ceph, Pan and Tsa results are cast to
        /// TestResult.
        /// </summary>
        private static SirCommon.DefinesCurrent.ReportDataResultTwoDConstancyTest ConvertReportConstancyEvvovik2D(SirCommon.Defines.ReportDataResult report, ILogger logger)
        {
            // The caller must pass a report of the old 2D constancy type, or this cast throws
            // InvalidCastException.
            SirCommon.Defines.ReportDataResultTwoDConstancyTest old = (SirCommon.Defines.ReportDataResultTwoDConstancyTest)report;
            SirCommon.DefinesCurrent.ReportDataResultTwoDConstancyTest result = new SirCommon.DefinesCurrent.ReportDataResultTwoDConstancyTest();
            // result.Measurements is written right after construction, so the new report's
            // constructor must already create Measurements and Serials.
            result.Date = old.Date;
            // Constancy reports receive a new, empty footer instead of a copy of the old footer's
            // values.
            result.Footer = new ReportFooter();
            result.Id = old.Id;
            result.ImageReproductionTest = old.ImageReproductionTest;
            // Check results are moved to the new TestResult enum by explicit cast, not by a lookup
            // table.
            result.Measurements.ArtefactsVisibleCephResult = (TestResult)old.Measurements.ArtefactsVisibleCephResult;
            result.Measurements.ArtefactsVisiblePanResult = (TestResult)old.Measurements.ArtefactsVisiblePanResult;
            result.Measurements.ArtefactsVisibleTsaResult = (TestResult)old.Measurements.ArtefactsVisibleTsaResult;
            // Each parse logs failures against the old report, which supplies the name, id and
            // date in the message. An unparsable or blank value becomes 0.
            result.Measurements.ExposureKVCeph = MagicConvertStringToDoubleLog(old.Measurements.ExposureKVCeph, logger, old);
            result.Measurements.ExposureKVPan = MagicConvertStringToDoubleLog(old.Measurements.ExposureKVPan, logger, old);
            result.Measurements.ExposureKVTsa = MagicConvertStringToDoubleLog(old.Measurements.ExposureKVTsa, logger, old);
            result.Measurements.ExposureMACeph = MagicConvertStringToDoubleLog(old.Measurements.ExposureMACeph, logger, old);
            result.Measurements.ExposureMAPan = MagicConvertStringToDoubleLog(old.Measurements.ExposureMAPan, logger, old);
            result.Measurements.ExposureMATsa = MagicConvertStringToDoubleLog(old.Measurements.ExposureMATsa, logger, old);
            result.Measurements.HighContrastCephResult = (TestResult)old.Measurements.HighContrastCephResult;
            result.Measurements.HighContrastPanResult = (TestResult)old.Measurements.HighContrastPanResult;
            result.Measurements.HighContrastTsaResult = (TestResult)old.Measurements.HighContrastTsaResult;
            result.Measurements.IsAcceptance = old.Measurements.IsAcceptance;
            result.Measurements.LinePairResolutionCephResult = (TestResult)old.Measurements.LinePairResolutionCephResult;
            result.Measurements.LinePairResolutionPanResult = (TestResult)old.Measurements.LinePairResolutionPanResult;
            result.Measurements.LinePairResolutionTsaResult = (TestResult)old.Measurements.LinePairResolutionTsaResult;
            result.Measurements.LowContrastCephResult = (TestResult)old.Measurements.LowContrastCephResult;
            result.Measurements.LowContrastPanResult = (TestResult)old.Measurements.LowContrastPanResult;
            result.Measurements.LowContrastTsaResult = (TestResult)old.Measurements.LowContrastTsaResult;
            result.Measurements.RadiationFieldCephResult = (TestResult)old.Measurements.RadiationFieldCephResult;
            result.Measurements.RadiationFieldPanResult = (TestResult)old.Measurements.RadiationFieldPanResult;
            result.Measurements.RadiationFieldTsaResult = (TestResult)old.Measurements.RadiationFieldTsaResult;
            result.Measurements.SerialNumberPhantomCeph = old.Measurements.SerialNumberPhantomCeph;
            result.Measurements.SerialNumberPhantomPan = old.Measurements.SerialNumberPhantomPan;
            result.Measurements.SerialNumberPhantomTsa = old.Measurements.SerialNumberPhantomTsa;
            result.Name = old.Name;
            result.Operator = old.Operator;
            // The report type is likewise carried over by explicit cast into ReportTypes.
            result.ReportType = (ReportTypes)old.ReportType;
            ConvertSerials(result, old);
            // Marks the report as migrated to the current layout version 2.
            result.Version = 2d;
            ConvertDeviceTypes(result, old);
            return result;
        }

        /// <summary>
        /// Builds a current 3D DIN 6868 constancy report. Measurement values are copied directly
        /// without string parsing. Only the nullable diaphragm-edge flag needs a default.
        /// </summary>
        private static SirCommon.DefinesCurrent.ReportDataResultThreeDDin6868ConstancyTest ConvertReportConstancyEvvovikDIN(SirCommon.Defines.ReportDataResult report, ILogger logger)
        {
            SirCommon.Defines.ReportDataResultThreeDDin6868ConstancyTest old = (SirCommon.Defines.ReportDataResultThreeDDin6868ConstancyTest)report;
            SirCommon.DefinesCurrent.ReportDataResultThreeDDin6868ConstancyTest result = new SirCommon.DefinesCurrent.ReportDataResultThreeDDin6868ConstancyTest();
            result.Date = old.Date;
            // The old dose instrument value is stored in the new field with the Repro suffix.
            result.DoseInstrumentOfMeasurementRepro = old.DoseInstrumentOfMeasurement;
            result.Footer = new ReportFooter();
            result.Id = old.Id;
            result.ImageReproductionTest = old.ImageReproductionTest;
            // Both the monthly and the yearly flag are copied as they are, so a report may carry
            // either, both or neither.
            result.IsMonthlyConstancyTest = old.IsMonthlyConstancyTest;
            result.IsYearlyConstancyTest = old.IsYearlyConstancyTest;
            result.Measurements.AcceptanceIndicator = old.Measurements.AcceptanceIndicator;
            result.Measurements.CNR = old.Measurements.CNR;
            result.Measurements.DiaphragmControlChecked = old.Measurements.DiaphragmControlChecked;
            // A null in the old report becomes DiaphragmEdgeVisibleResultDefault (false), because
            // the new field is not nullable.
            result.Measurements.DiaphragmEdgeVisibleResult = old.Measurements.DiaphragmEdgeVisibleResult ?? DiaphragmEdgeVisibleResultDefault;
            result.Measurements.DoseAverage = old.Measurements.DoseAverage;
            result.Measurements.DoseVariation = old.Measurements.DoseVariation;
            result.Measurements.HomogeneityValue = old.Measurements.HomogeneityValue;
            result.Measurements.IsAcceptance = old.Measurements.IsAcceptance;
            result.Measurements.IsoDose = old.Measurements.IsoDose;
            result.Measurements.MeasurementDevice = old.Measurements.MeasurementDevice;
            result.Measurements.MechanicalIntegrity = old.Measurements.MechanicalIntegrity;
            result.Measurements.Mtf10 = old.Measurements.Mtf10;
            result.Measurements.Mtf50 = old.Measurements.Mtf50;
            result.Measurements.NoArtifactsVisible = old.Measurements.NoArtifactsVisible;
            result.Measurements.SpatialResolution = old.Measurements.SpatialResolution;
            result.Name = old.Name;
            result.Operator = old.Operator;
            result.ReportType = (ReportTypes)old.ReportType;
            ConvertSerials(result, old);
            result.Version = 2d;
            ConvertDeviceTypes(result, old);
            return result;
        }

        /// <summary>
        /// Builds a current 3D Evvovik constancy report. Measurement values are copied directly,
        /// and check results, including the diaphragm-edge result, are cast to TestResult.
        /// </summary>
        private static SirCommon.DefinesCurrent.ReportDataResultThreeDConstancyTest ConvertReportConstancyEvvovik3D(SirCommon.Defines.ReportDataResult report, ILogger logger)
        {
            SirCommon.Defines.ReportDataResultThreeDConstancyTest old = (SirCommon.Defines.ReportDataResultThreeDConstancyTest)report;
            SirCommon.DefinesCurrent.ReportDataResultThreeDConstancyTest result = new SirCommon.DefinesCurrent.ReportDataResultThreeDConstancyTest();
            result.Date = old.Date;
            result.Footer = new ReportFooter();
            result.Id = old.Id;
            result.ImageReproductionTest = old.ImageReproductionTest;
            // Here the diaphragm-edge result is cast to TestResult, unlike the DIN layouts, which
            // store a bool.
            result.Measurements.DiaphragmEdgeVisibleResult = (TestResult)old.Measurements.DiaphragmEdgeVisibleResult;
            result.Measurements.GrayValue = old.Measurements.GrayValue;
            result.Measurements.HighContrastResult = (TestResult)old.Measurements.HighContrastResult;
            result.Measurements.IsAcceptance = old.Measurements.IsAcceptance;
            result.Measurements.LengthMeasurement = old.Measurements.LengthMeasurement;
            result.Measurements.LowContrast = old.Measurements.LowContrast;
            result.Measurements.Mtf10 = old.Measurements.Mtf10;
            result.Measurements.NoArtifactsVisibleResult = (TestResult)old.Measurements.NoArtifactsVisibleResult;
            result.Measurements.Snr = old.Measurements.Snr;
            result.Name = old.Name;
            result.Operator = old.Operator;
            result.ReportType = (ReportTypes)old.ReportType;
            ConvertSerials(result, old);
            result.Version = 2d;
            ConvertDeviceTypes(result, old);
            return result;
        }

        /// <summary>
        /// Builds a current 2D acceptance report. This is the converter with the most
        /// text-to-double parsing: dose readings, image receiver dose, total filtration and
        /// exposure values. It also re-parses the old footer's quality-check date.
        /// </summary>
        private static SirCommon.DefinesCurrent.ReportDataResultTwoDAcceptanceTest ConvertReportAcceptanceEvvovik2D(SirCommon.Defines.ReportDataResult report, ILogger logger)
        {
            SirCommon.Defines.ReportDataResultTwoDAcceptanceTest old = (SirCommon.Defines.ReportDataResultTwoDAcceptanceTest)report;
            SirCommon.DefinesCurrent.ReportDataResultTwoDAcceptanceTest result = new SirCommon.DefinesCurrent.ReportDataResultTwoDAcceptanceTest();
            // The Ceph and Pan diaphragm adjustment results are cast separately into their own new
            // fields.
            result.AdjustmentCephDiaphragmsOk = (TestResult)old.AdjustmentCephDiaphragmsOk;
            result.AdjustmentPanDiaphragmsOk = (TestResult)old.AdjustmentPanDiaphragmsOk;
            result.AdjustmentToolsPresent = (TestResult)old.AdjustmentToolsPresent;
            result.Ceph = old.Ceph;
            // The three Ceph dose readings and their average are parsed independently. The average
            // is not recomputed from the parsed readings.
            result.CephDoseMeasurementAverage = MagicConvertStringToDoubleLog(old.CephDoseMeasurementAverage, logger, old);
            result.CephDoseMeasurementFirst = MagicConvertStringToDoubleLog(old.CephDoseMeasurementFirst, logger, old);
            result.CephDoseMeasurementSecond = MagicConvertStringToDoubleLog(old.CephDoseMeasurementSecond, logger, old);
            result.CephDoseMeasurementThird = MagicConvertStringToDoubleLog(old.CephDoseMeasurementThird, logger, old);
            result.Date = old.Date;
            result.DeviceInstalledOk = (TestResult)old.DeviceInstalledOk;
            result.DiaphragmAdjustmentOk = (TestResult)old.DiaphragmAdjustmentOk;
            result.DoseDisplayReadable = (TestResult)old.DoseDisplayReadable;
            // The new report has fields that did not exist in the old one, so they get fixed
            // values: an empty instrument name here and false for both mobile measurement flags
            // below.
            result.DoseInstrumentOfMeasurementRepro = "";
            result.ExposureSequenceCephContinous = (TestResult)old.ExposureSequenceCephContinous;
            result.ExposureSequencePanContinous = (TestResult)old.ExposureSequencePanContinous;
            result.FocalSpotNominalValueIs05 = (TestResult)old.FocalSpotNominalValueIs05;

            DateTime dt;
            // The footer exists on the new report before this line runs, so its constructor must
            // create Footer. DateTime.TryParse without a format provider uses the current culture,
            // so the same stored text can parse differently on machines with different culture
            // settings.
            if (DateTime.TryParse(old.Footer.DateOfQualityCheck, out dt))
            {
                result.Footer.DateOfQualityCheck = dt;
            }
            else
            {
                // Unparsable or missing date text leaves the quality-check date empty (null)
                // instead of failing the migration.
                result.Footer.DateOfQualityCheck = null;
            }
            result.Footer.DentalDepot = old.Footer.DentalDepot;
            result.Footer.Manufaturer = old.Footer.Manufaturer;
            result.Footer.NameOfTester = old.Footer.NameOfTester;
            result.Id = old.Id;
            // Image receiver dose is parsed from text with failure logging, and becomes 0 when it
            // cannot be read.
            result.ImageReceiverDose = MagicConvertStringToDoubleLog(old.ImageReceiverDose, logger, old);
            result.ImageReproductionTest = old.ImageReproductionTest;
            result.Instrument = old.Instrument;
            result.KvMaSParameterDetectable = (TestResult)old.KvMaSParameterDetectable;
            result.LighLocalizerOk = (TestResult)old.LighLocalizerOk;
            result.MeasurementProcessMobileA = false;
            result.MeasurementProcessMobileB = false;
            result.Measurements.ArtefactsVisibleCephResult = (TestResult)old.Measurements.ArtefactsVisibleCephResult;
            result.Measurements.ArtefactsVisiblePanResult = (TestResult)old.Measurements.ArtefactsVisiblePanResult;
            result.Measurements.ArtefactsVisibleTsaResult = (TestResult)old.Measurements.ArtefactsVisibleTsaResult;
            result.Measurements.ExposureKVCeph = MagicConvertStringToDoubleLog(old.Measurements.ExposureKVCeph, logger, old);
            result.Measurements.ExposureKVPan = MagicConvertStringToDoubleLog(old.Measurements.ExposureKVPan, logger, old);
            result.Measurements.ExposureKVTsa = MagicConvertStringToDoubleLog(old.Measurements.ExposureKVTsa, logger, old);
            result.Measurements.ExposureMACeph = MagicConvertStringToDoubleLog(old.Measurements.ExposureMACeph, logger, old);
            result.Measurements.ExposureMAPan = MagicConvertStringToDoubleLog(old.Measurements.ExposureMAPan, logger, old);
            result.Measurements.ExposureMATsa = MagicConvertStringToDoubleLog(old.Measurements.ExposureMATsa, logger, old);
            result.Measurements.HighContrastCephResult = (TestResult)old.Measurements.HighContrastCephResult;
            result.Measurements.HighContrastPanResult = (TestResult)old.Measurements.HighContrastPanResult;
            result.Measurements.HighContrastTsaResult = (TestResult)old.Measurements.HighContrastTsaResult;
            result.Measurements.IsAcceptance = old.Measurements.IsAcceptance;
            result.Measurements.LinePairResolutionCephResult = (TestResult)old.Measurements.LinePairResolutionCephResult;
            result.Measurements.LinePairResolutionPanResult = (TestResult)old.Measurements.LinePairResolutionPanResult;
            result.Measurements.LinePairResolutionTsaResult = (TestResult)old.Measurements.LinePairResolutionTsaResult;
            result.Measurements.LowContrastCephResult = (TestResult)old.Measurements.LowContrastCephResult;
            result.Measurements.LowContrastPanResult = (TestResult)old.Measurements.LowContrastPanResult;
            result.Measurements.LowContrastTsaResult = (TestResult)old.Measurements.LowContrastTsaResult;
            result.Measurements.RadiationFieldCephResult = (TestResult)old.Measurements.RadiationFieldCephResult;
            result.Measurements.RadiationFieldPanResult = (TestResult)old.Measurements.RadiationFieldPanResult;
            result.Measurements.RadiationFieldTsaResult = (TestResult)old.Measurements.RadiationFieldTsaResult;
            result.Measurements.SerialNumberPhantomCeph = old.Measurements.SerialNumberPhantomCeph;
            result.Measurements.SerialNumberPhantomPan = old.Measurements.SerialNumberPhantomPan;
            result.Measurements.SerialNumberPhantomTsa = old.Measurements.SerialNumberPhantomTsa;
            result.Name = old.Name;
            result.NoPhantomLight = (TestResult)old.NoPhantomLight;
            result.Operator = old.Operator;
            result.Pan = old.Pan;
            // The Pan dose readings and their average are parsed the same way as the Ceph
            // readings.
            result.PanDoseMeasurementAverage = MagicConvertStringToDoubleLog(old.PanDoseMeasurementAverage, logger, old);
            result.PanDoseMeasurementFirst = MagicConvertStringToDoubleLog(old.PanDoseMeasurementFirst, logger, old);
            result.PanDoseMeasurementSecond = MagicConvertStringToDoubleLog(old.PanDoseMeasurementSecond, logger, old);
            result.PanDoseMeasurementThird = MagicConvertStringToDoubleLog(old.PanDoseMeasurementThird, logger, old);
            result.ReportType = (ReportTypes)old.ReportType;
            ConvertSerials(result, old);
            result.SlicePositionPanOk = (TestResult)old.SlicePositionPanOk;
            // Total filtration becomes 0 when the stored text is blank or cannot be parsed.
            result.TotalFiltration = MagicConvertStringToDoubleLog(old.TotalFiltration, logger, old);
            result.Version = 2d;
            ConvertDeviceTypes(result, old);
            return result;
        }

        /// <summary>
        /// Builds a current 3D DIN 6868 acceptance report. Dose values are copied directly, the
        /// footer date is re-parsed, and only total filtration goes through string parsing.
        /// </summary>
        private static SirCommon.DefinesCurrent.ReportDataResultThreeDDin6868AcceptanceTest ConvertReportAcceptanceEvvovikDIN(SirCommon.Defines.ReportDataResult report, ILogger logger)
        {
            SirCommon.Defines.ReportDataResultThreeDDin6868AcceptanceTest old = (SirCommon.Defines.ReportDataResultThreeDDin6868AcceptanceTest)report;
            SirCommon.DefinesCurrent.ReportDataResultThreeDDin6868AcceptanceTest result = new SirCommon.DefinesCurrent.ReportDataResultThreeDDin6868AcceptanceTest();
            result.AdjustmentToolsPresent = (TestResult)old.AdjustmentToolsPresent;
            result.Date = old.Date;
            result.DeviceInstalledOk = (TestResult)old.DeviceInstalledOk;
            result.DiaphragmAdjustmentOk = (TestResult)old.DiaphragmAdjustmentOk;
            // Unlike the 2D layout, the dose readings and tolerance flag are copied as they are,
            // without any parsing.
            result.DoseDeviationInTolerance = old.DoseDeviationInTolerance;
            result.DoseDisplayReadable = (TestResult)old.DoseDisplayReadable;
            result.DoseInstrumentOfMeasurementRepro = old.DoseInstrumentOfMeasurement;
            result.DoseMeasurementAverage = old.DoseMeasurementAverage;
            result.DoseMeasurementFirst = old.DoseMeasurementFirst;
            result.DoseMeasurementSecond = old.DoseMeasurementSecond;
            result.DoseMeasurementThird = old.DoseMeasurementThird;
            result.FocalSpotNominalValueIs05 = (TestResult)old.FocalSpotNominalValueIs05;
            // Same culture-dependent date parse as the 2D converter. Failure leaves the date null.
            DateTime dt;
            if (DateTime.TryParse(old.Footer.DateOfQualityCheck, out dt))
            {
                result.Footer.DateOfQualityCheck = dt;
            }
            else
            {
                result.Footer.DateOfQualityCheck = null;
            }
            result.Footer.DentalDepot = old.Footer.DentalDepot;
            result.Footer.Manufaturer = old.Footer.Manufaturer;
            result.Footer.NameOfTester = old.Footer.NameOfTester;
            result.Id = old.Id;
            result.ImageReproductionTest = old.ImageReproductionTest;
            result.KvMaSParameterDetectable = (TestResult)old.KvMaSParameterDetectable;
            result.LighLocalizerOk = (TestResult)old.LighLocalizerOk;
            result.Measurements.AcceptanceIndicator = old.Measurements.AcceptanceIndicator;
            result.Measurements.CNR = old.Measurements.CNR;
            result.Measurements.DiaphragmControlChecked = old.Measurements.DiaphragmControlChecked;
            // A null diaphragm-edge answer defaults to false, as in the DIN constancy converter.
            result.Measurements.DiaphragmEdgeVisibleResult = old.Measurements.DiaphragmEdgeVisibleResult ?? DiaphragmEdgeVisibleResultDefault;
            result.Measurements.DoseAverage = old.Measurements.DoseAverage;
            result.Measurements.DoseVariation = old.Measurements.DoseVariation;
            result.Measurements.HomogeneityValue = old.Measurements.HomogeneityValue;
            result.Measurements.IsAcceptance = old.Measurements.IsAcceptance;
            result.Measurements.IsoDose = old.Measurements.IsoDose;
            result.Measurements.MeasurementDevice = old.Measurements.MeasurementDevice;
            result.Measurements.MechanicalIntegrity = old.Measurements.MechanicalIntegrity;
            result.Measurements.Mtf10 = old.Measurements.Mtf10;
            result.Measurements.Mtf50 = old.Measurements.Mtf50;
            result.Measurements.NoArtifactsVisible = old.Measurements.NoArtifactsVisible;
            result.Measurements.SpatialResolution = old.Measurements.SpatialResolution;
            result.Name = old.Name;
            result.NoPhantomLight = (TestResult)old.NoPhantomLight;
            result.Operator = old.Operator;
            result.ReportType = (ReportTypes)old.ReportType;
            ConvertSerials(result, old);
            result.TotalFiltration = MagicConvertStringToDoubleLog(old.TotalFiltration, logger, old);
            // This converter copies the old report's version, while the other five converters set
            // it to 2.
            result.Version = old.Version;
            ConvertDeviceTypes(result, old);
            return result;
        }

        /// <summary>
        /// Builds a current 3D Evvovik acceptance report. It copies dose and voltage readings,
        /// parses total filtration from text, and fills the footer from the old footer strings.
        /// </summary>
        private static SirCommon.DefinesCurrent.ReportDataResultThreeDAcceptanceTest ConvertReportAcceptanceEvvovik3D(SirCommon.Defines.ReportDataResult report, ILogger logger)
        {
            SirCommon.Defines.ReportDataResultThreeDAcceptanceTest old = (SirCommon.Defines.ReportDataResultThreeDAcceptanceTest)report;
            SirCommon.DefinesCurrent.ReportDataResultThreeDAcceptanceTest result = new SirCommon.DefinesCurrent.ReportDataResultThreeDAcceptanceTest();
            result.AdjustmentDiaphragmsOk = (TestResult)old.AdjustmentDiaphragmsOk;
            result.AdjustmentToolsPresent = (TestResult)old.AdjustmentToolsPresent;
            result.Date = old.Date;
            result.DeviceInstalledOk = (TestResult)old.DeviceInstalledOk;
            result.DiaphragmAdjustmentOk = (TestResult)old.DiaphragmAdjustmentOk;
            result.DoseDeviationInTolerance = old.DoseDeviationInTolerance;
            result.DoseDisplayReadable = (TestResult)old.DoseDisplayReadable;
            result.DoseInstrumentOfMeasurementRepro = old.DoseInstrumentOfMeasurement;
            // The voltage instrument field for dose measurements has no counterpart in the old
            // model, so it is set to an empty string.
            result.DoseInstrumentOfMeasurementVoltage = "";
            result.DoseMeasurementAverage = old.DoseMeasurementAverage;
            result.DoseMeasurementFirst = old.DoseMeasurementFirst;
            result.DoseMeasurementSecond = old.DoseMeasurementSecond;
            result.DoseMeasurementThird = old.DoseMeasurementThird;
            result.FocalSpotNominalValueIs05 = (TestResult)old.FocalSpotNominalValueIs05;
            // Same culture-dependent footer date parse as the other acceptance converters.
            DateTime dt;
            if (DateTime.TryParse(old.Footer.DateOfQualityCheck, out dt))
            {
                result.Footer.DateOfQualityCheck = dt;
            }
            else
            {
                result.Footer.DateOfQualityCheck = null;
            }
            result.Footer.DentalDepot = old.Footer.DentalDepot;
            result.Footer.Manufaturer = old.Footer.Manufaturer;
            result.Footer.NameOfTester = old.Footer.NameOfTester;
            result.Id = old.Id;
            result.ImageReproductionTest = old.ImageReproductionTest;
            result.InitialInstallation = old.InitialInstallation;
            result.KvMaSParameterDetectable = (TestResult)old.KvMaSParameterDetectable;
            result.LighLocalizerOk = (TestResult)old.LighLocalizerOk;
            result.Measurements.DiaphragmEdgeVisibleResult = (TestResult)old.Measurements.DiaphragmEdgeVisibleResult;
            result.Measurements.GrayValue = old.Measurements.GrayValue;
            result.Measurements.HighContrastResult = (TestResult)old.Measurements.HighContrastResult;
            result.Measurements.IsAcceptance = old.Measurements.IsAcceptance;
            result.Measurements.LengthMeasurement = old.Measurements.LengthMeasurement;
            result.Measurements.LowContrast = old.Measurements.LowContrast;
            result.Measurements.Mtf10 = old.Measurements.Mtf10;
            result.Measurements.NoArtifactsVisibleResult = (TestResult)old.Measurements.NoArtifactsVisibleResult;
            result.Measurements.Snr = old.Measurements.Snr;
            result.Name = old.Name;
            result.NoPhantomLight = (TestResult)old.NoPhantomLight;
            result.Operator = old.Operator;
            result.ReportType = (ReportTypes)old.ReportType;
            ConvertSerials(result, old);
            // Total filtration is the only value in this layout parsed from text. Failures are
            // logged against the old report and yield 0.
            result.TotalFiltration = MagicConvertStringToDoubleLog(old.TotalFiltration, logger, old);
            result.Version = 2d;
            // The voltage tolerance flag, instrument and the three readings with their average are
            // copied directly.
            result.VoltageDeviationInTolerance = old.VoltageDeviationInTolerance;
            result.VoltageInstrumentOfMeasurement = old.VoltageInstrumentOfMeasurement;
            result.VoltageMeasurementAverage = old.VoltageMeasurementAverage;
            result.VoltageMeasurementFirst = old.VoltageMeasurementFirst;
            result.VoltageMeasurementSecond = old.VoltageMeasurementSecond;
            result.VoltageMeasurementThird = old.VoltageMeasurementThird;
            ConvertDeviceTypes(result, old);
            return result;
        }

        /// <summary>
        /// Shared by all six converters. Carries over the four per-modality X-ray device types by
        /// explicit cast into the web view-model DeviceType enum, plus the device location and
        /// name.
        /// </summary>
        private static void ConvertDeviceTypes(SirCommon.DefinesCurrent.ReportDataResult newReport, SirCommon.Defines.ReportDataResult oldReport)
        {
            newReport.XRayDeviceTypeCeph = (SirWeb.Areas.Service.Models.ViewModels.ReportsCurrent.DeviceType)oldReport.XRayDeviceTypeCeph;
            newReport.XRayDeviceTypePan = (SirWeb.Areas.Service.Models.ViewModels.ReportsCurrent.DeviceType)oldReport.XRayDeviceTypePan;
            newReport.XRayDeviceTypeThreeD = (SirWeb.Areas.Service.Models.ViewModels.ReportsCurrent.DeviceType)oldReport.XRayDeviceTypeThreeD;
            newReport.XRayDeviceTypeTsa = (SirWeb.Areas.Service.Models.ViewModels.ReportsCurrent.DeviceType)oldReport.XRayDeviceTypeTsa;
            // Location and name are plain assignments with no conversion.
            newReport.XrayDeviceLocation = oldReport.XrayDeviceLocation;
            newReport.XrayDeviceName = oldReport.XrayDeviceName;
        }

        /// <summary>
        /// Shared by all six converters. Copies the ten serial-number fields one to one. It relies
        /// on newReport.Serials already existing and on oldReport.Serials being non-null, or the
        /// first assignment throws NullReferenceException.
        /// </summary>
        private static void ConvertSerials(SirCommon.DefinesCurrent.ReportDataResult newReport, SirCommon.Defines.ReportDataResult oldReport)
        {
            newReport.Serials.SerialBof = oldReport.Serials.SerialBof;
            newReport.Serials.SerialCephSensor = oldReport.Serials.SerialCephSensor;
            newReport.Serials.SerialConeCollimator = oldReport.Serials.SerialConeCollimator;
            newReport.Serials.SerialDevice = oldReport.Serials.SerialDevice;
            newReport.Serials.SerialPanSensor = oldReport.Serials.SerialPanSensor;
            newReport.Serials.SerialTestbody = oldReport.Serials.SerialTestbody;
            newReport.Serials.SerialThreeDSensor = oldReport.Serials.SerialThreeDSensor;
            newReport.Serials.SerialTsaSensor = oldReport.Serials.SerialTsaSensor;
            newReport.Serials.SerialXrayRadiator = oldReport.Serials.SerialXrayRadiator;
            newReport.Serials.SerialXrayTube = oldReport.Serials.SerialXrayTube;
        }
    }
}
