/*
 * Ties the inner chk element's checked state to one flag of a flags enum: Value holds the whole
 * enum value through a two-way binding, and Flag is the single member this control stands for. A
 * change to Value sets chk.IsChecked from HasFlag and runs Command. The chk_Checked and
 * chk_Unchecked handlers call CheckedChanged, which sets or clears Flag's bits in Value through
 * the enum's underlying integer type and writes a new enum value back. When no label is given, a
 * localized one is built from Flag's type and name.
 */
using TelneVia.Common.Localization;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TelneVia.Common.Controls
{
    /// <summary>
    /// Interaktionslogik für EnumFlagCheckBox.xaml
    /// </summary>
    public partial class EnumFlagCheckBox : UserControl
    {
        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        public bool ShowLabel
        {
            get { return (bool)GetValue(ShowLabelProperty); }
            set { SetValue(ShowLabelProperty, value); }
        }

        public object Flag
        {
            get { return GetValue(FlagProperty); }
            set { SetValue(FlagProperty, value); }
        }

        /// <summary>
        /// Mirrors the last state passed through CheckedChanged; OnValueChanged sets chk.IsChecked,
        /// not this property.
        /// </summary>
        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            private set { SetValue(IsCheckedProperty, value); }
        }

        #region Zusatzeigenschaften zur Erweiterung (Tracing, automatisch ändern von anderen Werten usw.)

        /// <summary>
        /// wird bei Wertänderung ausgelöst
        /// </summary>
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// Parameteruebergabe an das Command 
        /// </summary>
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        #endregion

        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(string), typeof(EnumFlagCheckBox), new PropertyMetadata(""));

        public static readonly DependencyProperty ShowLabelProperty =
            DependencyProperty.Register("ShowLabel", typeof(bool), typeof(EnumFlagCheckBox), new PropertyMetadata(true));

        public static readonly DependencyProperty FlagProperty =
            DependencyProperty.Register("Flag", typeof(object), typeof(EnumFlagCheckBox));

        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool), typeof(EnumFlagCheckBox));

        #region Zusatzeigenschaften zur Erweiterung (Tracing, automatisch ändern von anderen Werten usw.)

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(EnumFlagCheckBox), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(EnumFlagCheckBox), new PropertyMetadata(null));

        #endregion

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(object), typeof(EnumFlagCheckBox),
            new FrameworkPropertyMetadata() { BindsTwoWayByDefault = true, PropertyChangedCallback = OnValueChanged });


        public EnumFlagCheckBox()
        {
            InitializeComponent();

            this.DataContextChanged += (s, e) =>
            {
                if (ShowLabel && string.IsNullOrWhiteSpace(Label) && Flag != null)
                {
                    string label = Flag.GetType().ToString().Replace('+', '.');
                    if (label.Contains("."))
                    {
                        string[] names = label.Split('.');
                        if (names.Length > 2)
                        {
                            label = names[names.Length - 2] + "." + names.Last();
                        }
                    }
                    // Example: Flag App.Text.FontStyle.Bold has the type name App.Text.FontStyle,
                    // which is shortened to Text.FontStyle, so the localization key is
                    // Text.FontStyle.Bold.
                    Label = LocalizationProvider.Localize(string.Format("{0}.{1}", label, Flag));
                }
            };
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EnumFlagCheckBox checkBox = d as EnumFlagCheckBox;
            // Nothing happens, not even Command, unless both the new Value and Flag are enums.
            // HasFlag also needs Flag to be of the same enum type as Value and throws
            // ArgumentException otherwise.
            if (checkBox != null && e.NewValue != e.OldValue && e.NewValue != null && checkBox.Flag != null && e.NewValue.GetType().IsEnum && checkBox.Flag.GetType().IsEnum)
            {
                checkBox.chk.IsChecked = ((Enum)e.NewValue).HasFlag((Enum)checkBox.Flag);
                checkBox.Command?.Execute(checkBox.CommandParameter);
            }
        }

        private void CheckedChanged(bool setFlag)
        {
            if (Value is Enum e)
            {
                if (Flag is Enum flag)
                {
                    // Value is rewritten only when the flag's state differs, so a call that merely
                    // confirms the current state leaves Value alone. A zero Flag always reports
                    // HasFlag as true, so checking it changes nothing and unchecking it clears no
                    // bits.
                    if ((setFlag && !e.HasFlag(flag)) || (!setFlag && e.HasFlag(flag)))
                    {
                        // Enum has no bitwise operators, so both values are converted to the
                        // underlying integer type and combined through dynamic.
                        Type t = Enum.GetUnderlyingType(Value.GetType());
                        dynamic v = Convert.ChangeType(Value, t);
                        dynamic f = Convert.ChangeType(Flag, t);

                        // Example with A=1, B=2, C=4: Value A|C (5) with Flag B checked gives 5 |
                        // 2 = 7, which is A|B|C; unchecking C instead gives 5 & ~4 = 1, which is
                        // A.
                        if (setFlag)
                        {
                            v |= f;
                        }
                        else
                        {
                            v &= ~f;
                        }

                        // Enum.ToObject turns the integer back into Value's own enum type.
                        // Assigning Value runs OnValueChanged, which refreshes chk and runs
                        // Command.
                        Value = Enum.ToObject(Value.GetType(), v);
                    }
                }
            }
            // IsChecked follows the requested state even when Value or Flag is not an enum and
            // Value was left unchanged.
            IsChecked = setFlag;
        }

        private void chk_Checked(object sender, RoutedEventArgs e)
        {
            CheckedChanged(true);
        }

        private void chk_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckedChanged(false);
        }
    }
}
