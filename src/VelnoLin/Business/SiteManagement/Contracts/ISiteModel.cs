using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;

namespace VelnoLin.Business.SiteManagement.Contracts
{
    /// <summary>
    /// The site information as it is edited, over the stored <see cref="SiteConfigurationModel"/>.
    /// </summary>
    public interface ISiteModel
    {
        string Name { get; set; }

        string AdditionalInfo { get; set; }

        string Street { get; set; }

        string Zip { get; set; }

        string City { get; set; }

        string Country { get; set; }

        string Phone { get; set; }

        string Fax { get; set; }

        string EMail { get; set; }

        string WebAddress { get; set; }

        string Format { get; set; }

        BitmapSource Logo { get; set; }

        MemoryStream LogoStream { get; }

        string LogoFilename { get; set; }

        bool IsFdi { get; set; }

        bool IsAda { get; set; }

        Guid? DefaultUserGuid { get; set; }

        SiteConfigurationModel Configuration { get; }

        string SerialNumber { get; set; }

        IEnumerable<string> FormattedSiteInfo { get; }

        double FontSizeHeaderRow0 { get; set; }

        double FontSizeHeaderRow1 { get; set; }

        double FontSizeHeaderRow2 { get; set; }

        double FontSizeHeaderRow3 { get; set; }
    }
}
