using System.Windows.Media.Imaging;

namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    /// <summary>
    /// The practice as the header of a report shows it: logo, name, three address columns and the
    /// font sizes of the header rows.
    /// </summary>
    public class PracticeInfo
    {
        public BitmapSource Logo { get; set; }

        public string Name { get; set; }

        public AddressColumnInfo AddressColumn1 { get; set; }

        public AddressColumnInfo AddressColumn2 { get; set; }

        public AddressColumnInfo AddressColumn3 { get; set; }

        public double FontSizeRow0 { get; set; }

        public double FontSizeRow1 { get; set; }

        public double FontSizeRow2 { get; set; }

        public double FontSizeRow3 { get; set; }
    }

    /// <summary>
    /// One address column of the report header, three lines; a missing line is null.
    /// </summary>
    public class AddressColumnInfo
    {
        public string AddressLine1 { get; set; }

        public string AddressLine2 { get; set; }

        public string AddressLine3 { get; set; }
    }
}
