/*
 * Adapts generic drag and drop to a tree view by finding, from any element under the pointer, the
 * tree item or tree acting as drag source, dragged item, drop container and drop target. Starting
 * a drag adds the pressed item to the selection, then narrows the selection to items of the type
 * inferred from the parent's items source. Dropping expands the receiving tree item before the
 * base drop runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.DragDrop;
using Telerik.Windows.DragDrop.Behaviors;

namespace Telerik.Windows.Controls.TreeView
{
    public class TreeViewDragDropHelper : DragDropHelper<TreeViewDragDropBehavior, DragDropState>
    {
        protected override FrameworkElement FindDragSource(FrameworkElement element)
        {
            FrameworkElement dragElement = element as RadTreeViewItem ?? element.ParentOfType<RadTreeViewItem>();
            if (dragElement != null)
            {
                // The source is the container the item leaves, so the item is swapped for its
                // parent; if that gives null, the enclosing tree is used.
                dragElement = TreeViewHelper.GetParent((RadTreeViewItem)dragElement);
            }
            return dragElement ?? (element as RadTreeView ?? element.ParentOfType<RadTreeView>());
        }

        protected override FrameworkElement FindDraggedItem(FrameworkElement element)
        {
            return element as RadTreeViewItem ?? element.ParentOfType<RadTreeViewItem>();
        }

        protected override FrameworkElement FindDropItemsControl(FrameworkElement element, object data)
        {
            RadTreeViewItem container = element as RadTreeViewItem ?? element.ParentOfType<RadTreeViewItem>();
            // Climbs the ancestors until one has an items source whose item type accepts the data.
            // For example, a leaf with a null ItemsSource passes the drop up to its parent item.
            // If no item qualifies, the tree itself takes the drop.
            while (container != null && (container.ItemsSource == null || !AreCompatible(this.GetItemType(container), data)))
            {
                container = TreeViewHelper.GetParent(container) as RadTreeViewItem;
            }

            return container ?? (element as RadTreeView ?? element.ParentOfType<RadTreeView>());
        }

        protected override FrameworkElement FindDropTarget(FrameworkElement element)
        {
            return element as RadTreeViewItem ?? element.ParentOfType<RadTreeViewItem>() ?? (element as RadTreeView ?? element.ParentOfType<RadTreeView>());
        }

        protected override IEnumerable<object> GetDraggedItems(FrameworkElement draggedItem)
        {
            RadTreeViewItem item = (RadTreeViewItem)draggedItem;
            RadTreeView treeView = item.ParentTreeView;

            // The pressed item counts as dragged even when it was not selected.
            if (!treeView.SelectedItems.Contains(item.DataContext))
            {
                treeView.SelectedItems.Add(item.DataContext);
            }

            // The selection is copied to a list first, so clearing SelectedItems below leaves this
            // filtered result intact.
            IEnumerable result = GetItemsOfType(treeView.SelectedItems.OfType<object>().ToList(), GetInferredItemType(GetItemsSource(TreeViewHelper.GetParent(item))));

            // The selection is rebuilt from the filtered result, so selected items of other types
            // are deselected.
            treeView.SelectedItems.Clear();
            foreach (var i in result)
            {
                treeView.SelectedItems.Add(i);
            }

            return result.OfType<object>();
        }

        protected override void Drop(FrameworkElement dropTarget, FrameworkElement dropItemsControl, object data, Type itemType)
        {
            RadTreeViewItem treeViewItem = dropItemsControl as RadTreeViewItem;

            if (treeViewItem != null)
            {
                // A drop straight onto the tree has no item to expand and skips this step.
                treeViewItem.IsExpanded = true;
            }

            base.Drop(dropTarget, dropItemsControl, data, itemType);
        }

        private bool AreCompatible(Type type, object data)
        {
            // Format names that Type.GetType cannot resolve give null, and OfType<Type> drops
            // them.
            IEnumerable<Type> dataTypes = DataObjectHelper.GetFormats(data, false).Select(format => Type.GetType(format)).OfType<Type>();
            IEnumerable<Type> convertTypes = this.DataConverter.GetConvertToFormats().Select(format => Type.GetType(format)).OfType<Type>();

            // The drop fits when a type the data carries or the converter can produce derives
            // from, or equals, the branch item type.
            return dataTypes.Union(convertTypes).Any(t => type.IsAssignableFrom(t));
        }
    }
}
