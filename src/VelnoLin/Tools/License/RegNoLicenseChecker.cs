/*
 * Checks a long registration number against three kinds (update, upgrade and full version), each
 * defined by an inclusive lower bound, an exclusive upper bound and a required remainder modulo
 * 617. Setting applyCurrentThreshold makes each check also demand a higher minimum, which narrows
 * the accepted range. The two combining methods try the single checks in turn and accept the first
 * one that passes. The general check applies no thresholds, while the current-version check
 * applies them to all three.
 */
using System.Management;

namespace VelnoLin.Tools.License
{
    public abstract class RegNoLicenseChecker
    {
        #region Licensing Methods

        public static bool IsValidUpdateNumber(long regNoToCheck, bool applyCurrentThreshold)
        {
            bool isValidUpdateNumber;
            // Accepted range is from 4300004837 up to but excluding 4700000000; for example,
            // 4700000000 itself fails before the remainder test is reached.
            if (regNoToCheck < 4300004837)
            {
                isValidUpdateNumber = false;
            }
            else
            {
                isValidUpdateNumber = 
                    regNoToCheck >= 4700000000 ? false : regNoToCheck % 617 == 416;
            }
            // The threshold can only turn a true result into false, never the reverse.
            if (applyCurrentThreshold)
            {
                isValidUpdateNumber = isValidUpdateNumber && regNoToCheck >= 4600000000;
            }
            return isValidUpdateNumber;
        }

        public static bool IsValidUpgradeNumber(long regNoToCheck, bool applyCurrentThreshold)
        {
            bool isValidUpgradeNumber;
            if (regNoToCheck < 4200004837)
            {
                isValidUpgradeNumber = false;
            }
            else
            {
                isValidUpgradeNumber =
                    regNoToCheck >= 4600000000 ? false : regNoToCheck % 617 == 74;
            }
            if (applyCurrentThreshold)
            {
                isValidUpgradeNumber = isValidUpgradeNumber && regNoToCheck >= 4500000000;
            }
            return isValidUpgradeNumber;
        }

        public static bool IsValidFullVersionNumber(long regNoToCheck, bool applyCurrentThreshold)
        {
            bool isValidFullVersionNumber;
            // This one exact value returns true before any range, remainder or threshold test, so
            // it passes even when applyCurrentThreshold is set.
            if (regNoToCheck == 4100004837)
            {
                return true;
            }
            if (regNoToCheck < 4100004837)
            {
                isValidFullVersionNumber = false;
            }
            else
            {
                isValidFullVersionNumber = 
                    regNoToCheck >= 4500000000 ? false : regNoToCheck % 617 == 349;
            }
            if (applyCurrentThreshold)
            {
                isValidFullVersionNumber = isValidFullVersionNumber && regNoToCheck >= 4400000000;
            }
            return isValidFullVersionNumber;
        }

        public static bool IsValidRegistrationNumberInGeneral(long regNoToCheck)
        {
            bool isValidRegNo = IsValidUpdateNumber(regNoToCheck, false);
            if (!isValidRegNo)
            {
                isValidRegNo = IsValidUpgradeNumber(regNoToCheck, false);
                if (!isValidRegNo)
                {
                    isValidRegNo = IsValidFullVersionNumber(regNoToCheck, false);
                }
            }
            return isValidRegNo;
        }

        /// <summary>
        /// The order differs from the general check, but the result is still the OR of the three
        /// checks; only the evaluation order changes.
        /// </summary>
        public static bool IsValidRegistrationNumberForCurrentVersion(long regNoToCheck)
        {
            bool isValidRegNo = IsValidFullVersionNumber(regNoToCheck, true);
            if (!isValidRegNo)
            {
                isValidRegNo = IsValidUpgradeNumber(regNoToCheck, true);
                if (!isValidRegNo)
                {
                    isValidRegNo = IsValidUpdateNumber(regNoToCheck, true);
                }
            }
            return isValidRegNo;
        } 

        #endregion
    }
}
