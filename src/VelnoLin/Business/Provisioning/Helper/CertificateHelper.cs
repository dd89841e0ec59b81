using System;
using System.IO;
using System.Reflection;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Business.Provisioning.Helper
{
    /// <summary>
    /// Both loaders report failure through the errorMessage out parameter and a sentinel return
    /// value instead of throwing.
    /// </summary>
    public class CertificateHelper
    {
        /// <summary>
        /// The assembly name is provided as a full assembly name (name, version, culture and public key token).
        /// Loads all required information to create a <see cref="X509Certificate2"/>.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public static Assembly LoadAssembly(IInstallCertificate request, out string errorMessage)
        {
            try
            {
                // Cleared first so the out parameter is assigned on every path and an empty
                // message means success.
                errorMessage = string.Empty;
                return Assembly.Load(request.CertificateAssembly);
            }
            catch (Exception exception)
            {
                // Any load failure, such as a malformed or unresolvable assembly name, is turned
                // into a message and a null return; callers must check for null.
                errorMessage = exception.ToLogMessage("Error on loading assembly '{0}'.", request.CertificateAssembly);
                return null;
            }
        }

        /// <summary>
        /// Loads the certificate specified in the <paramref name="request"/> from the <paramref name="assembly"/>.
        /// The certificate is returned as raw data.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="assembly"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public static byte[] LoadCertificate(IInstallCertificate request, Assembly assembly, out string errorMessage)
        {
            try
            {
                errorMessage = string.Empty;
                // GetManifestResourceStream returns null rather than throwing when the resource
                // name is not found, hence the explicit check below.
                using (var stream = assembly.GetManifestResourceStream(request.CertificateResource))
                {
                    if (stream == null)
                    {
                        errorMessage = "Unable to find certificate resource '" + request.CertificateResource + "' in assembly '" + request.CertificateAssembly + "'.";
                        // An empty array, not null, signals failure, so callers must test
                        // errorMessage or the length before using the data.
                        return new byte[0];
                    }

                    using (var certificateData = new MemoryStream())
                    {
                        // Copying into a MemoryStream reads resource streams whose length is not
                        // known up front in full.
                        stream.CopyTo(certificateData);
                        return certificateData.ToArray();
                    }
                }
            }
            catch (Exception exception)
            {
                // Any exception, including a null assembly, yields an empty array and a message.
                errorMessage = exception.ToLogMessage("Error on reading certificate resource.");
                return new byte[0];
            }
        }    
    }
}
