/*
 * Binds one bit of a flags enum Value to a radio button named rdo. OnValueChanged checks or
 * unchecks rdo from the new Value. Both rdo_Checked and rdo_Unchecked go through CheckedChanged,
 * which sets or clears the bit and records the state in IsChecked, whose CLR setter is private.
 * Setting rdo.IsChecked in the callback raises those same events, so IsChecked follows outside
 * changes to Value as well.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TelneVia.Common.Controls
{
    /// <summary>
    /// Interaction logic for EnumFlagRadioButton.xaml
    /// </summary>
    public partial class EnumFlagRadioButton : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(EnumFlagRadioButton), 
            new FrameworkPropertyMetadata { BindsTwoWayByDefault = true, PropertyChangedCallback = new PropertyChangedCallback(OnValueChanged) });
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof(string), typeof(EnumFlagRadioButton), new PropertyMetadata(""));
        public static readonly DependencyProperty FlagProperty = DependencyProperty.Register("Flag", typeof(object), typeof(EnumFlagRadioButton));
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(EnumFlagRadioButton));

        public object Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public string Label { get => (string)GetValue(LabelProperty); set => SetValue(LabelProperty, value); }
        public object Flag { get => GetValue(FlagProperty); set => SetValue(FlagProperty, value); }
        public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); private set => SetValue(IsCheckedProperty, value); }

        public EnumFlagRadioButton()
        {
            InitializeComponent();
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EnumFlagRadioButton control = d as EnumFlagRadioButton;
            // The is Enum test also rejects a null Value, so clearing Value leaves rdo as it was.
            if(control == null || e.NewValue == e.OldValue || !(e.NewValue is Enum) || !(control.Flag is Enum))
                return;

            control.rdo.IsChecked = (e.NewValue as Enum).HasFlag(control.Flag as Enum);
        }

        private void CheckedChanged(bool setFlag)
        {
            Enum value = Value as Enum;
            if(value == null)
                return;
            Enum flag = Flag as Enum;
            if(flag == null)
                return;
            // Value is rewritten only when the bit disagrees with setFlag, so events raised by the
            // callback change only IsChecked; unchecking Flag 4 with Value 6 gives 6 & ~4 = 2.
            if((setFlag && !value.HasFlag(flag)) || (!setFlag && value.HasFlag(flag)))
            {
                var valType = Enum.GetUnderlyingType(Value.GetType());
                dynamic ret = Convert.ChangeType(Value, valType);
                dynamic f = Convert.ChangeType(Flag, valType);
                if(setFlag)
                    ret |= f;
                else
                    ret &= ~f;

                Value = Enum.ToObject(Value.GetType(), ret);
            }
            // Not reached when Value or Flag is not an enum, so IsChecked then keeps its previous
            // state.
            IsChecked = setFlag;
        }

        private void rdo_Checked(object sender, RoutedEventArgs e)
        {
            CheckedChanged(true);
        }

        private void rdo_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckedChanged(false);
        }
    }
}
