/*
 * Each test gets a fresh PageTests, so App starts anew, and the static drag mode is reset before
 * Start. Elements are looked up by the text the host prints: a control's x:Name, or an item's
 * ToString. Each drag goes through DragDropManager.DoDragDrop, which does the whole drop
 * synchronously. The assertions then read the view model's collections, which the controls share
 * by reference.
 */
namespace SilverlightApplication2.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.DragDrop;
    using Telerik.Windows.Controls.ScheduleView;
    using Telerik.Windows.DragDrop;
    using Xunit;

    public class PageTests
    {
        private readonly App app = new App();

        public PageTests()
        {
            // ExecutionMode is static and outlives a single test, so resetting it before Start
            // keeps the UnifiedProcess assertion from passing on a value left by an earlier test.
            RadDragAndDropManager.ExecutionMode = DragExecutionMode.Default;
            this.app.Start();
        }

        private ViewModel Model
        {
            // The page's root visual carries the view model as its DataContext; every list the
            // assertions read hangs off it.
            get { return (ViewModel)this.app.RootVisual.DataContext; }
        }

        [Fact]
        public void StartShowsTheViewModelsListsInTheSchedulerAndTheTrees()
        {
            Assert.Same(this.Model.Appointments1, ((RadScheduleView)this.Find("ScheduleView")).AppointmentsSource);
            Assert.Same(this.Model.Appointments2, ((RadTreeView)this.Find("TreeView1")).ItemsSource);
            Assert.Same(this.Model.Appointments3, ((RadTreeView)this.Find("TreeView2")).ItemsSource);
            // "Room 2 Count:2" is the text of the second room's container, and it changes when the
            // room's count changes, as the later tests show.
            Assert.Same(this.Model.Appointments4[1].Appointments, ((RadTreeViewItem)this.Find("Room 2 Count:2")).ItemsSource);
            Assert.Equal(DragExecutionMode.UnifiedProcess, RadDragAndDropManager.ExecutionMode);
        }

        [Fact]
        public void AnUnhandledErrorReachesThePageAsOneEscapedStatement()
        {
            // HtmlWindow.Eval writes its script to standard error, so redirecting that stream
            // captures the statement sent to the page.
            var console = new StringWriter();
            Console.SetError(console);

            // Run catches the exception and raises UnhandledException; the test only gets past
            // this line if a handler marks it Handled, because otherwise Run rethrows.
            this.app.Run(() => throw new InvalidOperationException("say \"hi\" \\ then\r\nmore"));

            var script = console.ToString().TrimEnd();
            // Escaping traced: each double quote becomes an apostrophe, one backslash becomes two,
            // and CR LF becomes the two characters backslash and n, so the input's say "hi" \
            // then, line break, more ends up as say 'hi' \\ then\nmore.
            Assert.StartsWith("throw new Error(\"Unhandled Error in Silverlight Application say 'hi' \\\\ then\\nmore", script);
            Assert.EndsWith("\");", script);
            Assert.DoesNotContain('\n', script);
        }

        [Fact]
        public void DraggingInsideABranchReordersIt()
        {
            // Both items sit in the first room, and the dragged one ends up in the place of the
            // item it was dropped on.
            Assert.True(this.Drag("Appointment 7", "Appointment 6"));

            Assert.Equal("Appointment 7, Appointment 6", Subjects(this.Model.Appointments4[0].Appointments));
        }

        [Fact]
        public void CopyingInsideATreeAddsACopy()
        {
            // Copy holds Ctrl, so DragCompleted would not remove the original; NotSame shows that
            // the second entry is a separate object rather than the same appointment inserted
            // twice.
            Assert.True(this.Drag("Custom Appointment 5", "TreeView2", true));

            Assert.Equal("Custom Appointment 5, Custom Appointment 5", Subjects(this.Model.Appointments3));
            Assert.NotSame(this.Model.Appointments3[0], this.Model.Appointments3[1]);
        }

        [Fact]
        public void DraggingIntoARoomMovesItThereAndExpandsIt()
        {
            // The first drop lands on a room and puts Appointment 4 last, while the second lands
            // on an item and puts the dragged appointment just before it; the room's text then
            // reads Count:4 instead of Count:2.
            Assert.True(this.Drag("Appointment 4", "Room 2 Count:2"));
            Assert.True(this.Drag("Custom Appointment 5", "Appointment 9"));

            Assert.Empty(this.Model.Appointments2);
            Assert.Empty(this.Model.Appointments3);
            Assert.Equal("Appointment 8, Custom Appointment 5, Appointment 9, Appointment 4", Subjects(this.Model.Appointments4[1].Appointments));
            Assert.True(((RadTreeViewItem)this.Find("Room 2 Count:4")).IsExpanded);
        }

        [Fact]
        public void DraggingOneOfSeveralSelectedItemsMovesThemAll()
        {
            var tree = (RadTreeView)this.Find("TreeView3");
            // The pressed item is already among these selected items, so DoDragDrop leaves the
            // selection alone and both of the room's appointments travel together.
            tree.SelectedItems.Add(this.Model.Appointments4[1].Appointments[0]);
            tree.SelectedItems.Add(this.Model.Appointments4[1].Appointments[1]);

            Assert.True(this.Drag("Appointment 9", "TreeView2"));

            Assert.Equal("Custom Appointment 5, Appointment 8, Appointment 9", Subjects(this.Model.Appointments3));
            Assert.Empty(this.Model.Appointments4[1].Appointments);
        }

        [Fact]
        public void ADropThatFitsNowhereIsRefused()
        {
            // A room is not an appointment, so the drop finds nothing of the destination's item
            // type, the helper returns no state and DoDragDrop reports false, leaving every list
            // untouched.
            Assert.False(this.Drag("Room 1 Count:2", "TreeView1"));

            Assert.Equal("Appointment 4", Subjects(this.Model.Appointments2));
            Assert.Equal(3, this.Model.Appointments4.Count);
        }

        [Fact]
        public void DraggingFromATreeIntoTheSchedulerMovesTheAppointment()
        {
            Assert.True(this.Drag("Appointment 9", "ScheduleView"));
            // RadScheduleView.Drop keeps only what the behavior converts to occurrences; a room
            // yields none, so the drop is refused.
            Assert.False(this.Drag("Room 1 Count:2", "ScheduleView"));

            Assert.Equal("Appointment 1, Appointment 2, Appointment 3, Appointment 9", Subjects(this.Model.Appointments1));
            Assert.Equal("Appointment 8", Subjects(this.Model.Appointments4[1].Appointments));
            Assert.Equal(3, this.Model.Appointments4.Count);
        }

        [Fact]
        public void DraggingFromTheSchedulerIntoATreeMovesOrCopiesTheAppointment()
        {
            Assert.True(this.Drag("Appointment 1", "TreeView1"));
            // Copying into a room leaves Appointment 2 in the scheduler, while the plain drag
            // above took Appointment 1 out of it.
            Assert.True(this.Drag("Appointment 2", "Room 3 Count:2", true));

            Assert.Equal("Appointment 4, Appointment 1", Subjects(this.Model.Appointments2));
            Assert.Equal("Appointment 2, Appointment 3", Subjects(this.Model.Appointments1));
            Assert.Equal("Appointment 10, Appointment 11, Appointment 2", Subjects(this.Model.Appointments4[2].Appointments));
            Assert.True(((RadTreeViewItem)this.Find("Room 3 Count:3")).IsExpanded);

            // After the two drags above, index 1 of the scheduler's list holds Appointment 3, so
            // Assert.Same shows that the room received that very object rather than a clone.
            var appointment = this.Model.Appointments1[1];
            // An ObservableCollection of IOccurrence makes IOccurrence the item type that is
            // inferred from the collection's IEnumerable of T, so a plain occurrence list still
            // accepts the appointment.
            var occurrences = new ObservableCollection<IOccurrence>();
            ((RadTreeViewItem)this.Find("Room 1 Count:2")).ItemsSource = occurrences;
            Assert.True(this.Drag("Appointment 3", "Room 1 Count:2"));
            Assert.Same(appointment, Assert.Single(occurrences));
        }

        private static string Subjects(IEnumerable<Appointment> appointments)
        {
            // string.Join calls Appointment.ToString on each item, and that returns its Subject.
            return string.Join(", ", appointments);
        }

        private System.Windows.FrameworkElement Find(string name)
        {
            // Uses the host's lookup by displayed text and takes the first match in page order.
            return Host.Program.Find(this.app.RootVisual, name);
        }

        private bool Drag(string from, string to, bool copy = false)
        {
            // Passing true stands for Ctrl held down, which turns the move into a copy.
            return DragDropManager.DoDragDrop(this.Find(from), this.Find(to), copy);
        }
    }
}
