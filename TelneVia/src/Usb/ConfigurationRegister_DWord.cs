using System;
using System.Runtime.CompilerServices;

namespace TelneVia.Usb
{
    public partial class AS6031 : Chip
    {
        /// <summary>
        /// This class represents a single configuration register, behind the range 0xC0 - 0xCF
        /// Reading and writing this register is handled automatically and with optimized access.
        /// The register gets loaded from the device, when the value is read the first time or
        /// when the container class ConfigurationRegister is updated.
        /// When this object is created it automatically registers itself with its quivalent in
        /// the ConfigurationRegister class, to get update events.
        /// </summary>
        public class ConfigurationRegister_DWord : DWord
        {
            private bool disableDataChanged;

            public ConfigurationRegister_DWord(AS6031 device, ConfigurationRegisterAddress address, uint number = UInt32.MaxValue) : base(device, (UInt16)address)
            {
                // The default number is the offset from 0xC0, so register 0xC3 gets number 3.
                this.Number = number == UInt32.MaxValue ? (uint)(this.Address - 0xC0) : number;
                // Throws if the address has no entry in the name table of ConfigurationRegister.
                this.Name = device.ConfigurationRegister.AddressToName[Address];
                this.DisplayName = this.Name;
                device.ConfigurationRegister.RegisterChanged += ConfigurationRegister_DataChanged;
                // Loads the initial value from the container right away, so the word is in sync
                // from the start.
                ConfigurationRegister_DataChanged(this.address, null);
            }

            private void ConfigurationRegister_DataChanged(UInt16 addr, byte[] data)
            {
                if (disableDataChanged == false)
                {
                    if (this.address == addr)
                    {
                        // The guard stops recursion: setting Value would otherwise write back into
                        // the container, and that write fires RegisterChanged again.
                        disableDataChanged = true;
                        if (data == null)
                            data = device.ConfigurationRegister.GenData();
                        // Each register uses four bytes in the container buffer; register 0xC2
                        // starts at byte 8.
                        Value = data.ToUInt32((addr - 0xC0) * 4);
                        disableDataChanged = false;
                    }
                }
            }

            /// <summary>
            /// A Value change is first written into the container's buffer and marked dirty, then
            /// stored locally, so both copies always agree.
            /// </summary>
            protected override bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
            {
                if (propertyName == "Value")
                {
                    if (disableDataChanged == false)
                    {
                        disableDataChanged = true;
                        var data = device.ConfigurationRegister.GenData();
                        int start = (this.address - 0xC0) * 4;
                        data.InsertBytes(value, start);
                        // Passing true marks the container as dirty, so the change is written out
                        // on the next commit.
                        device.ConfigurationRegister.Read(data, true);
                        disableDataChanged = false;
                    }
                }

                return base.SetProperty(ref storage, value, propertyName);
            }
        }
    }
}
