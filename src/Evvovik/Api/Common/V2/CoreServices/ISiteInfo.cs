using System.Windows.Media.Imaging;

namespace Evvovik.Api.Common.V2.CoreServices
{
  public interface ISiteInfo
  {
    string Name { get; }
    string AdditionalInfo { get; }
    string Street { get; }
    string Zip { get; }
    string City { get; }
    string Country { get; }
    string Phone { get; }
    string Fax { get; }
    string EMail { get; }
    string WebAddress { get; }
    string Format { get; }
    string FormattedInfo { get; }
    BitmapSource Logo { get; }
  }
}
