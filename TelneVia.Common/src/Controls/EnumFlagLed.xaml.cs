/*
 * Displays one flag of an enum Value as an indicator. Value, Flag and ShowLabel have no change
 * callbacks here, so the on/off state is left to bindings. The only logic builds a default Label
 * from Flag's type and name when the data context changes.
 */
using TelneVia.Common.Localization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace TelneVia.Common.Controls
{
    /// <summary>
    /// Interaction logic for EnumFlagLed.xaml
    /// </summary>
    public partial class EnumFlagLed : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(EnumFlagLed));
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof(string), typeof(EnumFlagLed), new PropertyMetadata(""));
        public static readonly DependencyProperty ShowLabelProperty = DependencyProperty.Register("ShowLabel", typeof(bool), typeof(EnumFlagLed), new PropertyMetadata(true));
        public static readonly DependencyProperty FlagProperty = DependencyProperty.Register("Flag", typeof(object), typeof(EnumFlagLed));

        public object Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public string Label { get => (string)GetValue(LabelProperty); set => SetValue(LabelProperty, value); }
        public bool ShowLabel { get => (bool)GetValue(ShowLabelProperty); set => SetValue(ShowLabelProperty, value); }
        public object Flag { get => GetValue(FlagProperty); set => SetValue(FlagProperty, value); }

        public EnumFlagLed()
        {
            InitializeComponent();
            DataContextChanged += (s, e) =>
            {
                // Fills Label only while ShowLabel is true and Label is blank, so a label supplied
                // in markup wins.
                if(ShowLabel && string.IsNullOrWhiteSpace(Label) && Flag != null)
                {
                    // The key is the last two dotted segments of Flag's full type name plus Flag's
                    // name; a flag Fast of type Ns.Outer+Kind looks up Outer.Kind.Fast, and a one-
                    // or two-segment name is used whole.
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
    }
}
