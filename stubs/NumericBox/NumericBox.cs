// Stands in for NumericBox.NumericBox of the NumericBox control library, which is not available here:
// an integer-only text box with the members the tools use.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace NumericBox
{
    /// <summary>
    /// A text box that takes whole numbers between Minimum and Maximum. The typed text becomes the
    /// Value when Enter is pressed or the focus leaves the box; Up and Down step the Value by one.
    /// </summary>
    public class NumericBox : Control
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(int), typeof(NumericBox),
                new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnValueChanged, CoerceValueToRange));

        public static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<int>), typeof(NumericBox));

        private readonly TextBox _textBox;
        private int _minimum;
        private int _maximum = 255;

        static NumericBox()
        {
            // The inner text box takes the focus, so the box itself is never a tab stop.
            FocusableProperty.OverrideMetadata(typeof(NumericBox), new FrameworkPropertyMetadata(false));
        }

        public NumericBox()
        {
            _textBox = new TextBox();
            _textBox.Text = Value.ToString(CultureInfo.InvariantCulture);
            _textBox.PreviewTextInput += TextBox_PreviewTextInput;
            AddVisualChild(_textBox);
        }

        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public int Minimum
        {
            get { return _minimum; }
            set
            {
                _minimum = value;
                CoerceValue(ValueProperty);
            }
        }

        public int Maximum
        {
            get { return _maximum; }
            set
            {
                _maximum = value;
                CoerceValue(ValueProperty);
            }
        }

        /// <summary>
        /// The most digits that can be typed (0: no limit).
        /// </summary>
        public int MaxCharLenght
        {
            get { return _textBox.MaxLength; }
            set { _textBox.MaxLength = value; }
        }

        public event RoutedPropertyChangedEventHandler<int> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        /// <summary>
        /// Puts the keyboard focus in the text box.
        /// </summary>
        public new bool Focus()
        {
            return _textBox.Focus();
        }

        private static object CoerceValueToRange(DependencyObject d, object baseValue)
        {
            var box = (NumericBox)d;
            return Math.Max(box._minimum, Math.Min(box._maximum, (int)baseValue));
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (NumericBox)d;
            // The text is set first: a ValueChanged handler may set the Value again.
            box._textBox.Text = ((int)e.NewValue).ToString(CultureInfo.InvariantCulture);
            box.RaiseEvent(new RoutedPropertyChangedEventArgs<int>((int)e.OldValue, (int)e.NewValue, ValueChangedEvent));
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            foreach (char c in e.Text)
            {
                if (!char.IsDigit(c))
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Takes the typed text as the Value; text that is no number gives way to the Value.
        /// </summary>
        private void CommitText()
        {
            int typed;
            if (int.TryParse(_textBox.Text, NumberStyles.None, CultureInfo.InvariantCulture, out typed))
            {
                Value = typed;
            }
            _textBox.Text = Value.ToString(CultureInfo.InvariantCulture);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Enter)
            {
                CommitText();
            }
            else if (e.Key == Key.Up || e.Key == Key.Down)
            {
                CommitText();
                Value += (e.Key == Key.Up) ? 1 : -1;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Runs before the handlers set on the box, so they read the Value just typed.
        /// </summary>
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
