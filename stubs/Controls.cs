// Stand-in for the tree, scheduler and drag-and-drop controls of the Telerik.Windows namespaces that the application uses.
namespace Telerik.Windows.Controls
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using Telerik.Windows.Controls.ScheduleView;
    using Telerik.Windows.DragDrop;
    using Telerik.Windows.DragDrop.Behaviors;

    public static class ParentOfTypeExtensions
    {
        /// <summary>
        /// Climbs only the Parent links that this stub's containers and XAML loader set, and gives
        /// null when no ancestor is a T, whereas Telerik's ParentOfType climbs the visual tree.
        /// </summary>
        public static T ParentOfType<T>(this FrameworkElement element)
            where T : FrameworkElement
        {
            for (var parent = element.Parent; parent != null; parent = parent.Parent)
            {
                if (parent is T match)
                {
                    return match;
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Holds only the ItemsSource binding, which CreateContainer evaluates against each item,
    /// whereas Telerik's HierarchicalDataTemplate derives from DataTemplate and also builds each
    /// item's visuals.
    /// </summary>
    public class HierarchicalDataTemplate
    {
        public Binding ItemsSource { get; set; }
    }

    public class RadTreeViewItem : ItemsControl
    {
        public HierarchicalDataTemplate ItemTemplate { get; set; }

        public bool IsExpanded { get; set; }

        public object Item
        {
            get { return this.DataContext; }
        }

        public RadTreeViewItem ParentItem
        {
            get { return this.Parent is RadTreeView ? null : this.Parent as RadTreeViewItem; }
        }

        public RadTreeView ParentTreeView
        {
            get { return this.ParentOfType<RadTreeView>(); }
        }

        protected override FrameworkElement CreateContainer(object item)
        {
            return new RadTreeViewItem { ItemTemplate = this.ItemTemplate, ItemsSource = this.ItemTemplate?.ItemsSource.Evaluate(item) as IEnumerable };
        }
    }

    public class RadTreeView : RadTreeViewItem
    {
        public ObservableCollection<object> SelectedItems { get; } = new ObservableCollection<object>();

        public RadTreeViewItem ContainerFromItemRecursive(object item)
        {
            return Find(this);

            RadTreeViewItem Find(ItemsControl parent)
            {
                var containers = parent.ItemsSource?.Cast<object>().Select(parent.ContainerFromItem).Cast<RadTreeViewItem>();
                return containers?.Select(container => container.Item == item ? container : Find(container)).FirstOrDefault(found => found != null);
            }
        }
    }

    public class ScheduleViewDragDropPayload
    {
        public const string PayloadFormat = "ScheduleViewDragDropPayload";

        public IEnumerable<IOccurrence> DraggedAppointments { get; set; }
    }

    public class ScheduleViewDragDropBehavior : DragDropBehavior<DragDropState>
    {
        public virtual IEnumerable<IOccurrence> ConvertDraggedData(object data)
        {
            return Enumerable.Empty<IOccurrence>();
        }
    }

    // Each appointment is an element of the scheduler; a drop from another control adds what DragDropBehavior converts.
    public class RadScheduleView : ItemsControl, IDragDropHandler
    {
        public IEnumerable AppointmentsSource
        {
            get { return this.ItemsSource; }
            set { this.ItemsSource = value; }
        }

        public ScheduleViewDragDropBehavior DragDropBehavior { get; set; }

        DragDropState IDragDropHandler.StartDrag(FrameworkElement element)
        {
            var appointments = new List<IOccurrence> { (IOccurrence)element.DataContext };
            var payload = new ScheduleViewDragDropPayload { DraggedAppointments = appointments };
            return new DragDropState
            {
                Data = new Dictionary<string, object> { [ScheduleViewDragDropPayload.PayloadFormat] = payload },
                Source = this,
                Completed = this.DragDropBehavior.DragCompleted,
                DraggedItems = appointments,
                SourceItemsSource = (IList)this.AppointmentsSource,
            };
        }

        DragDropState IDragDropHandler.Drop(FrameworkElement element, DragDropState drag)
        {
            var appointments = drag.Source == this ? new List<IOccurrence>() : this.DragDropBehavior.ConvertDraggedData(drag.Data).ToList();
            if (appointments.Count == 0)
            {
                return null;
            }

            var state = new DragDropState { DraggedItems = appointments, InsertIndex = -1, DestinationItemsSource = (IList)this.AppointmentsSource };
            this.DragDropBehavior.Drop(state);
            return state;
        }
    }
}

namespace Telerik.Windows.Controls.ScheduleView
{
    using System;

    public interface IOccurrence
    {
    }

    public class Appointment : IOccurrence, ICloneable
    {
        public string Subject { get; set; }

        public DateTime Start { get; set; }

        public DateTime End { get; set; }

        public object Clone()
        {
            return this.MemberwiseClone();
        }

        public override string ToString()
        {
            return this.Subject;
        }
    }
}

namespace Telerik.Windows.Controls.DragDrop
{
    public enum DragExecutionMode
    {
        Default,
        UnifiedProcess,
    }

    public static class RadDragAndDropManager
    {
        public static DragExecutionMode ExecutionMode { get; set; }
    }
}

namespace Telerik.Windows.DragDrop
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using Telerik.Windows.Controls;
    using Telerik.Windows.DragDrop.Behaviors;

    internal interface IDragDropHandler
    {
        DragDropState StartDrag(FrameworkElement element);

        DragDropState Drop(FrameworkElement element, DragDropState drag);
    }

    // The host's mouse: press one element, drag it onto another and let go there, with or without Ctrl.
    public static class DragDropManager
    {
        internal static readonly ConditionalWeakTable<DependencyObject, IDragDropHandler> Handlers = new ConditionalWeakTable<DependencyObject, IDragDropHandler>();

        /// <summary>
        /// Telerik's DoDragDrop takes the source, the data and the allowed effects, and the user's
        /// mouse then picks the target. This one is given both ends and a Ctrl flag. It runs the
        /// start, the drop and the source's cleanup in one call, then reports whether the target
        /// took the drop.
        /// </summary>
        public static bool DoDragDrop(FrameworkElement source, FrameworkElement target, bool isControlDown)
        {
            if (source is RadTreeViewItem item && item.ParentTreeView is RadTreeView tree && !tree.SelectedItems.Contains(item.Item))
            {
                tree.SelectedItems.Clear();
                tree.SelectedItems.Add(item.Item);
            }

            var drag = FindHandler(source).StartDrag(source);
            drag.IsControlDown = isControlDown;
            var dropped = FindHandler(target).Drop(target, drag);
            if (dropped != null && !dropped.IsSameControl)
            {
                drag.Completed(drag);
            }

            return dropped != null;
        }

        private static IDragDropHandler FindHandler(FrameworkElement element)
        {
            for (; element != null; element = element.Parent)
            {
                if (element is IDragDropHandler handler || Handlers.TryGetValue(element, out handler))
                {
                    return handler;
                }
            }

            return null;
        }
    }

    public class DragDrop<THelper, TBehavior, TState>
        where THelper : DragDropHelper<TBehavior, TState>, new()
        where TBehavior : DragDropBehavior<TState>
        where TState : DragDropState, new()
    {
        public static void SetBehavior(DependencyObject element, TBehavior value)
        {
            GetHelper(element).Behavior = value;
        }

        public static void SetDataConverter(DependencyObject element, DataConverter value)
        {
            GetHelper(element).DataConverter = value;
        }

        private static THelper GetHelper(DependencyObject element)
        {
            return (THelper)DragDropManager.Handlers.GetValue(element, key => new THelper());
        }
    }

    public abstract class DragDropHelper<TBehavior, TState> : IDragDropHandler
        where TBehavior : DragDropBehavior<TState>
        where TState : DragDropState, new()
    {
        private DragDropState drag;
        private TState dropped;

        public TBehavior Behavior { get; internal set; }

        public DataConverter DataConverter { get; internal set; }

        DragDropState IDragDropHandler.StartDrag(FrameworkElement element)
        {
            var source = this.FindDragSource(element);
            var items = this.GetDraggedItems(this.FindDraggedItem(element)).ToList();
            return new DragDropState
            {
                Data = new Dictionary<string, object> { [this.GetItemType(source).AssemblyQualifiedName] = items },
                Source = source,
                Completed = this.Behavior.DragCompleted,
                DraggedItems = items,
                SourceItemsSource = this.GetItemsSource(source),
            };
        }

        DragDropState IDragDropHandler.Drop(FrameworkElement element, DragDropState drag)
        {
            var dropItemsControl = this.FindDropItemsControl(element, drag.Data);
            this.drag = drag;
            this.dropped = null;
            this.Drop(this.FindDropTarget(element), dropItemsControl, drag.Data, this.GetItemType(dropItemsControl));

            return this.dropped;
        }

        protected abstract FrameworkElement FindDragSource(FrameworkElement element);

        protected abstract FrameworkElement FindDraggedItem(FrameworkElement element);

        protected abstract FrameworkElement FindDropItemsControl(FrameworkElement element, object data);

        protected abstract FrameworkElement FindDropTarget(FrameworkElement element);

        protected abstract IEnumerable<object> GetDraggedItems(FrameworkElement draggedItem);

        protected virtual void Drop(FrameworkElement dropTarget, FrameworkElement dropItemsControl, object data, Type itemType)
        {
            var found = DataObjectHelper.GetData(data, itemType, false) ?? this.DataConverter?.ConvertTo(data, itemType.AssemblyQualifiedName);
            var items = this.GetItemsOfType(found as IEnumerable ?? Array.Empty<object>(), itemType);
            if (items.Count == 0)
            {
                return;
            }

            var destination = this.GetItemsSource(dropItemsControl);
            var state = new TState
            {
                DraggedItems = items,
                InsertIndex = destination.IndexOf(dropTarget.DataContext),
                IsSameControl = dropItemsControl == this.drag.Source,
                DestinationItemsSource = destination,
                IsControlDown = this.drag.IsControlDown,
            };
            this.Behavior.Drop(state);
            this.dropped = state;
        }

        protected Type GetItemType(FrameworkElement element)
        {
            return this.GetInferredItemType(this.GetItemsSource(element));
        }

        protected IList GetItemsSource(FrameworkElement element)
        {
            return (IList)((ItemsControl)element).ItemsSource;
        }

        protected Type GetInferredItemType(IEnumerable items)
        {
            var declared = items.GetType().GetInterfaces().FirstOrDefault(type => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            return declared?.GetGenericArguments()[0] ?? typeof(object);
        }

        protected IList GetItemsOfType(IEnumerable items, Type itemType)
        {
            return items.Cast<object>().Where(itemType.IsInstanceOfType).ToList();
        }
    }
}

namespace Telerik.Windows.DragDrop.Behaviors
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    public class DragDropState
    {
        public IEnumerable DraggedItems { get; internal set; }

        public int InsertIndex { get; internal set; }

        public bool IsSameControl { get; internal set; }

        public IList DestinationItemsSource { get; internal set; }

        internal object Data;
        internal FrameworkElement Source;
        internal IList SourceItemsSource;
        internal bool IsControlDown;
        internal Action<DragDropState> Completed;
    }

    public class DragDropBehavior<TState>
        where TState : DragDropState
    {
        public bool AllowReorder { get; set; }

        public virtual void Drop(TState state)
        {
            this.InsertItems(state.DestinationItemsSource, state.InsertIndex, state.DraggedItems);
        }

        // After a move into another control the source takes the items out of its list.
        internal void DragCompleted(DragDropState state)
        {
            if (this.IsMovingItems(state))
            {
                this.RemoveItems(state.SourceItemsSource, state.DraggedItems);
            }
        }

        protected bool IsMovingItems(DragDropState state)
        {
            return !state.IsControlDown;
        }

        protected void RemoveItems(IList source, IEnumerable items)
        {
            foreach (var item in items.Cast<object>().ToList())
            {
                source.Remove(item);
            }
        }

        protected void InsertItems(IList destination, int index, IEnumerable items)
        {
            foreach (var item in items.Cast<object>().ToList())
            {
                destination.Insert(index < 0 ? destination.Count : index++, item);
            }
        }

        protected IEnumerable CopyDraggedItems(TState state)
        {
            return state.DraggedItems.OfType<ICloneable>().Select(item => item.Clone()).ToList();
        }
    }

    public abstract class DataConverter
    {
        public abstract object ConvertTo(object data, string format);

        public abstract string[] GetConvertToFormats();
    }

    // Drag data is a map from format to value; a type's format is its assembly-qualified name.
    public static class DataObjectHelper
    {
        public static bool GetDataPresent(object data, string format, bool autoConvert)
        {
            return ((IDictionary<string, object>)data).ContainsKey(format);
        }

        public static bool GetDataPresent(object data, Type format, bool autoConvert)
        {
            return GetDataPresent(data, format.AssemblyQualifiedName, autoConvert);
        }

        public static object GetData(object data, string format, bool autoConvert)
        {
            return ((IDictionary<string, object>)data).TryGetValue(format, out var value) ? value : null;
        }

        public static object GetData(object data, Type format, bool autoConvert)
        {
            return GetData(data, format.AssemblyQualifiedName, autoConvert);
        }

        public static string[] GetFormats(object data, bool autoConvert)
        {
            return ((IDictionary<string, object>)data).Keys.ToArray();
        }
    }
}
