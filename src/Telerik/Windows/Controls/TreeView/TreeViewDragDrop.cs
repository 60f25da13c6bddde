namespace Telerik.Windows.Controls.TreeView
{
    using System.Windows;
    using Telerik.Windows.DragDrop;
    using Telerik.Windows.DragDrop.Behaviors;

    /// <summary>
    /// A class which defines how and what properties of <see cref="RadTreeViewItem"/> are affected 
    /// by the specified <see cref="TreeViewDragDropBehavior"/>.
    /// </summary>
    public class TreeViewDragDrop : DragDrop<TreeViewDragDropHelper, TreeViewDragDropBehavior, DragDropState>
    {
    }
}
