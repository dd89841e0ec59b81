/*
 * Recursive extension methods over a tree whose nodes hold children that are either TLeaf items or
 * nested nodes of the same leaf type. They flatten the tree to its leaves, sort each level's
 * children in place, push a promotion check handler down to every descendant, and build a leaf
 * list with promoted leaves ahead of the rest. GetSortedFlatListOfLeaves depends on the private
 * CollateLeaves to split leaves into two lists, and CollateLeaves falls back on
 * GetFlatListOfLeaves for promoted subtrees. No Sort call happens inside them, so order within
 * each group follows the current child order.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Presentation.Model.Contracts.PrioritizedItems;

namespace VelnoLin.Presentation.Model.PrioritizedItems
{
    public static class PrioritizedPromotableNodeExtensions
    {
        /// <summary>
        /// Depth-first, keeping child order, and skipping children that are neither TLeaf nor a
        /// node of TLeaf; children [A, N(B, C), D] give [A, B, C, D].
        /// </summary>
        public static List<TLeaf> GetFlatListOfLeaves<TLeaf>(this IPrioritizedPromotableNode<TLeaf> node) where TLeaf : IPrioritizedPromotableItem
        {
            var flatListOfLeaves = new List<TLeaf>();
            foreach (var child in node.Children)
            {
                if (child is TLeaf)
                {
                    flatListOfLeaves.Add((TLeaf) child);
                }
                else if (child is IPrioritizedPromotableNode<TLeaf>)
                {
                    flatListOfLeaves.AddRange(((IPrioritizedPromotableNode<TLeaf>) child).GetFlatListOfLeaves());
                }
            }

            return flatListOfLeaves;
        }

        public static void Sort<TLeaf>(this IPrioritizedPromotableNode<TLeaf> node) where TLeaf : IPrioritizedPromotableItem
        {
            // The current level is ordered first, then every child node recurses, so the whole
            // subtree ends up sorted by how its children compare.
            node.Children.Sort();

            foreach (var childNode in node.Children.OfType<IPrioritizedPromotableNode<TLeaf>>())
            {
                childNode.Sort();
            }
        }

        public static List<TLeaf> GetSortedFlatListOfLeaves<TLeaf>(this IPrioritizedPromotableNode<TLeaf> node) where TLeaf : IPrioritizedPromotableItem
        {
            var promotedLeaves = new List<TLeaf>();
            var otherLeaves = new List<TLeaf>();

            node.CollateLeaves(ref promotedLeaves, ref otherLeaves);

            // The promoted list instance is reused as the result; promoted [P1] and other [O1, O2]
            // give [P1, O1, O2].
            var sortedLeaves = promotedLeaves;
            sortedLeaves.AddRange(otherLeaves);

            return sortedLeaves;
        }

        public static void SetPromotionCheckHandler(this IPrioritizedPromotableItem item, System.Func<object, bool> promotionCheckHandler)
        {
            // The handler is set on the item itself before descending, and the recursion stops at
            // any item that is not a node.
            item.PromotionCheckHandler = promotionCheckHandler;

            var promotableNode = item as IPrioritizedPromotableNode;

            if (promotableNode == null) return;

            foreach (var child in promotableNode.Children)
            {
                child.SetPromotionCheckHandler(promotionCheckHandler);
            }
        }

        private static void CollateLeaves<TLeaf>(this IPrioritizedPromotableNode<TLeaf> node, ref List<TLeaf> promotedLeaves, ref List<TLeaf> otherLeaves) where TLeaf : IPrioritizedPromotableItem
        {
            foreach (var child in node.Children)
            {
                // Promotion is decided for each child on its own, before checking whether it is a
                // leaf or a node.
                var collator = child.IsPromoted() ? promotedLeaves : otherLeaves;

                if (child is TLeaf)
                {
                    collator.Add((TLeaf) child);
                }
                else if (child is IPrioritizedPromotableNode<TLeaf>)
                {
                    // A promoted node moves its whole subtree to the front whatever its
                    // descendants report. A non-promoted node is collated recursively so its
                    // promoted descendants still reach the front: N(not promoted) holding promoted
                    // B and plain C sends B to promoted and C to other.
                    if (collator == promotedLeaves)
                    {
                        collator.AddRange(((IPrioritizedPromotableNode<TLeaf>) child).GetFlatListOfLeaves());
                    }
                    else
                    {
                        ((IPrioritizedPromotableNode<TLeaf>) child).CollateLeaves(ref promotedLeaves, ref otherLeaves);
                    }
                }
            }   
        }
    }
}
