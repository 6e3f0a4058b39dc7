/*
 * Exposes one dword of the special handling register block as a DWord and keeps the two in sync
 * both ways. The block's RegisterChanged event pulls the matching dword into Value. Setting Value
 * patches that dword into the block's image and re-reads the whole block, marked dirty.
 */
using System;
using System.Runtime.CompilerServices;

namespace TelneVia.Usb
{
    public partial class AS6031 : Chip
    {
        /// <summary>
        /// See ConfigurationRegister_DWord
        /// </summary>
        public class SpecialHandlingRegister_DWord : DWord
        {
            private bool disableDataChanged;

            public SpecialHandlingRegister_DWord(AS6031 device, SpecialHandlingRegisterAddress address, uint number = UInt32.MaxValue, string displayName = null) : base(device, (UInt16)address)
            {
                // The default Number is the index from 0xD0, so 0xD2 gives 2.
                this.Number = number == UInt32.MaxValue ? (uint)(this.Address - 0xD0) : number;
                // The address must be one of the five in AddressToName, otherwise the dictionary
                // indexer throws KeyNotFoundException.
                this.Name = device.SpecialHandlingRegister.AddressToName[Address];
                this.DisplayName = displayName == null? this.Name : displayName;
                device.SpecialHandlingRegister.RegisterChanged += SpecialHandlingRegister_DataChanged;
                // Passing null makes the handler generate the current block image, which loads the
                // initial Value.
                SpecialHandlingRegister_DataChanged(this.address, null);
            }

            private void SpecialHandlingRegister_DataChanged(UInt16 addr, byte[] data)
            {
                // Setting Value calls Read on the block, which raises RegisterChanged back here.
                // The flag stops that loop and any re-entry while this view is already updating.
                if (disableDataChanged == false)
                    if (this.address == addr)
                    {
                        disableDataChanged = true;
                        if (data == null)
                            data = device.SpecialHandlingRegister.GenData();
                        // The offset is 4 bytes per register from 0xD0, so address 0xD2 reads
                        // bytes 8 to 11.
                        Value = data.ToUInt32((addr - 0xD0) * 4);
                        disableDataChanged = false;
                    }
            }

            protected override bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
            {
                // Only writes to Value are pushed into the block. Other properties go straight to
                // the base.
                if (propertyName == "Value")
                {
                    if (disableDataChanged == false)
                    {
                        disableDataChanged = true;
                        // Takes the current block image, overwrites this register's four bytes and
                        // re-reads the block with dirty set. This updates the block's fields and
                        // notifies other views.
                        var data = device.SpecialHandlingRegister.GenData();
                        int start = (this.address - 0xD0) * 4;
                        data.InsertBytes(value, start);
                        device.SpecialHandlingRegister.Read(data, true);
                        disableDataChanged = false;
                    }
                }
                // The base setter runs after the block update, so this view's own Value changes
                // last.
                return base.SetProperty(ref storage, value, propertyName);
            }
        }
    }
}
