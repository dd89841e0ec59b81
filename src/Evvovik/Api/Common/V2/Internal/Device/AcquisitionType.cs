/*
 * Holds a pair of API acquisition-type enums, given directly or derived from a classic take-type
 * string. The string constructor asks a helper for its primary and secondary values and turns each
 * into the API member of the same name, and both properties are fixed once construction ends.
 */
using Evvovik.Api.Common.V2.Device;

namespace Evvovik.Api.Common.V2.Internal.Device
{
    internal class AcquisitionType : IAcquisitionType
    {
        /// <summary>
        /// Stores both values as given, with no check that they form a sensible pair.
        /// </summary>
        public AcquisitionType(PrimaryAcquisitionType primaryAcquisitionType,
            SecondaryAcquisitionType secondaryAcquisitionType)
        {
            PrimaryAcquisitionType = primaryAcquisitionType;
            SecondaryAcquisitionType = secondaryAcquisitionType;
        }

        /// <summary>
        /// Each helper value with a same-named API member maps to it, and every other value,
        /// including any added to the helper enum later, becomes Other instead of throwing, so this
        /// constructor accepts any string the helper accepts.
        /// </summary>
        public AcquisitionType(string classicTakeType)
        {
            var primaryAcquisitionType = VelnoLin.Tools.Types.ClassicTakeTypeHelper.GetPrimaryAcquisitionType(classicTakeType);
            switch (primaryAcquisitionType)
            {
                case VelnoLin.Tools.Types.PrimaryAcquisitionType.Empty:
                    PrimaryAcquisitionType = PrimaryAcquisitionType.Empty;
                    break;
                case VelnoLin.Tools.Types.PrimaryAcquisitionType.Anything:
                    PrimaryAcquisitionType = PrimaryAcquisitionType.Anything;
                    break;
                case VelnoLin.Tools.Types.PrimaryAcquisitionType.XRay:
                    PrimaryAcquisitionType = PrimaryAcquisitionType.XRay;
                    break;
                default:
                    PrimaryAcquisitionType = PrimaryAcquisitionType.Other;
                    break;
            }

            // The secondary value is looked up from the same string on its own, without reference
            // to the primary result; a helper answer of ExtraoralCeph, for example, becomes
            // SecondaryAcquisitionType.ExtraoralCeph whatever the primary value was.
            var secondaryAcquisitionType = VelnoLin.Tools.Types.ClassicTakeTypeHelper.GetSecondaryAcquisitionType(classicTakeType);
            switch (secondaryAcquisitionType)
            {
                case VelnoLin.Tools.Types.SecondaryAcquisitionType.Empty:
                    SecondaryAcquisitionType = SecondaryAcquisitionType.Empty;
                    break;
                case VelnoLin.Tools.Types.SecondaryAcquisitionType.Anything:
                    SecondaryAcquisitionType = SecondaryAcquisitionType.Anything;
                    break;
                case VelnoLin.Tools.Types.SecondaryAcquisitionType.ExtraoralPanorama:
                    SecondaryAcquisitionType = SecondaryAcquisitionType.ExtraoralPanorama;
                    break;
                case VelnoLin.Tools.Types.SecondaryAcquisitionType.ExtraoralCeph:
                    SecondaryAcquisitionType = SecondaryAcquisitionType.ExtraoralCeph;
                    break;
                case VelnoLin.Tools.Types.SecondaryAcquisitionType.ExtraoralSagital:
                    SecondaryAcquisitionType = SecondaryAcquisitionType.ExtraoralSagital;
                    break;
                case VelnoLin.Tools.Types.SecondaryAcquisitionType.Intraoral:
                    SecondaryAcquisitionType = SecondaryAcquisitionType.Intraoral;
                    break;
                case VelnoLin.Tools.Types.SecondaryAcquisitionType.Volume:
                    SecondaryAcquisitionType = SecondaryAcquisitionType.Volume;
                    break;
                default:
                    SecondaryAcquisitionType = SecondaryAcquisitionType.Other;
                    break;
            }
        }

        public PrimaryAcquisitionType PrimaryAcquisitionType { get; private set; }

        public SecondaryAcquisitionType SecondaryAcquisitionType { get; private set; }
    }
}
