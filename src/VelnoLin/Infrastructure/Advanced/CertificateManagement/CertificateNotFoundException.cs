/*
 * Exception raised when a thumbprint search finds no certificate.
 */
using System;

namespace VelnoLin.Infrastructure.Advanced.CertificateManagement
{
    public class CertificateNotFoundException : Exception 
    {
        public CertificateNotFoundException(string message) : base(message) { }
    }
}
