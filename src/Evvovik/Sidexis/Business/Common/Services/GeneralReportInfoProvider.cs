/*
 * Builds practice header data for reports from the site configuration loaded through the site
 * manager. The first formatted site line becomes the name. The following lines are split into
 * three address columns of three lines each, and the font size for each header row is copied
 * across.
 */
using System.Linq;
using VelnoLin.Business.SiteManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;

namespace Evvovik.Sidexis.Business.Common.Services
{
    public class GeneralReportInfoProvider
    {
        private readonly ISiteManager _siteManager;

        public GeneralReportInfoProvider(ISiteManager siteManager)
        {
            _siteManager = siteManager;
        }

        public PracticeInfo GetPracticeInfo()
        {
            var site = _siteManager.LoadConfiguration();

            // Each call loads the configuration again, and any missing line comes back as null
            // rather than throwing.
            var practice = new PracticeInfo
                {
                    //Site
                    Logo = site.Logo,
                    Name = site.FormattedSiteInfo.ElementAtOrDefault(0),
                    AddressColumn1 = ToAddressInfo(site.FormattedSiteInfo, 0),
                    AddressColumn2 = ToAddressInfo(site.FormattedSiteInfo, 1),
                    AddressColumn3 = ToAddressInfo(site.FormattedSiteInfo, 2),
                    FontSizeRow0 = site.FontSizeHeaderRow0,
                    FontSizeRow1 = site.FontSizeHeaderRow1,
                    FontSizeRow2 = site.FontSizeHeaderRow2,
                    FontSizeRow3 = site.FontSizeHeaderRow3,
                };

            return practice;
        }

        private AddressColumnInfo ToAddressInfo(System.Collections.Generic.IEnumerable<string> that, int columnIndex)
        {
            //skip the name that is actually relevant for the option, 
            //after the name the address consists of 3 columns; skip this stuff
            that = that.Skip(1 + columnIndex * 3).ToList();

            var info = new AddressColumnInfo
                           {
                               AddressLine1 = that.ElementAtOrDefault(0),
                               AddressLine2 = that.ElementAtOrDefault(1),
                               AddressLine3 = that.ElementAtOrDefault(2)
                           };

            return info;
        }
    }
}
