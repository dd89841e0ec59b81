using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Business.SiteManagement.Contracts
{
    /// <summary>
    /// Loads and stores the site information (practice address, logo, dental chart scheme, default user).
    /// </summary>
    public interface ISiteManager
    {
        /// <summary>
        /// Gets the folder of the global site configuration, where the logo is stored too.
        /// </summary>
        string ConfigurationFilePath { get; }

        /// <summary>
        /// Gets whether the dental chart uses the FDI scheme.
        /// </summary>
        bool IsDentalChartFDI { get; }

        /// <summary>
        /// Gets whether the dental chart uses the ADA scheme.
        /// </summary>
        bool IsDentalChartADA { get; }

        /// <summary>
        /// Gets the user that is preselected at login.
        /// </summary>
        Guid? DefaultUserGuid { get; }

        /// <summary>
        /// Gets the site information lines, formatted as the site's format defines.
        /// </summary>
        IEnumerable<string> FormattedSiteInfo { get; }

        ISiteModel LoadConfiguration();

        Task<ISiteModel> LoadConfigurationAsync(CancellationToken cancellationToken);

        void SaveConfiguration(ISiteModel siteModel, Stream logoStream);

        Task SaveConfigurationAsync(ISiteModel siteModel, Stream logoStream, CancellationToken cancellationToken);

        /// <summary>
        /// Checks whether the stream holds a readable logo image; null counts as valid.
        /// </summary>
        bool CheckLogo(Stream logoStream);
    }
}
