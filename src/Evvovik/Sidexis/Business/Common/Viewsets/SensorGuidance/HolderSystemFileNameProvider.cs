/*
 * Builds the file names of twelve guide images for one sensor holder system, one name for each
 * pairing of a jaw region or bitewing orientation with a left or right side. Get is the only way
 * to get an instance. It runs the private constructor, fills every property from its own format
 * pattern and returns the object. From then on the names cannot change.
 */
using VelnoLin.Tools;
using System.Globalization;

namespace Evvovik.Sidexis.Business.Common.Viewsets.SensorGuidance
{
    /// <summary>
    /// Sealed and with a private constructor, so it cannot be subclassed and cannot be built partly
    /// filled; only Get creates instances.
    /// </summary>
    sealed class HolderSystemFileNameProvider
    {
        #region Constants


        /// <summary>
        /// Goes into slot {1} of every pattern, so all twelve names end in .png.
        /// </summary>
        const string IMAGE_DATA_TYPE = "png";

        /// <summary>
        /// Each pattern puts the holder system in slot {0} and the extension in slot {1}, with
        /// fixed dot-separated words between them; a holder system that formats as S gives
        /// S.Horizontal.Bitewing.Left.png.
        /// </summary>
        const string FORMAT_STRING_FILE_NAME_HORIZONTAL_BITEWING_LEFT_IMAGE = "{0}.Horizontal.Bitewing.Left.{1}";

        const string FORMAT_STRING_FILE_NAME_HORIZONTAL_BITEWING_RIGHT_IMAGE = "{0}.Horizontal.Bitewing.Right.{1}";

        const string FORMAT_STRING_FILE_NAME_VERTICAL_BITEWING_LEFT_IMAGE = "{0}.Vertical.Bitewing.Left.{1}";

        const string FORMAT_STRING_FILE_NAME_VERTICAL_BITEWING_RIGHT_IMAGE = "{0}.Vertical.Bitewing.Right.{1}";

        const string FORMAT_STRING_FILE_NAME_MANDIBULAR_ANTERIOR_LEFT_IMAGE = "{0}.Mandibular.Anterior.Left.{1}";

        const string FORMAT_STRING_FILE_NAME_MANDIBULAR_ANTERIOR_RIGHT_IMAGE = "{0}.Mandibular.Anterior.Right.{1}";

        const string FORMAT_STRING_FILE_NAME_MANDIBULAR_PERIAPICAL_LEFT_IMAGE = "{0}.Mandibular.Periapical.Left.{1}";

        const string FORMAT_STRING_FILE_NAME_MANDIBULAR_PERIAPICAL_RIGHT_IMAGE = "{0}.Mandibular.Periapical.Right.{1}";

        const string FORMAT_STRING_FILE_NAME_MAXILLARY_ANTERIOR_LEFT_IMAGE = "{0}.Maxillary.Anterior.Left.{1}";

        const string FORMAT_STRING_FILE_NAME_MAXILLARY_ANTERIOR_RIGHT_IMAGE = "{0}.Maxillary.Anterior.Right.{1}";

        const string FORMAT_STRING_FILE_NAME_MAXILLARY_POSTERIOR_LEFT_IMAGE = "{0}.Maxillary.Posterior.Left.{1}";

        const string FORMAT_STRING_FILE_NAME_MAXILLARY_POSTERIOR_RIGHT_IMAGE = "{0}.Maxillary.Posterior.Right.{1}";


        #endregion
        #region Properties


        /// <summary>
        /// Every name property has a private setter, written once in Get and read-only to callers
        /// afterwards.
        /// </summary>
        public string SensorHorizontalBitewingLeftImageFileName
        {
            get;
            private set;
        }

        public string SensorHorizontalBitewingRightImageFileName
        {
            get;
            private set;
        }

        public string SensorVerticalBitewingLeftImageFileName
        {
            get;
            private set;
        }

        public string SensorVerticalBitewingRightImageFileName
        {
            get;
            private set;
        }

        public string SensorMandibularAnteriorLeftImageFileName
        {
            get;
            private set;
        }

        public string SensorMandibularAnteriorRightImageFileName
        {
            get;
            private set;
        }

        public string SensorMandibularPeriapicalLeftImageFileName
        {
            get;
            private set;
        }

        public string SensorMandibularPeriapicalRightImageFileName
        {
            get;
            private set;
        }

        public string SensorMaxillaryAnteriorLeftImageFileName
        {
            get;
            private set;
        }

        public string SensorMaxillaryAnteriorRightImageFileName
        {
            get;
            private set;
        }

        public string SensorMaxillaryPosteriorLeftImageFileName
        {
            get;
            private set;
        }

        public string SensorMaxillaryPosteriorRightImageFileName
        {
            get;
            private set;
        }


        #endregion
        #region Construction


        /// <summary>
        /// Does nothing, so every name stays null until Get assigns it.
        /// </summary>
        HolderSystemFileNameProvider()
        {
        }


        #endregion
        #region API


        /// <summary>
        /// Builds a new instance on each call, with no caching, so two calls with the same holder
        /// system return equal but distinct objects.
        /// </summary>
        public static HolderSystemFileNameProvider Get(SensorHolderSystem sensorHolderSystem)
        {
            var c = new HolderSystemFileNameProvider();

            // InvariantCulture keeps the formatted holder system, and so the file name, the same
            // whatever the current culture; a null argument would format as an empty string,
            // giving a name that starts with the dot.
            c.SensorHorizontalBitewingLeftImageFileName = string.Format(CultureInfo.InvariantCulture, FORMAT_STRING_FILE_NAME_HORIZONTAL_BITEWING_LEFT_IMAGE, sensorHolderSystem, IMAGE_DATA_TYPE);

            c.SensorHorizontalBitewingRightImageFileName = string.Format(CultureInfo.InvariantCulture, FORMAT_STRING_FILE_NAME_HORIZONTAL_BITEWING_RIGHT_IMAGE, sensorHolderSystem, IMAGE_DATA_TYPE);

            c.SensorVerticalBitewingLeftImageFileName = string.Format(CultureInfo.InvariantCulture, FORMAT_STRING_FILE_NAME_VERTICAL_BITEWING_LEFT_IMAGE, sensorHolderSystem, IMAGE_DATA_TYPE);

            c.SensorVerticalBitewingRightImageFileName = string.Format(CultureInfo.InvariantCulture, FORMAT_STRING_FILE_NAME_VERTICAL_BITEWING_RIGHT_IMAGE, sensorHolderSystem, IMAGE_DATA_TYPE);

            c.SensorMandibularAnteriorLeftImageFileName = string.Format(CultureInfo.InvariantCulture, FORMAT_STRING_FILE_NAME_MANDIBULAR_ANTERIOR_LEFT_IMAGE, sensorHolderSystem, IMAGE_DATA_TYPE);

            c.SensorMandibularAnteriorRightImageFileName = string.Format(CultureInfo.InvariantCulture, FORMAT_STRING_FILE_NAME_MANDIBULAR_ANTERIOR_RIGHT_IMAGE, sensorHolderSystem, IMAGE_DATA_TYPE);

            // Only the mandibular region uses the Periapical word; the maxillary pair below uses
            // Posterior instead.
            c.SensorMandibularPeriapicalLeftImageFileName = string.Format(CultureInfo.InvariantCulture, FORMAT_STRING_FILE_NAME_MANDIBULAR_PERIAPICAL_LEFT_IMAGE, sensorHolderSystem, IMAGE_DATA_TYPE);

            c.SensorMandibularPeriapicalRightImageFileName = string.Format(CultureInfo.InvariantCulture, FORMAT_STRING_FILE_NAME_MANDIBULAR_PERIAPICAL_RIGHT_IMAGE, sensorHolderSystem, IMAGE_DATA_TYPE);

            c.SensorMaxillaryAnteriorLeftImageFileName = string.Format(CultureInfo.InvariantCulture, FORMAT_STRING_FILE_NAME_MAXILLARY_ANTERIOR_LEFT_IMAGE, sensorHolderSystem, IMAGE_DATA_TYPE);

            c.SensorMaxillaryAnteriorRightImageFileName = string.Format(CultureInfo.InvariantCulture, FORMAT_STRING_FILE_NAME_MAXILLARY_ANTERIOR_RIGHT_IMAGE, sensorHolderSystem, IMAGE_DATA_TYPE);

            c.SensorMaxillaryPosteriorLeftImageFileName = string.Format(CultureInfo.InvariantCulture, FORMAT_STRING_FILE_NAME_MAXILLARY_POSTERIOR_LEFT_IMAGE, sensorHolderSystem, IMAGE_DATA_TYPE);

            // After this assignment all twelve properties hold a name built from the same holder
            // system.
            c.SensorMaxillaryPosteriorRightImageFileName = string.Format(CultureInfo.InvariantCulture, FORMAT_STRING_FILE_NAME_MAXILLARY_POSTERIOR_RIGHT_IMAGE, sensorHolderSystem, IMAGE_DATA_TYPE);

            return c;
        }


        #endregion
    }
}
