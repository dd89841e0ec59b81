/*
 * Flattens trees of prioritized nodes into leaf lists, with promoted leaves first when asked. It
 * also sorts children by priority and pushes a promotion check handler down a tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Quatato.Visualization
{
  public static class PrioritizedPromotableNodeExtensions
  {
	public static List<TLeaf> GetFlatListOfLeaves<TLeaf>(this IPrioritizedPromotableNode<TLeaf> node)
		where TLeaf : IPrioritizedPromotableItem
	{
	  var list = new List<TLeaf>();
	  foreach (var item in node.Children)
	  {
		// A child that is a TLeaf is taken as a leaf even if it is also a node, and its children
		// are not visited.
		if (item is TLeaf)
		{
		  list.Add((TLeaf)item);
		}
		else if (item is IPrioritizedPromotableNode<TLeaf>)
		{
		  list.AddRange(GetFlatListOfLeaves((IPrioritizedPromotableNode<TLeaf>)item));
		}
	  }
	  return list;
	}

	public static void Sort<TLeaf>(this IPrioritizedPromotableNode<TLeaf> node)
		where TLeaf : IPrioritizedPromotableItem
	{
	  // Sorting uses each child's CompareTo, then recurses into child nodes.
	  node.Children.Sort();
	  foreach (var child in node.Children.OfType<IPrioritizedPromotableNode<TLeaf>>())
	  {
		Sort(child);
	  }
	}

	public static List<TLeaf> GetSortedFlatListOfLeaves<TLeaf>(this IPrioritizedPromotableNode<TLeaf> node)
			where TLeaf : IPrioritizedPromotableItem
	{
	  var promotedLeaves = new List<TLeaf>();
	  var otherLeaves = new List<TLeaf>();

	  // Promoted leaves come first and each group keeps tree order; e.g. children [A, N promoted
	  // holding B and C, D promoted] give [B, C, D, A].
	  CollateLeaves(node, ref promotedLeaves, ref otherLeaves);

	  var sortedLeaves = promotedLeaves;
	  sortedLeaves.AddRange(otherLeaves);

	  return sortedLeaves;
	}

	public static void SetPromotionCheckHandler(this IPrioritizedPromotableItem item, Func<object, bool> promotionCheckHandler)
	{
	  item.PromotionCheckHandler = promotionCheckHandler;
	  var node = item as IPrioritizedPromotableNode;
	  if (node == null)
	  {
		return;
	  }

	  // Recurses through the non-generic node interface, so every item already in the tree gets
	  // the handler.
	  foreach (var child in node.Children)
	  {
		SetPromotionCheckHandler(child, promotionCheckHandler);
	  }
	}

	private static void CollateLeaves<TLeaf>(this IPrioritizedPromotableNode<TLeaf> node,
		ref List<TLeaf> promotedLeaves, ref List<TLeaf> otherLeaves)
			where TLeaf : IPrioritizedPromotableItem
	{
	  foreach (var item in node.Children)
	  {
		var list = (item.IsPromoted()) ? promotedLeaves : otherLeaves;

		if (item is TLeaf)
		{
		  list.Add((TLeaf)item);
		}
		else if (item is IPrioritizedPromotableNode<TLeaf>)
		{
		  // A promoted node lifts all its leaves, while a node that is not promoted is split
		  // further, so promoted leaves inside it still rise.
		  if (list == promotedLeaves)
		  {
			list.AddRange(GetFlatListOfLeaves((IPrioritizedPromotableNode<TLeaf>)item));
		  }
		  else
		  {
			CollateLeaves((IPrioritizedPromotableNode<TLeaf>)item, ref promotedLeaves, ref otherLeaves);
		  }
		}
	  }
	}
  }
}
