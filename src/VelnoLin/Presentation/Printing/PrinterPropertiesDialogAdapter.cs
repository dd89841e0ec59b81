/*
 * Opens the printer driver's document-properties dialog for a Printer. It converts the queue's
 * user print ticket into a DEVMODE byte buffer and pins it. The same buffer is passed to
 * DocumentPropertiesW as both input and output, with the application's main window as owner. When
 * the user confirms, the edited buffer is converted back and stored as the queue's user print
 * ticket.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Presentation.Printing.Contracts;
using PrinterLibrary = System.Printing.Interop.PrintTicketConverter;

namespace VelnoLin.Presentation.Printing
{
    public sealed class PrinterPropertiesDialogAdapter : IPrinterPropertiesDialogAdapter
    {
        private const int DM_OUT_BUFFER = 2;
        private const int DM_IN_PROMPT = 4;
        private const int DM_IN_BUFFER = 8;

        [DllImport("winspool.Drv", EntryPoint = "DocumentPropertiesW", SetLastError = true,
           ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern int DocumentProperties(
           IntPtr hwnd,
           IntPtr hPrinter,
           [MarshalAs(UnmanagedType.LPWStr)] string pDeviceName,
           IntPtr pDevModeOutput,
           IntPtr pDevModeInput,
           int fMode);

        public bool? ShowDialog(IPrinter printer)
        {
            Printer castPrinter = printer as Printer;
            // Only the concrete Printer exposes the PrintQueue that this method needs, so any
            // other IPrinter fails the assertion.
            Assertion.NotNull(castPrinter, () => castPrinter);
            PrinterLibrary converter = new PrinterLibrary(castPrinter.PrintQueue.FullName,
                                                          castPrinter.PrintQueue.ClientPrintSchemaVersion);
            System.Printing.PrintQueue printQueue = castPrinter.PrintQueue;
            byte[] devMode = converter.ConvertPrintTicketToDevMode(
                printQueue.UserPrintTicket,
                System.Printing.Interop.BaseDevModeType.UserDefault);

            // Pinned so the buffer's address stays fixed while native code reads and writes it.
            GCHandle pinnedDevMode = GCHandle.Alloc(devMode, GCHandleType.Pinned);
            try
            {
                IntPtr pDevMode = pinnedDevMode.AddrOfPinnedObject();
                IntPtr hWnd = new WindowInteropHelper(Application.Current.MainWindow).Handle;

                // The flags combine to 14 (8|4|2): read the input buffer, prompt the user and
                // write the result into the output buffer. Only a return of 1 counts as
                // confirmation; any other value yields false and leaves the user ticket unchanged.
                bool? success = DocumentProperties(hWnd, IntPtr.Zero, printQueue.FullName,
                        pDevMode, pDevMode, DM_IN_BUFFER | DM_IN_PROMPT | DM_OUT_BUFFER) == 1;

                if (success.Value)
                {
                    printQueue.UserPrintTicket = converter.ConvertDevModeToPrintTicket(devMode);
                }

                return success;
            }
            finally
            {
                // Runs even if the native call or the conversion throws, so the pin is always
                // released.
                pinnedDevMode.Free();
            }
        }
    }
}
