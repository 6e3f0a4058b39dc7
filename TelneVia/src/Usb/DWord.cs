/*
 * Models one 4-byte register at an address as a raw UInt32 with metadata for display and export.
 * SignedValue reinterprets the same bits, and CalculatedValue scales them by Factor. Read and
 * GenData convert between four bytes and Value. Subclasses override SetProperty to mirror Value
 * into a larger register block.
 */
using System;
using System.Web.Script.Serialization;
using System.Runtime.CompilerServices;

namespace TelneVia.Usb
{
    public partial class AS6031 : Chip
    {
        public class DWord : Memory
        {
            private string _displayname;
            private UInt32 _value;
            private string formula = "";
            private double factor = 1;
            private string unit = "";
            private bool export = false;
            private bool signed = false;

            public UInt32 Number { get; protected set; }
            public string Name { get; protected set; }
            public UInt16 Address { get { return address; } set { SetProperty(ref address, value); } }
            public string DisplayName { get { return _displayname; } set { SetProperty(ref _displayname, value); } }

            /// <summary>
            /// ScriptIgnore leaves Value and SignedValue out of JavaScriptSerializer output, so a
            /// serialized DWord carries its metadata but not its raw data.
            /// </summary>
            [ScriptIgnore]
            public UInt32 Value { get { return _value; } set { SetProperty(ref _value, value); OnPropertyChanged("CalculatedValue"); } }
            /// <summary>
            /// Same bits read as signed: 0xFFFFFFFE reads as -2, and setting -2 stores 0xFFFFFFFE.
            /// </summary>
            [ScriptIgnore]
            public Int32 SignedValue { get { return (Int32)_value; } set { SetProperty(ref _value, (uint)value); OnPropertyChanged("CalculatedValue"); } }
            public string Formula { get { return formula; } set { SetProperty(ref formula, value); OnPropertyChanged("CalculatedValue"); } }
            public double Factor { get { return factor; } set { SetProperty(ref factor, value); OnPropertyChanged("CalculatedValue"); } }
            public string Unit { get { return unit; } set { SetProperty(ref unit, value); } }
            public bool Export { get { return export; } set { SetProperty(ref export, value); } }
            public bool Signed { get { return signed; } set { SetProperty(ref signed, value); OnPropertyChanged("CalculatedValue"); } }

            /// <summary>
            /// For example, with Value 0xFFFFFFFE and Factor 0.5, this gives -1.0 when Signed is
            /// set and 2147483647.0 when it is not.
            /// </summary>
            public double CalculatedValue
            {
                get
                {
                    if (Signed)
                        return SignedValue * Factor;
                    else
                        return Value * Factor;
                }
            }

            /// <summary>
            /// A register with no device, placeholder address 0xFFFF and a 4-byte length.
            /// </summary>
            public DWord() : base(null, 0xFFFF, 4)
            {
            }

            public DWord(AS6031 device, UInt16 address) : base(device, address, 4)
            {
            }

            /// <summary>
            /// Signed is not a parameter, so it starts false.
            /// </summary>
            public DWord(AS6031 device, UInt16 address, UInt32 number = 0, string name = "", string displayName = "", string formula = "", double factor = 1, string unit = "", bool export = false) : base(device, address, 4)
            {
                Number = number;
                Name = name;
                DisplayName = displayName;
                Formula = formula;
                Factor = factor;
                Unit = unit;
                Export = export;
            }

            internal override void Read(byte[] data)
            {
                Value = data.ToUInt32();
            }

            internal override byte[] GenData()
            {
                byte[] r = new byte[length];
                r.InsertBytes(Value);
                return r;
            }

            /// <summary>
            /// Check configuration register for invalid configuration for this data chunk.
            /// </summary>
            /// <returns>the configuration errors found for this data chunk</returns>
            public AS6031.ConfigurationErrorFlags VerifyConfiguration()
            {
                // Passes the raw value and this register's address to the configuration check.
                return Value.VerifyConfiguration(address);
            }
        }
    }
}
