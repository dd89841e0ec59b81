/*
 * Generic tree in which each node keeps a list of children and a reference to its parent. Add,
 * Remove and Clear update both sides together, and Add refuses a node that already has a parent.
 * Queries recurse upward through Parent for GetRoot, and downward through Children for the
 * ancestor, descendant, leaf and traversal checks. Traverse visits nodes in pre-order, passing the
 * same input and output objects to the action at every node.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Business.MediaDisplay
{
    /// <summary>
    /// Generic recursive tree class, enables you to hang arbitrary numbers of twigs onto leafs
    /// </summary>
    public sealed class TreeNode<T>
    {
        private readonly List<TreeNode<T>> _children = new List<TreeNode<T>>();

        public TreeNode<T> Parent { get; private set; }

        public IReadOnlyList<TreeNode<T>> Children => _children;

        public bool IsRoot => Parent == null;

        public T Data { get; set; }

        /// <summary>
        /// Depth-first pre-order: the action runs on a node before any of its children. The
        /// recursion depth equals the height of the subtree.
        /// </summary>
        public static void Traverse<TInput, TOutput>(Action<TreeNode<T>, TInput, TOutput> action, TreeNode<T> node, TInput input, TOutput output)
        {
            action(node, input, output);

            foreach (var child in node.Children)
            {
                Traverse(action, child, input, output);
            }
        }

        public TreeNode<T> GetRoot()
        {
            // Follows Parent links until it reaches a node without a parent.
            return IsRoot ? this : Parent.GetRoot();
        }

        public bool Add(TreeNode<T> node)
        {
            // To move a node to a new parent, it must first be removed from its current one,
            // because any node with a parent is rejected.
            if (node == null || node.Parent != null)
            {
                return false;
            }

            _children.Add(node);
            node.Parent = this;

            return true;
        }

        public bool Remove(TreeNode<T> node)
        {
            // Returns false for null or for a node that is not a direct child, since node?.Parent
            // is then null or another node.
            if (this != node?.Parent)
            {
                return false;
            }

            // Once detached, the node can be passed to Add on another parent.
            node.Parent = null;

            return _children.Remove(node);
        }

        public void Clear()
        {
            // Each child's Parent is cleared before the list is emptied, so no child keeps
            // pointing at this node.
            _children.ForEach(node => node.Parent = null);
            _children.Clear();
        }

        public bool IsParentOf(TreeNode<T> node) => node != null && ReferenceEquals(this, node.Parent);

        /// <summary>
        /// IsChildOf checks the parent's child list, while IsParentOf checks the Parent reference;
        /// Add and Remove keep the two in step.
        /// </summary>
        public bool IsChildOf(TreeNode<T> node) => node != null && node.Children.Contains(this);

        public bool IsAncestorOf(TreeNode<T> node)
        {
            if (node == null)
            {
                return false;
            }

            if (IsParentOf(node))
            {
                return true;
            }

            var i = 0;
            var isAncestor = false;

            // Stops at the first child subtree that holds the node. For root→a→b, root is not b's
            // parent, but a is, so root.IsAncestorOf(b) returns true.
            while (!isAncestor && Children.Count > i)
            {
                isAncestor = Children[i].IsAncestorOf(node);
                i++;
            }

            return isAncestor;
        }

        public bool IsDescendantOf(TreeNode<T> node)
        {
            if (node == null)
            {
                return false;
            }

            if (IsChildOf(node))
            {
                return true;
            }

            var i = 0;
            var isDescendant = false;

            // Walks down from the given node. For root→a→b, b is not a child of root, but
            // IsDescendantOf(a) finds b in a's children, so the result is true.
            while (!isDescendant && node.Children.Count > i)
            {
                isDescendant = IsDescendantOf(node.Children[i]);
                i++;
            }

            return isDescendant;
        }

        public List<TreeNode<T>> GetLeaves()
        {
            var leaves = new List<TreeNode<T>>();

            // A node with no children is its own leaf, so a lone root returns a one-element list.
            if (Children.Any())
            {
                foreach (var child in Children)
                {
                    leaves.AddRange(child.GetLeaves());
                }
            }
            else
            {
                leaves.Add(this);
            }

            return leaves;
        }

        public void Traverse<TInput, TOutput>(Action<TreeNode<T>, TInput, TOutput> action, TInput input, TOutput output)
        {
            Traverse(action, this, input, output);
        }
    }
}
