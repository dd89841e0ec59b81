/*
 * Adds no members to View; it gives raster images their own type.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaParser;

namespace VelnoLin.Business.MediaManagement.MediaParser
{
    public class RasterImage : View, IRasterImage
    {
    }
}
