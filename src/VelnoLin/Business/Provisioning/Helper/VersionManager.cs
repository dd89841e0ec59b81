/*
 * Looks up installed Windows Installer products by upgrade code to find which product version is
 * present. Each method creates a new MsiProductHandler and queries an upgrade code. On a handler
 * error it adds a prefix to the message and returns null; otherwise it returns the first product
 * when the handler reports no multiple entries. The XG lookup tries its second upgrade code only
 * when the first reports multiple entries.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Infrastructure.Advanced.WindowsInstallerManagement;

namespace VelnoLin.Business.Provisioning.Helper 
{
    abstract class VersionManager
    {
        private static readonly Guid _upgradeCodeS4;
        private static readonly Guid _upgradeCodeXgPre26;
        private static readonly Guid _upgradeCodeXgPost26;

        static VersionManager()
        {
            _upgradeCodeS4      = new Guid("F93CA92F-7C0B-4DA6-8327-CAD1A7F80EA6");
            _upgradeCodeXgPre26 = new Guid("8B3F8301-18D5-4DBD-A3C3-EA103D0E8859");
            _upgradeCodeXgPost26 = new Guid("144E64EA-0F07-405A-BFDA-7FDCB2F03AC3");
        }

        public  static MsiProduct        FindXgVersion(out string errorMessage)
        {
            var handler = new MsiProductHandler(); 
            bool multipleEntriesFound;

            //first check post XG 2.6 version: the upgrade code was changed for that version
            List<MsiProduct> productsFound = handler.GetInstalledProductsByUpgradeCode(_upgradeCodeXgPost26, out multipleEntriesFound, out errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                errorMessage = "Finding XG version (post 2.6) failed. " + errorMessage;
                return null;
            }


            // When multiple entries are reported, control falls through to the second upgrade
            // code, whose query replaces errorMessage.
            if (!multipleEntriesFound) // 1 XG is installed
            {
                return productsFound[0];
            }

            // previous XG version - check another upgrade code 
            productsFound = handler.GetInstalledProductsByUpgradeCode(_upgradeCodeXgPre26, out multipleEntriesFound, out errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                errorMessage = "Finding XG version (pre 2.6) failed. " + errorMessage;
                return null;
            }

            if (!multipleEntriesFound) // 1 XG is installed
            {
                return productsFound[0];
            }

            // Reached only when both upgrade codes reported multiple entries. errorMessage is what
            // the second query left, which the check above found null or empty, so callers get
            // null with no message.
            return null;
        }
        public  static MsiProduct        FindS4Version(out string errorMessage)
        {
            var handler = new MsiProductHandler();
            bool multipleEntriesFound;
            List<MsiProduct> productsFound = handler.GetInstalledProductsByUpgradeCode(_upgradeCodeS4, out multipleEntriesFound, out errorMessage);
            if (! string.IsNullOrEmpty(errorMessage))
            {
                errorMessage = "Finding S4 version failed. " + errorMessage ;
                return null;
            }


            if (multipleEntriesFound)
            {
               
            }else // 1 S4 is installed
            {
                return productsFound[0];
            }

            // Reached when the handler reports multiple S4 entries. errorMessage keeps the
            // handler's null or empty value.
            return null;
        }

    }
}
