/*
 * Lays out a day's appointment controls in a grid whose rows are the visible times and whose
 * columns hold overlapping appointments side by side. Assigning the visible times rebuilds one row
 * per time, using the shared size group names that DiaryDayHoursContainer gives its rows, and
 * marks the layout dirty, as does adding or removing a child. The next measure pass then does the
 * placement. It sorts the appointments by start and counts how many cover each row to fix the
 * column count. It then puts each appointment in the first free column of its starting row, with a
 * row span reaching its end and a column span narrowed by its overlaps.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Pridabex.Windows.Controls
{
    public class DiaryDayAppointmentContainer : Grid
    {
        /// <summary>
        /// Dirty flag: starts true so the first measure lays out, is set again on child or hour
        /// changes, and is cleared only by MeasureOverride after recalculating.
        /// </summary>
        private bool _updateindex = true;

        /// <summary>
        /// Ordered visible times, where index i is grid row i; it must be assigned before a measure
        /// pass with children, because the recalculation reads it directly.
        /// </summary>
        private ObservableCollection<TimeSpan> _visibleHours;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            _updateindex = true;
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
        }

        /// <summary>
        /// Replaces the times and rebuilds RowDefinitions, one per time, named HOURROWDEF0,
        /// HOURROWDEF1 and so on by position, the same names DiaryDayHoursContainer uses, so within
        /// a shared size scope matching rows get equal heights.
        /// </summary>
        internal ObservableCollection<TimeSpan> VisiblesHours
        {
            set
            {
                _visibleHours = value;
                RowDefinitions.Clear();

                foreach (var item in _visibleHours)
                {
                    var rd = new RowDefinition();
                    RowDefinitions.Add(rd);
                    rd.SharedSizeGroup = String.Format("HOURROWDEF{0}", RowDefinitions.IndexOf(rd));
                }

                _updateindex = true;
            }
        }

        /// <summary>
        /// Time-of-day interval; the constructor clamps an end earlier than the beginning to the
        /// beginning, so a slot never runs backwards.
        /// </summary>
        struct TimeSlot
        {
            TimeSpan _beginning;
            TimeSpan _end;

            public TimeSlot(TimeSpan beginning, TimeSpan end)
            {
                _beginning = beginning;
                _end = end;

                if (end < beginning)
                {
                    _end = beginning;
                }
            }

            public TimeSpan Beginning { get => _beginning; set => _beginning = value; }
            public TimeSpan End { get => _end; set => _end = value; }

            /// <summary>
            /// Inclusive at both ends: 9:00-10:00 and 10:00-11:00 intersect because both contain
            /// 10:00.
            /// </summary>
            public bool IntersectsWith(TimeSlot slot)
            {
                return (slot.Beginning <= End && slot.End >= Beginning);
            }

        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            return base.ArrangeOverride(arrangeSize);
        }

        /// <summary>
        /// Recalculates placement only when the dirty flag is set, then lets Grid measure with the
        /// new row and column assignments.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            if (_updateindex)
            {
                ReCalculeControls();
                _updateindex = false;
            }

            return base.MeasureOverride(constraint);
        }

        /// <summary>
        /// Assigns Grid row, row span, column and column span to each child; with no children it
        /// only removes the columns.
        /// </summary>
        private void ReCalculeControls()
        {

            if(this.Children.Count == 0)
            {
                this.ColumnDefinitions.Clear();
                return;
            }

            // Keys are full start DateTimes, so Values come out in start order; a key already
            // taken throws ArgumentException and the key is pushed 1 ms later until free, e.g. two
            // 9:00 appointments get keys 9:00:00.000 and 9:00:00.001, while the appointments
            // themselves are unchanged.
            var appoints = new SortedList<DateTime, DiaryDayAppointment>(this.Children.Count);

            foreach (var current in this.Children)
            {
                var diaryAppoint = current as DiaryDayAppointment;

                var beginning = diaryAppoint.Beginning;

                bool done = false;

                while (!done)
                {
                    try
                    {
                        appoints.Add(beginning, diaryAppoint);
                        done = true;
                    }
                    catch (ArgumentException)
                    {
                        beginning = beginning.AddMilliseconds(1);
                    }

                }
            }

            // Per visible time, how many appointments cover that row.
            var collisions = new Dictionary<TimeSpan, int>(_visibleHours.Count);

            var collisionMatrix = new Dictionary<TimeSpan, List<bool>>();

            foreach (var item in _visibleHours)
            {
                collisions.Add(item, 0);
            }

            foreach (DiaryDayAppointment o in appoints.Values)
            {
                // Looks for the row i with times[i] <= start < times[i+1]; a start before the
                // first time or at or after the last matches no row, so that appointment adds no
                // counts and its Grid row and column are left unchanged.
                for (int i = 0; i < _visibleHours.Count - 1; i++)
                {
                    if (_visibleHours[i] <= o.Beginning.TimeOfDay)
                    {
                        if (_visibleHours[i+1] > o.Beginning.TimeOfDay)
                        {

                            int j = i;

                            try
                            {
                                // Counts every row from the start row while its time is before the
                                // end time of day, and the empty catch ends the walk once j passes
                                // the last time; with times 9:00, 9:30, 10:00 an appointment
                                // 9:00-10:00 counts rows 9:00 and 9:30 but not 10:00.
                                while (_visibleHours[j] < o.End.TimeOfDay)
                                {
                                    collisions[_visibleHours[j]]++;
                                    j++;
                                }
                            }
                            catch(Exception)
                            {

                            }

                            break;
                        }
                    }
                }
            }

            // Column count is the largest per-row count, at least 1: 9:00-10:00 and 9:30-10:30
            // both cover row 9:30, giving 2 columns.
            int columns = 0;

            foreach (int v in collisions.Values)
            {
                if (v > columns)
                    columns = v;
            }

            if (columns == 0)
            {
                columns = 1;
            }

            // collisionMatrix[time][column] records whether that column is taken in that row;
            // every cell starts free.
            foreach (TimeSpan ts in _visibleHours)
            {
                var l = new List<bool>(columns);

                for(int i = 0; i < columns; i++)
                {
                    l.Add(false);
                }

                collisionMatrix.Add(ts, l);
            }

            this.ColumnDefinitions.Clear();

            for (int i = 0; i < columns; i++)
            {
                var cd = new ColumnDefinition();
                this.ColumnDefinitions.Add(cd);
            }

            foreach (DiaryDayAppointment o in appoints.Values)
            {
                for (int i = 0; i < _visibleHours.Count - 1; i++)
                {
                    if (_visibleHours[i] <= o.Beginning.TimeOfDay)
                    {
                        if (_visibleHours[i + 1] > o.Beginning.TimeOfDay)
                        {
                            // Only the starting row is checked for a free column, and since
                            // appointments arrive in start order, earlier ones have already
                            // claimed their columns.
                            int column = FindFirstFree(collisionMatrix[_visibleHours[i]]);

                            Grid.SetColumn(o, column);

                            var tryToFind = DirectCollisionList(o);

                            // Span starts at full width and loses one column for each direct
                            // overlap that itself directly overlaps at least columns - 1 others;
                            // in the two-column example each appointment's single overlap has 1
                            // collision (>= 1), so both get span 1, while an appointment
                            // overlapping nothing spans both columns.
                            var spancol = columns;

                            foreach (var dco in tryToFind)
                            {
                                if (DirectCollision(dco) >= columns - 1)
                                {
                                    spancol--;
                                }
                            }

                            tryToFind.Clear();

                            // When the span falls to zero or below, the column span is set to 1.
                            if(spancol > 0)
                            {
                                Grid.SetColumnSpan(o, spancol);
                            }
                            else
                            {
                                Grid.SetColumnSpan(o, 1);
                            }

                            int j = i;
                            try
                            {
                                // Marks the chosen column as taken in every row the appointment
                                // covers, using the same walk as the counting pass.
                                while (_visibleHours[j] < o.End.TimeOfDay)
                                {
                                    collisionMatrix[_visibleHours[j]][column] = true;
                                    j++;
                                }
                            }
                            catch (Exception)
                            {

                            }

                            Grid.SetRow(o, i);
                            // The row span is the number of covered rows; when the end time of day
                            // is not after the start row's time, j stays equal to i and the
                            // existing span is kept.
                            if ((j - i) > 0)
                            {
                                Grid.SetRowSpan(o, (j - i));
                            }

                            break;
                        }
                    }
                }
            }

            appoints.Clear();

        }

        /// <summary>
        /// Returns the lowest free index; a fully taken row yields 0, so the appointment shares
        /// column 0.
        /// </summary>
        private int FindFirstFree(List<bool> list)
        {

            for(int i = 0; i < list.Count; i++)
            {
                if (!list[i])
                {
                    return i;
                }
            }

            return 0;
        }

        // Returns the number of elements that share hours between "Beginning" and "End" from slot
        private int AppointsIntersectsWith(TimeSlot slot)
        {

            // Only time of day is compared, so dates are ignored, and bounds are inclusive.
            int ret = 0;
            foreach(var o in this.Children)
            {
                var diaryAppoint = o as DiaryDayAppointment;
                var appointSlot = new TimeSlot(diaryAppoint.Beginning.TimeOfDay,diaryAppoint.End.TimeOfDay);

                if (slot.IntersectsWith(appointSlot))
                    ret++;
            }

            return ret;
        }

        /// <summary>
        /// Counts other children that overlap appoint after its own slot is shrunk by 1 ms at each
        /// end, so an appointment ending exactly when this one starts, or starting when it ends, is
        /// not counted despite the inclusive IntersectsWith.
        /// </summary>
        private int DirectCollision(DiaryDayAppointment appoint)
        {
            int ret = 0;

            TimeSpan oneMillisec = new TimeSpan(0, 0, 0, 0, 1);
            var innerSlot = new TimeSlot(appoint.Beginning.TimeOfDay.Add(oneMillisec), appoint.End.TimeOfDay.Subtract(oneMillisec));

            foreach (var o in this.Children)
            {
                var diaryAppoint = o as DiaryDayAppointment;
                if (appoint != diaryAppoint)
                {
                    var appointSlot = new TimeSlot(diaryAppoint.Beginning.TimeOfDay, diaryAppoint.End.TimeOfDay);

                    if (innerSlot.IntersectsWith(appointSlot))
                        ret++;
                }
                
            }

            return ret;
        }

        /// <summary>
        /// Same test as DirectCollision, but returns the overlapping children instead of their
        /// count.
        /// </summary>
        private List<DiaryDayAppointment> DirectCollisionList(DiaryDayAppointment appoint)
        {
            var ret = new List<DiaryDayAppointment>();

            TimeSpan oneMillisec = new TimeSpan(0, 0, 0,0,1);
            var innerSlot = new TimeSlot(appoint.Beginning.TimeOfDay.Add(oneMillisec), appoint.End.TimeOfDay.Subtract(oneMillisec));

            foreach (var o in this.Children)
            {
                var diaryAppoint = o as DiaryDayAppointment;
                if (appoint != diaryAppoint)
                {
                    var appointSlot = new TimeSlot(diaryAppoint.Beginning.TimeOfDay, diaryAppoint.End.TimeOfDay);

                    if (innerSlot.IntersectsWith(appointSlot))
                    {
                        ret.Add(diaryAppoint);
                    }
                }

            }

            return ret;
        }

    }



}
