/*
 * Shows as text whether one flag is set in Value: on each change of Value, DisplayValue becomes
 * DisplayValueSet or DisplayValueNotSet, which default to "Set" and "Not Set". Value does not bind
 * two-way by default, since the control only reads it. Label and Unit have no logic here and exist
 * only to be bound.
 */
using TelneVia.Common.Localization;
using System;
using System.Windows;
using System.Windows.Controls;

namespace TelneVia.Common.Controls
{
    /// <summary>
    /// Interaction logic for EnumFlagTextField.xaml
    /// </summary>
    public partial class EnumFlagTextField : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(EnumFlagTextField),
            new FrameworkPropertyMetadata { BindsTwoWayByDefault = false, PropertyChangedCallback = new PropertyChangedCallback(OnValueChanged) });
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof(string), typeof(EnumFlagTextField), new PropertyMetadata(""));
        public static readonly DependencyProperty UnitProperty = DependencyProperty.Register("Unit", typeof(string), typeof(EnumFlagTextField), new PropertyMetadata(""));
        public static readonly DependencyProperty FlagProperty = DependencyProperty.Register("Flag", typeof(object), typeof(EnumFlagTextField));
        public static readonly DependencyProperty DisplayValueProperty = DependencyProperty.Register("DisplayValue", typeof(string), typeof(EnumFlagTextField), new PropertyMetadata(""));
        public static readonly DependencyProperty DisplayValueSetProperty = DependencyProperty.Register("DisplayValueSet", typeof(string), typeof(EnumFlagTextField), new PropertyMetadata("Set"));
        public static readonly DependencyProperty DisplayValueNotSetProperty = DependencyProperty.Register("DisplayValueNotSet", typeof(string), typeof(EnumFlagTextField), new PropertyMetadata("Not Set"));

        public object Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public string Label { get => (string)GetValue(LabelProperty); set => SetValue(LabelProperty, value); }
        public string Unit { get => (string)GetValue(UnitProperty); set => SetValue(UnitProperty, value); }
        public object Flag { get => GetValue(FlagProperty); set => SetValue(FlagProperty, value); }
        public string DisplayValue { get => (string)GetValue(DisplayValueProperty); set => SetValue(DisplayValueProperty, value); }
        public string DisplayValueSet { get => (string)GetValue(DisplayValueSetProperty); set => SetValue(DisplayValueSetProperty, value); }
        public string DisplayValueNotSet { get => (string)GetValue(DisplayValueNotSetProperty); set => SetValue(DisplayValueNotSetProperty, value); }

        public EnumFlagTextField()
        {
            InitializeComponent();
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EnumFlagTextField control = d as EnumFlagTextField;
            // Flag must already hold an enum when Value changes. DisplayValue is worked out only
            // in this callback, so later changes to Flag, DisplayValueSet or DisplayValueNotSet do
            // not show until Value changes again.
            if(control == null || e.NewValue == e.OldValue || e.NewValue == null || !e.NewValue.GetType().IsEnum || !control.Flag.GetType().IsEnum)
                return;

            // HasFlag is true only when all of Flag's bits are in Value. With Flag 3 and Value 1
            // the text is DisplayValueNotSet, and a zero Flag always gives DisplayValueSet.
            if((e.NewValue as Enum).HasFlag(control.Flag as Enum))
                control.DisplayValue = control.DisplayValueSet;
            else
                control.DisplayValue = control.DisplayValueNotSet;
        }
    }
}
