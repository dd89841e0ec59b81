using VelnoLin.Business.Model.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using Evvovik.Sidexis.Business.Common.Viewsets.SensorGuidance;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Media.Imaging;

namespace Evvovik.Exposure.Common.Viewsets
{
    /// <summary>
    /// Provides logic to retrieve the sensor guidance image for a given combination
    /// of sensor orientation, anatomic region and holder system.
    /// </summary>
    public static partial class SensorGuidanceExtensions
    {
        //Relative path from the exe to the image folder
        private const string IMAGE_PATH = @"Viewsets\SensorGuidance\SensorGuidanceImages\";

        /// <summary>
        /// All anatomic regions which may only have an entry in the images folder
        /// without additional conditions.
        /// </summary>
        private static readonly List<AnatomicRegionName> _anatomicRegionNames = new List<AnatomicRegionName>
        {
            AnatomicRegionName.Tooth11,
            AnatomicRegionName.Tooth12,
            AnatomicRegionName.Tooth13,
            AnatomicRegionName.Tooth14,
            AnatomicRegionName.Tooth15,
            AnatomicRegionName.Tooth16,
            AnatomicRegionName.Tooth17,
            AnatomicRegionName.Tooth18,
            AnatomicRegionName.Tooth21,
            AnatomicRegionName.Tooth22,
            AnatomicRegionName.Tooth23,
            AnatomicRegionName.Tooth24,
            AnatomicRegionName.Tooth25,
            AnatomicRegionName.Tooth26,
            AnatomicRegionName.Tooth27,
            AnatomicRegionName.Tooth28,
            AnatomicRegionName.Tooth31,
            AnatomicRegionName.Tooth32,
            AnatomicRegionName.Tooth33,
            AnatomicRegionName.Tooth34,
            AnatomicRegionName.Tooth35,
            AnatomicRegionName.Tooth36,
            AnatomicRegionName.Tooth37,
            AnatomicRegionName.Tooth38,
            AnatomicRegionName.Tooth41,
            AnatomicRegionName.Tooth42,
            AnatomicRegionName.Tooth43,
            AnatomicRegionName.Tooth44,
            AnatomicRegionName.Tooth45,
            AnatomicRegionName.Tooth46,
            AnatomicRegionName.Tooth47,
            AnatomicRegionName.Tooth48,
            AnatomicRegionName.Tooth51,
            AnatomicRegionName.Tooth52,
            AnatomicRegionName.Tooth53,
            AnatomicRegionName.Tooth54,
            AnatomicRegionName.Tooth55,
            AnatomicRegionName.Tooth61,
            AnatomicRegionName.Tooth62,
            AnatomicRegionName.Tooth63,
            AnatomicRegionName.Tooth64,
            AnatomicRegionName.Tooth65,
            AnatomicRegionName.Tooth71,
            AnatomicRegionName.Tooth72,
            AnatomicRegionName.Tooth73,
            AnatomicRegionName.Tooth74,
            AnatomicRegionName.Tooth75,
            AnatomicRegionName.Tooth81,
            AnatomicRegionName.Tooth82,
            AnatomicRegionName.Tooth83,
            AnatomicRegionName.Tooth84,
            AnatomicRegionName.Tooth85,
        };

        /// <summary>
        /// Specific conditions combining anatomic regions, sensor orientation and holder system.
        /// </summary>
        private static readonly HashSet<System.Func<IReadOnlyCollection<IAnatomicRegion>, SensorOrientation, HolderSystemFileNameProvider, string>> _conditionsToEvaluate = new HashSet<System.Func<IReadOnlyCollection<IAnatomicRegion>, SensorOrientation, HolderSystemFileNameProvider, string>>
        {
            //Permanent Dentition
            CheckBitewingRightForPermanentDentition,
            CheckBitewingLeftForPermanentDentition,
            CheckMaxillaryAnteriorRightForPermanentDentition,
            CheckMandibularAnteriorRightForPermanentDentition,
            CheckMaxillaryAnteriorLeftForPermanentDentition,
            CheckMandibularAnteriorLeftForPermanentDentition,
            CheckMaxillaryPosteriorRightForPermanentDentition,
            CheckMaxillaryPosteriorLeftForPermanentDentition,
            CheckMandibularPeriapicalLeftForPermanentDentition,
            CheckMandibularPeriapicalRightForPermanentDentition,

            //Mixed Dentition
            CheckBitewingRightForMixedDentition,
            CheckBitewingLeftForMixedDentition,
            CheckMaxillaryAnteriorRightForMixedDentition,
            CheckMandibularAnteriorRightForMixedDentition,
            CheckMaxillaryAnteriorLeftForMixedDentition,
            CheckMandibularAnteriorLeftForMixedDentition,
            CheckMaxillaryPosteriorRightForMixedDentition,
            CheckMaxillaryPosteriorLeftForMixedDentition,
            CheckMandibularPeriapicalLeftForMixedDentition,
            CheckMandibularPeriapicalRightForMixedDentition,
        };

        /// <summary>
        /// Obtains a sensor guidance image based on orientation, anatomic regions
        /// and the holder system.
        /// </summary>
        public static BitmapSource TryGetSensorGuidance(SensorOrientation sensorOrientation, SensorHolderSystem sensorHolderSystem, IReadOnlyCollection<IAnatomicRegion> anatomicRegions)
        {
            // A null or empty region collection yields no image, so the condition functions below
            // never see an empty collection from this path.
            if (anatomicRegions.IsNullOrEmpty())
                return null;

            // The file name comes from the first condition that matches; when none matches it is
            // null and no file access is attempted.
            var fileName = TryGetSensorGuidanceFileName(sensorOrientation, sensorHolderSystem, anatomicRegions);
            return !string.IsNullOrWhiteSpace(fileName) ? TryGetImage(fileName) : null;
        }

        /// <summary>
        /// Obtains the sensor guidance image from the images folder.
        /// </summary>
        public static BitmapSource TryGetImage(string fileName)
        {
            // The image folder is resolved next to this assembly's location rather than the
            // working directory, so the lookup does not depend on how the process was started.
            string exePath = Path.GetDirectoryName(typeof(SensorGuidanceExtensions).Assembly.Location);
            // If the directory cannot be determined, the combined path stays relative to
            // IMAGE_PATH, for example "Viewsets\SensorGuidance\SensorGuidanceImages\name.png".
            string path = Path.Combine(string.IsNullOrWhiteSpace(exePath) ? string.Empty : exePath, IMAGE_PATH, fileName);

            // A missing file returns null instead of letting BitmapImage throw, so a combination
            // without an image simply shows nothing.
            if (!File.Exists(path))
                return null;

            return new BitmapImage(new System.Uri(path));
        }

        /// <summary>
        /// Main method which will evaluate all available contraints and return a fully
        /// qualified filename which resolves to an existing image in the image folder.
        /// If no valid file name is found, null is returned.
        /// </summary>
        public static string TryGetSensorGuidanceFileName(SensorOrientation sensorOrientation, SensorHolderSystem sensorHolderSystem, IReadOnlyCollection<IAnatomicRegion> anatomicRegions)
        {
            // Conditions are tried one by one and the loop stops at the first non-blank result, so
            // when several conditions match, the earlier one wins.
            var i = 0;
            var result = string.Empty;
            var fileName = HolderSystemFileNameProvider.Get(sensorHolderSystem);

            // The order comes from enumerating the HashSet of delegates. That order follows
            // insertion only as long as nothing is ever removed from the set, so additions must
            // keep the intended priority in their listing order.
            while (string.IsNullOrWhiteSpace(result) && _conditionsToEvaluate.Count > i)
            {
                // ElementAt on a HashSet walks from the start on each call, so ten conditions
                // evaluated in turn cost about fifty-five steps, which is acceptable for twenty
                // entries.
                result = _conditionsToEvaluate.ElementAt(i)(anatomicRegions, sensorOrientation, fileName);
                i++;
            }

            // Empty and whitespace-only results from conditions are normalized to null, which
            // matches the contract in the summary.
            return !string.IsNullOrWhiteSpace(result) ? result : null;
        }

        /// <summary>
        /// True when any one of the given names occurs in the collection; it does not require all
        /// of them. With no names passed, the result is false.
        /// </summary>
        private static bool ContainsAnatomicRegions(IEnumerable<IAnatomicRegion> anatomicRegionCollection, params AnatomicRegionName[] anatomicRegionNames)
        {
            return anatomicRegionNames.Any(anatomicRegionName =>
                   anatomicRegionCollection.Any(anatomicRegion => anatomicRegion.LogicalName == anatomicRegionName));
        }

        /// <summary>
        /// Create a list of all anatomic regions which will *NOT* have a specific
        /// file name assigned by code.
        /// </summary>
        private static AnatomicRegionName[] GetExclusionList(params AnatomicRegionName[] anatomicRegionNames)
        {
            // Returns every listed region except the given ones; names not in _anatomicRegionNames
            // are ignored. For example, passing tooth 11 and tooth 12 leaves fifty of the
            // fifty-two entries.
            return _anatomicRegionNames.Where(item => !anatomicRegionNames.Contains(item)).ToArray();
        }
    }
}
