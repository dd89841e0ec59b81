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
            AnatomicRegionName.PeriapicalAnteriorTeeth11UpperRight,
            AnatomicRegionName.PeriapicalAnteriorTeeth12UpperRight,
            AnatomicRegionName.PeriapicalAnteriorTeeth13UpperRight,
            AnatomicRegionName.PeriapicalAnteriorTeeth14UpperRight,
            AnatomicRegionName.PeriapicalAnteriorTeeth15UpperRight,
            AnatomicRegionName.PeriapicalAnteriorTeeth16UpperRight,
            AnatomicRegionName.PeriapicalAnteriorTeeth17UpperRight,
            AnatomicRegionName.PeriapicalAnteriorTeeth18UpperRight,
            AnatomicRegionName.PeriapicalAnteriorTeeth21UpperLeft,
            AnatomicRegionName.PeriapicalAnteriorTeeth22UpperLeft,
            AnatomicRegionName.PeriapicalAnteriorTeeth23UpperLeft,
            AnatomicRegionName.PeriapicalAnteriorTeeth24UpperLeft,
            AnatomicRegionName.PeriapicalAnteriorTeeth25UpperLeft,
            AnatomicRegionName.PeriapicalAnteriorTeeth26UpperLeft,
            AnatomicRegionName.PeriapicalAnteriorTeeth27UpperLeft,
            AnatomicRegionName.PeriapicalAnteriorTeeth28UpperLeft,
            AnatomicRegionName.PeriapicalAnteriorTeeth31UpperRight,
            AnatomicRegionName.PeriapicalAnteriorTeeth32UpperRight,
            AnatomicRegionName.PeriapicalAnteriorTeeth33UpperRight,
            AnatomicRegionName.PeriapicalAnteriorTeeth34UpperRight,
            AnatomicRegionName.PeriapicalAnteriorTeeth35UpperRight,
            AnatomicRegionName.PeriapicalAnteriorTeeth36UpperRight,
            AnatomicRegionName.PeriapicalAnteriorTeeth37UpperRight,
            AnatomicRegionName.PeriapicalAnteriorTeeth38UpperRight,
            AnatomicRegionName.PeriapicalAnteriorTeeth41UpperLeft,
            AnatomicRegionName.PeriapicalAnteriorTeeth42UpperLeft,
            AnatomicRegionName.PeriapicalAnteriorTeeth43UpperLeft,
            AnatomicRegionName.PeriapicalAnteriorTeeth44UpperLeft,
            AnatomicRegionName.PeriapicalAnteriorTeeth45UpperLeft,
            AnatomicRegionName.PeriapicalAnteriorTeeth46UpperLeft,
            AnatomicRegionName.PeriapicalAnteriorTeeth47UpperLeft,
            AnatomicRegionName.PeriapicalAnteriorTeeth48UpperLeft,
            AnatomicRegionName.PeriapicalAnteriorTeeth51UpperRight,
            AnatomicRegionName.PeriapicalAnteriorTeeth52UpperRight,
            AnatomicRegionName.PeriapicalAnteriorTeeth53UpperRight,
            AnatomicRegionName.PeriapicalAnteriorTeeth54UpperRight,
            AnatomicRegionName.PeriapicalAnteriorTeeth55UpperRight,
            AnatomicRegionName.PeriapicalAnteriorTeeth61UpperLeft,
            AnatomicRegionName.PeriapicalAnteriorTeeth62UpperLeft,
            AnatomicRegionName.PeriapicalAnteriorTeeth63UpperLeft,
            AnatomicRegionName.PeriapicalAnteriorTeeth64UpperLeft,
            AnatomicRegionName.PeriapicalAnteriorTeeth65UpperLeft,
            AnatomicRegionName.PeriapicalAnteriorTeeth71,
            AnatomicRegionName.PeriapicalAnteriorTeeth72,
            AnatomicRegionName.PeriapicalAnteriorTeeth73,
            AnatomicRegionName.PeriapicalAnteriorTeeth74,
            AnatomicRegionName.PeriapicalAnteriorTeeth75,
            AnatomicRegionName.PeriapicalAnteriorTeeth81,
            AnatomicRegionName.PeriapicalAnteriorTeeth82,
            AnatomicRegionName.PeriapicalAnteriorTeeth83,
            AnatomicRegionName.PeriapicalAnteriorTeeth84,
            AnatomicRegionName.PeriapicalAnteriorTeeth85,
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
