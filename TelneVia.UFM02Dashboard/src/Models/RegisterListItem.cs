/*
 * Bindable row for a register list: a 16-bit address, its 32-bit value and a display name.
 */
using TelviTia.Data;

namespace TelneVia.UFM02Dashboard.Models
{
    public class RegisterListItem : BindableBase
    {
        private ushort address;
        public ushort Address
        {
            get => address;
            set => SetProperty(ref address, value);
        }

        private uint value;
        public uint Value
        {
            get => value;
            // this.value names the field, since value alone is the setter's parameter.
            set => SetProperty(ref this.value, value);
        }

        private string name;
        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }
    }
}
