namespace Telerik.Windows.Controls.TreeView
{
    using System;
    using System.Linq;
    using System.Windows;
    using Telerik.Windows.DragDrop;
    using Telerik.Windows.DragDrop.Behaviors;


    /// <summary>
    /// A <see cref="DragDropBehavior{T}"/>that works closely with a 
    /// <see cref="RadTreeView"/> and allows you to customize the 
    /// reordering, copying and moving of TreeDnD items between different
    /// ItemsSource objects.
    /// </summary>
    public class TreeViewDragDropBehavior : DragDropBehavior<DragDropState>
    {
        #region PUBLIC CONSTRUCTOR

        public TreeViewDragDropBehavior()
        {
            
        }

        #endregion

        /// <summary>
        /// Handles the data drop.
        /// </summary>
        public override void Drop(DragDropState state)
        {
            var draggedItems = state.DraggedItems;
            // When reordering is not allowed, -1 asks for insertion at the end instead of at the
            // drop position.
            var insertIndex = this.AllowReorder ? state.InsertIndex : -1;

            if (state.IsSameControl)
            {
                if (IsMovingItems(state))
                {
                    if (insertIndex != -1)
                    {
                        // Removing dragged items that sit before the target shifts it left; for
                        // example, dropping at index 4 while two dragged items sit at 1 and 2
                        // leaves an index of 2.
                        insertIndex = insertIndex - state.DraggedItems.OfType<object>().Count(item => state.DestinationItemsSource.IndexOf(item) < insertIndex);
                    }

                    RemoveItems(state.DestinationItemsSource, state.DraggedItems);
                }
                else
                {
                    // Copying within one control inserts new copies so the originals stay where
                    // they are.
                    draggedItems = CopyDraggedItems(state);
                }
            }

            // When dropping into a different control, the items are inserted unchanged.
            InsertItems(state.DestinationItemsSource, insertIndex, draggedItems);
        }
    }
}
