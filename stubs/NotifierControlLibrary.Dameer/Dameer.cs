// Stands in for NotifierControlLibrary.Dameer.Dameer of the Dameer control library, which is not
// available here: a box that edits the time of day (HH:mm) of a DateTime value.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace NotifierControlLibrary.Dameer
{
    /// <summary>
    /// Shows the hours and minutes of Value as HH:mm. The typed time becomes the time of day of Value
    /// (its date is kept) when Enter is pressed or the focus leaves the box.
    /// </summary>
    public class Dameer : Control
    {
        private const string TimeFormat = "HH:mm";

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(DateTime), typeof(Dameer),
                new FrameworkPropertyMetadata(DateTime.MinValue, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnValueChanged));

        private readonly TextBox _textBox;

        static Dameer()
        {
            // The inner text box takes the focus, so the box itself is never a tab stop.
            FocusableProperty.OverrideMetadata(typeof(Dameer), new FrameworkPropertyMetadata(false));
        }

        public Dameer()
        {
            _textBox = new TextBox();
            _textBox.MaxLength = TimeFormat.Length;
            _textBox.Text = Value.ToString(TimeFormat, CultureInfo.InvariantCulture);
            AddVisualChild(_textBox);
        }

        public DateTime Value
        {
            get { return (DateTime)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dameer = (Dameer)d;
            dameer._textBox.Text = ((DateTime)e.NewValue).ToString(TimeFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Takes H:mm or HH:mm as the new time of day; any other text gives way to the Value.
        /// </summary>
        private void CommitText()
        {
            DateTime typed;
            if (DateTime.TryParseExact(_textBox.Text.Trim(), new[] { "H:mm", TimeFormat }, CultureInfo.InvariantCulture,
                DateTimeStyles.None, out typed))
            {
                Value = Value.Date + typed.TimeOfDay;
            }
            _textBox.Text = Value.ToString(TimeFormat, CultureInfo.InvariantCulture);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Enter)
            {
                CommitText();
            }
        }

        protected override void OnPreviewLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnPreviewLostKeyboardFocus(e);
            if (e.OldFocus == _textBox)
            {
                CommitText();
            }
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _textBox;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            _textBox.Measure(constraint);
            return _textBox.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _textBox.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }
    }
}
