namespace Evvovik.Exposure.Client.Viewsets.Enums
{
    /// <summary>
    /// What a mouse action on a template or instance does: Normal edits and selects items,
    /// Swapping drags one item onto another to swap them, Order sets the order of the items.
    /// </summary>
    public enum Submode
    {
        Normal,
        Swapping,
        Order
    }
}
