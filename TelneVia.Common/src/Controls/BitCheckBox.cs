/*
 * Binds a check box to one bit of an unsigned 32-bit mask: Value holds the mask and Bit picks the
 * bit index. A change to Value sets IsChecked from that bit. A user check or uncheck goes through
 * CheckedChanged, which sets or clears only that bit in Value, and the two-way binding carries the
 * new mask back. IsReadOnly blocks focus, hit testing, mouse and key input, and keeps check
 * changes from reaching Value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TelneVia.Common.Controls
{
    public class BitCheckBox : CheckBox
    {
        public uint Value
        {
            get { return (uint)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public int Bit
        {
            get { return (int)GetValue(BitProperty); }
            set { SetValue(BitProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// Bit should lie in 0..31, because C# masks a uint shift count to its low five bits, so 32
        /// selects bit 0 again.
        /// </summary>
        public static readonly DependencyProperty BitProperty =
            DependencyProperty.Register("Bit", typeof(int), typeof(BitCheckBox));

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(uint), typeof(BitCheckBox),
            new FrameworkPropertyMetadata() { BindsTwoWayByDefault = true, PropertyChangedCallback = OnValueChanged });

        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(BitCheckBox), new PropertyMetadata(false, OnIsReadOnlyChanged));

        public BitCheckBox()
        {
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BitCheckBox bit = d as BitCheckBox;
            if (bit != null && e.NewValue != e.OldValue && e.NewValue != null)
            {
                uint v = Convert.ToUInt32(e.NewValue);
                // Example: Value 5 (binary 101) with Bit 2 gives 5 & 4 = 4, so the box is checked;
                // with Bit 1 it gives 5 & 2 = 0, so it is unchecked.
                bit.IsChecked = ((v & (1u << bit.Bit)) != 0);
            }
        }

        private static void OnIsReadOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BitCheckBox bit = d as BitCheckBox;
            if (bit != null)
            {
                // Both are turned off so the box can be neither clicked nor tabbed to; the preview
                // handlers below swallow any input that still arrives.
                bit.Focusable = !Convert.ToBoolean(e.NewValue);
                bit.IsHitTestVisible = !Convert.ToBoolean(e.NewValue);
            }
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            if (IsReadOnly)
            {
                e.Handled = true;
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (IsReadOnly)
            {
                e.Handled = true;
            }
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            if (!IsReadOnly)
            {
                base.OnChecked(e);
                CheckedChanged(true);
            }
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            if (!IsReadOnly)
            {
                base.OnUnchecked(e);
                CheckedChanged(false);
            }
        }

        protected void CheckedChanged(bool setBit)
        {
            // Value is written only when the bit differs, so the IsChecked update made by
            // OnValueChanged, which comes back through here, does not write Value again. Example:
            // Value 5 with Bit 1, checked, gives 5 | 2 = 7; Value 5 with Bit 0, unchecked, gives 5
            // & ~1 = 4.
            bool flagSet = ((Value & (1u << Bit)) != 0);
            if ((setBit && !flagSet) || (!setBit && flagSet))
            {
                if (setBit)
                {
                    Value |= (1u << Bit);
                }
                else
                {
                    Value &= ~(1u << Bit);
                }
            }
        }
    }
}
