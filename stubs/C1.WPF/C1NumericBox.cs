// Stand-in for ComponentOne's C1NumericBox (C1.WPF.4), written from InventoryPlus's callers: a box holding a double
// Value that the user types as text. Typed text that parses in the control's language becomes the Value at once,
// kept within Minimum..Maximum; on leaving the box the text is shown again from the Value (with Format, if set).
// ValueChanged reports each change with the old and new value.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF
{
    /// <summary>
    /// The box has no up and down buttons, and arrow keys do not step the Value; ComponentOne's
    /// numeric box has spin buttons for stepping the value.
    /// </summary>
    public class C1NumericBox : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(double), typeof(C1NumericBox),
            new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            "Minimum", typeof(double), typeof(C1NumericBox), new PropertyMetadata(double.MinValue, OnRangeChanged));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            "Maximum", typeof(double), typeof(C1NumericBox), new PropertyMetadata(double.MaxValue, OnRangeChanged));

        public static readonly DependencyProperty FormatProperty = DependencyProperty.Register(
            "Format", typeof(string), typeof(C1NumericBox), new PropertyMetadata(null, (d, e) => ((C1NumericBox)d).ShowValue()));

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            "IsReadOnly", typeof(bool), typeof(C1NumericBox), new PropertyMetadata(false, (d, e) => ((C1NumericBox)d)._text.IsReadOnly = (bool)e.NewValue));

        private readonly C1TextBoxBase _text = new C1TextBoxBase();
        private bool _typing;

        public C1NumericBox()
        {
            Content = _text;
            _text.TextChanged += (s, e) => ReadText();
            _text.LostKeyboardFocus += (s, e) => ShowValue();
            ShowValue();
        }

        public event EventHandler<PropertyChangedEventArgs<double>> ValueChanged;

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public string Format
        {
            get { return (string)GetValue(FormatProperty); }
            set { SetValue(FormatProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        private CultureInfo Culture
        {
            get { return Language != null ? Language.GetSpecificCulture() : CultureInfo.CurrentCulture; }
        }

        private void ReadText()
        {
            double typed;
            if (_typing || !double.TryParse(_text.Text, NumberStyles.Number, Culture, out typed))
                return;
            _typing = true;
            Value = typed;
            _typing = false;
        }

        private void ShowValue()
        {
            _typing = true;
            _text.Text = Value.ToString(string.IsNullOrEmpty(Format) ? "G" : Format, Culture);
            _typing = false;
        }

        private static object CoerceValue(DependencyObject d, object value)
        {
            var box = (C1NumericBox)d;
            return Math.Max(box.Minimum, Math.Min(box.Maximum, (double)value));
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (C1NumericBox)d;
            if (!box._typing)
                box.ShowValue();
            if (box.ValueChanged != null)
                box.ValueChanged(box, new PropertyChangedEventArgs<double>((double)e.OldValue, (double)e.NewValue));
        }
    }
}
