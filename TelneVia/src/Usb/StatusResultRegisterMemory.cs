/*
 * Caches the 64-byte status and result block at 0xE0..0xEF as one property per 4-byte word. Read
 * decodes the whole block, with word n at byte offset 4n. PartialReload fetches only the first six
 * words from the device, and ReloadErrorFlags fetches only the error word. Values assigned through
 * properties go through SetProperty; LP_MODE is derived from the GPI word after it is set in the
 * same call.
 */
using System;
using TelneVia.Usb;

namespace TelneVia.Usb
{
    public partial class AS6031
    {
        public class StatusResultRegisterMemory : Memory
        {

            #region Properties
            /// <summary>
            /// This field is internal, unlike the other backing fields, so code inside the assembly
            /// can change it without going through SetProperty.
            /// </summary>
            internal InterruptFlags _SRR_IRQ_FLAG;
            public InterruptFlags SRR_IRQ_FLAG
            {
                get => _SRR_IRQ_FLAG;
                internal set => SetProperty(ref _SRR_IRQ_FLAG, value);
            }

            ErrorFlags _SRR_ERR_FLAG;
            public ErrorFlags SRR_ERR_FLAG
            {
                get => _SRR_ERR_FLAG;
                internal set => SetProperty(ref _SRR_ERR_FLAG, value);
            }

            FrontendProcessingStatusFlags _SRR_FEP_STF;
            public FrontendProcessingStatusFlags SRR_FEP_STF
            {
                get => _SRR_FEP_STF;
                internal set => SetProperty(ref _SRR_FEP_STF, value);
            }

            GeneralPurposeInFlags _SRR_GPI;
            public GeneralPurposeInFlags SRR_GPI
            {
                get => _SRR_GPI;
                internal set => SetProperty(ref _SRR_GPI, value);
            }

            uint _SRR_HCC_VAL;
            public uint SRR_HCC_VAL
            {
                get => _SRR_HCC_VAL;
                internal set => SetProperty(ref _SRR_HCC_VAL, value);
            }

            uint _SRR_VCC_VAL;
            public uint SRR_VCC_VAL
            {
                get => _SRR_VCC_VAL;
                internal set => SetProperty(ref _SRR_VCC_VAL, value);
            }

            uint _SRR_TSV_HOUR;
            public uint SRR_TSV_HOUR
            {
                get => _SRR_TSV_HOUR;
                internal set => SetProperty(ref _SRR_TSV_HOUR, value);
            }

            /// <summary>
            /// Holds the raw word at byte offset 28. Bytes 2 and 3 of that word supply SRR_TSV_MIN
            /// and SRR_TSV_SEC.
            /// </summary>
            private uint SRR_TSV_MIN_SEC;

            uint _SRR_TSV_MIN;
            public uint SRR_TSV_MIN
            {
                get => _SRR_TSV_MIN;
                internal set => SetProperty(ref _SRR_TSV_MIN, value);
            }

            uint _SRR_TSV_SEC;
            public uint SRR_TSV_SEC
            {
                get => _SRR_TSV_SEC;
                internal set => SetProperty(ref _SRR_TSV_SEC, value);
            }

            /// <summary>
            /// A public field rather than a property, so assigning it raises no SetProperty call.
            /// </summary>
            public uint NOT_USED1;

            uint _SRR_TS_TIME;
            public uint SRR_TS_TIME
            {
                get => _SRR_TS_TIME;
                internal set => SetProperty(ref _SRR_TS_TIME, value);
            }

            MiscellaneousStatusFlags _SRR_MSC_STF;
            public MiscellaneousStatusFlags SRR_MSC_STF
            {
                get => _SRR_MSC_STF;
                internal set => SetProperty(ref _SRR_MSC_STF, value);
            }

            private uint SRR_I2C_RD;

            uint _SRR_FWU_RNG;
            public uint SRR_FWU_RNG
            {
                get => _SRR_FWU_RNG;
                internal set => SetProperty(ref _SRR_FWU_RNG, value);
            }

            uint _SRR_FWU_REV;
            public uint SRR_FWU_REV
            {
                get => _SRR_FWU_REV;
                internal set => SetProperty(ref _SRR_FWU_REV, value);
            }

            uint _SRR_FWA_REV;
            public uint SRR_FWA_REV
            {
                get => _SRR_FWA_REV;
                internal set => SetProperty(ref _SRR_FWA_REV, value);
            }

            /// <summary>
            /// Mirrors bit 8 of SRR_GPI. Only Read and PartialReload update it; ReloadErrorFlags
            /// leaves it as it was.
            /// </summary>
            bool _LP_MODE;
            public bool LP_MODE
            {
                get => _LP_MODE;
                internal set => SetProperty(ref _LP_MODE, value);
            }

            public uint NOT_USED2;
            #endregion



            /// <summary>
            /// Sixteen 4-byte words from 0xE0 make len 64, covering 0xE0..0xEF.
            /// </summary>
            internal StatusResultRegisterMemory(AS6031 device) : base(device: device, address: (ushort)StatusResultRegisterAddress.SRR_IRQ_FLAG, len: 64)
            { }

            internal override void Read(byte[] data)
            {
                // Only an exact 64-byte block is decoded; any other length throws before any
                // property changes.
                if (data.Length == 64)
                {
                    int offset = 0;
                    SRR_IRQ_FLAG = data.ToEnum<InterruptFlags>(offset);
                    // Each "offset += 4" runs before its read, so the offsets go 0, 4, 8 and so
                    // on. For example, SRR_TSV_HOUR lands at 24, word 0xE6.
                    SRR_ERR_FLAG = data.ToEnum<ErrorFlags>(offset += 4);
                    SRR_FEP_STF = data.ToEnum<FrontendProcessingStatusFlags>(offset += 4);
                    SRR_GPI = data.ToEnum<GeneralPurposeInFlags>(offset += 4);
                    SRR_HCC_VAL = data.ToUInt32(offset += 4);
                    SRR_VCC_VAL = data.ToUInt32(offset += 4);
                    SRR_TSV_HOUR = data.ToUInt32(offset += 4);
                    SRR_TSV_MIN_SEC = data.ToUInt32(offset += 4);
                    // The offset is still 28 here, because no += ran since the MIN_SEC read, so
                    // minutes come from byte 30 and seconds from byte 31. Each byte widens to
                    // uint.
                    SRR_TSV_MIN = data[offset + 2];
                    SRR_TSV_SEC = data[offset + 3];
                    // NOT_USED1, SRR_I2C_RD and NOT_USED2 are fields set with BitConverter
                    // directly, so they bypass SetProperty.
                    NOT_USED1 = BitConverter.ToUInt32(data, offset += 4);
                    SRR_TS_TIME = data.ToUInt32(offset += 4);
                    SRR_MSC_STF = data.ToEnum<MiscellaneousStatusFlags>(offset += 4);
                    SRR_I2C_RD = BitConverter.ToUInt32(data, offset += 4);
                    SRR_FWU_RNG = data.ToUInt32(offset += 4);
                    SRR_FWU_REV = data.ToUInt32(offset += 4);
                    SRR_FWA_REV = data.ToUInt32(offset += 4);
                    // The last read is at offset 60, and 60 + 4 = 64 ends exactly at the block's
                    // end.
                    NOT_USED2 = BitConverter.ToUInt32(data, offset += 4);
                    // This runs after SRR_GPI is assigned, so it tests the word just read, not the
                    // old one.
                    LP_MODE = SRR_GPI.HasFlag(GeneralPurposeInFlags.LP_MODE);
                }
                else
                    throw new ArgumentOutOfRangeException("Data must be 64 bytes long.");
            }

            /// <summary>
            /// Refreshes only words 0xE0..0xE5 from the device. SRR_TSV_*, SRR_TS_TIME, SRR_MSC_STF
            /// and the revision words keep their last values.
            /// </summary>
            internal void PartialReload()
            {
                // 4 × 6 = 24 bytes; unlike Read, the length of the returned array is not checked
                // here.
                var data = device.Read(StatusResultRegisterAddress.SRR_IRQ_FLAG, 4 * 6);
                int offset = 0;
                SRR_IRQ_FLAG = data.ToEnum<InterruptFlags>(offset);
                SRR_ERR_FLAG = data.ToEnum<ErrorFlags>(offset += 4);
                SRR_FEP_STF = data.ToEnum<FrontendProcessingStatusFlags>(offset += 4);
                SRR_GPI = data.ToEnum<GeneralPurposeInFlags>(offset += 4);
                SRR_HCC_VAL = data.ToUInt32(offset += 4);
                SRR_VCC_VAL = data.ToUInt32(offset += 4);
                LP_MODE = SRR_GPI.HasFlag(GeneralPurposeInFlags.LP_MODE);
            }

            /// <summary>
            /// Fetches one word at 0xE1 and decodes it from offset 0; all other cached words keep
            /// their last values.
            /// </summary>
            public void ReloadErrorFlags()
            {
                SRR_ERR_FLAG = device.Read(StatusResultRegisterAddress.SRR_ERR_FLAG, 4).ToEnum<ErrorFlags>(0);
            }
        }
    }
}
