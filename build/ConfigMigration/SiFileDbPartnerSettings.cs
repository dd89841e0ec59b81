/*
 * Holds one partner's settings, with a name and a mailbox file name given at construction and
 * every other setting a string preset by the constructor. Flag-like settings default to "0", while
 * the task path, window class and profile settings default to an empty string. As a result, no
 * property is null after construction unless a caller sets it to null later.
 */
namespace ConfigMigration
{
    internal class SiFileDbPartnerSettings
    {
        #region Properties & Fields - Internal

        internal string PartnerName { get; set; }
        internal string MailboxFilename { get; set; }
        internal string MakesMoney { get; set; }
        internal string HasPatient { get; set; }
        internal string Analyst { get; set; }
        internal string AutoMailNew { get; set; }
        internal string UseAlsoManualId { get; set; }
        internal string PatientInFilename { get; set; }
        internal string TaskSwitch { get; set; }
        internal string TaskPath { get; set; }
        internal string WndClass { get; set; }
        internal string ReceiveVolume { get; set; }
        internal string DicomDir { get; set; }
        internal string FaceScan { get; set; }
        internal string ExternalManufacturer { get; set; }
        internal string ExternalManufacturerProfile { get; set; }

        #endregion

        #region CTOR

        /// <summary>
        /// Both arguments are stored without checks, so null or empty values are kept as given; the
        /// defaults are applied afterwards and leave these two untouched.
        /// </summary>
        internal SiFileDbPartnerSettings( string partnerName, string mailboxFilename )
        {
            PartnerName = partnerName;
            MailboxFilename = mailboxFilename;
            InitializePropertiesWithDefaults();
        }

        #endregion

        #region Methods - Private

        private void InitializePropertiesWithDefaults()
        {
            // The following settings should be represented as bool values, but since ngam5 expects them as string...
            MakesMoney = "0";
            HasPatient = "0";
            Analyst = "0";
            AutoMailNew = "0";
            UseAlsoManualId = "0";
            PatientInFilename = "0";

            TaskSwitch = "0";
            TaskPath = string.Empty;
            WndClass = string.Empty;
            ReceiveVolume = "0";
            DicomDir = "0";
            FaceScan = "0";

            // ExternalManufacturer is kept as a "0" string like the flags, while its profile
            // starts empty.
            ExternalManufacturer = "0";
            ExternalManufacturerProfile = string.Empty;

        }

        #endregion
    }
}
