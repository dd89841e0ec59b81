/*
 * Creates a VirtualItem from its owning cache collection, an index and a realizer delegate.
 */
namespace VelnoLin.Tools.Virtualization
{
    public delegate VirtualItem<TItem> VirtualItemFactoryDelegate<TItem>(VirtualizedSlidingCacheCollection<TItem> owner, int index, VirtualItem<TItem>.RealizerDelegate realizerDelegate);
}
