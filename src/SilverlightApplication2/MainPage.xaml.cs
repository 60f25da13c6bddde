/*
 * Sets up the main page and the sample data and drag-and-drop pieces around a Telerik schedule
 * view. MainPage switches the drag-drop manager to unified execution before its XAML is built.
 * ViewModel fills several appointment collections, one of them grouped by room through
 * AppointmentGroup, all timed relative to today. DataConverterAppointments offers the dragged
 * appointments of a schedule-view payload under Appointment's assembly-qualified name.
 * ScheduleViewDragDropBehavior requests Appointment data with conversion allowed and turns it into
 * occurrences for a drop.
 */
namespace SilverlightApplication2
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;
    using System.Collections.ObjectModel;

    using Telerik.Windows.Controls.ScheduleView;
    using Telerik.Windows.Controls.TreeView;
    using Telerik.Windows.Controls.DragDrop;
    using Telerik.Windows.DragDrop.Behaviors;
    using Telerik.Windows.Controls;

    public partial class MainPage : UserControl
    {
        #region PUBLIC CONSTRUCTORS

        public MainPage()
        {
            // Set before InitializeComponent, so it is already in effect when the page's controls
            // are created from XAML.
            RadDragAndDropManager.ExecutionMode = DragExecutionMode.UnifiedProcess;
            InitializeComponent();
        }

        #endregion

    }

    public class ViewModel
    {
        public ObservableCollection<Appointment> Appointments1 { get; private set; }

        public ObservableCollection<Appointment> Appointments2 { get; private set; }

        public ObservableCollection<Appointment> Appointments3 { get; private set; }

        public ObservableCollection<AppointmentGroup> Appointments4 { get; private set; }

        public ViewModel()
        {
            // Every start and end is an hour offset from midnight of the current local day. For
            // example, Appointment 1 runs from 02:00 to 03:00 today.
            DateTime today = DateTime.Today;

            Appointments1 = new ObservableCollection<Appointment>
            {
                new Appointment { Subject = "Appointment 1", Start = today.AddHours(2), End = today.AddHours(3) },
                new Appointment { Subject = "Appointment 2", Start = today.AddHours(3), End = today.AddHours(4) },
                new Appointment { Subject = "Appointment 3", Start = today.AddHours(4), End = today.AddHours(5) }
            };

            // Appointment 4 has the same 03:00–04:00 slot as Appointment 2, but it is in a
            // separate collection.
            Appointments2 = new ObservableCollection<Appointment>
            {
                new Appointment { Subject = "Appointment 4", Start = today.AddHours(3), End = today.AddHours(4) }
            };

            Appointments3 = new ObservableCollection<Appointment>
            {
                new Appointment { Subject = "Custom Appointment 5", Start = today.AddHours(5), End = today.AddHours(6) }
            };

            // Each of the three rooms holds two appointments that both take the 05:00–06:00 slot.
            Appointments4 = new ObservableCollection<AppointmentGroup>
            {
                new AppointmentGroup
                    {
                        Title = "Room 1",
                        Appointments = new ObservableCollection<Appointment>
                        {
                            new Appointment { Subject = "Appointment 6", Start = today.AddHours(5), End = today.AddHours(6) },
                            new Appointment { Subject = "Appointment 7", Start = today.AddHours(5), End = today.AddHours(6) }
                        }
                    },
                new AppointmentGroup
                    {
                        Title = "Room 2",
                        Appointments = new ObservableCollection<Appointment>
                        {
                            new Appointment { Subject = "Appointment 8", Start = today.AddHours(5), End = today.AddHours(6) },
                            new Appointment { Subject = "Appointment 9", Start = today.AddHours(5), End = today.AddHours(6) }
                        }
                    },
                new AppointmentGroup
                    {
                        Title = "Room 3",
                        Appointments = new ObservableCollection<Appointment>
                        {
                            new Appointment { Subject = "Appointment 10", Start = today.AddHours(5), End = today.AddHours(6) },
                            new Appointment { Subject = "Appointment 11", Start = today.AddHours(5), End = today.AddHours(6) }
                        }
                    },
            };
        }

    }

    public class AppointmentGroup
    {
        public string Title { get; set; }

        public ObservableCollection<Appointment> Appointments { get; set; }

        public override string ToString()
        {
            // Needs Appointments to be set, or reading Count throws. For example, Room 1 with two
            // appointments gives "Room 1 Count:2".
            return string.Format("{0} Count:{1}", this.Title, this.Appointments.Count);
        }
    }

    public class ScheduleViewDragDropBehavior : Telerik.Windows.Controls.ScheduleViewDragDropBehavior
    {
        /// <summary>
        /// When the drag data holds no Appointment data, returns an empty sequence instead of null,
        /// so callers can always enumerate the result.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<IOccurrence> ConvertDraggedData(object data)
        {
            // The third argument allows the data to be obtained through conversion, not only when
            // it is stored directly as Appointment.
            if (DataObjectHelper.GetDataPresent(data, typeof(Appointment), true))
            {
                var dragDatas = DataObjectHelper.GetData(data, typeof(Appointment), true) as System.Collections.IEnumerable;
                // Keeps only the elements that implement IOccurrence and silently drops any
                // others. The filter runs lazily, each time the result is enumerated.
                return dragDatas.OfType<IOccurrence>();
            }
            
            return System.Linq.Enumerable.Empty<IOccurrence>();
        }
    }

    public class DataConverterAppointments : DataConverter
    {
        public override object ConvertTo(object data, string format)
        {
            // Conversion is disabled for this check, so only a payload stored natively in the
            // schedule-view format is used.
            if (DataObjectHelper.GetDataPresent(data, ScheduleViewDragDropPayload.PayloadFormat, false))
            {
                ScheduleViewDragDropPayload dragDropPayload = DataObjectHelper.GetData(data, ScheduleViewDragDropPayload.PayloadFormat, false) as ScheduleViewDragDropPayload;
                return dragDropPayload.DraggedAppointments;
            }

            // Null means the data could not be converted to the requested format.
            return null;
        }

        public override string[] GetConvertToFormats()
        {
            // Appointment's assembly-qualified name is the only format this converter says it can
            // produce.
            return new string[] { typeof(Appointment).AssemblyQualifiedName };
        }
    }
}
