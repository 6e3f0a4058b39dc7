using System;
using System.Runtime.CompilerServices;
using TelviTia.Data;

namespace TelneVia.Usb
{
    public static class AS6031Extensions
    {
        /// <summary>
        /// Checks a register value written to the given address; only address 0xC5 has a rule, and
        /// all other addresses return ALL_OK.
        /// </summary>
        public static AS6031.ConfigurationErrorFlags VerifyConfiguration(this UInt32 i, ushort address)
        {
            AS6031.ConfigurationErrorFlags ret = AS6031.ConfigurationErrorFlags.ALL_OK;
            if (address == (ushort)AS6031.ConfigurationRegisterAddress.CR_CPM)
            {
                AS6031.ClockPowerManagementFlags flags = (AS6031.ClockPowerManagementFlags)i;
                bool divDefined = flags.HasFlag(AS6031.ClockPowerManagementFlags.HSC_DIV);
                bool divMode = flags.HasFlag(AS6031.ClockPowerManagementFlags.HSC_DIV_MODE);
                // HSC_DIV and HSC_DIV_MODE must be set together or cleared together.
                if (divDefined != divMode)
                {
                    ret |= AS6031.ConfigurationErrorFlags.DIV_MODE_MISMATCH;
                }
            }
            return ret;
        }
        public static AS6031.ConfigurationErrorFlags VerifyConfiguration(this UInt32 i, AS6031.ConfigurationRegisterAddress address)
        {
            return VerifyConfiguration(i, (ushort)address);
        }

        /// <summary>
        /// The high speed clock in Hz from SRR_HCC_VAL: the time of 4 low speed clock periods
        /// (4 / 32768 Hz) in high speed clock periods with 16 fractional bits, e.g. 0x01E84800 gives 4 MHz.
        /// </summary>
        public static double HCCClock(this UInt32 i)
        {
            return i / 65536.0 * 32768.0 / 4.0;
        }

        /// <summary>
        /// The supply voltage in mV from SRR_VCC_VAL: 2100 mV plus 25 mV per step of its bits 5..0.
        /// </summary>
        public static double VCCVoltage(this UInt32 i)
        {
            return 2100 + 25 * i.GetBitRange(5, 0);
        }

    }
}
