namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// A node whose leaves are of type TLeaf; the typed form lets GetFlatListOfLeaves collect them.
    /// </summary>
    public interface IPrioritizedPromotableNode<TLeaf> : IPrioritizedPromotableNode
        where TLeaf : IPrioritizedPromotableItem
    {
    }
}
