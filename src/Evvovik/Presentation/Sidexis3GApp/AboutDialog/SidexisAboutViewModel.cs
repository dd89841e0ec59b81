/*
 * Supplies the about dialog with read-only values. Application metadata and resource strings are
 * copied once in the constructor. When a license model is given, the registration number and a
 * localized product type name are also read from it. A command opens hyperlinks by passing the
 * link's text to Process.Start. Properties have private setters and raise no change notification,
 * so values are fixed after construction.
 */
using Evvovik.Business.Sidexis3GApp.Contracts.License;
using Evvovik.Sidexis3GApp.Resources.Properties;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Input;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;

namespace Evvovik.Presentation.Sidexis3GApp.AboutDialog
{
    public class SidexisAboutViewModel
    {
        public SidexisAboutViewModel(IRegNoLicenseModel regNoLicenseModel)
        {
            AdditionalSupportLink = Resources.AdditionalSupportLink;
            Version = ApplicationInfo.Version;
            Title = ApplicationInfo.Title;
            Product = ApplicationInfo.Product;
            BuildDate = ApplicationInfo.BuildDate;
            Description = ApplicationInfo.Description;
            Copyright = Resources.CopyrightAboutDialog;
            Company = ApplicationInfo.Company;

            // Without a license model, LicenseInfo and ProductTypeName stay null.
            if (regNoLicenseModel != null)
            {
                var registrationInfo = regNoLicenseModel.LoadRegistrationInfo();
                // A registration number of zero or less is treated as unregistered and not shown.
                if (registrationInfo != null && registrationInfo.RegistrationNumber > 0)
                {
                    // Invariant culture keeps the text independent of the current culture, so
                    // 12345 always appears as "12345".
                    LicenseInfo = registrationInfo.RegistrationNumber.ToString(CultureInfo.InvariantCulture);
                }
                // Unknown product types map to an empty name.
                ProductTypeName = GetFriendlyNameForProductType(regNoLicenseModel.DetermineProductType());
            }

            // The view supplies the link as the command parameter, and it reaches
            // HandleHyperlinkCommand as a plain object.
            ExecuteHyperlinkCommand = new FenterixUICommand(new Action<object>(HandleHyperlinkCommand));
        }

        public ICommand ExecuteHyperlinkCommand { get; private set; }
        public Version Version { get; private set; }
        public DateTime BuildDate { get; private set; }
        public string Title { get; private set; }
        public string Product { get; private set; }
        public string Description { get; private set; }
        public string Copyright { get; private set; }
        public string Company { get; private set; }
        public string LicenseInfo { get; private set; }
        public string ProductTypeName { get; private set; }
        public string AdditionalSupportLink { get; private set; }

        public string BetaVersion
        {
            get
            {
                return string.Format("{0}", Version);
            }
        }

        /// <summary>
        /// Returns the localized resource string for the five known product types. Anything else
        /// falls through to the empty string.
        /// </summary>
        private string GetFriendlyNameForProductType(ProductType productType)
        {
            switch (productType)
            {
                case ProductType.Demo:
                    return Resources.ProductTypeDemo;
                case ProductType.Viewer:
                    return Resources.ProductTypeViewer;
                case ProductType.Update:
                    return Resources.ProductTypeUpdate;
                case ProductType.Upgrade:
                    return Resources.ProductTypeUpgrade;
                case ProductType.FullVersion:
                    return Resources.ProductTypeFull;
            }
            return string.Empty;
        }

        /// <summary>
        /// A link of any type is handled through its ToString result, which is used both for the
        /// empty check and as the target passed to Process.Start.
        /// </summary>
        private void HandleHyperlinkCommand(object link)
        {
            if (link == null)
                return;

            // Null or empty targets are ignored instead of being passed to Process.Start.
            if (string.IsNullOrEmpty(link.ToString()))
                return;

            try
            {
                // Any failure to start the link, such as no default browser, is swallowed so the
                // dialog stays open.
                Process.Start(link.ToString());
            }
            catch // no default browser
            { }
        }
    }
}
