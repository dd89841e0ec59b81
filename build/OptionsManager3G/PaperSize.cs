using System.Windows;
using System.Xml.Serialization;

namespace SIDEXISNG
{
    /// <summary>
    /// A paper size of a printer of the printer list, in hundredths of an inch.
    /// </summary>
    public class PaperSize
    {
        [XmlAttribute("DESCRIPTOR")]
        public string Descriptor { get; set; }

        [XmlAttribute("HEIGHT")]
        public string Height { get; set; }

        [XmlAttribute("WIDTH")]
        public string Width { get; set; }

        [XmlAttribute("KIND")]
        public string Kind { get; set; }

        [XmlElement("PRINTABLEAREA")]
        public PrintableArea PrintableArea { get; set; }
    }

    /// <summary>
    /// The printable area of a paper size: where it begins on the page.
    /// </summary>
    public class PrintableArea
    {
        [XmlElement("LOCATION")]
        public Point Location { get; set; }
    }
}
