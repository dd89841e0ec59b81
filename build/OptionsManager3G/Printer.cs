using System.Xml.Serialization;

namespace SIDEXISNG
{
    /// <summary>
    /// One printer of the printer list that the options manager hands out and stores (root element PRINTERS): a
    /// Windows print queue or a DICOM printer ("DICOM" class), with its paper sizes.
    /// </summary>
    [XmlType("PRINTER")]
    public class Printer
    {
        [XmlAttribute("NAME")]
        public string Name { get; set; }

        [XmlAttribute("PORT")]
        public string Port { get; set; }

        [XmlAttribute("CLASS")]
        public string PrinterClass { get; set; }

        [XmlElement("COLOR")]
        public UpperCaseBool ColorPrinter { get; set; }

        [XmlElement("DEFAULT")]
        public UpperCaseBool DefaultPrinter { get; set; }

        [XmlArray("PAPERSIZES")]
        [XmlArrayItem("PAPERSIZE")]
        public PaperSize[] PaperSizes { get; set; }
    }
}
