/*
 * Mirrors the AS6031's fifteen 32-bit configuration registers as properties. Read decodes a
 * 60-byte block into them in address order, and GenData packs them back with the same offsets.
 * Every setter goes through SetProperty, which marks the block dirty. The constructor's handler
 * turns a change to a register property into RegisterChanged, carrying the register's address and
 * the whole regenerated block. Commit() calls the base Commit and then clears IsDirty. Commit by
 * address or by name writes a single register straight to the device.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace TelneVia.Usb
{
    public partial class AS6031 : Chip
    {
        /// <summary>
        /// This class represents the configuration registers (0xC0 - 0xCE)
        /// </summary>
        public class ConfigurationRegisterMemory : Memory
        {
            private Watchdog _CR_WD_DIS;
            private uint _CR_IFC_CTRL;
            private uint _CR_GP_CTRL;
            private uint _CR_USM_OPT;
            private InterruptErrorhandlingFlags _CR_IEH;
            private ClockPowerManagementFlags _CR_CPM;
            private MeasureRateGeneratorTaskSequencerFlags _CR_MRG_TS;
            private uint _CR_TPM;
            private uint _CR_USM_PRC;
            private uint _CR_USM_FRC;
            private uint _CR_USM_TOF;
            private uint _CR_USM_AM;
            private uint _CR_TRIM1;
            private uint _CR_TRIM2;
            private uint _CR_TRIM3;
            /// <summary>
            /// Set by any register setter; cleared by Commit() or by a Read whose dirty argument is
            /// false.
            /// </summary>
            private bool _dirty;

            /// <summary>
            /// The overridden SetProperty sets IsDirty before the base call, so assigning a
            /// register marks the block dirty even when the value does not change.
            /// </summary>
            public Watchdog CR_WD_DIS { get { return _CR_WD_DIS; } set { SetProperty(ref _CR_WD_DIS, value); } }
            public uint CR_IFC_CTRL { get { return _CR_IFC_CTRL; } set { SetProperty(ref _CR_IFC_CTRL, value); } }
            public uint CR_GP_CTRL { get { return _CR_GP_CTRL; } set { SetProperty(ref _CR_GP_CTRL, value); } }
            public uint CR_USM_OPT { get { return _CR_USM_OPT; } set { SetProperty(ref _CR_USM_OPT, value); } }
            public InterruptErrorhandlingFlags CR_IEH { get { return _CR_IEH; } set { SetProperty(ref _CR_IEH, value); } }
            public ClockPowerManagementFlags CR_CPM { get { return _CR_CPM; } set { SetProperty(ref _CR_CPM, value); } }
            public MeasureRateGeneratorTaskSequencerFlags CR_MRG_TS { get { return _CR_MRG_TS; } set { SetProperty(ref _CR_MRG_TS, value); } }
            public uint CR_TPM { get { return _CR_TPM; } set { SetProperty(ref _CR_TPM, value); } }
            public uint CR_USM_PRC { get { return _CR_USM_PRC; } set { SetProperty(ref _CR_USM_PRC, value); } }
            public uint CR_USM_FRC { get { return _CR_USM_FRC; } set { SetProperty(ref _CR_USM_FRC, value); } }
            public uint CR_USM_TOF { get { return _CR_USM_TOF; } set { SetProperty(ref _CR_USM_TOF, value); } }
            public uint CR_USM_AM { get { return _CR_USM_AM; } set { SetProperty(ref _CR_USM_AM, value); } }
            public uint CR_TRIM1 { get { return _CR_TRIM1; } set { SetProperty(ref _CR_TRIM1, value); } }
            public uint CR_TRIM2 { get { return _CR_TRIM2; } set { SetProperty(ref _CR_TRIM2, value); } }
            public uint CR_TRIM3 { get { return _CR_TRIM3; } set { SetProperty(ref _CR_TRIM3, value); } }
            /// <summary>
            /// Measure cycle time in ms, bits 12..0 of CR_MRG_TS.
            /// </summary>
            public int MR_CT { get { return (int)((uint)CR_MRG_TS).GetBitRange(12, 0); } }
            /// <summary>
            /// Temperature measurement rate in task sequencer cycles (0: disabled), bits 9..0 of CR_TPM.
            /// </summary>
            public uint TM_RATE { get { return CR_TPM.GetBitRange(9, 0); } }
            /// <summary>
            /// Temperature measurement mode, bits 12..10 of CR_TPM.
            /// </summary>
            public TemperatureMeasurementMode TM_MODE { get { return (TemperatureMeasurementMode)CR_TPM.GetBitRange(12, 10); } }
            public bool IsDirty { get { return _dirty; } internal set { SetProperty(ref _dirty, value); } }

            /// <summary>
            /// Receives the register's address and the full 60-byte block from GenData, not just
            /// the four bytes of that register.
            /// </summary>
            internal event Action<UInt16, byte[]> RegisterChanged;
            /// <summary>
            /// Both maps are keyed by ConfigurationRegisterAddress names. Those names must match
            /// the property names, or the change handler ignores the property and Commit(address)
            /// finds no property through GetProperty.
            /// </summary>
            internal Dictionary<string, ushort> NameToAddress = new Dictionary<string, ushort>();
            internal Dictionary<ushort, string> AddressToName = new Dictionary<ushort, string>();

            /// <summary>
            /// The block starts at 0xC0 and is 15 registers of four bytes each.
            /// </summary>
            internal ConfigurationRegisterMemory(AS6031 device) : base(device, 0xC0, 15 * 4)
            {
                // Covers 0xC0 through 0xCE, which is 15 addresses. Add throws on a duplicate key,
                // so each address must give a distinct name.
                for (ushort a = 0xC0; a <= 0xCE; a++)
                {
                    NameToAddress.Add(((ConfigurationRegisterAddress)a).ToString(), a);
                    AddressToName.Add(a, ((ConfigurationRegisterAddress)a).ToString());
                }
                // add event to write back the changes made to the register.
                PropertyChanged += (sender, e) => {
                    // Only register properties are in the map, so a PropertyChanged for IsDirty
                    // raises no RegisterChanged.
                    if (NameToAddress.ContainsKey(e.PropertyName))
                        RegisterChanged?.Invoke(NameToAddress[e.PropertyName], GenData());
                };
            }

            internal override void Read(byte[] data)
            {
                // A read from the device counts as clean: IsDirty ends false even though each
                // setter set it true along the way.
                Read(data, false);
            }

            /// <summary>
            /// dirty is true when the data comes from a local edit, not from the device.
            /// </summary>
            internal void Read(byte[] data, bool dirty)
            {
                // start advances by 4 for each register in address order. For example, CR_TPM is
                // the eighth register at offset 28, and CR_TRIM3 is at offset 56.
                int start = 0;

                CR_WD_DIS = data.ToEnum<Watchdog>(start);
                CR_IFC_CTRL = data.ToUInt32(start += 4);
                CR_GP_CTRL = data.ToUInt32(start += 4);
                CR_USM_OPT = data.ToUInt32(start += 4);
                CR_IEH = data.ToEnum<InterruptErrorhandlingFlags>(start += 4);
                CR_CPM = data.ToEnum<ClockPowerManagementFlags>(start += 4);
                CR_MRG_TS = data.ToEnum<MeasureRateGeneratorTaskSequencerFlags>(start += 4);
                CR_TPM = data.ToUInt32(start += 4);
                CR_USM_PRC = data.ToUInt32(start += 4);
                CR_USM_FRC = data.ToUInt32(start += 4);
                CR_USM_TOF = data.ToUInt32(start += 4);
                CR_USM_AM = data.ToUInt32(start += 4);
                CR_TRIM1 = data.ToUInt32(start += 4);
                CR_TRIM2 = data.ToUInt32(start += 4);
                CR_TRIM3 = data.ToUInt32(start += 4);

                // Set last, so it overrides the true left behind by the setters above.
                IsDirty = dirty;
            }

            internal override byte[] GenData()
            {
                // length is the block size given to the base constructor, 60 bytes. The offsets
                // below mirror Read, so each value lands where Read takes it from.
                byte[] data = new byte[length];
                int start = 0;

                // Flag and enum registers are stored as their raw uint words.
                data.InsertBytes((uint)CR_WD_DIS, start);
                data.InsertBytes(CR_IFC_CTRL, start += 4);
                data.InsertBytes(CR_GP_CTRL, start += 4);
                data.InsertBytes(CR_USM_OPT, start += 4);
                data.InsertBytes((uint)CR_IEH, start += 4);
                data.InsertBytes((uint)CR_CPM, start += 4);
                data.InsertBytes((uint)CR_MRG_TS, start += 4);
                data.InsertBytes(CR_TPM, start += 4);
                data.InsertBytes(CR_USM_PRC, start += 4);
                data.InsertBytes(CR_USM_FRC, start += 4);
                data.InsertBytes(CR_USM_TOF, start += 4);
                data.InsertBytes(CR_USM_AM, start += 4);
                data.InsertBytes(CR_TRIM1, start += 4);
                data.InsertBytes(CR_TRIM2, start += 4);
                data.InsertBytes(CR_TRIM3, start += 4);
                return data;
            }

            public override void Commit()
            {
                base.Commit();
                // Runs only after the base Commit returns; if that throws, the block stays dirty.
                IsDirty = false;
            }
            public void Commit(ConfigurationRegisterAddress addr)
            {
                string name;
                // An address outside 0xC0 to 0xCE throws here instead of writing.
                if (!AddressToName.TryGetValue((ushort)addr, out name))
                    throw new TelneViaUsbException(TelneViaUsbException.ErrorCode.INVALID_REMOTE_COMMAND_PARAM, "Commit: invalid address: " + addr);
                // Reads the property's current value by reflection through its register name and
                // writes only that register; IsDirty is not changed.
                device.Write(addr, AS6031.ToByteParam(GetType().GetProperty(name).GetValue(this)));
            }
            public void Commit(string name)
            {
                UInt16 addr;
                // A known name goes through the address overload, and an unknown name throws.
                if (NameToAddress.TryGetValue(name, out addr))
                    Commit((ConfigurationRegisterAddress)addr);
                else
                    throw new TelneViaUsbException(TelneViaUsbException.ErrorCode.INVALID_REMOTE_COMMAND_PARAM, "Commit: name not found: " + name);
            }

            /// <summary>
            /// Every property change marks the memory as changed, except a change to IsDirty itself.
            /// </summary>
            protected override bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
            {
                // Setting IsDirty calls SetProperty again with the name IsDirty. This check ends
                // that nested call, and without it the calls would recurse until the stack
                // overflows.
                if (propertyName != nameof(IsDirty))
                {
                    this.IsDirty = true;
                }

                return base.SetProperty(ref storage, value, propertyName);
            }
        }
    }
}
