/*
 * Turns INI or XML templates into XmlDocument form; XML can be passed as a file name or as a
 * loaded document.
 */
using System.Xml;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaParser
{
    public interface ITransformer
    {
        XmlDocument TransformIniTemplate(string iniFileName);
        XmlDocument TransformXmlTemplate(string xmlFileName);
        XmlDocument TransformXmlTemplate(XmlDocument xmlDoc);
    }
}
