// Stand-in for ComponentOne's C1DateTimePicker (C1.WPF.DateTimeEditors.4), written from InventoryPlus's callers:
// wraps a WPF DatePicker. DateTime (nullable) is the value, kept between MinDate and MaxDate; DateTimeChanged reports
// each change. A date the user picks replaces the date part; with EditMode DateTime the time of day already held is
// kept, with EditMode Date the picked date is taken at midnight.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace C1.WPF.DateTimeEditors
{
    /// <summary>
    /// This stub has no Time mode, and neither mode shows a time editor; ComponentOne's picker also
    /// has a Time mode and shows a time editor beside the date.
    /// </summary>
    public enum C1DateTimePickerEditMode
    {
        DateTime,
        Date
    }

    public class C1DateTimePicker : UserControl
    {
        public static readonly DependencyProperty DateTimeProperty = DependencyProperty.Register(
            "DateTime", typeof(System.DateTime?), typeof(C1DateTimePicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnDateTimeChanged, CoerceDateTime));

        public static readonly DependencyProperty MinDateProperty = DependencyProperty.Register(
            "MinDate", typeof(System.DateTime), typeof(C1DateTimePicker), new PropertyMetadata(System.DateTime.MinValue, OnRangeChanged));

        public static readonly DependencyProperty MaxDateProperty = DependencyProperty.Register(
            "MaxDate", typeof(System.DateTime), typeof(C1DateTimePicker), new PropertyMetadata(System.DateTime.MaxValue, OnRangeChanged));

        public static readonly DependencyProperty EditModeProperty = DependencyProperty.Register(
            "EditMode", typeof(C1DateTimePickerEditMode), typeof(C1DateTimePicker), new PropertyMetadata(C1DateTimePickerEditMode.DateTime));

        private readonly DatePicker _picker = new DatePicker();
        private bool _syncing;

        public C1DateTimePicker()
        {
            Content = _picker;
            _picker.SelectedDateChanged += (s, e) => ReadPicker();
        }

        public event EventHandler<NullablePropertyChangedEventArgs<System.DateTime>> DateTimeChanged;

        public System.DateTime? DateTime
        {
            get { return (System.DateTime?)GetValue(DateTimeProperty); }
            set { SetValue(DateTimeProperty, value); }
        }

        public System.DateTime MinDate
        {
            get { return (System.DateTime)GetValue(MinDateProperty); }
            set { SetValue(MinDateProperty, value); }
        }

        public System.DateTime MaxDate
        {
            get { return (System.DateTime)GetValue(MaxDateProperty); }
            set { SetValue(MaxDateProperty, value); }
        }

        public C1DateTimePickerEditMode EditMode
        {
            get { return (C1DateTimePickerEditMode)GetValue(EditModeProperty); }
            set { SetValue(EditModeProperty, value); }
        }

        private void ReadPicker()
        {
            if (_syncing)
                return;
            System.DateTime? picked = _picker.SelectedDate;
            if (picked.HasValue && EditMode == C1DateTimePickerEditMode.DateTime && DateTime.HasValue)
                picked = picked.Value.Date + DateTime.Value.TimeOfDay;
            _syncing = true;
            DateTime = picked;
            _syncing = false;
            // A date outside MinDate..MaxDate was moved inside the range: show the value actually held.
            if (_picker.SelectedDate != (DateTime.HasValue ? DateTime.Value.Date : (System.DateTime?)null))
                Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(ShowDate));
        }

        private void ShowDate()
        {
            _syncing = true;
            _picker.SelectedDate = DateTime.HasValue ? DateTime.Value.Date : (System.DateTime?)null;
            _syncing = false;
        }

        private static object CoerceDateTime(DependencyObject d, object value)
        {
            var picker = (C1DateTimePicker)d;
            var date = (System.DateTime?)value;
            if (!date.HasValue)
                return null;
            if (date.Value < picker.MinDate)
                return picker.MinDate;
            if (date.Value > picker.MaxDate)
                return picker.MaxDate;
            return date;
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(DateTimeProperty);
        }

        private static void OnDateTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (C1DateTimePicker)d;
            if (!picker._syncing)
                picker.ShowDate();
            if (picker.DateTimeChanged != null)
                picker.DateTimeChanged(picker, new NullablePropertyChangedEventArgs<System.DateTime>((System.DateTime?)e.OldValue, (System.DateTime?)e.NewValue));
        }
    }
}
