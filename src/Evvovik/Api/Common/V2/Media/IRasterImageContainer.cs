namespace Evvovik.Api.Common.V2.Media
{
  public interface IRasterImageContainer : IMediaContainer
  {
    /// <summary>
    /// <para>Media Summary of a pixel-wise raster image.</para>
    /// </summary>
    IRasterImageMediaSummary RasterImage { get; }

    /// <summary>
    /// <para>Tries to return a media summary of a scan metadata.</para>
    /// <para>The scan metadata may or may not be instantly available. The programmer
    /// must take care of retrieval, (re-)invoking this method and the contract of
    /// this call.</para>
    /// </summary>
    /// <returns><para>Scan Media Summary or <see langword="null" />.</para></returns>
    IScanMediaSummary TryGetScan();
  }
}
