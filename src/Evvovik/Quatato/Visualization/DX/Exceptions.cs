using System;
using System.Runtime.InteropServices;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Visualization.DX
{
    /// <summary>
    /// Kapselt <see cref="Evvovik.Quatato.Utilities.QuatatoException"/> für Direct3D-Fehler.
    /// </summary>
    public class D3DException : QuatatoException
    {
        public D3DException(string message, Exception innerException)
            : base(message, innerException)
        { }

        public D3DException(string message)
            : base(message)
        { }
    }

    /// <summary>
    /// Provides useful methods to convert and check HRESULT results.
    /// </summary>
    public class ExceptionHandling
    {
        #region Log4Net Logger 

        static log4net.ILog s_Logger = null;
        static ExceptionHandling()
        {
            s_Logger = log4net.LogManager.GetLogger(typeof(ExceptionHandling));
        }

        static log4net.ILog Logger
        {
            get { return ExceptionHandling.s_Logger; }
        }
        #endregion // Log4Net Logger 


        /// <summary>
        /// Checks an HRESULT value; any value other than zero raises an exception.
        /// </summary>
        /// <param name="hr">HRESULT value to examine.</param>
        /// <param name="context">Context associated with the hresult, will throw an managed exception with this context string.</param>
        /// <param name="message">Message associated with the hresult, will be logged.</param>
        /// <param name="file">File name the HRESULT was raised in (e.g., __FILE__)</param>
        /// <param name="line">Line number the HRESULT was raised on (e.g., __LINE__)</param>
        public static void Check(int hr, string context, string message, string file, int line)
        {
            // Only an HRESULT of exactly zero passes; positive success codes such as S_FALSE also
            // end up thrown as failures.
            if (hr == 0)
                return;
            
            // Index 7 is the newline, so each error record starts on a fresh line; the HRESULT is
            // logged both in decimal and in hex.
            s_Logger.ErrorFormat("{7}     {0}({1}): error: HR={2}=0x{3}; message: {4}; context: {5}, stacktrace:{6}",
                file,
                line,
                hr,
                hr.ToString("X"),
                message,
                context,
                Environment.StackTrace,
                Environment.NewLine
            );


            // Convert HRESULT to exception with matching message
            Exception innerException = null;
            try
            {
                // ThrowExceptionForHR only throws for negative values, so for a positive non-zero
                // hr innerException stays null.
                Marshal.ThrowExceptionForHR(hr);
            }
            catch (Exception ex)
            {
                innerException = ex;
            }

            // The context string, not the logged message, becomes the exception message; the
            // framework exception is kept as the inner exception.
            throw new D3DException(context, innerException);
        }
    };
}
