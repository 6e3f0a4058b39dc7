/*
 * Maps blocks of the AS6031 front-end data buffer onto bindable properties. Each Memory subclass
 * is built with a word address and a byte length. Reload fetches that many bytes from the device
 * and hands them to the subclass's Read, which slices 32-bit values out of the buffer, derives
 * display quantities through FormulasForCalculatedValues and raises change notifications by
 * property name. Clear feeds Read an all-zero buffer of the same length, and Commit sends whatever
 * GenData produces back to the same address. MemoryGroup collects Memory instances that share one
 * device, merges their byte ranges into chunks, and uses a dirty flag to mark those chunks as out
 * of date whenever the member list changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using TelviTia.Data;

namespace TelneVia.Usb
{
    public partial class AS6031
        :Chip
    {
        public partial class FrontendDataBufferMemoryTM2W
            :Memory
        {
            /// <summary>
            /// Decodes two temperature-measurement blocks, TPM1 and TPM2, of eight consecutive
            /// 32-bit values each, then derives ratios and temperatures for both and announces
            /// every changed name. The buffer must hold at least 88 bytes, because the last value
            /// is read at offset 84.
            /// </summary>
            internal override void Read(byte[] data)
            {
                // Byte offset into data. The first read uses 0, and each later read advances idx
                // by 4 before using it.
                int idx = 0;

                FDB_TPM1_Mxx_RAB_G12 = data.ToUInt32(idx);
                FDB_TPM1_RAB_G12 = data.ToUInt32(idx += 4);
                FDB_TPM1_M1A_G12 = data.ToUInt32(idx += 4);
                FDB_TPM1_M2A_G12 = data.ToUInt32(idx += 4);
                FDB_TPM1_RA_G12 = data.ToUInt32(idx += 4);
                FDB_TPM1_MI_R_G12 = data.ToUInt32(idx += 4);
                FDB_TPM1_MI_RM_G12 = data.ToUInt32(idx += 4);
                FDB_TPM1_MI_M_G12 = data.ToUInt32(idx += 4);
                // Skips six words. The last TPM1 value sits at offset 28, this line moves idx to
                // 52, and the next pre-increment reads TPM2's first value at 56, so bytes 32 to 55
                // are never read.
                idx += 6 * 4;

                // TPM2 repeats the TPM1 layout and occupies offsets 56 through 84.
                FDB_TPM2_Mxx_RAB_G12 = data.ToUInt32(idx += 4);
                FDB_TPM2_RAB_G12 = data.ToUInt32(idx += 4);
                FDB_TPM2_M1A_G12 = data.ToUInt32(idx += 4);
                FDB_TPM2_M2A_G12 = data.ToUInt32(idx += 4);
                FDB_TPM2_RA_G12 = data.ToUInt32(idx += 4);
                FDB_TPM2_MI_R_G12 = data.ToUInt32(idx += 4);
                FDB_TPM2_MI_RM_G12 = data.ToUInt32(idx += 4);
                FDB_TPM2_MI_M_G12 = data.ToUInt32(idx += 4);

                // The order of these steps matters. T_RO and T_D must exist before T_R, T_C and
                // T_H, which take them as inputs, and both ratios must exist before the
                // temperature calls. T0 is used as it stands when Read runs.
                TPM1_TI = FormulasForCalculatedValues.TemperatureMeasurement_InternalTemperature(FDB_TPM1_MI_M_G12, FDB_TPM1_MI_R_G12, T0);
                TPM1_T_RO = FormulasForCalculatedValues.TemperatureMeasurement_T_RO(FDB_TPM1_RA_G12, FDB_TPM1_RAB_G12);
                TPM1_T_D = FormulasForCalculatedValues.TemperatureMeasurement_T_D(FDB_TPM1_Mxx_RAB_G12, FDB_TPM1_M1A_G12, FDB_TPM1_RAB_G12);
                TPM1_T_R = FormulasForCalculatedValues.TemperatureMeasurement_T_R(FDB_TPM1_RAB_G12, TPM1_T_RO, TPM1_T_D);
                TPM1_T_C = FormulasForCalculatedValues.TemperatureMeasurement_T_C(FDB_TPM1_M1A_G12, TPM1_T_RO, TPM1_T_D);
                TPM1_T_H = FormulasForCalculatedValues.TemperatureMeasurement_T_H(FDB_TPM1_M2A_G12, TPM1_T_RO, TPM1_T_D);
                TPM1_RC_RREF = FormulasForCalculatedValues.TemperatureMeasurement_RC_RREF(TPM1_T_C, TPM1_T_R);
                TPM1_RH_RREF = FormulasForCalculatedValues.TemperatureMeasurement_RH_RREF(TPM1_T_H, TPM1_T_R);
                // The cold and hot ratios go through the same conversion function; only the ratio
                // passed in differs.
                TPM1_TemperatureCold = FormulasForCalculatedValues.TemperatureMeasurement_Temperature(TPM1_RC_RREF);
                TPM1_TemperatureHot = FormulasForCalculatedValues.TemperatureMeasurement_Temperature(TPM1_RH_RREF);

                // Same chain as TPM1, fed only with TPM2 raw values; the two channels share
                // nothing except T0.
                TPM2_TI = FormulasForCalculatedValues.TemperatureMeasurement_InternalTemperature(FDB_TPM2_MI_M_G12, FDB_TPM2_MI_R_G12, T0);
                TPM2_T_RO = FormulasForCalculatedValues.TemperatureMeasurement_T_RO(FDB_TPM2_RA_G12, FDB_TPM2_RAB_G12);
                TPM2_T_D = FormulasForCalculatedValues.TemperatureMeasurement_T_D(FDB_TPM2_Mxx_RAB_G12, FDB_TPM2_M1A_G12, FDB_TPM2_RAB_G12);
                TPM2_T_R = FormulasForCalculatedValues.TemperatureMeasurement_T_R(FDB_TPM2_RAB_G12, TPM2_T_RO, TPM2_T_D);
                TPM2_T_C = FormulasForCalculatedValues.TemperatureMeasurement_T_C(FDB_TPM2_M1A_G12, TPM2_T_RO, TPM2_T_D);
                TPM2_T_H = FormulasForCalculatedValues.TemperatureMeasurement_T_H(FDB_TPM2_M2A_G12, TPM2_T_RO, TPM2_T_D);
                TPM2_RC_RREF = FormulasForCalculatedValues.TemperatureMeasurement_RC_RREF(TPM2_T_C, TPM2_T_R);
                TPM2_RH_RREF = FormulasForCalculatedValues.TemperatureMeasurement_RH_RREF(TPM2_T_H, TPM2_T_R);
                TPM2_TemperatureCold = FormulasForCalculatedValues.TemperatureMeasurement_Temperature(TPM2_RC_RREF);
                TPM2_TemperatureHot = FormulasForCalculatedValues.TemperatureMeasurement_Temperature(TPM2_RH_RREF);

                // Notifications are raised by string literal, so a renamed property must also be
                // renamed here, or bound views stop updating for it.
                OnPropertyChanged("FDB_TPM1_Mxx_RAB_G12");
                OnPropertyChanged("FDB_TPM1_RAB_G12");
                OnPropertyChanged("FDB_TPM1_M1A_G12");
                OnPropertyChanged("FDB_TPM1_M2A_G12");
                OnPropertyChanged("FDB_TPM1_RA_G12");
                OnPropertyChanged("FDB_TPM1_MI_R_G12");
                OnPropertyChanged("FDB_TPM1_MI_RM_G12");
                OnPropertyChanged("FDB_TPM1_MI_M_G12");

                OnPropertyChanged("FDB_TPM2_Mxx_RAB_G12");
                OnPropertyChanged("FDB_TPM2_RAB_G12");
                OnPropertyChanged("FDB_TPM2_M1A_G12");
                OnPropertyChanged("FDB_TPM2_M2A_G12");
                OnPropertyChanged("FDB_TPM2_RA_G12");
                OnPropertyChanged("FDB_TPM2_MI_R_G12");
                OnPropertyChanged("FDB_TPM2_MI_RM_G12");
                OnPropertyChanged("FDB_TPM2_MI_M_G12");

                OnPropertyChanged("TPM1_TI");
                OnPropertyChanged("TPM1_T_RO");
                OnPropertyChanged("TPM1_T_D");
                OnPropertyChanged("TPM1_T_R");
                OnPropertyChanged("TPM1_T_C");
                OnPropertyChanged("TPM1_T_H");
                OnPropertyChanged("TPM1_RC_RREF");
                OnPropertyChanged("TPM1_RH_RREF");
                OnPropertyChanged("TPM1_TemperatureCold");
                OnPropertyChanged("TPM1_TemperatureHot");

                OnPropertyChanged("TPM2_TI");
                OnPropertyChanged("TPM2_T_RO");
                OnPropertyChanged("TPM2_T_D");
                OnPropertyChanged("TPM2_T_R");
                OnPropertyChanged("TPM2_T_C");
                OnPropertyChanged("TPM2_T_H");
                OnPropertyChanged("TPM2_RC_RREF");
                OnPropertyChanged("TPM2_RH_RREF");
                OnPropertyChanged("TPM2_TemperatureCold");
                OnPropertyChanged("TPM2_TemperatureHot");

                // The two aggregate names are raised after every individual one, so a listener
                // reacting to them reads fully updated values.
                OnPropertyChanged("RawData");
                OnPropertyChanged("CalculatedData");
            }
        }

        //===========================================================================================================================
        public class FrontendDataBufferMemoryTM4W
            :Memory
        {
            /// <summary>
            /// Each raw value has a private backing field and a public setter routed through
            /// SetProperty. Because the setters are public, code outside Read can overwrite a value
            /// between reloads.
            /// </summary>
            private uint _FDB_T4W1_M1AB_RAB_G12;
            public uint FDB_T4W1_M1AB_RAB_G12
            {
                get { return _FDB_T4W1_M1AB_RAB_G12; }
                set { SetProperty(ref _FDB_T4W1_M1AB_RAB_G12, value); }
            }

            private uint _FDB_T4W1_RAB_G12;
            public uint FDB_T4W1_RAB_G12
            {
                get { return _FDB_T4W1_RAB_G12; }
                set { SetProperty(ref _FDB_T4W1_RAB_G12, value); }
            }

            private uint _FDB_T4W1_M1AB_G12;
            public uint FDB_T4W1_M1AB_G12
            {
                get { return _FDB_T4W1_M1AB_G12; }
                set { SetProperty(ref _FDB_T4W1_M1AB_G12, value); }
            }

            private uint _FDB_T4W1_M2AB_G12;
            public uint FDB_T4W1_M2AB_G12
            {
                get { return _FDB_T4W1_M2AB_G12; }
                set { SetProperty(ref _FDB_T4W1_M2AB_G12, value); }
            }

            private uint _FDB_T4W1_RA_G12;
            public uint FDB_T4W1_RA_G12
            {
                get { return _FDB_T4W1_RA_G12; }
                set { SetProperty(ref _FDB_T4W1_RA_G12, value); }
            }

            private uint _FDB_T4W1_RB_G12;
            public uint FDB_T4W1_RB_G12
            {
                get { return _FDB_T4W1_RB_G12; }
                set { SetProperty(ref _FDB_T4W1_RB_G12, value); }
            }

            private uint _FDB_T4W1_M1A_G12;
            public uint FDB_T4W1_M1A_G12
            {
                get { return _FDB_T4W1_M1A_G12; }
                set { SetProperty(ref _FDB_T4W1_M1A_G12, value); }
            }

            private uint _FDB_T4W1_M1B_G12;
            public uint FDB_T4W1_M1B_G12
            {
                get { return _FDB_T4W1_M1B_G12; }
                set { SetProperty(ref _FDB_T4W1_M1B_G12, value); }
            }

            private uint _FDB_T4W1_M1AB_G1;
            public uint FDB_T4W1_M1AB_G1
            {
                get { return _FDB_T4W1_M1AB_G1; }
                set { SetProperty(ref _FDB_T4W1_M1AB_G1, value); }
            }

            private uint _FDB_T4W1_M1AB_G2;
            public uint FDB_T4W1_M1AB_G2
            {
                get { return _FDB_T4W1_M1AB_G2; }
                set { SetProperty(ref _FDB_T4W1_M1AB_G2, value); }
            }

            private uint _FDB_T4W1_M2A_G12;
            public uint FDB_T4W1_M2A_G12
            {
                get { return _FDB_T4W1_M2A_G12; }
                set { SetProperty(ref _FDB_T4W1_M2A_G12, value); }
            }

            private uint _FDB_T4W1_M2B_G12;
            public uint FDB_T4W1_M2B_G12
            {
                get { return _FDB_T4W1_M2B_G12; }
                set { SetProperty(ref _FDB_T4W1_M2B_G12, value); }
            }

            /// <summary>
            /// Despite the TPM1 in their names, these two belong to the first block: Read fills
            /// them at offsets 48 and 52, before the second block starts.
            /// </summary>
            private uint _FDB_TPM1_M2B_G1;
            public uint FDB_TPM1_M2B_G1
            {
                get { return _FDB_TPM1_M2B_G1; }
                set { SetProperty(ref _FDB_TPM1_M2B_G1, value); }
            }

            private uint _FDB_TPM1_M2B_G2;
            public uint FDB_TPM1_M2B_G2
            {
                get { return _FDB_TPM1_M2B_G2; }
                set { SetProperty(ref _FDB_TPM1_M2B_G2, value); }
            }

            private uint _FDB_T4W2_M1AB_RAB_G12;
            public uint FDB_T4W2_M1AB_RAB_G12
            {
                get { return _FDB_T4W2_M1AB_RAB_G12; }
                set { SetProperty(ref _FDB_T4W2_M1AB_RAB_G12, value); }
            }

            private uint _FDB_T4W2_RAB_G12;
            public uint FDB_T4W2_RAB_G12
            {
                get { return _FDB_T4W2_RAB_G12; }
                set { SetProperty(ref _FDB_T4W2_RAB_G12, value); }
            }

            private uint _FDB_T4W2_M1AB_G12;
            public uint FDB_T4W2_M1AB_G12
            {
                get { return _FDB_T4W2_M1AB_G12; }
                set { SetProperty(ref _FDB_T4W2_M1AB_G12, value); }
            }

            private uint _FDB_T4W2_M2AB_G12;
            public uint FDB_T4W2_M2AB_G12
            {
                get { return _FDB_T4W2_M2AB_G12; }
                set { SetProperty(ref _FDB_T4W2_M2AB_G12, value); }
            }

            private uint _FDB_T4W2_RA_G12;
            public uint FDB_T4W2_RA_G12
            {
                get { return _FDB_T4W2_RA_G12; }
                set { SetProperty(ref _FDB_T4W2_RA_G12, value); }
            }

            private uint _FDB_T4W2_RB_G12;
            public uint FDB_T4W2_RB_G12
            {
                get { return _FDB_T4W2_RB_G12; }
                set { SetProperty(ref _FDB_T4W2_RB_G12, value); }
            }

            private uint _FDB_T4W2_M1A_G12;
            public uint FDB_T4W2_M1A_G12
            {
                get { return _FDB_T4W2_M1A_G12; }
                set { SetProperty(ref _FDB_T4W2_M1A_G12, value); }
            }

            private uint _FDB_T4W2_M1B_G12;
            public uint FDB_T4W2_M1B_G12
            {
                get { return _FDB_T4W2_M1B_G12; }
                set { SetProperty(ref _FDB_T4W2_M1B_G12, value); }
            }

            private uint _FDB_T4W2_M1AB_G1;
            public uint FDB_T4W2_M1AB_G1
            {
                get { return _FDB_T4W2_M1AB_G1; }
                set { SetProperty(ref _FDB_T4W2_M1AB_G1, value); }
            }

            private uint _FDB_T4W2_M1AB_G2;
            public uint FDB_T4W2_M1AB_G2
            {
                get { return _FDB_T4W2_M1AB_G2; }
                set { SetProperty(ref _FDB_T4W2_M1AB_G2, value); }
            }

            private uint _FDB_T4W2_M2A_G12;
            public uint FDB_T4W2_M2A_G12
            {
                get { return _FDB_T4W2_M2A_G12; }
                set { SetProperty(ref _FDB_T4W2_M2A_G12, value); }
            }

            private uint _FDB_T4W2_M2B_G12;
            public uint FDB_T4W2_M2B_G12
            {
                get { return _FDB_T4W2_M2B_G12; }
                set { SetProperty(ref _FDB_T4W2_M2B_G12, value); }
            }

            private uint _FDB_T4W2_M2AB_G1;
            public uint FDB_T4W2_M2AB_G1
            {
                get { return _FDB_T4W2_M2AB_G1; }
                set { SetProperty(ref _FDB_T4W2_M2AB_G1, value); }
            }

            private uint _FDB_T4W2_M2AB_G2;
            public uint FDB_T4W2_M2AB_G2
            {
                get { return _FDB_T4W2_M2AB_G2; }
                set { SetProperty(ref _FDB_T4W2_M2AB_G2, value); }
            }

            /// <summary>
            /// Word address 128 and length 112 bytes. The 112 bytes match exactly the 28 four-byte
            /// values Read consumes, which in MemoryGroup terms is bytes 512 to 624.
            /// </summary>
            internal FrontendDataBufferMemoryTM4W(AS6031 device)
                :base(device, 128, 112)
            { }

            /// <summary>
            /// Unlike the two-wire block, this Read computes no derived values and raises no
            /// explicit notifications; updates go only through each setter's SetProperty call.
            /// </summary>
            internal override void Read(byte[] data)
            {
                // Offsets run without gaps from 0 to 108, fourteen values per block.
                int idx = 0;

                FDB_T4W1_M1AB_RAB_G12 = data.ToUInt32(idx);
                FDB_T4W1_RAB_G12 = data.ToUInt32(idx += 4);
                FDB_T4W1_M1AB_G12 = data.ToUInt32(idx += 4);
                FDB_T4W1_M2AB_G12 = data.ToUInt32(idx += 4);
                FDB_T4W1_RA_G12 = data.ToUInt32(idx += 4);
                FDB_T4W1_RB_G12 = data.ToUInt32(idx += 4);
                FDB_T4W1_M1A_G12 = data.ToUInt32(idx += 4);
                FDB_T4W1_M1B_G12 = data.ToUInt32(idx += 4);
                FDB_T4W1_M1AB_G1 = data.ToUInt32(idx += 4);
                FDB_T4W1_M1AB_G2 = data.ToUInt32(idx += 4);
                FDB_T4W1_M2A_G12 = data.ToUInt32(idx += 4);
                FDB_T4W1_M2B_G12 = data.ToUInt32(idx += 4);
                FDB_TPM1_M2B_G1 = data.ToUInt32(idx += 4);
                FDB_TPM1_M2B_G2 = data.ToUInt32(idx += 4);

                // The second block begins at offset 56, right after the first block's fourteenth
                // value at 52.
                FDB_T4W2_M1AB_RAB_G12 = data.ToUInt32(idx += 4);
                FDB_T4W2_RAB_G12 = data.ToUInt32(idx += 4);
                FDB_T4W2_M1AB_G12 = data.ToUInt32(idx += 4);
                FDB_T4W2_M2AB_G12 = data.ToUInt32(idx += 4);
                FDB_T4W2_RA_G12 = data.ToUInt32(idx += 4);
                FDB_T4W2_RB_G12 = data.ToUInt32(idx += 4);
                FDB_T4W2_M1A_G12 = data.ToUInt32(idx += 4);
                FDB_T4W2_M1B_G12 = data.ToUInt32(idx += 4);
                FDB_T4W2_M1AB_G1 = data.ToUInt32(idx += 4);
                FDB_T4W2_M1AB_G2 = data.ToUInt32(idx += 4);
                FDB_T4W2_M2A_G12 = data.ToUInt32(idx += 4);
                FDB_T4W2_M2B_G12 = data.ToUInt32(idx += 4);
                FDB_T4W2_M2AB_G1 = data.ToUInt32(idx += 4);
                FDB_T4W2_M2AB_G2 = data.ToUInt32(idx += 4);
            }
        }

        //===========================================================================================================================
        public class FrontendDataBufferMemoryAM
            :Memory
        {
            /// <summary>
            /// Raw amplitude registers. Their setters are private, so only Read changes them.
            /// </summary>
            private uint _FDB_US_AM_U;
            [Description("Amplitude Value Up")]
            public uint FDB_US_AM_U
            {
                get { return _FDB_US_AM_U; }
                private set { SetProperty(ref _FDB_US_AM_U, value); }
            }

            private uint _FDB_US_AM_D;
            [Description("Amplitude Value Down")]
            public uint FDB_US_AM_D
            {
                get { return _FDB_US_AM_D; }
                private set { SetProperty(ref _FDB_US_AM_D, value); }
            }

            private uint _FDB_US_AMC_VH;
            [Description("Amplitude Calibrate Value High")]
            public uint FDB_US_AMC_VH
            {
                get { return _FDB_US_AMC_VH; }
                private set { SetProperty(ref _FDB_US_AMC_VH, value); }
            }

            private uint _FDB_US_AMC_VL;
            [Description("Amplitude Calibrate Value Low")]
            public uint FDB_US_AMC_VL
            {
                get { return _FDB_US_AMC_VL; }
                private set { SetProperty(ref _FDB_US_AMC_VL, value); }
            }

            /// <summary>
            /// Converted values are stored in the Data list rather than in fields: index 0 is up, 1
            /// is down and 2 is the difference. These indices follow the order of the constructor's
            /// Add calls, so reordering those calls remaps these properties.
            /// </summary>
            [Description("AM UP (mV)")]
            public double AM_U_V
            {
                get { return Data[0].Value; }
                private set { Data[0].Value = value; }
            }

            [Description("AM DOWN (mV)")]
            public double AM_D_V
            {
                get { return Data[1].Value; }
                private set { Data[1].Value = value; }
            }

            [Description("AM diff (mV)")]
            public double AM_Diff_V
            {
                get { return Data[2].Value; }
                private set { Data[2].Value = value; }
            }

            /// <summary>
            /// Averages and deviations are read-only views over the same list items. They are
            /// re-announced at the end of each Read.
            /// </summary>
            [Description("AM UP Avrg (mV)")]
            public double AM_U_V_AVG
            {
                get { return Data[0].Average; }
            }

            [Description("AM DOWN Avrg (mV)")]
            public double AM_D_V_AVG
            {
                get { return Data[1].Average; }
            }

            [Description("AM diff Avrg (mV)")]
            public double AM_Diff_V_AVG
            {
                get { return Data[2].Average; }
            }

            [Description("AM UP Dev")]
            public double AM_U_V_DEV
            {
                get { return Data[0].StdDev; }
            }

            [Description("AM DOWN Dev")]
            public double AM_D_V_DEV
            {
                get { return Data[1].StdDev; }
            }

            [Description("AM diff DEV")]
            public double AM_Diff_V_DEV
            {
                get { return Data[2].StdDev; }
            }

            /// <summary>
            /// Calibration results live in CalibrationData at indices 0 and 1, which are likewise
            /// tied to the order of the constructor's Add calls.
            /// </summary>
            [Description("Amplitude Calibrate Value High")]
            public double AMC_VH
            {
                get { return CalibrationData[0].Value; }
                private set { CalibrationData[0].Value = value; }
            }

            [Description("Amplitude Calibrate Value Low")]
            public double AMC_VL
            {
                get { return CalibrationData[1].Value; }
                private set { CalibrationData[1].Value = value; }
            }

            //Adding collections for UI binding
            public List<FDBItem> Data { get; private set; } = new List<FDBItem>();
            /// <summary>
            /// Both lists are filled once in the constructor, and the index-based properties above
            /// assume those items stay in place.
            /// </summary>
            public List<FDBItem> CalibrationData { get; private set; } = new List<FDBItem>();

            /// <summary>
            /// Uses the same word address 128 and length 112 as the 4-wire block. The amplitude
            /// registers are located by enum address relative to this base rather than by fixed
            /// offsets.
            /// </summary>
            internal FrontendDataBufferMemoryAM(AS6031 device)
                : base(device, 128, 112)
            {
                // Add order fixes each list index: AM_U_V at 0, AM_D_V at 1, AM_Diff_V at 2.
                Data.Add(new FDBItem(1, "AM_U_V", "AM UP (mV)", "N2", 0, true, true));
                Data.Add(new FDBItem(2, "AM_D_V", "AM DOWN (mV)", "N2", 0, true, true));
                Data.Add(new FDBItem(3, "AM_Diff_V", "AM diff (mV)", null, 0, true, true));
                CalibrationData.Add(new FDBItem(1, "AMC_VH", "Amplitude Calibrate Value High", null, 0, false, false));
                CalibrationData.Add(new FDBItem(2, "AMC_VL", "Amplitude Calibrate Value Low", null, 0, false, false));
            }

            /// <summary>
            /// A full reload always refreshes both the amplitude and the calibration registers.
            /// </summary>
            internal override void Read(byte[] data)
            {
                Read(data, true, true);
            }

            /// <summary>
            /// The two flags choose which raw register pairs are taken from data. Skipped pairs
            /// keep their previous values but still feed the recalculation below, so a call with
            /// amc false converts new amplitudes using the last calibration read.
            /// </summary>
            internal void Read(byte[] data, bool am, bool amc)
            {
                if (am)
                {
                    // The enum value is a word address. Subtracting this block's base address and
                    // multiplying by 4 gives the byte offset: a register at word 140 in a block at
                    // 128 would land at byte 48. An enum value below address gives a negative
                    // offset.
                    FDB_US_AM_U = data.ToUInt32(((ushort)FrontendDataBufferAddressTOF.FDB_US_AM_U - address) * 4);
                    FDB_US_AM_D = data.ToUInt32(((ushort)FrontendDataBufferAddressTOF.FDB_US_AM_D - address) * 4);
                }

                if (amc)
                {
                    FDB_US_AMC_VH = data.ToUInt32(((ushort)FrontendDataBufferAddressTOF.FDB_US_AMC_VH - address) * 4);
                    FDB_US_AMC_VL = data.ToUInt32(((ushort)FrontendDataBufferAddressTOF.FDB_US_AMC_VL - address) * 4);
                }

                // Every conversion in this method uses one clock period: the calibrated one when
                // the device flag is set, otherwise the ideal one.
                double hscper = device.ApplyCalibratedClockPeriodToCalculatedDisplayValues ? device.HSCPeriod : device.HSCIdealPeriod;

                // Gradient and offset come from the two calibration registers and must be computed
                // before any amplitude conversion, which takes both. The offset also depends on
                // the gradient, so gr comes first.
                double gr = FormulasForCalculatedValues.AMC_Gradient(FDB_US_AMC_VH, FDB_US_AMC_VL, hscper);
                double os = FormulasForCalculatedValues.AMC_Offset(FDB_US_AMC_VH, FDB_US_AMC_VL, gr, hscper);

                AM_U_V = FormulasForCalculatedValues.AM_V(FDB_US_AM_U, gr, os, hscper);
                AM_D_V = FormulasForCalculatedValues.AM_V(FDB_US_AM_D, gr, os, hscper);
                // The difference is up minus down, so a positive value means the up amplitude is
                // the larger.
                AM_Diff_V = AM_U_V - AM_D_V;

                // The period is scaled by 10^9, and the raw calibration counts are divided by that
                // scaled value.
                double period = hscper * Math.Pow(10, 9);
                // A zero period yields NaN instead of the result of a floating-point division by
                // zero, so an unset clock shows as not-a-number.
                AMC_VH = hscper != 0 ? FDB_US_AMC_VH / period : Double.NaN;
                AMC_VL = hscper != 0 ? FDB_US_AMC_VL / period : Double.NaN;

                // Runs after the new values are stored and before the notifications, so the AVG
                // and DEV getters reflect this cycle. Only Data items go through it; calibration
                // items do not.
                CleanBuffers();

                // Names must match the property names exactly. Current values are raised first,
                // then statistics, then the collections.
                OnPropertyChanged("AM_U_V");
                OnPropertyChanged("AM_D_V");
                OnPropertyChanged("AM_Diff_V");
                OnPropertyChanged("AMC_VH");
                OnPropertyChanged("AMC_VL");

                OnPropertyChanged("AM_U_V_AVG");
                OnPropertyChanged("AM_D_V_AVG");
                OnPropertyChanged("AM_Diff_V_AVG");
                OnPropertyChanged("AM_U_V_DEV");
                OnPropertyChanged("AM_D_V_DEV");
                OnPropertyChanged("AM_Diff_V_DEV");

                OnPropertyChanged("Data");
                OnPropertyChanged("CalibrationData");
            }

            /// <summary>
            /// Passes the device's current N_AVRG and N_DEV to each item's Clear and then calls
            /// Update, so a change to either device setting takes effect at the next Read.
            /// </summary>
            private void CleanBuffers()
            {
                foreach (var fdb in Data)
                {
                    fdb.Clear(device.N_AVRG, device.N_DEV);
                    fdb.Update();
                }
            }
        }

        //===========================================================================================================================
        public class FrontendDataBufferMemoryAMC
            :Memory
        {
            /// <summary>
            /// Unlike the AM block, these values are stored as doubles that are already converted
            /// at read time.
            /// </summary>
            private double _FDB_US_AMC_VH;
            [Description("Amplitude Calibrate Value High")]
            public double FDB_US_AMC_VH
            {
                get { return _FDB_US_AMC_VH; }
                set { SetProperty(ref _FDB_US_AMC_VH, value); }
            }

            private double _FDB_US_AMC_VL;
            [Description("Amplitude Calibrate Value Low")]
            public double FDB_US_AMC_VL
            {
                get { return _FDB_US_AMC_VL; }
                set { SetProperty(ref _FDB_US_AMC_VL, value); }
            }

            /// <summary>
            /// Same base address and length as the other blocks, so the same enum-relative offsets
            /// apply.
            /// </summary>
            internal FrontendDataBufferMemoryAMC(AS6031 device)
                : base(device, 128, 112)
            {

            }

            /// <summary>
            /// Reads only the two calibration registers and ignores every other word in data.
            /// </summary>
            internal override void Read(byte[] data)
            {
                double period; 

                // The calibrated period is used only when the device flag is set; whichever period
                // is chosen is scaled by 10^9.
                if (device.ApplyCalibratedClockPeriodToCalculatedDisplayValues == true)
                {
                    period = device.HSCPeriod * Math.Pow(10, 9);  //Calibrated period
                }
                else
                {
                    period = device.HSCIdealPeriod * Math.Pow(10, 9);  //Ideal period
                }

                // Raw count times period, divided by 65536. For example, a raw 131072 with a
                // period of 250 gives 500. There is no zero guard here, so a zero period simply
                // yields 0.
                FDB_US_AMC_VH = data.ToUInt32(((ushort)FrontendDataBufferAddressTOF.FDB_US_AMC_VH - address) * 4) * period / 65536;
                FDB_US_AMC_VL = data.ToUInt32(((ushort)FrontendDataBufferAddressTOF.FDB_US_AMC_VL - address) * 4) * period / 65536;
            }
        }

        //===========================================================================================================================
        public partial class Memory
            :BindableBase
        {
            /// <summary>
            /// Reload and Commit go through this device, and MemoryGroup.ReplaceDevice can swap it
            /// at run time.
            /// </summary>
            protected AS6031 device;
            /// <summary>
            /// Word address. MemoryGroup multiplies it by 4 to get a byte position, while Reload
            /// and Commit pass it to the device unchanged.
            /// </summary>
            protected ushort address;
            /// <summary>
            /// Length in bytes: Reload requests this many bytes, and Clear allocates a zero buffer
            /// of this size.
            /// </summary>
            protected ushort length;

            internal Memory(AS6031 device, ushort address, ushort len)
            {
                this.device = device;
                this.address = address;
                this.length = len;
            }

            /// <summary>
            /// Subclasses must override Read; otherwise Reload and Clear end in
            /// NotImplementedException.
            /// </summary>
            internal virtual void Read(byte[] data)
            {
                throw new NotImplementedException();
            }

            /// <summary>
            /// Commit depends on an override of this method; the base version throws
            /// NotImplementedException.
            /// </summary>
            internal virtual byte[] GenData()
            {
                throw new NotImplementedException();
            }

            /// <summary>
            /// Resets by running Read over zeros, so derived values are recomputed from zero raw
            /// inputs rather than set directly.
            /// </summary>
            internal virtual void Clear()
            {
                Read(new byte[length]);
            }

            //public
            public virtual void Reload()
            {
                // Fetches length bytes starting at address and decodes them with the subclass's
                // Read.
                Read(device.Read(address, length));
            }

            public virtual void Commit()
            {
                // Writes the GenData bytes back to the same address the block was read from.
                device.Write(address, GenData(), 0xFFFF);
            }

            public partial class MemoryGroup
            {
                /// <summary>
                /// Group-wide device, kept in step with each member's device by ReplaceDevice.
                /// </summary>
                internal AS6031 device;
                /// <summary>
                /// Counts member memories, not chunks.
                /// </summary>
                public int Length { get { return items.Count; } }
                /// <summary>
                /// Add, Remove and ReplaceDevice change or walk this list only inside lock(items).
                /// </summary>
                internal List<Memory> items = new List<Memory>();
                /// <summary>
                /// Merged byte ranges. Start is inclusive and end exclusive, computed as word
                /// address times 4, plus length for the end.
                /// </summary>
                List<Chunk> cluster = new List<Chunk>();
                /// <summary>
                /// Starts true, so chunks count as out of date until CreateCluster first runs. Add
                /// and Remove set it; CreateCluster clears it.
                /// </summary>
                bool isDirty = true;

                public MemoryGroup(AS6031 device)
                {
                    this.device = device;
                }

                /// <summary>
                /// Swaps the device for the group and for every current member under the same lock
                /// as Add and Remove, so a concurrent add cannot slip in between.
                /// </summary>
                public void ReplaceDevice(AS6031 device)
                {
                    lock (items)
                    {
                        this.device = device;
                        foreach (var m in items)
                        {
                            m.device = device;
                        }
                    }
                }

                /// <summary>
                /// DWord members also have their PropertyChanged routed to DWord_PropertyChanged.
                /// Every add marks the chunks out of date.
                /// </summary>
                public void Add(Memory m)
                {
                    lock (items)
                    {
                        items.Add(m);
                        if (m is DWord)
                            ((DWord)m).PropertyChanged += DWord_PropertyChanged;
                        isDirty = true;
                    }
                }

                /// <summary>
                /// Unsubscribes the same handler, so a removed DWord no longer reaches this group.
                /// The chunks are marked out of date even when m was not a member.
                /// </summary>
                public void Remove(Memory m)
                {
                    lock (items)
                    {
                        items.Remove(m);
                        if (m is DWord)
                            ((DWord)m).PropertyChanged -= DWord_PropertyChanged;
                        isDirty = true;
                    }
                }

                /// <summary>
                /// Rebuilds the chunks from scratch in member order. Each memory joins the first
                /// chunk that contains it, or else the first chunk it overlaps or touches,
                /// extending that chunk; otherwise it starts a new chunk. Chunks are never merged
                /// with each other after being extended, so the final set depends on member order.
                /// </summary>
                void CreateCluster()
                {
                    //analyze the collection of memorys and detect possible clusters
                    cluster.Clear();
                    foreach (var m in items)
                    {
                        bool found = false;
                        foreach (var c in cluster)
                        {
                            if (IsMemoryInChunk(m, c))
                            {
                                found = true;
                                break;
                            }
                            else if (NeedResize(m, c))
                            {
                                // Only the side that falls short is extended. For a chunk 512–624
                                // and a memory at word 156 of 16 bytes (bytes 624–640), start
                                // stays at 512 and end becomes 640.
                                if (c.start > m.address * 4)
                                    c.start = (uint)(m.address * 4);
                                if (c.end < (m.address * 4 + m.length))
                                    c.end = (uint)(m.address * 4 + m.length);
                                // An existing data buffer is resized to the chunk's new len;
                                // chunks without data stay null.
                                if (c.data != null)
                                    Array.Resize(ref c.data, (int)c.len);
                                found = true;
                                break;
                            }
                        }
                        // No chunk contains or touches this memory, so it starts its own chunk
                        // with exactly its byte range.
                        if (!found)
                        {
                            Chunk nc = new Chunk();
                            nc.start = (uint)(m.address * 4);
                            nc.end = (uint)(m.address * 4 + m.length);
                            cluster.Add(nc);
                        }
                    }
                    // Cleared only after every member has been placed.
                    isDirty = false;
                }

                /// <summary>
                /// True when the memory's byte range lies fully inside the chunk. A memory at word
                /// 130 of 8 bytes covers 520–528 and fits a chunk 512–624.
                /// </summary>
                bool IsMemoryInChunk(Memory m, Chunk c)
                {
                    int mStart = m.address * 4;
                    int mEnd = mStart + m.length;
                    return mStart >= c.start && !(mEnd > c.end);
                }

                /// <summary>
                /// True when the memory overlaps or touches the chunk without fitting inside it.
                /// </summary>
                bool NeedResize(Memory m, Chunk c)
                {
                    if (IsMemoryInChunk(m, c))
                        return false;
                    // The chunk begins after the memory ends. When the two values are equal, the
                    // ranges only touch, and the check falls through so they count as adjacent.
                    if (c.start > (m.address * 4 + m.length))
                        return false;
                    // The chunk starts before the memory and also ends before it, so they are
                    // separate. A chunk ending exactly at the memory's start still counts as
                    // touching.
                    if (!(c.start >= (m.address * 4)))
                        if (!(c.end >= (m.address * 4)))
                            return false;
                    // All remaining cases overlap or touch. For example, chunk 512–624 and memory
                    // 600–700 give true, and CreateCluster stretches the chunk's end to 700.
                    return true;
                }
            }
        }

    }
}
