namespace Evvovik.Api.Common.V2.Shell
{
    /// <summary>
    /// Interval for requerying state; Never turns requerying off.
    /// </summary>
    public enum RequeryTimeSpan
    {
        Never,
        Second1,
        Second2,
        Second5,
        Second10,
        Second30,
        Second60
    }
}
