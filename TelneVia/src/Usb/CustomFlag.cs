using TelviTia.Data;

namespace TelneVia.Usb
{
    public partial class AS6031 : Chip
    {

        /// <summary>
        /// A CustomFlag represents a flag in a register with the name and display name attached.
        /// This class supports notifications ands shared instances.
        /// The count of references is managed internaly.
        /// </summary>
        public class CustomFlag : ConnectableBindableBase
        {
            /// <summary>
            /// A single bit that can be shared; referenceCount tracks how many facades use the same
            /// instance.
            /// </summary>
            private string name;
            private string displayName;
            private bool _value;
            /// <summary>
            /// True means the bit is shown as is; false shows it inverted.
            /// </summary>
            private bool interpretAs = true;
            internal int referenceCount = 1;
            /// <summary>
            /// The number or the bit in a register, starting with bit 0 the LSB.
            /// value 65535 indicates that the number is not set. 
            /// </summary>
            public ushort Number { get; set; } = 65535;
            public string Name { get { return name; } set { SetProperty(ref name, value); } }
            public string DisplayName { get { return displayName; } set { SetProperty(ref displayName, value); } }
            /// <summary>
            /// The value of the flag, interpreted if InterpretAs is falls (see InterpretAs)
            /// </summary>
            public bool Value { get { return interpretAs ? _value : !_value; } internal set { SetProperty(ref _value, value); } 
            }
            /// <summary>
            /// May be used to invert the flag. That way there is no need to modify
            /// the GUI, just change the value of this property.
            /// </summary>
            public bool InterpretAs { get { return interpretAs; } set { SetProperty(ref interpretAs, value); }
            }

            public CustomFlag() : base()
            {
                init();
            }

            public CustomFlag(ushort number, string name, string displayName, bool interpretAs) : this()
            {
                this.Number = number;
                this.name = name;
                this.displayName = displayName;
                this.interpretAs = interpretAs;
            }

 

            private void init()
            {
                // Raises a Value change whenever interpretAs changes, since the shown value
                // depends on both.
                Connect("Value", "InterpretAs");
            }
        }

    }
}
