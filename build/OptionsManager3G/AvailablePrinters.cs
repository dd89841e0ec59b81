/*
 * Produces an XML list of printers that merges the Windows print queues with DICOM printer nodes
 * stored in a printer.xml file. The constructor loads the stored DICOM nodes into a static cache.
 * GetPrinterXML reads the local queues on each call and appends the cached nodes. SetPrinterXML
 * keeps only the DICOM entries from its input, writes them to the file and refreshes the cache.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Printing;
using System.Text;
using System.Windows;
using System.Xml.Serialization;

using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace SIDEXISNG
{
    public class AvailablePrinters
    {
        /// <summary>
        /// Static, so every instance shares it: each constructor call reloads it from the file, and
        /// SetPrinterXML replaces it.
        /// </summary>
        private static Printer[] _dicomNodesCache;

        private readonly XmlSerializer _serializer;
        private readonly string _dicomFile;
        private readonly XmlSerializerNamespaces _xmlNamespaces;
        private readonly ILogger _logger;

        public AvailablePrinters(string localPrinterFileFolder, string dicomPrinterFileFolder, ILogger logger)
        {
            _logger = logger;

            // Both folders must exist, or construction fails with an ArgumentException whose
            // message is the parameter name.
            if (localPrinterFileFolder == null || !Directory.Exists(localPrinterFileFolder))
            {
                throw new ArgumentException(nameof(localPrinterFileFolder));
            }

            if (dicomPrinterFileFolder == null || !Directory.Exists(dicomPrinterFileFolder))
            {
                throw new ArgumentException(nameof(dicomPrinterFileFolder));
            }

            // One serializer, with root element PRINTERS, is used both to read the file and to
            // produce every XML output.
            _serializer = new XmlSerializer(typeof(Printer[]), new XmlRootAttribute("PRINTERS"));
            _dicomFile = Path.Combine(dicomPrinterFileFolder, "printer.xml");
            _xmlNamespaces = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace keeps the xsi and xsd namespace
            // declarations out of the serialized XML.
            _xmlNamespaces.Add(string.Empty, string.Empty);

            if (File.Exists(_dicomFile))
            {
                try
                {
                    using (FileStream reader = File.OpenRead(_dicomFile))
                    {
                        _dicomNodesCache = (Printer[])_serializer.Deserialize(reader);
                    }
                }
                catch
                {
                    // An unreadable file is deleted. The cache keeps nodes an earlier instance
                    // loaded, and otherwise becomes an empty array, so the merge in GetPrinterXML
                    // never sees null.
                    File.Delete(_dicomFile);
                    if (_dicomNodesCache == null)
                    {
                        _dicomNodesCache = new Printer[0];
                    }
                }
            }
            else
            {
                _dicomNodesCache = new Printer[0];
            }
        }

        /// <summary>
        /// Gets the printer nodes as Xml string.
        /// </summary>
        /// <returns>The printer nodes or an empty Xml String.</returns>
        public string GetPrinterXML()
        {
            try
            {
                var localPrinters = new List<Printer>();
                try
                {
                    var localPrintServer = new LocalPrintServer();
                    string defaultQueueName = null;
                    try
                    {
                        // Looking up the default queue can throw when none is set. The name then
                        // stays null, so no printer is marked as the default.
                        defaultQueueName = localPrintServer.DefaultPrintQueue?.Name;
                    }
                    catch (Exception e)
                    {
                        _logger.Warn("No default printer available.", e);
                    }

                    foreach (var pq in localPrintServer.GetPrintQueues())
                    {
                        try
                        {
                            // A queue that cannot be read is logged and skipped, and the remaining
                            // queues are still collected.
                            localPrinters.Add(BuildPrinterFromQueue(pq, defaultQueueName));
                        }
                        catch (Exception e)
                        {
                            _logger.Warn("A local printer could not be read.", e);
                        }
                    }
                }
                catch (Exception e)
                {
                    // If the print server cannot be reached, the output holds only the cached
                    // DICOM nodes.
                    _logger.Warn("Printing service seems to be unavailable. Using AvailablePrinters with limited functionality.", e);
                }

                // Local printers come first, followed by the DICOM nodes.
                Printer[] printerNodes = localPrinters.Concat(_dicomNodesCache).ToArray();

                using (var mStream = new MemoryStream())
                using (var writer = new StreamWriter(mStream, Encoding.UTF8))
                {
                    _serializer.Serialize(writer, printerNodes, _xmlNamespaces);
                    // Rewinds the stream so the reader returns the serialized XML from its
                    // beginning.
                    mStream.Position = 0;
                    using (var reader = new StreamReader(mStream))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Warn("Printing service seems to be unavailable. Using AvailablePrinters with limited functionality.", e);
                // An empty root element still gives callers valid XML in the expected shape.
                return "<PRINTERS/>";
            }
        }

        /// <summary>
        /// Sets Printer Xml string.
        /// </summary>
        /// <param name="inputXml">The Printer Xml.</param>
        public void SetPrinterXML(string inputXml)
        {
            // The input is parsed before the file is opened. If inputXml cannot be
            // deserialized, the exception propagates and the file and cache keep their previous nodes.
            Printer[] filteredNodes = null;
            // For null or empty input, an empty list is written to the file, but the cache keeps
            // its current nodes.
            if (!string.IsNullOrEmpty(inputXml))
            {
                using (var reader = new StringReader(inputXml))
                {
                    var readNodes = (Printer[])_serializer.Deserialize(reader);
                    // Keeps only nodes whose PrinterClass is exactly "DICOM", matched
                    // case-sensitively. Local printers in the input are dropped because
                    // GetPrinterXML reads them from the print server again.
                    filteredNodes = readNodes.Where(it => it.PrinterClass == "DICOM").ToArray();
                }
            }

            // FileMode.Create truncates any existing file before the new list is written.
            using (var writer = File.Open(_dicomFile, FileMode.Create))
            {
                if (filteredNodes == null)
                {
                    _serializer.Serialize(writer, new Printer[0], _xmlNamespaces);
                    return;
                }

                _serializer.Serialize(writer, filteredNodes, _xmlNamespaces);
                // The cache changes only after the filtered nodes have been written without an
                // exception.
                _dicomNodesCache = filteredNodes;
            }
        }

        /// <summary>
        /// Every paper size of a queue is given the same imageable-area origin, taken from the
        /// queue's print capabilities.
        /// </summary>
        private static Printer BuildPrinterFromQueue(PrintQueue printQueue, string defaultQueueName)
        {
            var printCapabilities = printQueue.GetPrintCapabilities();
            return new Printer
            {
                Name = printQueue.Name,
                Port = printQueue.QueuePort.Name,
                ColorPrinter = (UpperCaseBool)printCapabilities.OutputColorCapability.Contains(OutputColor.Color),
                DefaultPrinter = (UpperCaseBool)(printQueue.Name == defaultQueueName),
                PaperSizes = printCapabilities.PageMediaSizeCapability.Select(it => BuildPageSizeFromPageMediaSize(it, printCapabilities.PageImageableArea)).ToArray()
            };
        }

        private static PaperSize BuildPageSizeFromPageMediaSize(PageMediaSize pageMediaSize, PageImageableArea pageImageableArea)
        {
            // Kind is always "0", and only the location of the printable area is filled in.
            PaperSize paperSize = new PaperSize
            {
                Descriptor = ExtractDescription(pageMediaSize.PageMediaSizeName),
                Height = ExtractSize(pageMediaSize.Height).ToString(CultureInfo.InvariantCulture),
                Width = ExtractSize(pageMediaSize.Width).ToString(CultureInfo.InvariantCulture),
                Kind = "0",
                PrintableArea = new PrintableArea()
                {
                    Location = new Point(ExtractSize(pageImageableArea.OriginWidth), ExtractSize(pageImageableArea.OriginHeight))
                }
            };
            return paperSize;
        }

        /// <summary>
        /// A media size that has no name gets an empty descriptor.
        /// </summary>
        private static string ExtractDescription(PageMediaSizeName? input)
        {
            if (!input.HasValue)
            {
                return string.Empty;
            }

            return PageMediaSizeNameDescriptions.GetDescription(input.Value);
        }

        private static int ExtractSize(double? input)
        {
            if (!input.HasValue)
            {
                return 0;
            }
            // Converts 1/96-inch units to hundredths of an inch. For example, a width of 793.7
            // gives 793.7 / 96 × 100 = 826.8, which rounds to 827. A missing value gives 0.
            return (int)Math.Round(input.Value / 96 * 100);
        }
    }
}
