/*
 * Stores one integer structure offset behind ISimpleMaterialInformation; the setter does no
 * checking, so any int, negatives included, is kept unchanged.
 */
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;

namespace VelnoLin.Business.MediaManagement.Acquisition
{
    public class SimpleMaterialInformation : ISimpleMaterialInformation
    {
        private int _structureOffset;

        /// <inheritdoc />
        public int StructureOffset
        {
            get => _structureOffset;
            set => _structureOffset = value;
        }
    }
}
