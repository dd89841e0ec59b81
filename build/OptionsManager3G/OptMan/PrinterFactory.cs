/*
 * Supplies printer lists rooted in a fixed folder under the machine-wide application data
 * directory. The constructor computes that folder once and creates it if needed.
 * GetAvailablePrinters then builds a new AvailablePrinters on each call from that folder and the
 * class logger.
 */
using System;
using System.IO;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace SIDEXISNG.OptMan
{
    public class PrinterFactory
    {
        private readonly ILogger _logger;

        public PrinterFactory(ILoggerService loggerService)
        {
            PrinterPath = CreatePrinterPath();
            _logger = loggerService.GetLogger(GetType());
        }

        public string PrinterPath { get; private set; }

        public AvailablePrinters GetAvailablePrinters()
        {
            return new AvailablePrinters(PrinterPath, PrinterPath, _logger);
        }

        #region Private
        private static string CreatePrinterPath()
        {
            var coinPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData, Environment.SpecialFolderOption.Create);
            // On a usual Windows install this gives C:\ProgramData\Evvovik\Sidexis4.
            // SpecialFolderOption.Create makes the common data folder if it is absent.
            var printerPath = Path.Combine(coinPath,  "Evvovik", "Sidexis4"); ;

            if (!Directory.Exists(printerPath))
            {
                // CreateDirectory also creates any missing parent folders, so the full path exists
                // after this step; otherwise an IO exception leaves the constructor.
                Directory.CreateDirectory(printerPath);
            }

            return printerPath;
        }

        #endregion
    }
}
