using Evvovik.Api.Common.V2.Device;

namespace Evvovik.Api.Common.V2.Internal.Device
{
    /// <summary>
    /// Holds the API's primary and secondary acquisition types. They are either given directly or
    /// derived from a classic take type string.
    /// </summary>
    internal class AcquisitionType : IAcquisitionType
    {
        public AcquisitionType(PrimaryAcquisitionType primaryAcquisitionType,
            SecondaryAcquisitionType secondaryAcquisitionType)
        {
            PrimaryAcquisitionType = primaryAcquisitionType;
            SecondaryAcquisitionType = secondaryAcquisitionType;
        }

        /// <summary>
        /// Both halves are derived from the same classic take type string by the core helper. Each
        /// is then mapped case by case to the API enum of the same name.
        /// </summary>
        public AcquisitionType(string classicTakeType)
        {
            var primaryAcquisitionType = VelnoLin.Tools.Types.ClassicTakeTypeHelper.GetPrimaryAcquisitionType(classicTakeType);
            switch (primaryAcquisitionType)
            {
                case VelnoLin.Tools.Types.PrimaryAcquisitionType.Projection:
                    PrimaryAcquisitionType = PrimaryAcquisitionType.Projection;
                    break;
                case VelnoLin.Tools.Types.PrimaryAcquisitionType.Slice:
                    PrimaryAcquisitionType = PrimaryAcquisitionType.Slice;
                    break;
                case VelnoLin.Tools.Types.PrimaryAcquisitionType.Panorex:
                    PrimaryAcquisitionType = PrimaryAcquisitionType.Panorex;
                    break;
                // A core primary type with no API counterpart maps to Unknown instead of throwing,
                // unlike the mappings in Extensions.
                default:
                    PrimaryAcquisitionType = PrimaryAcquisitionType.Unknown;
                    break;
            }

            var secondaryAcquisitionType = VelnoLin.Tools.Types.ClassicTakeTypeHelper.GetSecondaryAcquisitionType(classicTakeType);
            switch (secondaryAcquisitionType)
            {
                case VelnoLin.Tools.Types.SecondaryAcquisitionType.LimitedFree:
                    SecondaryAcquisitionType = SecondaryAcquisitionType.LimitedFree;
                    break;
                case VelnoLin.Tools.Types.SecondaryAcquisitionType.Selection:
                    SecondaryAcquisitionType = SecondaryAcquisitionType.Selection;
                    break;
                case VelnoLin.Tools.Types.SecondaryAcquisitionType.Tooth:
                    SecondaryAcquisitionType = SecondaryAcquisitionType.Tooth;
                    break;
                case VelnoLin.Tools.Types.SecondaryAcquisitionType.TMJFree:
                    SecondaryAcquisitionType = SecondaryAcquisitionType.TMJFree;
                    break;
                case VelnoLin.Tools.Types.SecondaryAcquisitionType.TMJPA:
                    SecondaryAcquisitionType = SecondaryAcquisitionType.TMJPA;
                    break;
                case VelnoLin.Tools.Types.SecondaryAcquisitionType.Trajectory:
                    SecondaryAcquisitionType = SecondaryAcquisitionType.Trajectory;
                    break;
                case VelnoLin.Tools.Types.SecondaryAcquisitionType.Cephalostat:
                    SecondaryAcquisitionType = SecondaryAcquisitionType.Cephalostat;
                    break;
                // Likewise, an unmapped secondary type becomes Unknown. A type added to the core
                // appears as Unknown until it is listed here.
                default:
                    SecondaryAcquisitionType = SecondaryAcquisitionType.Unknown;
                    break;
            }
        }

        public PrimaryAcquisitionType PrimaryAcquisitionType { get; private set; }

        public SecondaryAcquisitionType SecondaryAcquisitionType { get; private set; }
    }
}
