/*
 * Builds a tree of summary items in which each node keeps its parent, its item and a child
 * sequence that is assigned after construction. Root is resolved by walking up the parents.
 * ToString renders the subtree as indented text, one line per node.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;

namespace VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.Hierarchical
{
    internal class TreeNode<T> : ITreeNode<T>
    {
        private ITreeNode<T> parent;
        private IEnumerable<ITreeNode<T>> children;
        private T mediaSummary;

        public TreeNode(ITreeNode<T> parent, T mediaSummary)
        {
            this.Parent = parent;
            this.MediaSummary = mediaSummary;
        }

        public ITreeNode<T> Parent { get { return parent; } private set { parent = value; } }
        public IEnumerable<ITreeNode<T>> Children { get { return this.children; } private set { this.children = value; } }
        public T MediaSummary { get { return this.mediaSummary; } private set { this.mediaSummary = value; } }

        /// <summary>
        /// Each call delegates one level up until a type that overrides Root answers. A grandchild,
        /// for example, asks its parent, which asks the root.
        /// </summary>
        public virtual IRootTreeNode<T> Root { get { return Parent.Root; } }


        public void SetChildren(IEnumerable<ITreeNode<T>> children)
        {
            this.Children = children;
        }

        public override string ToString()
        {
            string output = this.MediaSummary.GetType().Name;
            // Children must have been assigned with SetChildren before this runs.
            foreach (var child in this.Children)
            {
                // Every line of a child's text gets one more tab, so nesting depth adds tabs. A
                // root A with child B and grandchild C renders as "A\r\n\tB\r\n\t\tC".
                string[] childLines = child.ToString().Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
                for (int i = 0; i < childLines.Length; i++)
                {
                    string line = childLines[i];
                    output += "\r\n\t" + line;
                }
            }
            return output;
        }
    }
}
