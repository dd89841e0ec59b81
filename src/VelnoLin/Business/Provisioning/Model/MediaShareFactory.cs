/*
 * Builds MediaShare objects for the public PDATA share and its secure PDATASEC$ counterpart from a
 * local drive or folder, a host name, or a UNC path. Every method hands the actual construction to
 * MediaShare.FromLocalPath, FromHostAndShareName or FromUncPath, and only chooses the path and
 * share name. Methods that take a UNC path check the result in two steps: first IsValid, then a
 * non-empty UncPath. TryCreateMediaShare reports a failure through an out message and a null
 * return, while the CreateXFromUnc methods throw InvalidMediaShareException instead.
 */
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.Core.IO;
using System;
using System.IO;

namespace VelnoLin.Business.Provisioning.Model
{
    public abstract class MediaShareFactory
    {
        public const string MediaShareDescription = "SIDEXIS Media Share";
        public const string SecureMediaShareDescription = "SIDEXIS Secure Media Share";
        public const string PublicPdataShareName = "PDATA";
        /// <summary>
        /// Evaluates to "PDATASEC$"; a trailing $ marks a hidden share on Windows.
        /// </summary>
        public const string SecurePdataShareName = PublicPdataShareName + "SEC$";

        public static MediaShare CreateDefaultLocalMediaShare(string defaultDrive)
        {
            // For example, defaultDrive "D:\" gives the folder "D:\PDATA", shared under the name
            // PDATA.
            return MediaShare.FromLocalPath(Path.Combine(defaultDrive, PublicPdataShareName), PublicPdataShareName);
        }

        public static MediaShare CreateDefaultLocalSecureMediaShare(string defaultDrive)
        {
            // The folder name has no $, but the share name does: for "D:\" the folder is
            // "D:\PDATASEC" and the share is "PDATASEC$".
            return MediaShare.FromLocalPath(Path.Combine(defaultDrive, PublicPdataShareName + "SEC"), SecurePdataShareName);
        }

        public static MediaShare CreateDefaultMediaShare()
        {
            // Uses this computer's name as the host, so the share is addressed by host and name
            // rather than by a folder.
            return MediaShare.FromHostAndShareName(Environment.MachineName, PublicPdataShareName);
        }

        public static MediaShare CreateLocalMediaShare(string localPath)
        {
            return MediaShare.FromLocalPath(localPath, PublicPdataShareName);
        }

        public static MediaShare CreateLocalSecureMediaShare(string localPath)
        {
            return MediaShare.FromLocalPath(localPath, SecurePdataShareName);
        }

        public static MediaShare CreateLocalSecureMediaShare()
        {
            return MediaShare.FromHostAndShareName(Environment.MachineName, SecurePdataShareName);
        }

        public static MediaShare CreateLocalSecureMediaShareFromPublicMediaShare(MediaShare publicMediaShare)
        {
            // If LocalPath is null, localPath is null too and the concatenation below yields just
            // "SEC". A public path of "D:\PDATA" gives "D:\PDATASEC", the same folder that
            // CreateDefaultLocalSecureMediaShare builds.
            string localPath = publicMediaShare.LocalPath?.ToString();
            return CreateLocalSecureMediaShare(localPath + "SEC");
        }

        public static MediaShare CreateRemoteMediaShare(string remoteHostName)
        {
            return MediaShare.FromHostAndShareName(remoteHostName, PublicPdataShareName);
        }

        public static MediaShare CreateRemoteSecureMediaShare(string remoteHostName)
        {
            return MediaShare.FromHostAndShareName(remoteHostName, SecurePdataShareName);
        }

        public static MediaShare TryCreateFromUncPath(string uncPath)
        {
            // Null, empty or whitespace input returns null without calling FromUncPath. Any other
            // string is passed through unchecked.
            if (!string.IsNullOrWhiteSpace(uncPath))
            {
                return MediaShare.FromUncPath(uncPath);
            }

            return null;
        }

        /// <summary>
        /// shareDescription is used only in the failure text. On success creationMessage is null;
        /// on failure the return value is null and the message says which check failed.
        /// </summary>
        public static MediaShare TryCreateMediaShare(string pDataPath, string shareDescription, out string creationMessage)
        {
            var pdataShare = MediaShare.FromUncPath(pDataPath);
            if (pdataShare.IsValid == false)
            {
                creationMessage = $"'{shareDescription}' is invalid. {pdataShare.ErrorMessage}";
                return null;
            }

            // A share can pass IsValid and still have no UNC name, so this second check is needed
            // before the share is returned.
            if(pdataShare.UncPath == UncName.Empty)
            {
                creationMessage = "UNC name of '" + shareDescription + "' is not available. " + pdataShare.ErrorMessage;
                return null;
            }

            creationMessage = null;
            return pdataShare;
        }

        /// <summary>
        /// Creates a public MediaShare object and in case of errors throws an exception with a descriptive message.
        /// </summary>
        public static MediaShare CreatePublicMediaShareFromUnc(string uncSecureMediaSharePath)
        {
            var publicMediaShare = MediaShare.FromUncPath(uncSecureMediaSharePath);
            if (publicMediaShare.IsValid == false)
            {
                // Here the message names the share by PDATA, whereas the secure variant below uses
                // its description text.
                throw new InvalidMediaShareException("'" + PublicPdataShareName + "' is invalid. UncPath was: '" + uncSecureMediaSharePath + "'. " + publicMediaShare.ErrorMessage);
            }

            if (publicMediaShare.UncPath == UncName.Empty)
            {
                throw new InvalidMediaShareException("UNC name of '" + PublicPdataShareName + "' is not available.  UncPath was: '" + uncSecureMediaSharePath + "'. " + publicMediaShare.ErrorMessage);
            }

            return publicMediaShare;
        }

        /// <summary>
        /// Creates a secure MediaShare object and in case of errors throws an exception with a descriptive message.
        /// </summary>
        public static MediaShare CreateSecureMediaShareFromUnc(string uncSecureMediaSharePath)
        {
            var secureMediaShare = MediaShare.FromUncPath(uncSecureMediaSharePath);
            if (secureMediaShare.IsValid == false)
            {
                throw new InvalidMediaShareException("'" + SecureMediaShareDescription + "' is invalid. UncPath was: '" + uncSecureMediaSharePath + "'. " + secureMediaShare.ErrorMessage);
            }

            if (secureMediaShare.UncPath == UncName.Empty)
            {
                throw new InvalidMediaShareException("UNC name of '" + SecureMediaShareDescription + "' is not available.  UncPath was: '" + uncSecureMediaSharePath + "'. " + secureMediaShare.ErrorMessage);
            }

            return secureMediaShare;
        }
    }
}
