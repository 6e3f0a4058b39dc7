/*
 * Keeps the special handling register block of the AS6031 as typed properties and converts it to
 * and from its byte image. Read decodes a byte image in fixed 4-byte steps. GenData rebuilds the
 * 64-byte image. Commit writes the five mapped registers to the device one at a time. Setting any
 * of those five properties raises RegisterChanged with that register's address and a freshly
 * generated image, which keeps the per-register SpecialHandlingRegister_DWord views in step with
 * this block.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace TelneVia.Usb
{
    public partial class AS6031 : Chip
    {

        /// <summary>
        /// This class represents the special handling register (0xD0 - 0xDF)
        /// </summary>
        public partial class SpecialHandlingRegisterMemory : Memory
        {
            /// <summary>
            /// Backing fields for the five properties whose setters go through SetProperty, so a
            /// change can be forwarded as RegisterChanged.
            /// </summary>
            private uint _SHR_TOF_RATE;
            private uint _SHR_USM_RLS_DLY_U;
            private uint _SHR_USM_RLS_DLY_D;
            private uint NOT_USED;
            private uint _SHR_ZCD_FHL_U;
            private uint _SHR_ZCD_FHL_D;
            private CpuRequestParams SHR_CPU_REQ;
            private ExecutableParams SHR_EXC;
            private uint SHR_RC;
            private bool _dirty;

            public uint SHR_TOF_RATE { get { return _SHR_TOF_RATE; } set { SetProperty(ref _SHR_TOF_RATE, value); } }
            public uint SHR_USM_RLS_DLY_U { get { return _SHR_USM_RLS_DLY_U; } set { SetProperty(ref _SHR_USM_RLS_DLY_U, value); } }
            public uint SHR_USM_RLS_DLY_D { get { return _SHR_USM_RLS_DLY_D; } set { SetProperty(ref _SHR_USM_RLS_DLY_D, value); } }
            /// <summary>
            /// The auto-properties from here to SHR_ZCD_LVL, and SHR_RC_RLS, raise no
            /// PropertyChanged, so changing them never fires RegisterChanged.
            /// </summary>
            public GeneralPurposeOut SHR_GPO { get; set; }
            public byte GPO { get; set; }
            public byte FWA_CS_ERR { get; set; }
            public int SHR_PI_NPULSE { get; set; }
            public uint SHR_PI_TPA { get; set; }
            public uint SHR_PI_IU_TIME { get; set; }
            public uint SHR_PI_IU_NO { get; set; }
            public uint SHR_ZCD_LVL { get; set; }
            public uint SHR_ZCD_FHL_U { get { return _SHR_ZCD_FHL_U; } set { SetProperty(ref _SHR_ZCD_FHL_U, value); } }
            public uint SHR_ZCD_FHL_D { get { return _SHR_ZCD_FHL_D; } set { SetProperty(ref _SHR_ZCD_FHL_D, value); } }
            public uint SHR_RC_RLS { get; set; }
            /// <summary>
            /// Read(data, true) sets this, which is the path the dword views use when they write a
            /// value. Commit() clears it. Its name is not in NameToAddress, so its own change fires
            /// no RegisterChanged.
            /// </summary>
            public bool IsDirty { get { return _dirty; } internal set { SetProperty(ref _dirty, value); } }

            /// <summary>
            /// Arguments are the register address and the whole block image from GenData, not just
            /// the changed dword.
            /// </summary>
            internal event Action<UInt16, byte[]>RegisterChanged;
            /// <summary>
            /// The two maps mirror each other and hold only the same five registers. Commit(addr)
            /// and Commit(name) accept nothing else.
            /// </summary>
            internal Dictionary<string, ushort> NameToAddress = new Dictionary<string, ushort>();
            internal Dictionary<ushort, string> AddressToName = new Dictionary<ushort, string>();

            /// <summary>
            /// The block starts at 0xD0 and is 0x40 bytes long, which is 16 dwords. This matches
            /// the 16 slots GenData fills at offsets 0 to 60.
            /// </summary>
            internal SpecialHandlingRegisterMemory(AS6031 device) : base(device, 0xD0, 0x40)
            {
                // special handling registers:
                NameToAddress.Add("SHR_TOF_RATE", (ushort) SpecialHandlingRegisterAddress.SHR_TOF_RATE);
                NameToAddress.Add("SHR_USM_RLS_DLY_U", (ushort)SpecialHandlingRegisterAddress.SHR_USM_RLS_DLY_U);
                NameToAddress.Add("SHR_USM_RLS_DLY_D", (ushort)SpecialHandlingRegisterAddress.SHR_USM_RLS_DLY_D);
                NameToAddress.Add("SHR_ZCD_FHL_U", (ushort)SpecialHandlingRegisterAddress.SHR_ZCD_FHL_U);
                NameToAddress.Add("SHR_ZCD_FHL_D", (ushort)SpecialHandlingRegisterAddress.SHR_ZCD_FHL_D);
                // possible addresses:
                AddressToName.Add((ushort)SpecialHandlingRegisterAddress.SHR_TOF_RATE, "SHR_TOF_RATE");
                AddressToName.Add((ushort)SpecialHandlingRegisterAddress.SHR_USM_RLS_DLY_U, "SHR_USM_RLS_DLY_U");
                AddressToName.Add((ushort)SpecialHandlingRegisterAddress.SHR_USM_RLS_DLY_D, "SHR_USM_RLS_DLY_D");
                AddressToName.Add((ushort)SpecialHandlingRegisterAddress.SHR_ZCD_FHL_U, "SHR_ZCD_FHL_U");
                AddressToName.Add((ushort)SpecialHandlingRegisterAddress.SHR_ZCD_FHL_D, "SHR_ZCD_FHL_D");
                // add event to write back the changes made to the register.
                PropertyChanged += (sender, e) => {
                    // The filter keeps notifications such as IsDirty from being sent as register
                    // writes. GenData is called once for each forwarded change.
                    if(NameToAddress.ContainsKey(e.PropertyName))
                        RegisterChanged?.Invoke(NameToAddress[e.PropertyName], GenData());
                };
            }

            /// <summary>
            /// Plain Read, as called through the Memory base, leaves the block marked clean.
            /// </summary>
            internal override void Read(byte[] data)
            {
                Read(data, false);
            }

            internal void Read(byte[] data, bool dirty)
            {
                // The start += 4 inside each argument advances the offset before the read, so the
                // fields land at 0, 4, 8 and so on up to 44. data must hold at least 48 bytes.
                uint tmp;
                int start = 0;

                // Each notifying setter here can fire RegisterChanged, which refreshes the dword
                // views while the block is still being decoded.
                SHR_TOF_RATE = data.ToUInt32(start);
                SHR_USM_RLS_DLY_U = data.ToUInt32(start += 4);
                SHR_USM_RLS_DLY_D = data.ToUInt32(start += 4);
                // The dword at offset 12 is decoded three ways: as the GeneralPurposeOut flags
                // with unknown bits cleared, as GPO from bit range 5..0, and as FWA_CS_ERR from
                // bit range 18..14.
                tmp = data.ToUInt32(start += 4);
                SHR_GPO = ((GeneralPurposeOut)tmp).ClearUnusedFlags<GeneralPurposeOut>();
                GPO = (byte)tmp.GetBitRange(5, 0);
                FWA_CS_ERR = (byte)tmp.GetBitRange(18, 14);
                // This dword at offset 16 is read as signed, unlike its neighbours.
                SHR_PI_NPULSE = data.ToInt32(start += 4);
                SHR_PI_TPA = data.ToUInt32(start += 4);
                SHR_PI_IU_TIME = data.ToUInt32(start += 4);
                SHR_PI_IU_NO = data.ToUInt32(start += 4);
                NOT_USED = data.ToUInt32(start += 4);
                SHR_ZCD_LVL = data.ToUInt32(start += 4);
                SHR_ZCD_FHL_U = data.ToUInt32(start += 4);
                SHR_ZCD_FHL_D = data.ToUInt32(start += 4);

                // Set after all fields, so the flag describes the finished image.
                IsDirty = dirty;
            }
            /// <summary>
            /// Uses the same offsets as Read for the first twelve slots, then adds SHR_CPU_REQ,
            /// SHR_EXC, SHR_RC and SHR_RC_RLS at 48 to 60. Offset 12 comes from SHR_GPO alone. GPO
            /// and FWA_CS_ERR are not encoded.
            /// </summary>
            internal override byte[] GenData()
            {
                byte[] data = new byte[length];
                int start = 0;
                uint tmp = 0;

                data.InsertBytes(SHR_TOF_RATE, start);
                data.InsertBytes(SHR_USM_RLS_DLY_U, start += 4);
                data.InsertBytes(SHR_USM_RLS_DLY_D, start += 4);
                data.InsertBytes(SHR_GPO, start += 4);
                data.InsertBytes(SHR_PI_NPULSE, start += 4);
                data.InsertBytes(SHR_PI_TPA, start += 4);
                data.InsertBytes(SHR_PI_IU_TIME, start += 4);
                data.InsertBytes(SHR_PI_IU_NO, start += 4);
                // tmp stays 0, so offset 32 is filled with zero.
                data.InsertBytes(tmp, start += 4);
                data.InsertBytes(SHR_ZCD_LVL, start += 4);
                data.InsertBytes(SHR_ZCD_FHL_U, start += 4);
                data.InsertBytes(SHR_ZCD_FHL_D, start += 4);
                data.InsertBytes(SHR_CPU_REQ, start += 4);
                data.InsertBytes(SHR_EXC, start += 4);
                data.InsertBytes(SHR_RC, start += 4);
                data.InsertBytes(SHR_RC_RLS, start += 4);
                return data;
            }

            /// <summary>
            /// Writes only the five mapped registers, each as a separate device write, and clears
            /// IsDirty after the last one.
            /// </summary>
            public override void Commit()
            {
                device.Write(SpecialHandlingRegisterAddress.SHR_TOF_RATE, AS6031.ToByteParam(SHR_TOF_RATE));
                device.Write(SpecialHandlingRegisterAddress.SHR_USM_RLS_DLY_U, AS6031.ToByteParam(SHR_USM_RLS_DLY_U));
                device.Write(SpecialHandlingRegisterAddress.SHR_USM_RLS_DLY_D, AS6031.ToByteParam(SHR_USM_RLS_DLY_D));
                device.Write(SpecialHandlingRegisterAddress.SHR_ZCD_FHL_U, AS6031.ToByteParam(SHR_ZCD_FHL_U));
                device.Write(SpecialHandlingRegisterAddress.SHR_ZCD_FHL_D, AS6031.ToByteParam(SHR_ZCD_FHL_D));
                IsDirty = false;
            }
            /// <summary>
            /// Maps the address back to a property name, reads that property by reflection and
            /// writes its value to the same address. Unknown addresses throw
            /// INVALID_REMOTE_COMMAND_PARAM.
            /// </summary>
            public void Commit(UInt16 addr)
            {
                string name;
                if(!AddressToName.TryGetValue(addr, out name))
                    throw new TelneViaUsbException(TelneViaUsbException.ErrorCode.INVALID_REMOTE_COMMAND_PARAM, "Commit: invalid address: " + addr);
                // The cast unboxes the property value. All five mapped names are uint properties
                // of this class.
                uint value = (uint)this.GetType().GetProperty(name)?.GetValue(this);
                device.Write(addr, AS6031.ToByteParam(value));
            }
            /// <summary>
            /// Resolves the name to an address and defers to Commit(addr). An unknown name throws
            /// the same error code.
            /// </summary>
            public void Commit(string name)
            {
                UInt16 addr;
                if(NameToAddress.TryGetValue(name, out addr))
                    Commit(addr);
                else
                    throw new TelneViaUsbException(TelneViaUsbException.ErrorCode.INVALID_REMOTE_COMMAND_PARAM, "Commit: name not found: " + name);
            }
        }

    }
}
