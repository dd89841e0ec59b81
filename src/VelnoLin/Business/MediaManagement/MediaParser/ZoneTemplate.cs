/*
 * Plain data holder that carries only the name of a zone template.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaParser;

namespace VelnoLin.Business.MediaManagement.MediaParser
{
    public class ZoneTemplate : IZoneTemplate
    {
        #region Properties
        public string Name { get; set; }
        #endregion
    }
}
