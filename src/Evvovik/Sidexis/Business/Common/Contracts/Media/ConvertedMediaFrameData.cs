namespace Evvovik.Sidexis.Business.Common.Contracts.Media
{
    /// <summary>
    /// The frame settings that come with a medium converted from a direct dental host exam; the
    /// converted data carries it beside its frame model. Nothing reads a setting from it yet.
    /// </summary>
    public class ConvertedMediaFrameData
    {
    }
}
