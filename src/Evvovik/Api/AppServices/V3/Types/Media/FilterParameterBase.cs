namespace Evvovik.Api.AppServices.V3.Types.Media
{
    /// <summary>
    /// Non-generic base so that mixed parameter types fit in one list.
    /// </summary>
    public abstract class FilterParameterBase
    { }
}
