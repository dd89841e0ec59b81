using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using Evvovik.Sidexis.Business.Common.Viewsets.SensorGuidance;

namespace Evvovik.Exposure.Common.Viewsets
{
    /// <summary>
    /// The conditions of the sensor guidance: each names the image of one sensor position when the
    /// anatomic regions of the exposure lie in that position's teeth (FDI numbers; the mixed
    /// dentition by the primary teeth of quadrants 5 to 8), and returns null otherwise. Bitewings
    /// take teeth of both jaws of one side and an image by the sensor's orientation.
    /// </summary>
    public static partial class SensorGuidanceExtensions
    {

        private static string CheckBitewingRightForPermanentDentition(IReadOnlyCollection<IAnatomicRegion> anatomicRegions, SensorOrientation sensorOrientation, HolderSystemFileNameProvider fileNames)
        {
            var upper = new[] { AnatomicRegionName.Tooth14, AnatomicRegionName.Tooth15, AnatomicRegionName.Tooth16, AnatomicRegionName.Tooth17, AnatomicRegionName.Tooth18 };
            var lower = new[] { AnatomicRegionName.Tooth44, AnatomicRegionName.Tooth45, AnatomicRegionName.Tooth46, AnatomicRegionName.Tooth47, AnatomicRegionName.Tooth48 };
            if (!ContainsAnatomicRegions(anatomicRegions, upper) || !ContainsAnatomicRegions(anatomicRegions, lower) || ContainsAnatomicRegions(anatomicRegions, GetExclusionList(upper.Concat(lower).ToArray())))
                return null;
            return IsHorizontal(sensorOrientation) ? fileNames.SensorHorizontalBitewingRightImageFileName : fileNames.SensorVerticalBitewingRightImageFileName;
        }

        private static string CheckBitewingLeftForPermanentDentition(IReadOnlyCollection<IAnatomicRegion> anatomicRegions, SensorOrientation sensorOrientation, HolderSystemFileNameProvider fileNames)
        {
            var upper = new[] { AnatomicRegionName.Tooth24, AnatomicRegionName.Tooth25, AnatomicRegionName.Tooth26, AnatomicRegionName.Tooth27, AnatomicRegionName.Tooth28 };
            var lower = new[] { AnatomicRegionName.Tooth34, AnatomicRegionName.Tooth35, AnatomicRegionName.Tooth36, AnatomicRegionName.Tooth37, AnatomicRegionName.Tooth38 };
            if (!ContainsAnatomicRegions(anatomicRegions, upper) || !ContainsAnatomicRegions(anatomicRegions, lower) || ContainsAnatomicRegions(anatomicRegions, GetExclusionList(upper.Concat(lower).ToArray())))
                return null;
            return IsHorizontal(sensorOrientation) ? fileNames.SensorHorizontalBitewingLeftImageFileName : fileNames.SensorVerticalBitewingLeftImageFileName;
        }

        private static string CheckMaxillaryAnteriorRightForPermanentDentition(IReadOnlyCollection<IAnatomicRegion> anatomicRegions, SensorOrientation sensorOrientation, HolderSystemFileNameProvider fileNames)
        {
            return OnlyIn(anatomicRegions, AnatomicRegionName.Tooth11, AnatomicRegionName.Tooth12, AnatomicRegionName.Tooth13) ? fileNames.SensorMaxillaryAnteriorRightImageFileName : null;
        }

        private static string CheckMandibularAnteriorRightForPermanentDentition(IReadOnlyCollection<IAnatomicRegion> anatomicRegions, SensorOrientation sensorOrientation, HolderSystemFileNameProvider fileNames)
        {
            return OnlyIn(anatomicRegions, AnatomicRegionName.Tooth41, AnatomicRegionName.Tooth42, AnatomicRegionName.Tooth43) ? fileNames.SensorMandibularAnteriorRightImageFileName : null;
        }

        private static string CheckMaxillaryAnteriorLeftForPermanentDentition(IReadOnlyCollection<IAnatomicRegion> anatomicRegions, SensorOrientation sensorOrientation, HolderSystemFileNameProvider fileNames)
        {
            return OnlyIn(anatomicRegions, AnatomicRegionName.Tooth21, AnatomicRegionName.Tooth22, AnatomicRegionName.Tooth23) ? fileNames.SensorMaxillaryAnteriorLeftImageFileName : null;
        }

        private static string CheckMandibularAnteriorLeftForPermanentDentition(IReadOnlyCollection<IAnatomicRegion> anatomicRegions, SensorOrientation sensorOrientation, HolderSystemFileNameProvider fileNames)
        {
            return OnlyIn(anatomicRegions, AnatomicRegionName.Tooth31, AnatomicRegionName.Tooth32, AnatomicRegionName.Tooth33) ? fileNames.SensorMandibularAnteriorLeftImageFileName : null;
        }

        private static string CheckMaxillaryPosteriorRightForPermanentDentition(IReadOnlyCollection<IAnatomicRegion> anatomicRegions, SensorOrientation sensorOrientation, HolderSystemFileNameProvider fileNames)
        {
            return OnlyIn(anatomicRegions, AnatomicRegionName.Tooth14, AnatomicRegionName.Tooth15, AnatomicRegionName.Tooth16, AnatomicRegionName.Tooth17, AnatomicRegionName.Tooth18) ? fileNames.SensorMaxillaryPosteriorRightImageFileName : null;
        }

        private static string CheckMaxillaryPosteriorLeftForPermanentDentition(IReadOnlyCollection<IAnatomicRegion> anatomicRegions, SensorOrientation sensorOrientation, HolderSystemFileNameProvider fileNames)
        {
            return OnlyIn(anatomicRegions, AnatomicRegionName.Tooth24, AnatomicRegionName.Tooth25, AnatomicRegionName.Tooth26, AnatomicRegionName.Tooth27, AnatomicRegionName.Tooth28) ? fileNames.SensorMaxillaryPosteriorLeftImageFileName : null;
        }

        private static string CheckMandibularPeriapicalLeftForPermanentDentition(IReadOnlyCollection<IAnatomicRegion> anatomicRegions, SensorOrientation sensorOrientation, HolderSystemFileNameProvider fileNames)
        {
            return OnlyIn(anatomicRegions, AnatomicRegionName.Tooth34, AnatomicRegionName.Tooth35, AnatomicRegionName.Tooth36, AnatomicRegionName.Tooth37, AnatomicRegionName.Tooth38) ? fileNames.SensorMandibularPeriapicalLeftImageFileName : null;
        }

        private static string CheckMandibularPeriapicalRightForPermanentDentition(IReadOnlyCollection<IAnatomicRegion> anatomicRegions, SensorOrientation sensorOrientation, HolderSystemFileNameProvider fileNames)
        {
            return OnlyIn(anatomicRegions, AnatomicRegionName.Tooth44, AnatomicRegionName.Tooth45, AnatomicRegionName.Tooth46, AnatomicRegionName.Tooth47, AnatomicRegionName.Tooth48) ? fileNames.SensorMandibularPeriapicalRightImageFileName : null;
        }

        private static string CheckBitewingRightForMixedDentition(IReadOnlyCollection<IAnatomicRegion> anatomicRegions, SensorOrientation sensorOrientation, HolderSystemFileNameProvider fileNames)
        {
            var upper = new[] { AnatomicRegionName.Tooth54, AnatomicRegionName.Tooth55 };
            var lower = new[] { AnatomicRegionName.Tooth84, AnatomicRegionName.Tooth85 };
            if (!ContainsAnatomicRegions(anatomicRegions, upper) || !ContainsAnatomicRegions(anatomicRegions, lower) || ContainsAnatomicRegions(anatomicRegions, GetExclusionList(upper.Concat(lower).ToArray())))
                return null;
            return IsHorizontal(sensorOrientation) ? fileNames.SensorHorizontalBitewingRightImageFileName : fileNames.SensorVerticalBitewingRightImageFileName;
        }

        private static string CheckBitewingLeftForMixedDentition(IReadOnlyCollection<IAnatomicRegion> anatomicRegions, SensorOrientation sensorOrientation, HolderSystemFileNameProvider fileNames)
        {
            var upper = new[] { AnatomicRegionName.Tooth64, AnatomicRegionName.Tooth65 };
            var lower = new[] { AnatomicRegionName.Tooth74, AnatomicRegionName.Tooth75 };
            if (!ContainsAnatomicRegions(anatomicRegions, upper) || !ContainsAnatomicRegions(anatomicRegions, lower) || ContainsAnatomicRegions(anatomicRegions, GetExclusionList(upper.Concat(lower).ToArray())))
                return null;
            return IsHorizontal(sensorOrientation) ? fileNames.SensorHorizontalBitewingLeftImageFileName : fileNames.SensorVerticalBitewingLeftImageFileName;
        }

        private static string CheckMaxillaryAnteriorRightForMixedDentition(IReadOnlyCollection<IAnatomicRegion> anatomicRegions, SensorOrientation sensorOrientation, HolderSystemFileNameProvider fileNames)
        {
            return OnlyIn(anatomicRegions, AnatomicRegionName.Tooth51, AnatomicRegionName.Tooth52, AnatomicRegionName.Tooth53) ? fileNames.SensorMaxillaryAnteriorRightImageFileName : null;
        }

        private static string CheckMandibularAnteriorRightForMixedDentition(IReadOnlyCollection<IAnatomicRegion> anatomicRegions, SensorOrientation sensorOrientation, HolderSystemFileNameProvider fileNames)
        {
            return OnlyIn(anatomicRegions, AnatomicRegionName.Tooth81, AnatomicRegionName.Tooth82, AnatomicRegionName.Tooth83) ? fileNames.SensorMandibularAnteriorRightImageFileName : null;
        }

        private static string CheckMaxillaryAnteriorLeftForMixedDentition(IReadOnlyCollection<IAnatomicRegion> anatomicRegions, SensorOrientation sensorOrientation, HolderSystemFileNameProvider fileNames)
        {
            return OnlyIn(anatomicRegions, AnatomicRegionName.Tooth61, AnatomicRegionName.Tooth62, AnatomicRegionName.Tooth63) ? fileNames.SensorMaxillaryAnteriorLeftImageFileName : null;
        }

        private static string CheckMandibularAnteriorLeftForMixedDentition(IReadOnlyCollection<IAnatomicRegion> anatomicRegions, SensorOrientation sensorOrientation, HolderSystemFileNameProvider fileNames)
        {
            return OnlyIn(anatomicRegions, AnatomicRegionName.Tooth71, AnatomicRegionName.Tooth72, AnatomicRegionName.Tooth73) ? fileNames.SensorMandibularAnteriorLeftImageFileName : null;
        }

        private static string CheckMaxillaryPosteriorRightForMixedDentition(IReadOnlyCollection<IAnatomicRegion> anatomicRegions, SensorOrientation sensorOrientation, HolderSystemFileNameProvider fileNames)
        {
            return OnlyIn(anatomicRegions, AnatomicRegionName.Tooth54, AnatomicRegionName.Tooth55) ? fileNames.SensorMaxillaryPosteriorRightImageFileName : null;
        }

        private static string CheckMaxillaryPosteriorLeftForMixedDentition(IReadOnlyCollection<IAnatomicRegion> anatomicRegions, SensorOrientation sensorOrientation, HolderSystemFileNameProvider fileNames)
        {
            return OnlyIn(anatomicRegions, AnatomicRegionName.Tooth64, AnatomicRegionName.Tooth65) ? fileNames.SensorMaxillaryPosteriorLeftImageFileName : null;
        }

        private static string CheckMandibularPeriapicalLeftForMixedDentition(IReadOnlyCollection<IAnatomicRegion> anatomicRegions, SensorOrientation sensorOrientation, HolderSystemFileNameProvider fileNames)
        {
            return OnlyIn(anatomicRegions, AnatomicRegionName.Tooth74, AnatomicRegionName.Tooth75) ? fileNames.SensorMandibularPeriapicalLeftImageFileName : null;
        }

        private static string CheckMandibularPeriapicalRightForMixedDentition(IReadOnlyCollection<IAnatomicRegion> anatomicRegions, SensorOrientation sensorOrientation, HolderSystemFileNameProvider fileNames)
        {
            return OnlyIn(anatomicRegions, AnatomicRegionName.Tooth84, AnatomicRegionName.Tooth85) ? fileNames.SensorMandibularPeriapicalRightImageFileName : null;
        }

        /// <summary>
        /// True when the regions hold at least one of the given teeth and no other tooth.
        /// </summary>
        private static bool OnlyIn(IReadOnlyCollection<IAnatomicRegion> anatomicRegions, params AnatomicRegionName[] teeth)
        {
            return ContainsAnatomicRegions(anatomicRegions, teeth) && !ContainsAnatomicRegions(anatomicRegions, GetExclusionList(teeth));
        }

        private static bool IsHorizontal(SensorOrientation sensorOrientation)
        {
            return sensorOrientation == SensorOrientation.HorizontalLeft || sensorOrientation == SensorOrientation.HorizontalRight;
        }
    }
}
