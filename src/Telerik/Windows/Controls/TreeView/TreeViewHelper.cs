/*
 * Extension helpers for RadTreeView. GetParent returns an item's parent item, or the tree view
 * itself for a root item. GetSelectedItems returns the tree's selected items minus any item that
 * has a selected ancestor, found by walking up through the item's realized containers.
 */
namespace Telerik.Windows.Controls.TreeView
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Controls;

    /// <summary>
    /// Internal static class which contains RadTreeView specific helper methods.
    /// </summary>
    internal static class TreeViewHelper
    {
        #region INTERNAL METHODS

        /// <summary>
        /// A root item has no ParentItem, so the tree view itself is returned as its parent.
        /// </summary>
        public static ItemsControl GetParent(this RadTreeViewItem item)
        {
            ItemsControl parent = item.ParentItem;

            if (parent == null)
            {
                parent = item.ParentTreeView;
            }

            return parent;
        }

        /// <summary>
        /// Gets the selected items of the specified <see cref="RadTreeView"/>.
        /// </summary>
        public static IEnumerable<object> GetSelectedItems(this RadTreeView treeView, Type itemType)
        {
            // A null tree yields an empty sequence rather than throwing.
            if (treeView == null)
            {
                return Enumerable.Empty<object>();
            }

            // The itemType argument plays no part in the result.
            return treeView.Normalize(treeView.SelectedItems);
        }

        #endregion

        #region PRIVATE METHODS

        /// <summary>
        /// An item is kept if it has no realized container or if none of its ancestors is selected.
        /// For example, if A and its child B are both selected, only A is returned. ToList builds
        /// the result once, so the container lookups do not run again on each enumeration.
        /// </summary>
        private static IEnumerable<object> Normalize(this RadTreeView treeView, IEnumerable<object> items)
        {
            return items
                .Where(item =>
                {
                    var treeViewItem = treeView.ContainerFromItemRecursive(item);
                    if (treeViewItem != null)
                    {
                        var ancestors = GetAncestors(treeViewItem).OfType<RadTreeViewItem>().Select(ancestor => ancestor.Item);
                        var ignore = ancestors
                                        .Any(ancestor => treeView.SelectedItems.Contains(ancestor));
                        return !ignore;
                    }

                    return true;
                })
                .ToList();
        }

        private static IEnumerable<RadTreeViewItem> GetAncestors(RadTreeViewItem item)
        {
            while (item != null)
            {
                item = item.ParentItem;
                // The item itself is never yielded. Each step moves up one level before yielding,
                // so the last value is null, and Normalize's OfType filter drops it.
                yield return item;
            }
        } 

        #endregion
    }
}
