/*
 * Shows one bit of a flags enum as a yes/no choice in a combo box and keeps it in step with a
 * two-way bound Value. New values come in through OnValueChanged, which selects whether Flag is
 * present. User choices go out through ComboBox_SelectionChanged, which sets or clears only that
 * bit and writes a new enum to Value. Nothing happens in either direction until Flag holds an
 * enum.
 */
using TelneVia.Common.Localization;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace TelneVia.Common.Controls
{
    /// <summary>
    /// Interaction logic for EnumFlagComboBox.xaml
    /// </summary>
    public partial class EnumFlagComboBox : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object),
            typeof(EnumFlagComboBox), 
            new FrameworkPropertyMetadata { BindsTwoWayByDefault = true, 
                PropertyChangedCallback = new PropertyChangedCallback(OnValueChanged) });
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof(string),
            typeof(EnumFlagComboBox), new PropertyMetadata(""));
        public static readonly DependencyProperty ShowLabelProperty = DependencyProperty.Register("ShowLabel", typeof(bool),
            typeof(EnumFlagComboBox), new PropertyMetadata(true));
        public static readonly DependencyProperty FlagProperty = DependencyProperty.Register("Flag", typeof(object),
            typeof(EnumFlagComboBox));
        public object Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public string Label { get => (string)GetValue(LabelProperty); set => SetValue(LabelProperty, value); }
        public bool ShowLabel { get => (bool)GetValue(ShowLabelProperty); set => SetValue(ShowLabelProperty, value); }
        public object Flag { get => GetValue(FlagProperty); set => SetValue(FlagProperty, value); }
        public EnumFlagComboBox()
        {
            InitializeComponent();
            DataContextChanged += (s, e) =>
            {
                // Runs on every data context change but fills Label only while it is blank, so a
                // label given in markup or already generated is kept.
                if(ShowLabel && string.IsNullOrWhiteSpace(Label) && Flag != null)
                {
                    // Nested types print with '+', so it becomes a dot before splitting; for a
                    // flag Fast of type Ns.Outer+Kind the name becomes Ns.Outer.Kind, is cut to
                    // Outer.Kind, and the key is Outer.Kind.Fast.
                    string typeName = Flag.GetType().ToString().Replace('+', '.');
                    if(typeName.Contains("."))
                    {
                        string[] parts = typeName.Split('.');
                        if(parts.Length > 2)
                            typeName = parts[parts.Length - 2] + "." + parts.Last();
                    }

                    Label = LocalizationProvider.Localize($"{typeName}.{Flag}");
                }
            };
        }
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EnumFlagComboBox control = d as EnumFlagComboBox;
            if(control == null || e.NewValue == e.OldValue || e.NewValue == null || !e.NewValue.GetType().IsEnum || !(control.Flag is Enum))
                return;

            // SelectedValue is a bool, true when all of Flag's bits are in the new value; a zero
            // Flag always reads as set.
            control.cbo.SelectedValue = (e.NewValue as Enum).HasFlag(control.Flag as Enum);
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            if(cb == null)
                return;

            if(!(cb.SelectedValue is bool isSet))
                return;
            Enum value = Value as Enum;
            if(value == null)
                return;
            Enum flag = Flag as Enum;
            if(flag == null)
                return;
            // Value is rewritten only when the choice disagrees with the current bit, so a
            // selection made by the callback leaves Value untouched.
            if((isSet && !value.HasFlag(flag)) || (!isSet && value.HasFlag(flag)))
            {
                // Bitwise work is done on the underlying integer type and then boxed back into the
                // enum type; Value 5 with Flag 2 chosen true gives 5 | 2 = 7, and with Flag 4
                // chosen false gives 5 & ~4 = 1.
                var valType = Enum.GetUnderlyingType(Value.GetType());
                dynamic ret = Convert.ChangeType(Value, valType);
                dynamic f = Convert.ChangeType(Flag, valType);
                if(isSet)
                    ret |= f;
                else
                    ret &= ~f;

                Value = Enum.ToObject(Value.GetType(), ret);
            }
        }
    }
}
