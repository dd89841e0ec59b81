/*
 * Template node that carries only a name.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.MediaParser
{
    public interface IZoneTemplate
    {
        string Name { get; set; }
    }
}
