namespace Evvovik.Api.AppServices.V3.Types.Configuration
{
    /// <summary>
    /// The tooth numbering a site shows: FDI or ADA.
    /// </summary>
    public enum DentalChart
    {
        Fdi,
        Ada
    }
}
