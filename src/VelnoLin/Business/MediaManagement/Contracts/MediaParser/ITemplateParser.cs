/*
 * Parses the template file at the given path into a templates object.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.MediaParser
{
    public interface ITemplateParser
    {
        ITemplates Parse(string path);
    }
}
