using System;
using System.Windows.Media.Imaging;

namespace Evvovik.Api.Common.V2.Acquisition
{
  public interface IRasterImageImporter
  {
    /// <summary>
    /// Marked obsolete without making its use a compile error.
    /// </summary>
    [Obsolete("Use the acquisition functionality of the REST application services.", false)]
    void Import(BitmapSource bitmap, RasterImageTypes imageType, string captureDevice, Guid patientGuid, bool tryDisplayMedia, bool isBillingRelevant);
  }

}
