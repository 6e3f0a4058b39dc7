using System;
using System.Linq;
using System.Windows.Markup;

namespace TelneVia.Common.MarkupExtensions
{
    /// <summary>
    /// Use this MarkupExtension to simplify populating a control with all the values of an enum.
    /// </summary>
    //https://stackoverflow.com/a/1188831/10806153
    //https://stackoverflow.com/a/4965996/10806153
    //https://stackoverflow.com/a/17405579/10806153
    public class EnumToItemsSourceExtension : MarkupExtension
    {
        // Private data members
        private readonly Type type;

        // EnumToItemsSourceExtension constructor
        public EnumToItemsSourceExtension(Type type)
        {
            // A null type makes ProvideValue return null.
            this.type = type;
        }

        // EnumToItemsSourceExtension constructor
        public EnumToItemsSourceExtension()
        {
            type = null;
        }

        // Overridden MarkupExtension.ProvideValue, which returns an enumerable list of key-display value pairs that can be used as the ItemsSource for a combobox or listbox
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Items expose Value and DisplayMember for SelectedValuePath and DisplayMemberPath;
            // display text is the raw enum name, not localized.
            return type != null 
                ? Enum.GetValues(type).Cast<object>()
                    .Select(e => new
                    {
                        Value = e, 
                        DisplayMember = e.ToString()
                    })
                : null;
        }
    }
}
