/*
 * Holds two required lists of folder names, a blacklist for public shares and a mandatory list for
 * secure shares, and renders both as one log line.
 */
using System;
using System.Collections.Generic;

namespace VelnoLin.Business.Provisioning.TransitionSteps
{
    public class MediaShareFolderValidationInfo 
    {
        /// <summary>
        /// A null array throws ArgumentNullException before the object is built. Empty arrays are
        /// accepted, and the arrays are stored by reference, not copied.
        /// </summary>
        public MediaShareFolderValidationInfo(string[] folderBlackList, string[] mandatoryFolderList)
        {
            if (folderBlackList == null)
            {
                throw new ArgumentNullException("folderBlackList");
            }

            this.PublicShareFolderBlackList = folderBlackList;

            if (mandatoryFolderList == null)
            {
                throw new ArgumentNullException("mandatoryFolderList");
            }
            this.SecureShareMandatoryFolderList = mandatoryFolderList;
        }

        public IEnumerable<string> PublicShareFolderBlackList { get; }

        public IEnumerable<string> SecureShareMandatoryFolderList { get; }

        public string ToLogMessageInternal()
        {
            // Each list is comma-joined inside quotes, so {"a","b"} gives 'a,b' and an empty list
            // gives ''.
            return
                $"PublicShareFolderBlackList:'{string.Join(",", this.PublicShareFolderBlackList)}'; SecureShareMandatoryFolderList:'{string.Join(",", this.SecureShareMandatoryFolderList)}'";
        }
    }
}
