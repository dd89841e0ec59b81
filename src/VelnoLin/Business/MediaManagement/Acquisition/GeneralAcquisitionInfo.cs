/*
 * Holds the general metadata of one image acquisition as nullable values, where null means not
 * known. SetClassicTakeType sets take type and region together: it cleans both and drops a region
 * that does not fit a tooth take type. SetOrAddValues applies text key-value pairs by handing each
 * one to SetOrAddValue. That method picks the target property by its name and converts the text
 * with one of the private parsers, and each parser yields null when the text does not parse.
 */
namespace VelnoLin.Business.MediaManagement.Acquisition
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
    using VelnoLin.Tools.Types;

    public class GeneralAcquisitionInfo : IGeneralAcquisitionInfo
    {
        /// <summary>
        /// Every field is nullable or a reference, so null stands for a value that was never
        /// supplied or that failed to parse.
        /// </summary>
        private DateTime? acquisitionDateTime;
        private string takeType;
        private string region;
        private string hardware;
        private double? imageAreaDoseProduct;
        private int? exposureTime;
        private int? xRayTubeCurrent;
        private double? xRayTubeVoltage;
        private int? tripodPosition;
        private TempleWidthEnum? templeWidth;
        private int? foreheadBrace;
        private int? sequenceId;
        private JawFormEnum? jawForm;
        private string acquisitionDriver;
        private string producer;
        private string cameraSerial;
        private bool? acquisitionWasInterrupted;
        private string deviceSerial;
        private string softwareVersion;
        private string imageProcessingSoftwareVersion;
        private string tubeSerial;
        private string diaphragmSerial;
        private bool? constantZoom;
        private bool? suppressArtifacts;

        public DateTime? AcquisitionDateTime
        {
            get { return acquisitionDateTime; }
            set { acquisitionDateTime = value; }
        }

        /// <summary>
        /// Only SetClassicTakeType writes this, so it holds the sanitized form.
        /// </summary>
        public string TakeType
        {
            get { return takeType; }
            private set { takeType = value; }
        }

        public string Region
        {
            get { return region; }
            private set { region = value; }
        }

        public void SetClassicTakeType(string rawType, string rawRegio)
        {
            // TakeType must be assigned first, because the region filter reads the already
            // sanitized TakeType rather than rawType.
            TakeType = ClassicTakeTypeHelper.SanitizeTakeTypePart(rawType);
            Region = FilterInvalidRegios(TakeType, ClassicTakeTypeHelper.SanitizeTakeTypePart(rawRegio));
        }

        /// <summary>
        /// Keeps the region unless the type is a tooth type and the region fails
        /// ToothString.IsValid. For example, a non-tooth type keeps any region, even null, while a
        /// tooth type with an invalid region yields null, which clears Region.
        /// </summary>
        private static string FilterInvalidRegios(object type, object regio)
        {
            if (ClassicTakeTypeHelper.IsToothType((string)type) && ToothString.IsValid((string)regio))
            {
                return (string)regio;
            }
            else if (ClassicTakeTypeHelper.IsToothType((string)type) == false)
            {
                return (string)regio;
            }

            return null;
        }

        public string Hardware
        {
            get { return hardware; }
            set { hardware = value; }
        }

        public double? ImageAreaDoseProduct
        {
            get { return imageAreaDoseProduct; }
            set { imageAreaDoseProduct = value; }
        }

        public int? ExposureTime
        {
            get { return exposureTime; }
            set { exposureTime = value; }
        }

        public int? XRayTubeCurrent
        {
            get { return xRayTubeCurrent; }
            set { xRayTubeCurrent = value; }
        }

        public double? XRayTubeVoltage
        {
            get { return xRayTubeVoltage; }
            set { xRayTubeVoltage = value; }
        }

        public int? TripodPosition
        {
            get { return tripodPosition; }
            set { tripodPosition = value; }
        }

        public TempleWidthEnum? TempleWidth
        {
            get { return templeWidth; }
            set { templeWidth = value; }
        }

        public int? ForheadBrace
        {
            get { return foreheadBrace; }
            set { foreheadBrace = value; }
        }

        public int? SequenceID
        {
            get { return sequenceId; }
            set { sequenceId = value; }
        }

        public JawFormEnum? JawForm
        {
            get { return jawForm; }
            set { jawForm = value; }
        }

        public string AcquisitionDriver
        {
            get { return acquisitionDriver; }
            set { acquisitionDriver = value; }
        }

        public string Producer
        {
            get { return producer; }
            set { producer = value; }
        }

        public string CameraSerial
        {
            get { return cameraSerial; }
            set { cameraSerial = value; }
        }

        public bool? AcquisitionWasInterrupted
        {
            get { return acquisitionWasInterrupted; }
            set { acquisitionWasInterrupted = value; }
        }

        public string DeviceSerial
        {
            get { return deviceSerial; }
            set { deviceSerial = value; }
        }

        public string SoftwareVersion
        {
            get { return softwareVersion; }
            set { softwareVersion = value; }
        }

        public string ImageProcessingSoftwareVersion
        {
            get { return imageProcessingSoftwareVersion; }
            set { imageProcessingSoftwareVersion = value; }
        }

        public string TubeSerial
        {
            get { return tubeSerial; }
            set { tubeSerial = value; }
        }

        public string DiaphragmSerial
        {
            get { return diaphragmSerial; }
            set { diaphragmSerial = value; }
        }

        public bool? ConstantZoom
        {
            get { return constantZoom; }
            set { constantZoom = value; }
        }

        public bool? SuppressArtifacts
        {
            get { return suppressArtifacts; }
            set { suppressArtifacts = value; }
        }

        /// <summary>
        /// Applies each pair in enumeration order. Keys that match none of the handled names are
        /// ignored. A handled key whose text fails to parse sets its property to null, replacing
        /// any earlier value.
        /// </summary>
        public void SetOrAddValues(IDictionary<string, string> values)
        {
            foreach (var kvp in values)
            {
                // Each pair is wrapped in a Tuple because SetOrAddValue takes a single key-value
                // tuple, so it can also be called directly for one value.
                this.SetOrAddValue(Tuple.Create(kvp.Key, kvp.Value));
            }
        }

        internal void SetOrAddValue(Tuple<string, string> value)
        {
            // Keys are compared with the property names exactly and case-sensitively, for example
            // "ForheadBrace" as spelled. Hardware, Producer and other properties without a case
            // here cannot be set this way.
            switch (value.Item1)
            {
                case nameof(this.ExposureTime):
                    this.ExposureTime = GetParsedIntValue(value.Item2);
                    break;
                case nameof(this.XRayTubeCurrent):
                    this.XRayTubeCurrent = GetParsedIntValue(value.Item2);
                    break;
                case nameof(this.XRayTubeVoltage):
                    this.XRayTubeVoltage = GetParsedDoubleValue(value.Item2);
                    break;
                case nameof(this.TripodPosition):
                    this.TripodPosition = GetParsedIntValue(value.Item2);
                    break;
                case nameof(this.TempleWidth):
                    this.TempleWidth = GetParsedTempleWidth(value.Item2);
                    break;
                case nameof(this.ForheadBrace):
                    this.ForheadBrace = GetParsedIntValue(value.Item2);
                    break;
                case nameof(this.SequenceID):
                    this.SequenceID = GetParsedIntValue(value.Item2);
                    break;
                case nameof(this.JawForm):
                    this.JawForm = GetParsedJawForm(value.Item2);
                    break;
                case nameof(this.CameraSerial):
                    // Serial and version text is stored as given, with no trimming or checking.
                    this.CameraSerial = value.Item2;
                    break;
                case nameof(this.DeviceSerial):
                    this.DeviceSerial = value.Item2;
                    break;
                case nameof(this.SoftwareVersion):
                    this.SoftwareVersion = value.Item2;
                    break;
                case nameof(this.ConstantZoom):
                    this.ConstantZoom = GetParsedBoolValue(value.Item2);
                    break;
                case nameof(this.SuppressArtifacts):
                    this.SuppressArtifacts = GetParsedBoolValue(value.Item2);
                    break;
            }
        }

        /// <summary>
        /// Enum.TryParse matches member names case-sensitively and also accepts numeric text, so
        /// "2" succeeds even if no member has that value. Any other text gives null.
        /// </summary>
        private static JawFormEnum? GetParsedJawForm(object value)
        {
            JawFormEnum jawFormEnum;

            if (Enum.TryParse((string)value, out jawFormEnum))
            {
                return jawFormEnum;
            }

            return null;
        }

        private static TempleWidthEnum? GetParsedTempleWidth(object value)
        {
            TempleWidthEnum templeWidthEnum;

            if (Enum.TryParse((string)value, out templeWidthEnum))
            {
                return templeWidthEnum;
            }

            return null;
        }

        private static int? GetParsedIntValue(object valueToParse)
        {
            int parsedValue;

            // Commas become dots, so "12,0" parses like "12.0". With AllowDecimalPoint,
            // int.TryParse accepts a fractional part only when all its digits are zero: "12.0"
            // gives 12, while "12.5" fails. No sign or white-space flags are set, so "-3" and "
            // 12" also fail and give null.
            bool isParsed = int.TryParse(((string)valueToParse).Replace(',', '.'), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out parsedValue);

            if (isParsed)
            {
                return parsedValue;
            }

            return null;
        }

        private static bool? GetParsedBoolValue(object valueToParse)
        {
            // Only the trimmed text "1" or "0" gives a value. Blank text, "true" and "yes" all
            // give null.
            if (string.IsNullOrWhiteSpace((string)valueToParse))
            {
                return null;
            }

            var parsedValue = ((string)valueToParse).Trim();
            if (parsedValue == "1")
            {
                return true;
            }

            if (parsedValue == "0")
            {
                return false;
            }

            return null;
        }

        private static double? GetParsedDoubleValue(object valueToParse)
        {
            double parsedValue;

            // Uses the same comma-to-dot step as the integer parser, so "1,5" becomes 1.5. Only a
            // decimal point is allowed, so signs, exponents and thousands separators make the
            // parse fail and give null. For example, "1.234,5" turns into "1.234.5" and fails.
            bool isParsed = double.TryParse(((string)valueToParse).Replace(',', '.'), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out parsedValue);

            if (isParsed)
            {
                return parsedValue;
            }

            return null;
        }
    }
}
