/*
 * Persists the whole eraser overview as a single XML file named
 * RawDataEraserConfigurationStore.xml in the given base path. The constructor makes sure the file
 * exists, so Read can always open it. Every Overwrite replaces the entire file.
 */
using System.IO;
using System.Xml.Serialization;
using Evvovik.RawDataEraser.ServiceContracts;

namespace Evvovik.RawDataEraser.ServiceImplementation
{
  public class RawDataEraserConfigurationStore
  {
    private readonly string _path;
    private readonly XmlSerializer _xmlSerializer;

    public RawDataEraserConfigurationStore(string eraserServiceBasePath)
    {
      _xmlSerializer = new XmlSerializer(typeof(EraserOverviewDatagram));
      _path = Path.Combine(eraserServiceBasePath, "RawDataEraserConfigurationStore.xml");
      // A missing file is seeded with an empty overview, so the first Read returns defaults
      // instead of failing to open.
      if (!File.Exists(_path))
        Overwrite(new EraserOverviewDatagram());
    }

    public void Overwrite(EraserOverviewDatagram eraserOverviewDatagram)
    {
      // File.Create truncates any existing file, so the new overview fully replaces the old one.
      using (FileStream stream = File.Create(_path))
      {
        _xmlSerializer.Serialize(stream, eraserOverviewDatagram);
      }
    }

    public EraserOverviewDatagram Read()
    {
      using (var stream = File.OpenRead(_path))
      {
        return (EraserOverviewDatagram)_xmlSerializer.Deserialize(stream);
      }
    }
  }
}
