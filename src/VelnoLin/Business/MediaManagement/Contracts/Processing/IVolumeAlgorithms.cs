using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Business.MediaManagement.Contracts.Processing
{
    public interface IVolumeAlgorithms
    {
        /// <summary>
        /// Searches for the anterior teeth in a dental ct scan image buffer. The offset is calculated as
        /// (x, y) = (horizontal offset, vertical center of anterior teeth).
        /// </summary>
        Point CalculateFrontTeethOffset(IVolumeModel volumeModel, out double thickness);
    }
}
