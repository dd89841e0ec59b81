namespace Evvovik.Business.KeyboardCommandManager.Contracts
{
    /// <summary>
    /// The order in which the bindings of one key are asked: High before Normal.
    /// </summary>
    public enum KeyboardEventPriority
    {
        High,
        Normal
    }
}
