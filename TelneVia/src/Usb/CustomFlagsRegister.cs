/*
 * Represents one 32-bit register together with a list of CustomFlag bits, kept sorted by bit
 * number. Read stores the word and sets each flag's Value from its bit. GenData writes the stored
 * word back unchanged. referenceCount tracks how many facades share this instance.
 */
using System;
using System.Collections.Generic;

namespace TelneVia.Usb
{
    public partial class AS6031 : Chip
    {
        public class CustomFlagsRegister : Memory
        {
            public string Name { get; set; }
            public string DisplayName { get; set; }
            public ushort Address { get { return address; } set { SetProperty(ref address, value); } }
            /// <summary>
            /// Starts at 1 for the creator. Facades that reuse the register increment it, and the
            /// owning group removes the register once the count falls to 0 or below.
            /// </summary>
            internal int referenceCount = 1;
            public List<CustomFlag> Flags = new List<CustomFlag>();
            /// <summary>
            /// The register word as last read; GenData writes it back.
            /// </summary>
            private uint word;

            /// <summary>
            /// A register with no device, placeholder address 0xFFFF and the usual 4-byte length.
            /// </summary>
            public CustomFlagsRegister() : base(null, 0xFFFF, 4)
            {
            }

            public CustomFlagsRegister(AS6031 device, UInt16 address) : base(device, address, 4)
            {
            }

            public CustomFlagsRegister(AS6031 device, UInt16 address, string name, string displayName) : base(device, address, 4)
            {
                Name = name;
                DisplayName = displayName;
            }

            public bool AddFlag(CustomFlag flag)
            {
                bool ok = false;

                // Only bits 0 to 31 are accepted, and a second flag with an existing number is
                // rejected. Both cases return false.
                if (flag.Number < 32)
                {
                    if (Flags.Find(x => x.Number == flag.Number) == null)
                    {
                        Flags.Add(flag);
                        // Sorting keeps Flags in bit order, for example adding 3 to [1, 5] gives
                        // [1, 3, 5].
                        Flags.Sort((x, y) => x.Number.CompareTo(y.Number));
                        ok = true;
                    }
                }

                return ok;
            }

            /// <summary>
            /// Removes the first flag with that bit number and notifies Flags only when one was
            /// found.
            /// </summary>
            public bool RemoveFlag(UInt16 bitNumber)
            {
                bool ok = false;
                var flag = Flags.Find(x => x.Number == bitNumber);

                if (flag != null)
                {
                    ok = Flags.Remove(flag);
                    OnPropertyChanged("Flags");
                }

                return ok;
            }

            public bool RemoveFlag(CustomFlag flag)
            {
                bool ok = false;

                if (flag != null)
                {
                    // If this exact instance is absent, falls back to removing by bit number.
                    // Flags is notified even when nothing was removed.
                    ok = Flags.Remove(flag);
                    if (!ok)
                    {
                        ok = RemoveFlag(flag.Number);
                    }
                    OnPropertyChanged("Flags");
                }

                return ok;
            }

            internal override void Read(byte[] data)
            {
                // Reads the first four bytes of data.
                var value = data.ToUInt32();
                word = value;

                foreach (var flag in Flags)
                    if (flag.Number < 32)
                        flag.Value = value.GetBitRange(flag.Number, flag.Number) != 0;
            }

            internal override byte[] GenData()
            {
                byte[] data = new byte[length];
                // Writes back the word exactly as last read. Flag values are not folded into it.
                data.InsertBytes(word);
                return data;
            }
        }
    }
}
