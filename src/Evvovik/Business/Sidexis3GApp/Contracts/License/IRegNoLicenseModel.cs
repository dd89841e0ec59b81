namespace Evvovik.Business.Sidexis3GApp.Contracts.License
{
    /// <summary>
    /// The RegNo-Licensing Model determines the product type based on a registration number.
    /// </summary>
    public interface IRegNoLicenseModel
    {
        /// <summary>
        /// Checks if a reg-number is fit to be used for a specified product (or product type)
        /// </summary>
        bool CheckAccess(ProductType productType, long regNoToCheck);

        /// <summary>
        /// Decides the edition from the stored registration number.
        /// </summary>
        ProductType DetermineProductType();

        /// <summary>
        /// Checks if a system requires registration.
        /// </summary>
        /// <returns>True if a system requires registration, false if not.</returns>
        bool RegistrationRequired();

        /// <summary>
        /// Stores the registration number that later license checks and edition decisions read.
        /// </summary>
        void SaveRegistration(RegistrationInfo registrationInfo);

        /// <summary>
        /// Loads the registration info.
        /// </summary>
        /// <returns>Non-null, valid registration data</returns>
        RegistrationInfo LoadRegistrationInfo();
    }

    /// <summary>
    /// Order is Demo, Viewer, Update, Upgrade, FullVersion; casts to int and stored values depend
    /// on it.
    /// </summary>
    public enum ProductType
    {
        Demo,
        Viewer,
        Update,
        Upgrade,
        FullVersion, // "the" product, final license
        StandAlone,
    }
}
