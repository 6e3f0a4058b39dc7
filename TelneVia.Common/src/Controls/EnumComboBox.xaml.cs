/*
 * Holds an enum selection in the two-way bound Value, with Type naming the enum. Every change of
 * Value, whether from the user or from the binding source, runs Command with CommandParameter and
 * then raises SelectionChanged. On each DataContext change the control fills NameInfo, taken
 * either from the last segment of Value's binding path or from CustomNameInfo. If no Label was
 * given, it also builds a localized label from Type's name.
 */
using TelneVia.Common.Localization;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace TelneVia.Common.Controls
{
    /// <summary>
    /// Interaktionslogik für EnumComboBox.xaml
    /// </summary>
    public partial class EnumComboBox : UserControl
    {
        public event EventHandler SelectionChanged;

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public Type Type
        {
            get { return (Type)GetValue(TypeProperty); }
            set { SetValue(TypeProperty, value); }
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

        /// <summary>
        /// Set only by the control itself, in the DataContext handler.
        /// </summary>
        public string NameInfo
        {
            get { return (string)GetValue(NameInfoProperty); }
            protected set { SetValue(NameInfoProperty, value); }
        }

        public bool AutoToolTip
        {
            get { return (bool)GetValue(AutoToolTipProperty); }
            set { SetValue(AutoToolTipProperty, value); }
        }

        /// <summary>
        /// Used for NameInfo only when AutoToolTip is false, and read only on a DataContext change,
        /// so later edits show up at the next change.
        /// </summary>
        public string CustomNameInfo
        {
            get { return (string)GetValue(CustomNameInfoProperty); }
            set { SetValue(CustomNameInfoProperty, value); }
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

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(object), typeof(EnumComboBox),
            new FrameworkPropertyMetadata() { BindsTwoWayByDefault = true, PropertyChangedCallback = OnValueChanged });

        public static readonly DependencyProperty TypeProperty =
            DependencyProperty.Register("Type", typeof(Type), typeof(EnumComboBox));

        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(string), typeof(EnumComboBox), new PropertyMetadata(""));

        public static readonly DependencyProperty ShowLabelProperty =
            DependencyProperty.Register("ShowLabel", typeof(bool), typeof(EnumComboBox), new PropertyMetadata(true));

        public static readonly DependencyProperty NameInfoProperty =
            DependencyProperty.Register("NameInfo", typeof(string), typeof(EnumComboBox), new PropertyMetadata(""));

        public static readonly DependencyProperty AutoToolTipProperty =
            DependencyProperty.Register("AutoToolTip", typeof(bool), typeof(EnumComboBox), new PropertyMetadata(true));

        public static readonly DependencyProperty CustomNameInfoProperty =
            DependencyProperty.Register("CustomNameInfo", typeof(string), typeof(EnumComboBox), new PropertyMetadata(null));

        #region Zusatzeigenschaften zur Erweiterung (Tracing, automatisch ändern von anderen Werten usw.)

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(EnumComboBox), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(EnumComboBox), new PropertyMetadata(null));

        #endregion

        public EnumComboBox()
        {
            InitializeComponent();

            // NameInfo is recomputed on each DataContext change, but Label is filled only while it
            // is still empty, so a given or already built label stays.
            this.DataContextChanged += (s, e) =>
            {
                if (AutoToolTip)
                {
                    // When Value has no binding, or its path is empty, name stays empty and
                    // NameInfo becomes an empty string.
                    string name = (BindingOperations.GetBinding(this, ValueProperty)?.Path?.Path) ?? "";
                    if (!string.IsNullOrWhiteSpace(name))
                    {
                        // Only the part after the last dot is kept, so path Settings.Mode gives
                        // Mode. A path whose only dot is its first character, such as .Mode, is
                        // kept whole because p is 0.
                        int p = name.LastIndexOf('.');
                        if (p > 0)
                        {
                            name = name.Substring(p + 1);
                        }
                    }
                    NameInfo = name;
                }
                else
                {
                    this.NameInfo = this.CustomNameInfo;
                }

                if (ShowLabel && string.IsNullOrWhiteSpace(Label) && Type != null)
                {
                    // Type.ToString() writes nested types with +, so replacing it lets Outer+Inner
                    // split like a namespace.
                    string label = Type.ToString().Replace('+', '.');
                    if (label.Contains("."))
                    {
                        string[] names = label.Split('.');
                        // Only the last two segments are kept: App.Model.Outer+Inner becomes
                        // Outer.Inner. A two-part name such as Model.Mode, or a name without dots,
                        // is used unchanged.
                        if (names.Length > 2)
                        {
                            label = names[names.Length - 2] + "." + names.Last();
                        }
                    }
                    Label = LocalizationProvider.Localize(label);
                }

            };
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EnumComboBox enumGroup = d as EnumComboBox;
            if (enumGroup != null)
            {
                // Command runs first, then SelectionChanged. Both fire for values pushed in from
                // the binding source as well as for user selections.
                enumGroup.Command?.Execute(enumGroup.CommandParameter);
                enumGroup.SelectionChanged?.Invoke(enumGroup, EventArgs.Empty);
            }
        }
    }
}
