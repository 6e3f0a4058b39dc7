/*
 * Names the AS6031 command opcodes, register addresses and register values as enums nested in the
 * class. RemoteCommand holds byte opcodes. The *Address enums hold 16-bit word addresses: 0x80
 * frontend buffer, 0xC0 configuration, 0xD0 special handling and 0xE0 status. The value enums come
 * in two styles. Ordinal enums hold only a small code counted from 0, not its position in a word.
 * [Flags] and explicitly shifted enums already hold their bit position in a 32-bit word, so they
 * can be OR-ed straight into one. Some enums have an _AS6040 twin that keeps the same codes and
 * adds more.
 */
using System;
using System.Runtime.CompilerServices;
using TelneVia.Usb;

namespace TelneVia.Usb
{
    public partial class AS6031 : Chip
    {
        /// <summary>
        /// 0..13: 5.6V..17.3V.
        /// </summary>
        public enum ChargePumpVoltage
        {
            /// <summary>
            /// Each member's ordinal is its code, and the names step by 0.9 V. For example, code 3
            /// is 5.6 + 3 × 0.9 = 8.3 V and code 13 is 17.3 V. The enum has no explicit type, so it
            /// is int-backed.
            /// </summary>
            V_5_6, V_6_5, V_7_4, V_8_3, V_9_2, V_10_1, V_11_0, V_11_9, V_12_8, V_13_7, V_14_6, V_15_5, V_16_4, V_17_3
        }

        public enum ChargePumpTrim
        {
            /// <summary>
            /// Six codes, 0..5: X_2 is code 0 and X_7 is code 5. Codes 6 and 7 have no member.
            /// </summary>
            X_2, X_3, X_4, X_5, X_6, X_7
        }

        /// <summary>
        /// 0..7: 2..19 V/V
        /// </summary>
        public enum DCGainTrimBits
        {
            /// <summary>
            /// The gains are not evenly spaced; each step is roughly ×1.4. The code is the ordinal,
            /// so VV_10 is code 5 and VV_19 is code 7.
            /// </summary>
            VV_2, VV_3, VV_4, VV_5, VV_7, VV_10, VV_14, VV_19
        }

        /// <summary>
        /// 0..13: 2..132 V/V
        /// </summary>
        public enum DCGainTrimBits_AS6040
        {
            /// <summary>
            /// The first eight members have the same codes as DCGainTrimBits, so a code taken from
            /// the AS6031 set means the same gain here. Codes 8..13 (VV_26..VV_132) exist only in
            /// this variant.
            /// </summary>
            VV_2, VV_3, VV_4, VV_5, VV_7, VV_10, VV_14, VV_19, VV_26, VV_36, VV_50, VV_69, VV_96, VV_132
        }

        public enum FirmwareCheckTimerRate
        {
            /// <summary>
            /// Disabled is code 0, and H_1..H_168 are codes 1..7.
            /// </summary>
            Disabled,
            H_1,
            H_2,
            H_6,
            H_24,
            H_48,
            H_96,
            H_168
        }

        public enum RecallTimerRate
        {
            Disabled,
            /// <summary>
            /// The explicit 11 leaves codes 1..10 without a member. Codes 11..15 match
            /// Hour_1..Hour_48 in GeneralPurposeTimerRate, so both use one 16-step scale, with only
            /// the hour steps named here. Casting 1..10 to this enum gives unnamed values.
            /// </summary>
            H_1 = 11,
            H_2,
            H_6,
            H_24,
            H_48
        }

        /// <summary>
        /// How often should the HS clock be calibrated to clock time (1s typical for CC+HSO).
        /// </summary>
        public enum HighSpeedClockCalibrationRate
        {
            /// <summary>
            /// Disabled is code 0, so T_1..T_100 are codes 1..7.
            /// </summary>
            Disabled,
            T_1,
            T_3,
            T_5,
            T_10,
            T_20,
            T_50,
            T_100
        }

        /// <summary>
        /// How much hold off time before timer contained in bits 31 and 30.
        /// </summary>
        public enum HighSpeedClockSettlingTime
        {
            /// <summary>
            /// T_n is code n, for 0..7.
            /// </summary>
            T_0, T_1, T_2, T_3, T_4, T_5, T_6, T_7
        }

        /// <summary>
        /// How often should the amplitude measurement be performed.
        /// </summary>
        public enum AmplitudeMeasurementRate
        {
            /// <summary>
            /// Disabled is code 0, and T_n is code n.
            /// </summary>
            Disabled,
            T_1,
            T_2,
            T_3,
            T_4,
            T_5,
            T_6,
            T_7
        }

        /// <summary>
        /// How often should the amplitude measurement be compensated.
        /// </summary>
        public enum AmplitudeMeasurementCalibrationRate
        {
            /// <summary>
            /// Same coding as AmplitudeMeasurementRate: Disabled is 0 and T_n is n.
            /// </summary>
            Disabled,
            T_1,
            T_2,
            T_3,
            T_4,
            T_5,
            T_6,
            T_7
        }

        /// <summary>
        /// The edge of the ToF start measurement trigger.
        /// </summary>
        public enum TimeOfFlightEdgeMode
        {
            /// <summary>
            /// Four codes, 0..3, held as a plain ordinal and not as flags.
            /// </summary>
            PositiveEdge, NegativeEdge, ToggleEveryCycle, ToggleEverySecondCycle
        }

        public enum UltrasonicMeasurementTimeout
        {
            /// <summary>
            /// This enum counts from T_1 = 0, so T_n is code n − 1, unlike the rate enums where
            /// code 0 means Disabled.
            /// </summary>
            T_1, T_2, T_3, T_4
        }

        public enum UltrasonicMeasurementPauseTime
        {
            /// <summary>
            /// NotAllowed takes code 1, which pushes T_1 to code 2, so T_n is code n + 1. Code 1
            /// has a name only so that it can be recognised; it is not a pause time.
            /// </summary>
            NoPause, NotAllowed, T_1, T_2, T_3, T_4, T_5, T_6
        }

        public enum UltrasonicMeasurementDirectionMode
        {
            /// <summary>
            /// Codes 0..2; code 3 has no member.
            /// </summary>
            Up, Down, Toggle
        }

        /// <summary>
        /// Fire buffer impedance in parallel mode.
        /// </summary>
        public enum TransducerFireBufferImpedance
        {
            /// <summary>
            /// Disabled is code 0, and the three impedance settings are codes 1..3.
            /// </summary>
            Disabled,
            Buffer_550,
            Buffer_350,
            Buffer_214
        }

        public enum BandGapMode
        {
            /// <summary>
            /// Codes 0..3. This is not a [Flags] enum, so Both is just ordinal 3.
            /// </summary>
            SelfPulsed,
            OnceAtStartOfTaskSequencer,
            TwiceAtStartOfMeasurements,
            Both
        }

        public enum TemperatureMeasurementMode
        {
            /// <summary>
            /// Eight codes, 0..7, in the order written.
            /// </summary>
            Disabled,
            Internal,
            Internal_And_2WireP1,
            Internal_And_2WireP2,
            T2WireP1,
            T2WireP2,
            T4WireP1,
            T4WireP2
        }

        public enum TemperaturePauseTime
        {
            /// <summary>
            /// T_1 = 2 skips code 1, so T_0 is 0 and T_n is n + 1 for n ≥ 1. Code 1 has no member
            /// here, while UltrasonicMeasurementPauseTime names it NotAllowed.
            /// </summary>
            T_0, T_1 = 2, T_2, T_3, T_4, T_5, T_6
        }

        public enum TemperatureMeasurementPortOrder
        {
            /// <summary>
            /// Codes 0..3.
            /// </summary>
            Default, Reversed, FirstDefaultSecondReversed, FirstReversedSecondDefault
        }

        public enum GeneralPurposeControl_Direction : uint
        {
            /// <summary>
            /// Codes 0..3 on a uint base, so a cast to the register's uint type keeps the value
            /// unchanged.
            /// </summary>
            Output, InputPullUp, InputPullDown, InputHighZ
        }


        public enum GeneralPurposeControl_Selection0 : uint
        {
            /// <summary>
            /// Codes 0..3; each Selection enum holds only its code, not its bit position.
            /// </summary>
            GeneralPurpose_Out0, PulseInterface_Pulse, LowSpeedClock, UltrasonicFireBurst
        }

        public enum GeneralPurposeControl_Selection1 : uint
        {
            GeneralPurposeOut1, PulseInterfaceDirection, ErrorFlag, UltrasonicDirection
        }

        public enum GeneralPurposeControl_Selection2 : uint
        {
            /// <summary>
            /// Codes 0..2; code 3 has no member.
            /// </summary>
            GeneralPurposeOut2, PulseInterfacePulse, TI_FP_PCH
        }

        public enum GeneralPurposeControl_Selection3 : uint
        {
            /// <summary>
            /// TI_FIRE_BUSY = 3 leaves code 2 unnamed. The _AS6040 twin fills code 2 with TI_CHP_EN
            /// and keeps TI_FIRE_BUSY at 3, so codes 0, 1 and 3 mean the same in both.
            /// </summary>
            GeneralPurposeOut3, PulseInterfaceDirection, TI_FIRE_BUSY = 3
        }

        public enum GeneralPurposeControl_Selection3_AS6040 : uint
        {
            GeneralPurposeOut3, PulseInterfaceDirection, TI_CHP_EN, TI_FIRE_BUSY
        }

        public enum GeneralPurposeControl_Selection4 : uint
        {
            /// <summary>
            /// Codes 0..2.
            /// </summary>
            GeneralPurposeOut4, UltrasonicMeasurementBusy, TI_PGA_EN
        }

        public enum GeneralPurposeControl_Selection5 : uint
        {
            /// <summary>
            /// Only codes 0 and 2 are named; code 1 has none.
            /// </summary>
            GeneralPurposeOut5, TI_PGA_VREF = 2
        }

        public enum GeneralPurposeTimerRate : uint
        {
            /// <summary>
            /// Sixteen codes, 0..15, from Disabled to Hour_48; Hour_1 is 11, which RecallTimerRate
            /// reuses.
            /// </summary>
            Disabled, Sec_1, Sec_2, Sec_5, Sec_10, Sec_30, Min_1, Min_2, Min_5, Min_10, Min_30, Hour_1, Hour_2, Hour_6, Hour_24, Hour_48
        }

        /// <summary>
        /// The SPI inport pin low speed clock generator configuration
        /// </summary>
        public enum InterfacesControl_SpiInportConfig : uint
        {
            /// <summary>
            /// Unlike the ordinal enums, these values already sit at bits 22 and 23. HighZ2 has
            /// both bits set (0x00C00000). Masking a word with HighZ2 leaves exactly one of the
            /// four members: HighZ, PullUp, PullDown or HighZ2.
            /// </summary>
            HighZ, PullUp = 1U << 22, PullDown = 1U << 23, HighZ2 = PullUp | PullDown
        }

        /// <summary>
        /// The I2C inport pin configuration
        /// </summary>
        public enum InterfacesControl_I2CMode : uint
        {
            /// <summary>
            /// Pre-shifted as well: 4096 is 1 &lt;&lt; 12 and 8192 is 1 &lt;&lt; 13. Both bits set
            /// together has no member.
            /// </summary>
            Disabled, EnabledOnGPIO_01 = 4096, EnabledOnGPIO_23 = 8192
        }

        public enum RemoteCommand : byte
        {
            /// <summary>
            /// Byte opcodes, listed out of numeric order; each value is distinct, so a byte maps
            /// back to at most one name.
            /// </summary>
            TEST = 0x3F,
            RC_RAA_WR = 0x5A,
            RC_FWD_WR = 0x5B,
            RC_FWC_WR = 0x5C,
            RC_RAA_RD = 0x7A,
            RC_FWD_RD = 0x7B,
            RC_RD_STATUS = 0x8F,
            RC_SYS_RST = 0x99,
            RC_SYS_INIT = 0x9A,
            RC_SV_INIT = 0x9C,
            RC_MT_REQ = 0xDA,
            RC_TSC_CLR = 0x86,
            RC_BM_RLS = 0x87,
            RC_BM_REQ = 0x88,
            RC_RF_CLR = 0x89,
            RC_MCT_OFF = 0x8A,
            RC_MCT_ON = 0x8B,
            RC_GPR_REQ = 0x8C,
            RC_IF_CLR = 0x8D,
            RC_COM_REQ = 0x8E,
            RC_FW_CHKSUM = 0xB8
        }

        public enum RemoteControlReleaseCodes : uint
        {
            /// <summary>
            /// Two 32-bit constants compared as whole values, not as flags, so they have no bit
            /// meaning to mask.
            /// </summary>
            RC_RLS_1_FIRMWARE = 0x50F5B8CA,
            RC_RLS_2_SYSTEM = 0xAF0A4735
        }

        public enum RemoteControl : uint
        {
            /// <summary>
            /// Each member is a single bit, 14..22, but the enum lacks [Flags]. Combined values
            /// therefore print as numbers, not names.
            /// </summary>
            SYS_RST = 0x00004000,
            SYS_INIT = 0x00008000,
            FW_STORE_ALL = 0x00010000,
            FW_STORE_LOCK = 0x00020000,
            FW_ERASE = 0x00040000,
            FWC_RECALL = 0x00080000,
            FWD_RECALL = 0x00100000,
            FWC_STORE = 0x00200000,
            FWD_STORE = 0x00400000
        }

        [Flags]
        public enum ExecutableParams : uint
        {
            /// <summary>
            /// Bits 0..18, with NONE = 0. Enum.HasFlag(NONE) is true for every value, so test for
            /// "nothing set" with == NONE.
            /// </summary>
            NONE = 0,
            IF_CLR = 1 << 0,
            EF_CLR = 1 << 1,
            FES_CLR = 1 << 2,
            TSC_CLR = 1 << 3,
            TSV_UPD = 1 << 4,
            PI_UPD = 1 << 5,
            BG_REFRESH = 1 << 6,
            MCT_CLR = 1 << 7,
            RATE_CTR_CLR = 1 << 8,
            ZCC_RNG_CLR = 1 << 9,
            FW_IRQ_S = 1 << 10,
            NOT_USED = 1 << 11,
            COM_REQ_CLR = 1 << 12,
            GPR_REQ_CLR = 1 << 13,
            GPH_TRIG = 1 << 14,
            I2C_CLR = 1 << 15,
            ACP_PAGE_TGL = 1 << 16,
            HSO_REQ = 1 << 17,
            HSO_CLR = 1 << 18
        }

        [Flags]
        public enum MeasureTaskRequestParams : byte
        {
            /// <summary>
            /// The enum is byte-backed; the top request, 1 &lt;&lt; 7 = 128, still fits. DUMMY = 0
            /// is the request with no task bit set.
            /// </summary>
            EC_MT_REQ_DUMMY = 0,
            EC_MT_REQ_VCC = 1 << 0,
            EC_MT_REQ_NOT_USED = 1 << 1,
            EC_MT_REQ_TOF = 1 << 2,
            EC_MT_REQ_AM = 1 << 3,
            EC_MT_REQ_AMC = 1 << 4,
            EC_MT_REQ_TM = 1 << 5,
            EC_MT_REQ_HSCC = 1 << 6,
            EC_MT_REQ_ZCC = 1 << 7
        }

        [Flags]
        public enum SystemStatus : byte
        {
            /// <summary>
            /// All eight bits of the byte are named, and there is no zero member, so a status of 0
            /// prints as "0".
            /// </summary>
            RAA_BUSY = 1 << 0,
            NOT_USED = 1 << 1,
            MT_REQ_CTR_L = 1 << 2,
            MT_REQ_CTR_H = 1 << 3,
            MCT_STATE = 1 << 4,
            COM_FAIL = 1 << 5,
            RST_FLAG = 1 << 6,
            ERR_FLAG = 1 << 7
        }

        public enum StatusResultRegisterAddress : ushort
        {
            /// <summary>
            /// Addresses 0xE0..0xEF are sixteen consecutive words, the block that
            /// StatusResultRegisterMemory reads as 64 bytes. SRR_FEP_STF_ALT (0x56) and
            /// SRR_UFC_CORE_ID (0xFF) lie outside that block, so block reads never refresh them.
            /// </summary>
            SRR_IRQ_FLAG = 0xE0,
            SRR_ERR_FLAG = 0xE1,
            SRR_FEP_STF = 0xE2,
            SRR_FEP_STF_ALT = 0x56,
            SRR_GPI = 0xE3,
            SRR_HCC_VAL = 0xE4,
            SRR_VCC_VAL = 0xE5,
            SRR_TSV_HOUR = 0xE6,
            SRR_TSV_MIN_SEC = 0xE7,
            SRR_NOT_USED1 = 0xE8,
            SRR_TS_TIME = 0xE9,
            SRR_MSC_STF = 0xEA,
            SRR_I2C_RD = 0xEB,
            SRR_FWU_RNG = 0xEC,
            SRR_FWU_REV = 0xED,
            SRR_FWA_REV = 0xEE,
            SRR_NOT_USED2 = 0xEF,
            SRR_UFC_CORE_ID = 0xFF,
        }

        public enum ConfigurationRegisterAddress : ushort
        {
            /// <summary>
            /// The sixteen words 0xC0..0xCF.
            /// </summary>
            CR_WD_DIS = 0xC0,
            CR_IFC_CTRL = 0xC1,
            CR_GP_CTRL = 0xC2,
            CR_USM_OPT = 0xC3,
            CR_IEH = 0xC4,
            CR_CPM = 0xC5,
            CR_MRG_TS = 0xC6,
            CR_TPM = 0xC7,
            CR_USM_PRC = 0xC8,
            CR_USM_FRC = 0xC9,
            CR_USM_TOF = 0xCA,
            CR_USM_AM = 0xCB,
            CR_TRIM1 = 0xCC,
            CR_TRIM2 = 0xCD,
            CR_TRIM3 = 0xCE,
            /// <summary>
            /// CR_NOT_USED and CR_ARITH share 0xCF. For a duplicated value, Enum.ToString and
            /// GetName return one of the names without defining which, so compare by value, not by
            /// name.
            /// </summary>
            CR_NOT_USED = 0xCF,
            /// <summary>
            /// The service word in the unused slot: result buffer clears, SHR access and IRQ_FLAG clear.
            /// </summary>
            CR_ARITH = 0xCF
        }

        public enum SpecialHandlingRegisterAddress : ushort
        {
            /// <summary>
            /// The sixteen words 0xD0..0xDF.
            /// </summary>
            SHR_TOF_RATE = 0xD0,
            SHR_USM_RLS_DLY_U = 0xD1,
            SHR_USM_RLS_DLY_D = 0xD2,
            SHR_GPO = 0xD3,
            SHR_PI_NPULSE = 0xD4,
            SHR_PI_TPA = 0xD5,
            SHR_PI_IU_TIME = 0xD6,
            SHR_PI_IU_NO = 0xD7,
            /// <summary>
            /// SHR_NOT_USED and SHR_USM_LEN both equal 0xD8, so the name returned for 0xD8 is not
            /// defined; match on the value.
            /// </summary>
            SHR_NOT_USED = 0xD8,
            /// <summary>
            /// The free 32-bit word in the unused slot, used to test the 32-bit access.
            /// </summary>
            SHR_USM_LEN = 0xD8,
            SHR_ZCD_LVL = 0xD9,
            SHR_ZCD_FHL_U = 0xDA,
            SHR_ZCD_FHL_D = 0xDB,
            SHR_CPU_REQ = 0xDC,
            SHR_EXC = 0xDD,
            SHR_RC = 0xDE,
            SHR_RC_RLS = 0xDF,
        }

        private enum FrontendDataBufferAddressTM2W : ushort
        {
            /// <summary>
            /// The three private FDB enums name the same 0x80 range in different layouts. This one
            /// uses 0x80..0x87 for TPM1 and 0x8E..0x95 for TPM2, and leaves 0x88..0x8D unnamed.
            /// </summary>
            FDB_TPM1_Mxx_RAB_G12 = 0x80,
            FDB_TPM1_RAB_G12 = 0x81,
            FDB_TPM1_M1A_G12 = 0x82,
            FDB_TPM1_M2A_G12 = 0x83,
            FDB_TPM1_RA_G12 = 0x84,
            FDB_TPM1_MI_R_G12 = 0x85,
            FDB_TPM1_MI_RM_G12 = 0x86,
            FDB_TPM1_MI_M_G12 = 0x87,
            FDB_TPM2_Mxx_RAB_G12 = 0x8E,
            FDB_TPM2_RAB_G12 = 0x8F,
            FDB_TPM2_M1A_G12 = 0x90,
            FDB_TPM2_M2A_G12 = 0x91,
            FDB_TPM2_RA_G12 = 0x92,
            FDB_TPM2_MI_R_G12 = 0x93,
            FDB_TPM2_MI_RM_G12 = 0x94,
            FDB_TPM2_MI_M_G12 = 0x95,
        }

        private enum FrontendDataBufferAddressTM4W : ushort
        {
            /// <summary>
            /// Covers all twenty-eight words 0x80..0x9B. The second block (T4W2) starts at 0x8E,
            /// the same start as TPM2 in the two-wire layout.
            /// </summary>
            FDB_T4W1_M1AB_RAB_G12 = 0x80,
            FDB_T4W1_RAB_G12 = 0x81,
            FDB_T4W1_M1AB_G12 = 0x82,
            FDB_T4W1_M2AB_G12 = 0x83,
            FDB_T4W1_RA_G12 = 0x84,
            FDB_T4W1_RB_G12 = 0x85,
            FDB_T4W1_M1A_G12 = 0x86,
            FDB_T4W1_M1B_G12 = 0x87,
            FDB_T4W1_M1AB_G1 = 0x88,
            FDB_T4W1_M1AB_G2 = 0x89,
            FDB_T4W1_M2A_G12 = 0x8A,
            FDB_T4W1_M2B_G12 = 0x8B,
            FDB_TPM1_M2B_G1 = 0x8C,
            FDB_TPM1_M2B_G2 = 0x8D,
            FDB_T4W2_M1AB_RAB_G12 = 0x8E,
            FDB_T4W2_RAB_G12 = 0x8F,
            FDB_T4W2_M1AB_G12 = 0x90,
            FDB_T4W2_M2AB_G12 = 0x91,
            FDB_T4W2_RA_G12 = 0x92,
            FDB_T4W2_RB_G12 = 0x93,
            FDB_T4W2_M1A_G12 = 0x94,
            FDB_T4W2_M1B_G12 = 0x95,
            FDB_T4W2_M1AB_G1 = 0x96,
            FDB_T4W2_M1AB_G2 = 0x97,
            FDB_T4W2_M2A_G12 = 0x98,
            FDB_T4W2_M2B_G12 = 0x99,
            FDB_T4W2_M2AB_G1 = 0x9A,
            FDB_T4W2_M2AB_G2 = 0x9B,
        }

        private enum FrontendDataBufferAddressTOF : ushort
        {
            /// <summary>
            /// 0x80..0x87 hold the eight summary words. TOF_0..TOF_9 up take 0x88..0x91 and
            /// TOF_0..TOF_9 down take 0x92..0x9B, so hit n up is at 0x88 + n and hit n down is at
            /// 0x92 + n.
            /// </summary>
            FDB_US_TOF_SUM_OF_ALL_U = 0x80,
            FDB_US_PW_U = 0x81,
            FDB_US_AM_U = 0x82,
            FDB_US_AMC_VH = 0x83,
            FDB_US_TOF_SUM_OF_ALL_D = 0x84,
            FDB_US_PW_D = 0x85,
            FDB_US_AM_D = 0x86,
            FDB_US_AMC_VL = 0x87,
            FDB_US_TOF_0_U = 0x88,
            FDB_US_TOF_1_U = 0x89,
            FDB_US_TOF_2_U = 0x8A,
            FDB_US_TOF_3_U = 0x8B,
            FDB_US_TOF_4_U = 0x8C,
            FDB_US_TOF_5_U = 0x8D,
            FDB_US_TOF_6_U = 0x8E,
            FDB_US_TOF_7_U = 0x8F,
            FDB_US_TOF_8_U = 0x90,
            FDB_US_TOF_9_U = 0x91,
            FDB_US_TOF_0_D = 0x92,
            FDB_US_TOF_1_D = 0x93,
            FDB_US_TOF_2_D = 0x94,
            FDB_US_TOF_3_D = 0x95,
            FDB_US_TOF_4_D = 0x96,
            FDB_US_TOF_5_D = 0x97,
            FDB_US_TOF_6_D = 0x98,
            FDB_US_TOF_7_D = 0x99,
            FDB_US_TOF_8_D = 0x9A,
            FDB_US_TOF_9_D = 0x9B,
        }

        private enum MCMSync
        {
            /// <summary>
            /// Codes 0..2, private to the class.
            /// </summary>
            Disabled,
            TOF,
            TM
        }

        /// <summary>
        /// The temperature measurement port pin configuration.
        /// </summary>
        [Flags]
        public enum TemperatureMeasurementFlags : uint
        {
            /// <summary>
            /// Single bits at their word positions 17, 22 and 23. There is no zero member, so an
            /// empty value prints as "0".
            /// </summary>
            TPM_PORT_MODE = 1U << 17,
            TPM_CYCLE_SEL = 1U << 22,
            TPM_FAKE_NO = 1U << 23
        }

        /// <summary>
        /// Enables the pulse width measurement.
        /// Amplifier settings.
        /// </summary>
        [Flags]
        public enum UltrasonicAmplitudeMeasurementFlags : uint
        {
            /// <summary>
            /// The U suffix keeps each shift unsigned; all four bits lie within the uint base.
            /// </summary>
            PWD_EN = 1U << 15,
            PGA_EN_MODE = 1U << 20,
            PGA_MODE = 1U << 21,
            AM_PD_START_MODE = 1U << 23
        }

        [Flags]
        public enum ClockPowerManagementFlags : uint
        {
            /// <summary>
            /// Single bits 0, 8, 12, 22 and 23 within one 32-bit word.
            /// </summary>
            HSC_DIV_MODE = 1U << 0,
            HSC_DIV = 1U << 8,
            HSC_MODE_CPU = 1U << 12,
            TSV_UPD_MODE = 1U << 22,
            BF_SEL = 1U << 23
        }

        /// <summary>
        /// Ultrasonic measurement processing pathway and control configuration.
        /// </summary>
        [Flags]
        public enum UltrasonicMeasurementProcessingFlags : uint
        {
            PGA_AZ_DIS = 1U << 3,
            USM_RLS_MODE = 1U << 19,
            /// <summary>
            /// Without the U, 1 &lt;&lt; 31 is a negative int constant, which cannot be converted
            /// to a uint enum member and would not compile.
            /// </summary>
            TI_PGA_CON_MODE = 1U << 31
        }

        /// <summary>
        /// Ultrasonic measurement fire/receive control configuration.
        /// </summary>
        [Flags]
        public enum UltrasonicMeasurementFireReceiveControlFlags : uint
        {
            /// <summary>
            /// Bits 7 and 30 of the word.
            /// </summary>
            FBG_MODE = 1U << 7,
            TOF_HIT_MODE = 1U << 30,
        }

        [Flags]
        public enum InterfacesControlFlags : uint
        {
            /// <summary>
            /// Bits 8..10 do not overlap InterfacesControl_I2CMode (12, 13) or
            /// InterfacesControl_SpiInportConfig (22, 23), so values from all three can be OR-ed
            /// into one word.
            /// </summary>
            PI_EN = 1U << 8,
            PI_OUT_MODE = 1U << 9,
            PI_UPD_MODE = 1U << 10,
        }

        [Flags]
        public enum GeneralPurposeOut : uint
        {
            /// <summary>
            /// Bits 8..19. Each FWA_CS_ERR_n carries its own bit number n in its name.
            /// </summary>
            PI_OUT_FRC0 = 1U << 8,
            PI_OUT_FRC1 = 1U << 9,
            PI_DIR_FRC0 = 1U << 10,
            PI_DIR_FRC1 = 1U << 11,
            FWCU_CS_ERR = 1U << 12,
            FWDU_CS_ERR = 1U << 13,
            FWA_CS_ERR_14 = 1U << 14,
            FWA_CS_ERR_15 = 1U << 15,
            FWA_CS_ERR_16 = 1U << 16,
            FWA_CS_ERR_17 = 1U << 17,
            FWA_CS_ERR_18 = 1U << 18,
            FW_ERR = 1U << 19
        }

        /// <summary>
        /// Low speed counter configuration.
        /// </summary>
        [Flags]
        public enum MeasureRateGeneratorTaskSequencerFlags : uint
        {
            TS_MCM = 1U << 13,
            TS_PP_T_EN = 1U << 14,
            TS_PP_F_EN = 1U << 15,
            TS_PP_MODE = 1U << 16,
            /// <summary>
            /// The top bit needs 1U for the same reason as TI_PGA_CON_MODE. The other members are
            /// bits 13..16.
            /// </summary>
            TS_CST_MODE = 1U << 31
        }

        [Flags]
        public enum InterruptErrorhandlingFlags : uint
        {
            /// <summary>
            /// Bits 0..15 line up one-to-one with ErrorFlags. IRQ_EN bits 16..23 are InterruptFlags
            /// shifted left by 16: ERR_FLAG (1 &lt;&lt; 7) &lt;&lt; 16 = IRQ_EN_ERR_FLAG (1
            /// &lt;&lt; 23). Bit 22, matching InterruptFlags.NOT_USED, has no member.
            /// </summary>
            EF_EN_TDC_TMO = 1 << 0,
            EF_EN_TOF_TMO = 1 << 1,
            EF_EN_AM_TMO = 1 << 2,
            EF_EN_TM_OC = 1 << 3,
            EF_EN_TM_SC = 1 << 4,
            EF_EN_ZCC_ERR = 1 << 5,
            EF_EN_LBD_ERR = 1 << 6,
            EF_EN_USM_SQC_TMO = 1 << 7,
            EF_EN_TM_SQC_TMO = 1 << 8,
            EF_EN_TSQ_TMO = 1 << 9,
            EF_EN_I2C_ACK_ERR = 1 << 10,
            EF_EN_CHP_ERR = 1 << 11,
            EF_EN_NVM_FWCU_ERR = 1 << 12,
            EF_EN_NVM_FWDU_ERR = 1 << 13,
            EF_EN_NVM_FWA_ERR = 1 << 14,
            EF_EN_CPU_ERR = 1 << 15,
            IRQ_EN_TSQ_FNS = 1 << 16,
            IRQ_EN_TRANS_FNS = 1 << 17,
            IRQ_EN_BLD_FNS = 1 << 18,
            IRQ_EN_CHKSUM_FNS = 1 << 19,
            IRQ_EN_FW_S = 1 << 20,
            IRQ_EN_TSQ_TO = 1 << 21,
            IRQ_EN_ERR_FLAG = 1 << 23,
            CPU_REQ_EN_GPH = 1 << 27
        }

        [Flags]
        public enum InterruptFlags : uint
        {
            /// <summary>
            /// Bits 0..7, so any combination fits in the low byte of the uint.
            /// </summary>
            NONE = 0,
            TSQ_FNS = 1 << 0,
            FW_TRANS_FNS = 1 << 1,
            BLD_FNS = 1 << 2,
            CHKSUM_FNS = 1 << 3,
            FW_IRQ_S = 1 << 4,
            TSQ_TMO = 1 << 5,
            NOT_USED = 1 << 6,
            ERR_FLAG = 1 << 7
        }

        [Flags]
        public enum ErrorFlags : uint
        {
            /// <summary>
            /// Bits 0..16. Bits 0..15 match the EF_EN_* enable bits in InterruptErrorhandlingFlags,
            /// bit for bit.
            /// </summary>
            NONE = 0,
            EF_TDC_TMO = 1 << 0,
            EF_TOF_TMO = 1 << 1,
            EF_AM_TMO = 1 << 2,
            EF_TM_OC_ERR = 1 << 3,
            EF_TM_SC_ERR = 1 << 4,
            EF_ZCC_ERR = 1 << 5,
            EF_LBD_ERR = 1 << 6,
            EF_USM_SQC_TMO = 1 << 7,
            EF_TM_SQC_TMO = 1 << 8,
            EF_TSQ_TMO = 1 << 9,
            EF_I2C_ACK_ERR = 1 << 10,
            EF_CHP_ERR = 1 << 11,
            EF_NVM_FWCU_ERR = 1 << 12,
            EF_NVM_FWDU_ERR = 1 << 13,
            EF_NVM_FWA_ERR = 1 << 14,
            EF_CPU_ERR = 1 << 15,
            NOT_USED = 1 << 16
        }

        [Flags]
        public enum FrontendProcessingStatusFlags : uint
        {
            /// <summary>
            /// Bits 0..9, with NONE = 0 for "no update".
            /// </summary>
            NONE = 0,
            HCC_UPD = 1 << 0,
            TM_UPD = 1 << 1,
            NOT_USED = 1 << 2,
            TPM_ST = 1 << 3,
            US_U_UPD = 1 << 4,
            US_D_UPD = 1 << 5,
            US_TOF_UPD = 1 << 6,
            US_TOF_EDGE = 1 << 7,
            US_AM_UPD = 1 << 8,
            US_AMC_UPD = 1 << 9
        }

        [Flags]
        public enum GeneralPurposeInFlags : uint
        {
            /// <summary>
            /// Only bit 8 is named. StatusResultRegisterMemory tests it to set its LP_MODE
            /// property.
            /// </summary>
            NONE = 0,
            LP_MODE = 1 << 8
        }

        [Flags]
        public enum MiscellaneousStatusFlags : uint
        {
            /// <summary>
            /// Bits 0..16; RC_RLS_1 is bit 0 and RC_RLS_2 is bit 16.
            /// </summary>
            NONE = 0,
            RC_RLS_1 = 1 << 0,
            STUP_TO = 1 << 1,
            FW_UNLOCKED = 1 << 2,
            SI_BUSY = 1 << 3,
            COM_REQ = 1 << 4,
            GPR_REQ = 1 << 5,
            GPT_REQ = 1 << 6,
            GPH_REQ = 1 << 7,
            MCT_RLS = 1 << 8,
            NVM_RDY = 1 << 9,
            NVR_REQ = 1 << 10,
            NOT_USED = 1 << 11,
            HSO_ST_TO = 1 << 12,
            I2C_ACK = 1 << 13,
            I2C_BSY = 1 << 14,
            WD_DIS = 1 << 15,
            RC_RLS_2 = 1 << 16
        }

        [Flags]
        public enum CpuRequestParams : uint
        {
            /// <summary>
            /// Bits 0..5 and 8..10; bits 6 and 7 have no member.
            /// </summary>
            CPU_REQ_BLD_EXC = 1 << 0,
            CPU_REQ_CHKSUM = 1 << 1,
            CPU_REQ_PP_T = 1 << 2,
            CPU_REQ_PP_F = 1 << 3,
            CPU_REQ_GPH = 1 << 4,
            CPU_REQ_FW_INIT = 1 << 5,
            CPU_SFLAG_HSO_ST_TO = 1 << 8,
            CPU_COM_REQ = 1 << 9,
            CPU_LS_CORE_CLK = 1 << 10,
        }

        [Flags]
        public enum ConfigurationErrorFlags : uint
        {
            /// <summary>
            /// ALL_OK is 0, so HasFlag(ALL_OK) is true for every value; compare with == ALL_OK
            /// instead.
            /// </summary>
            ALL_OK = 0,
            DIV_MODE_MISMATCH = 1 << 0
        }
    }
}
