/*
 * Decodes buffer blocks read from an AS6031 chip into named values that a user interface can bind
 * to. FrontendDataBufferMemoryTOF.Read reads 28 consecutive 32-bit words and turns most of them
 * into times using the clock tick. It then derives hit-to-hit periods and _U minus _D differences,
 * resets and updates every item in Data through CleanBuffers, and only then raises change
 * notifications. FrontendDataBufferMemoryTM2W holds 16 raw unsigned words and 20 calculated
 * doubles in two lists, plus a separate T0 value. Each of its named properties is a view onto one
 * fixed list slot, so the order of the constructor's Add calls defines what every property
 * returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using TelneVia.Usb;
using System.Timers;

namespace TelneVia.Usb
{
    public partial class AS6031 : Chip
    {
        public partial class FrontendDataBufferMemoryTOF : Memory
        {
            /// <summary>
            /// Decodes one buffer block in four steps, in this order: assign the decoded values,
            /// derive periods and differences from them, clear and update the item buffers, then
            /// raise notifications. Listeners therefore only hear about a frame once it is
            /// complete. data must hold at least 28 words (112 bytes), because the reads run from
            /// offset 0 to offset 108.
            /// </summary>
            internal override void Read(byte[] data)
            {
                // Tick length used to turn raw counts into times. The chosen period is scaled by
                // 10^9, so a period held in seconds becomes nanoseconds; for example, 250e-9
                // becomes 250, which matches the nanosecond result named by
                // TOF_ToTimeValueNanoSeconds.
                double HSCTickTime;
                // The flag chooses between the measured HSCPeriod and the fixed HSCIdealPeriod.
                // Both branches apply the same scaling, so the flag changes only where the period
                // comes from and nothing else in the decode.
                if (device.ApplyCalibratedClockPeriodToCalculatedDisplayValues)
                {
                    HSCTickTime = device.HSCPeriod * Math.Pow(10, 9);
                }
                else
                {
                    HSCTickTime = device.HSCIdealPeriod * Math.Pow(10, 9);
                }
                // Byte offset into data. Every later read pre-increments it by 4 inside its own
                // argument, so the first word is read at 0, the second at 4 and the 28th at 108.
                // Reordering, removing or inserting any line below shifts every field that follows
                // it.
                int index = 0;

                // The two sum words (offsets 0 and 16) pass through TOF_SUM_OF_ALL_AVG together
                // with the device's TOF_HIT_SUM_NO. The power words (offsets 4 and 20) go through
                // TOF_PWR. The words at offsets 8, 12, 24 and 28 are stored as raw counts with no
                // conversion.
                FDB_US_TOF_SUM_OF_ALL_U = FormulasForCalculatedValues.TOF_SUM_OF_ALL_AVG(data.ToUInt32(index), HSCTickTime, device.TOF_HIT_SUM_NO);
                FDB_US_PW_U = FormulasForCalculatedValues.TOF_PWR(data.ToUInt32(index += 4));
                FDB_US_AM_U = data.ToUInt32(index += 4);
                FDB_US_AMC_VH = data.ToUInt32(index += 4);
                FDB_US_TOF_SUM_OF_ALL_D = FormulasForCalculatedValues.TOF_SUM_OF_ALL_AVG(data.ToUInt32(index += 4), HSCTickTime, device.TOF_HIT_SUM_NO);
                FDB_US_PW_D = FormulasForCalculatedValues.TOF_PWR(data.ToUInt32(index += 4));
                FDB_US_AM_D = data.ToUInt32(index += 4);
                FDB_US_AMC_VL = data.ToUInt32(index += 4);
                // Offsets 32 through 68 hold hits 0 to 9 for _U, and offsets 72 through 108 hold
                // hits 0 to 9 for _D. Each hit is converted to a time with the same HSCTickTime,
                // so all twenty values share one scale.
                FDB_US_TOF_0_U = FormulasForCalculatedValues.TOF_ToTimeValueNanoSeconds(data.ToUInt32(index += 4), HSCTickTime);
                FDB_US_TOF_1_U = FormulasForCalculatedValues.TOF_ToTimeValueNanoSeconds(data.ToUInt32(index += 4), HSCTickTime);
                FDB_US_TOF_2_U = FormulasForCalculatedValues.TOF_ToTimeValueNanoSeconds(data.ToUInt32(index += 4), HSCTickTime);
                FDB_US_TOF_3_U = FormulasForCalculatedValues.TOF_ToTimeValueNanoSeconds(data.ToUInt32(index += 4), HSCTickTime);
                FDB_US_TOF_4_U = FormulasForCalculatedValues.TOF_ToTimeValueNanoSeconds(data.ToUInt32(index += 4), HSCTickTime);
                FDB_US_TOF_5_U = FormulasForCalculatedValues.TOF_ToTimeValueNanoSeconds(data.ToUInt32(index += 4), HSCTickTime);
                FDB_US_TOF_6_U = FormulasForCalculatedValues.TOF_ToTimeValueNanoSeconds(data.ToUInt32(index += 4), HSCTickTime);
                FDB_US_TOF_7_U = FormulasForCalculatedValues.TOF_ToTimeValueNanoSeconds(data.ToUInt32(index += 4), HSCTickTime);
                FDB_US_TOF_8_U = FormulasForCalculatedValues.TOF_ToTimeValueNanoSeconds(data.ToUInt32(index += 4), HSCTickTime);
                FDB_US_TOF_9_U = FormulasForCalculatedValues.TOF_ToTimeValueNanoSeconds(data.ToUInt32(index += 4), HSCTickTime);
                FDB_US_TOF_0_D = FormulasForCalculatedValues.TOF_ToTimeValueNanoSeconds(data.ToUInt32(index += 4), HSCTickTime);
                FDB_US_TOF_1_D = FormulasForCalculatedValues.TOF_ToTimeValueNanoSeconds(data.ToUInt32(index += 4), HSCTickTime);
                FDB_US_TOF_2_D = FormulasForCalculatedValues.TOF_ToTimeValueNanoSeconds(data.ToUInt32(index += 4), HSCTickTime);
                FDB_US_TOF_3_D = FormulasForCalculatedValues.TOF_ToTimeValueNanoSeconds(data.ToUInt32(index += 4), HSCTickTime);
                FDB_US_TOF_4_D = FormulasForCalculatedValues.TOF_ToTimeValueNanoSeconds(data.ToUInt32(index += 4), HSCTickTime);
                FDB_US_TOF_5_D = FormulasForCalculatedValues.TOF_ToTimeValueNanoSeconds(data.ToUInt32(index += 4), HSCTickTime);
                FDB_US_TOF_6_D = FormulasForCalculatedValues.TOF_ToTimeValueNanoSeconds(data.ToUInt32(index += 4), HSCTickTime);
                FDB_US_TOF_7_D = FormulasForCalculatedValues.TOF_ToTimeValueNanoSeconds(data.ToUInt32(index += 4), HSCTickTime);
                FDB_US_TOF_8_D = FormulasForCalculatedValues.TOF_ToTimeValueNanoSeconds(data.ToUInt32(index += 4), HSCTickTime);
                FDB_US_TOF_9_D = FormulasForCalculatedValues.TOF_ToTimeValueNanoSeconds(data.ToUInt32(index += 4), HSCTickTime);

                // Each period is the gap from the previous hit to this one; for example, hits at
                // 1000.0 and 1250.5 give 250.5. A hit whose converted value is exactly 0 yields a
                // period of 0 rather than a negative gap. Hit 0 has no predecessor and so gets no
                // period. Only the current hit is checked, so a nonzero hit after a zero one takes
                // its whole value as its period.
                FDB_US_TOF_1_U_PERIOD = FDB_US_TOF_1_U != 0 ? FDB_US_TOF_1_U - FDB_US_TOF_0_U : 0;
                FDB_US_TOF_2_U_PERIOD = FDB_US_TOF_2_U != 0 ? FDB_US_TOF_2_U - FDB_US_TOF_1_U : 0;
                FDB_US_TOF_3_U_PERIOD = FDB_US_TOF_3_U != 0 ? FDB_US_TOF_3_U - FDB_US_TOF_2_U : 0;
                FDB_US_TOF_4_U_PERIOD = FDB_US_TOF_4_U != 0 ? FDB_US_TOF_4_U - FDB_US_TOF_3_U : 0;
                FDB_US_TOF_5_U_PERIOD = FDB_US_TOF_5_U != 0 ? FDB_US_TOF_5_U - FDB_US_TOF_4_U : 0;
                FDB_US_TOF_6_U_PERIOD = FDB_US_TOF_6_U != 0 ? FDB_US_TOF_6_U - FDB_US_TOF_5_U : 0;
                FDB_US_TOF_7_U_PERIOD = FDB_US_TOF_7_U != 0 ? FDB_US_TOF_7_U - FDB_US_TOF_6_U : 0;
                FDB_US_TOF_8_U_PERIOD = FDB_US_TOF_8_U != 0 ? FDB_US_TOF_8_U - FDB_US_TOF_7_U : 0;
                FDB_US_TOF_9_U_PERIOD = FDB_US_TOF_9_U != 0 ? FDB_US_TOF_9_U - FDB_US_TOF_8_U : 0;
                // The same rule applied to the _D hits, using only _D values, so the two sets of
                // periods never mix.
                FDB_US_TOF_1_D_PERIOD = FDB_US_TOF_1_D != 0 ? FDB_US_TOF_1_D - FDB_US_TOF_0_D : 0;
                FDB_US_TOF_2_D_PERIOD = FDB_US_TOF_2_D != 0 ? FDB_US_TOF_2_D - FDB_US_TOF_1_D : 0;
                FDB_US_TOF_3_D_PERIOD = FDB_US_TOF_3_D != 0 ? FDB_US_TOF_3_D - FDB_US_TOF_2_D : 0;
                FDB_US_TOF_4_D_PERIOD = FDB_US_TOF_4_D != 0 ? FDB_US_TOF_4_D - FDB_US_TOF_3_D : 0;
                FDB_US_TOF_5_D_PERIOD = FDB_US_TOF_5_D != 0 ? FDB_US_TOF_5_D - FDB_US_TOF_4_D : 0;
                FDB_US_TOF_6_D_PERIOD = FDB_US_TOF_6_D != 0 ? FDB_US_TOF_6_D - FDB_US_TOF_5_D : 0;
                FDB_US_TOF_7_D_PERIOD = FDB_US_TOF_7_D != 0 ? FDB_US_TOF_7_D - FDB_US_TOF_6_D : 0;
                FDB_US_TOF_8_D_PERIOD = FDB_US_TOF_8_D != 0 ? FDB_US_TOF_8_D - FDB_US_TOF_7_D : 0;
                FDB_US_TOF_9_D_PERIOD = FDB_US_TOF_9_D != 0 ? FDB_US_TOF_9_D - FDB_US_TOF_8_D : 0;
                // Combined and differential sums. For example, _U = 40000.2 and _D = 40000.0 give
                // 80000.2 and 0.2. The difference is always _U minus _D, so its sign flips if the
                // two halves are swapped.
                FDB_US_TOF_SUM_OF_ALL = FDB_US_TOF_SUM_OF_ALL_D + FDB_US_TOF_SUM_OF_ALL_U;
                FDB_US_TOF_SUM_OF_ALL_DIFF = FDB_US_TOF_SUM_OF_ALL_U - FDB_US_TOF_SUM_OF_ALL_D;
                // Per-hit differences pair the hits by index, _U minus _D. If one side is 0, the
                // result is the other side's full value or its negation; for example, _U 0 and _D
                // 500 give -500.
                FDB_US_TOF_0_DIFF = FDB_US_TOF_0_U - FDB_US_TOF_0_D;
                FDB_US_TOF_1_DIFF = FDB_US_TOF_1_U - FDB_US_TOF_1_D;
                FDB_US_TOF_2_DIFF = FDB_US_TOF_2_U - FDB_US_TOF_2_D;
                FDB_US_TOF_3_DIFF = FDB_US_TOF_3_U - FDB_US_TOF_3_D;
                FDB_US_TOF_4_DIFF = FDB_US_TOF_4_U - FDB_US_TOF_4_D;
                FDB_US_TOF_5_DIFF = FDB_US_TOF_5_U - FDB_US_TOF_5_D;
                FDB_US_TOF_6_DIFF = FDB_US_TOF_6_U - FDB_US_TOF_6_D;
                FDB_US_TOF_7_DIFF = FDB_US_TOF_7_U - FDB_US_TOF_7_D;
                FDB_US_TOF_8_DIFF = FDB_US_TOF_8_U - FDB_US_TOF_8_D;
                FDB_US_TOF_9_DIFF = FDB_US_TOF_9_U - FDB_US_TOF_9_D;
                // Runs after every value above has been assigned and before any notification
                // fires. This ensures each item in Data has been cleared and updated by the time
                // listeners are told about the new frame.
                CleanBuffers();
                // Notifications are raised in groups: the converted sums, powers and hits first,
                // then their _AVG names, then their _DEV names, then the differences. Each name is
                // a plain string, so renaming a property without changing its string here leaves
                // that binding without updates.
                OnPropertyChanged("FDB_US_TOF_SUM_OF_ALL_U");
                OnPropertyChanged("FDB_US_PW_U");
                OnPropertyChanged("FDB_US_TOF_SUM_OF_ALL_D");
                OnPropertyChanged("FDB_US_PW_D");
                OnPropertyChanged("FDB_US_TOF_0_U");
                OnPropertyChanged("FDB_US_TOF_1_U");
                OnPropertyChanged("FDB_US_TOF_2_U");
                OnPropertyChanged("FDB_US_TOF_3_U");
                OnPropertyChanged("FDB_US_TOF_4_U");
                OnPropertyChanged("FDB_US_TOF_5_U");
                OnPropertyChanged("FDB_US_TOF_6_U");
                OnPropertyChanged("FDB_US_TOF_7_U");
                OnPropertyChanged("FDB_US_TOF_8_U");
                OnPropertyChanged("FDB_US_TOF_9_U");
                OnPropertyChanged("FDB_US_TOF_0_D");
                OnPropertyChanged("FDB_US_TOF_1_D");
                OnPropertyChanged("FDB_US_TOF_2_D");
                OnPropertyChanged("FDB_US_TOF_3_D");
                OnPropertyChanged("FDB_US_TOF_4_D");
                OnPropertyChanged("FDB_US_TOF_5_D");
                OnPropertyChanged("FDB_US_TOF_6_D");
                OnPropertyChanged("FDB_US_TOF_7_D");
                OnPropertyChanged("FDB_US_TOF_8_D");
                OnPropertyChanged("FDB_US_TOF_9_D");
                OnPropertyChanged("FDB_US_TOF_SUM_OF_ALL_U_AVG");
                OnPropertyChanged("FDB_US_TOF_SUM_OF_ALL_D_AVG");
                OnPropertyChanged("FDB_US_TOF_0_U_AVG");
                OnPropertyChanged("FDB_US_TOF_1_U_AVG");
                OnPropertyChanged("FDB_US_TOF_2_U_AVG");
                OnPropertyChanged("FDB_US_TOF_3_U_AVG");
                OnPropertyChanged("FDB_US_TOF_4_U_AVG");
                OnPropertyChanged("FDB_US_TOF_5_U_AVG");
                OnPropertyChanged("FDB_US_TOF_6_U_AVG");
                OnPropertyChanged("FDB_US_TOF_7_U_AVG");
                OnPropertyChanged("FDB_US_TOF_8_U_AVG");
                OnPropertyChanged("FDB_US_TOF_9_U_AVG");
                OnPropertyChanged("FDB_US_TOF_0_D_AVG");
                OnPropertyChanged("FDB_US_TOF_1_D_AVG");
                OnPropertyChanged("FDB_US_TOF_2_D_AVG");
                OnPropertyChanged("FDB_US_TOF_3_D_AVG");
                OnPropertyChanged("FDB_US_TOF_4_D_AVG");
                OnPropertyChanged("FDB_US_TOF_5_D_AVG");
                OnPropertyChanged("FDB_US_TOF_6_D_AVG");
                OnPropertyChanged("FDB_US_TOF_7_D_AVG");
                OnPropertyChanged("FDB_US_TOF_8_D_AVG");
                OnPropertyChanged("FDB_US_TOF_9_D_AVG");
                OnPropertyChanged("FDB_US_TOF_SUM_OF_ALL_U_DEV");
                OnPropertyChanged("FDB_US_TOF_SUM_OF_ALL_D_DEV");
                OnPropertyChanged("FDB_US_TOF_0_U_DEV");
                OnPropertyChanged("FDB_US_TOF_1_U_DEV");
                OnPropertyChanged("FDB_US_TOF_2_U_DEV");
                OnPropertyChanged("FDB_US_TOF_3_U_DEV");
                OnPropertyChanged("FDB_US_TOF_4_U_DEV");
                OnPropertyChanged("FDB_US_TOF_5_U_DEV");
                OnPropertyChanged("FDB_US_TOF_6_U_DEV");
                OnPropertyChanged("FDB_US_TOF_7_U_DEV");
                OnPropertyChanged("FDB_US_TOF_8_U_DEV");
                OnPropertyChanged("FDB_US_TOF_9_U_DEV");
                OnPropertyChanged("FDB_US_TOF_0_D_DEV");
                OnPropertyChanged("FDB_US_TOF_1_D_DEV");
                OnPropertyChanged("FDB_US_TOF_2_D_DEV");
                OnPropertyChanged("FDB_US_TOF_3_D_DEV");
                OnPropertyChanged("FDB_US_TOF_4_D_DEV");
                OnPropertyChanged("FDB_US_TOF_5_D_DEV");
                OnPropertyChanged("FDB_US_TOF_6_D_DEV");
                OnPropertyChanged("FDB_US_TOF_7_D_DEV");
                OnPropertyChanged("FDB_US_TOF_8_D_DEV");
                OnPropertyChanged("FDB_US_TOF_9_D_DEV");
                // Per-hit differences, then the combined difference with its _AVG and _DEV names.
                // "Data" is raised last, so a binding to the whole list refreshes after every
                // single-value binding has been told.
                OnPropertyChanged("FDB_US_TOF_0_DIFF");
                OnPropertyChanged("FDB_US_TOF_1_DIFF");
                OnPropertyChanged("FDB_US_TOF_2_DIFF");
                OnPropertyChanged("FDB_US_TOF_3_DIFF");
                OnPropertyChanged("FDB_US_TOF_4_DIFF");
                OnPropertyChanged("FDB_US_TOF_5_DIFF");
                OnPropertyChanged("FDB_US_TOF_6_DIFF");
                OnPropertyChanged("FDB_US_TOF_7_DIFF");
                OnPropertyChanged("FDB_US_TOF_8_DIFF");
                OnPropertyChanged("FDB_US_TOF_9_DIFF");
                OnPropertyChanged("FDB_US_TOF_SUM_OF_ALL_DIFF");
                OnPropertyChanged("FDB_US_TOF_SUM_OF_ALL_DIFF_AVG");
                OnPropertyChanged("FDB_US_TOF_SUM_OF_ALL_DIFF_DEV");
                OnPropertyChanged("Data");
            }

            /// <summary>
            /// Resets and refreshes every FDBItem in Data. Each item's Clear receives the device's
            /// current N_AVRG and N_DEV, and Update is then called on that same item. Both values
            /// are read from the device on every pass, so a change to either one is used on the
            /// next Read without rebuilding the items.
            /// </summary>
            private void CleanBuffers()
            {
                foreach (FDBItem item in Data)
                {
                    item.Clear(device.N_AVRG, device.N_DEV);
                    item.Update();
                }
            }
        }
        public partial class FrontendDataBufferMemoryTM2W : Memory
        {
            /// <summary>
            /// Backing field for T0. It lives outside RawData and CalculatedData, so it is the one
            /// value in this class that is not an item in either list.
            /// </summary>
            private double _t0;
            /// <summary>
            /// Each raw property reads and writes the Value of a fixed RawData slot: indices 0 to 7
            /// for TPM1 and 8 to 15 for TPM2. The constructor adds items in the same order and
            /// gives slot i the id i+1, so the two orders must stay in step. The setters are
            /// private, so only this class can write raw words.
            /// </summary>
            [Description("Gain compensation")]
            public UInt32 FDB_TPM1_Mxx_RAB_G12 { get { return RawData[0].Value; } private set { RawData[0].Value = value; } }
            [Description("Reference port REF-AB")]
            public UInt32 FDB_TPM1_RAB_G12 { get { return RawData[1].Value; } private set { RawData[1].Value = value; } }
            [Description("Temperature port M1-A")]
            public UInt32 FDB_TPM1_M1A_G12 { get { return RawData[2].Value; } private set { RawData[2].Value = value; } }
            [Description("Temperature port M2-A")]
            public UInt32 FDB_TPM1_M2A_G12 { get { return RawData[3].Value; } private set { RawData[3].Value = value; } }
            [Description("RDSON compensation")]
            public UInt32 FDB_TPM1_RA_G12 { get { return RawData[4].Value; } private set { RawData[4].Value = value; } }
            [Description("Internal temperature reference")]
            public UInt32 FDB_TPM1_MI_R_G12 { get { return RawData[5].Value; } private set { RawData[5].Value = value; } }
            [Description("Internal temperature compensation")]
            public UInt32 FDB_TPM1_MI_RM_G12 { get { return RawData[6].Value; } private set { RawData[6].Value = value; } }
            [Description("Internal temperature measurement")]
            public UInt32 FDB_TPM1_MI_M_G12 { get { return RawData[7].Value; } private set { RawData[7].Value = value; } }
            /// <summary>
            /// The second group repeats the same eight layouts at RawData slots 8 to 15. The
            /// constructor tags these items with group 2.
            /// </summary>
            [Description("Gain compensation")]
            public UInt32 FDB_TPM2_Mxx_RAB_G12 { get { return RawData[8].Value; } private set { RawData[8].Value = value; } }
            [Description("Reference port REF-AB")]
            public UInt32 FDB_TPM2_RAB_G12 { get { return RawData[9].Value; } private set { RawData[9].Value = value; } }
            [Description("Temperature port M1-A")]
            public UInt32 FDB_TPM2_M1A_G12 { get { return RawData[10].Value; } private set { RawData[10].Value = value; } }
            [Description("Temperature port M2-A")]
            public UInt32 FDB_TPM2_M2A_G12 { get { return RawData[11].Value; } private set { RawData[11].Value = value; } }
            [Description("RDSON compensation")]
            public UInt32 FDB_TPM2_RA_G12 { get { return RawData[12].Value; } private set { RawData[12].Value = value; } }
            [Description("Internal temperature reference")]
            public UInt32 FDB_TPM2_MI_R_G12 { get { return RawData[13].Value; } private set { RawData[13].Value = value; } }
            [Description("Internal temperature compensation")]
            public UInt32 FDB_TPM2_MI_RM_G12 { get { return RawData[14].Value; } private set { RawData[14].Value = value; } }
            [Description("Internal temperature measurement")]
            public UInt32 FDB_TPM2_MI_M_G12 { get { return RawData[15].Value; } private set { RawData[15].Value = value; } }



            /// <summary>
            /// Unlike every other value here, T0 has a public setter and goes through SetProperty
            /// on its own field rather than through a list slot, so code outside this class can
            /// assign it.
            /// </summary>
            [Description("Internal Calibration Value")]
            public double T0
            {
                get
                {
                    return _t0;
                }
                set
                {
                    SetProperty(ref _t0, value);
                }
            }
            /// <summary>
            /// Calculated properties map to CalculatedData slots 0 to 9 for TPM1 and 10 to 19 for
            /// TPM2. The setters are private, so only this class writes them; reading any of them
            /// before the constructor has filled the list fails on the list indexer.
            /// </summary>
            [Description("Internal Temperature (°C)")]
            public double TPM1_TI { get { return CalculatedData[0].Value; } private set { CalculatedData[0].Value = value; } }
            [Description("Rds(on) correction")]
            public double TPM1_T_RO { get { return CalculatedData[1].Value; } private set { CalculatedData[1].Value = value; } }
            [Description("Δt delay compensation")]
            public double TPM1_T_D { get { return CalculatedData[2].Value; } private set { CalculatedData[2].Value = value; } }
            [Description("tR Reference")]
            public double TPM1_T_R { get { return CalculatedData[3].Value; } private set { CalculatedData[3].Value = value; } }
            [Description("tC Cold")]
            public double TPM1_T_C { get { return CalculatedData[4].Value; } private set { CalculatedData[4].Value = value; } }
            [Description("tH Hot")]
            public double TPM1_T_H { get { return CalculatedData[5].Value; } private set { CalculatedData[5].Value = value; } }
            [Description("RC/RREF")]
            public double TPM1_RC_RREF { get { return CalculatedData[6].Value; } private set { CalculatedData[6].Value = value; } }
            [Description("RH/RREF")]
            public double TPM1_RH_RREF { get { return CalculatedData[7].Value; } private set { CalculatedData[7].Value = value; } }
            [Description("Temperature Cold Sensor (°C)")]
            public double TPM1_TemperatureCold { get { return CalculatedData[8].Value; } private set { CalculatedData[8].Value = value; } }
            [Description("Temperature Hot Sensor (°C)")]
            public double TPM1_TemperatureHot { get { return CalculatedData[9].Value; } private set { CalculatedData[9].Value = value; } }
            /// <summary>
            /// The TPM2 calculated set starts at slot 10 and repeats the TPM1 layout item for item.
            /// </summary>
            [Description("Internal Temperature (°C)")]
            public double TPM2_TI { get { return CalculatedData[10].Value; } private set { CalculatedData[10].Value = value; } }
            [Description("Rds(on) correction")]
            public double TPM2_T_RO { get { return CalculatedData[11].Value; } private set { CalculatedData[11].Value = value; } }
            [Description("Δt delay compensation")]
            public double TPM2_T_D { get { return CalculatedData[12].Value; } private set { CalculatedData[12].Value = value; } }
            [Description("tR Reference")]
            public double TPM2_T_R { get { return CalculatedData[13].Value; } private set { CalculatedData[13].Value = value; } }
            [Description("tC Cold")]
            public double TPM2_T_C { get { return CalculatedData[14].Value; } private set { CalculatedData[14].Value = value; } }
            [Description("tH Hot")]
            public double TPM2_T_H { get { return CalculatedData[15].Value; } private set { CalculatedData[15].Value = value; } }
            [Description("RC/RREF")]
            public double TPM2_RC_RREF { get { return CalculatedData[16].Value; } private set { CalculatedData[16].Value = value; } }
            [Description("RH/RREF")]
            public double TPM2_RH_RREF { get { return CalculatedData[17].Value; } private set { CalculatedData[17].Value = value; } }
            [Description("Temperature Cold Sensor (°C)")]
            public double TPM2_TemperatureCold { get { return CalculatedData[18].Value; } private set { CalculatedData[18].Value = value; } }
            [Description("Temperature Hot Sensor (°C)")]
            public double TPM2_TemperatureHot { get { return CalculatedData[19].Value; } private set { CalculatedData[19].Value = value; } }

            /// <summary>
            /// Raw item list. The property initializer runs before the constructor body, so the
            /// list already exists when the Add calls fill it. An index past the filled count
            /// throws ArgumentOutOfRangeException from the List indexer.
            /// </summary>
            public List<FDBItemUint> RawData { get; private set; } = new List<FDBItemUint>();

            /// <summary>
            /// Calculated item list, created the same way. It must end up with exactly 20 items, in
            /// the order the properties above index them.
            /// </summary>
            public List<FDBItem> CalculatedData
            { get; private set; } = new List<FDBItem>();

            /// <summary>
            /// Fills both lists in slot order: 16 raw items, then 20 calculated items. Ids count
            /// from 1, and the last argument gives the group, 1 or 2. Adding, removing or
            /// reordering any line shifts every property that follows it onto the wrong item.
            /// </summary>
            internal FrontendDataBufferMemoryTM2W(AS6031 device) : base(device, 128, 112)
            {
                RawData.Add(new FDBItemUint(1u, "FDB_TPM1_Mxx_RAB_G12", "Gain compensation", 1));
                RawData.Add(new FDBItemUint(2u, "FDB_TPM1_RAB_G12", "Reference port REF-AB", 1));
                RawData.Add(new FDBItemUint(3u, "FDB_TPM1_M1A_G12", "Temperature port M1-A", 1));
                RawData.Add(new FDBItemUint(4u, "FDB_TPM1_M2A_G12", "Temperature port M2-A", 1));
                RawData.Add(new FDBItemUint(5u, "FDB_TPM1_RA_G12", "RDSON compensation", 1));
                RawData.Add(new FDBItemUint(6u, "FDB_TPM1_MI_R_G12", "Internal temperature reference", 1));
                RawData.Add(new FDBItemUint(7u, "FDB_TPM1_MI_RM_G12", "Internal temperature compensation", 1));
                RawData.Add(new FDBItemUint(8u, "FDB_TPM1_MI_M_G12", "Internal temperature measurement", 1));
                RawData.Add(new FDBItemUint(9u, "FDB_TPM2_Mxx_RAB_G12", "Gain compensation", 2));
                RawData.Add(new FDBItemUint(10u, "FDB_TPM2_RAB_G12", "Reference port REF-AB", 2));
                RawData.Add(new FDBItemUint(11u, "FDB_TPM2_M1A_G12", "Temperature port M1-A", 2));
                RawData.Add(new FDBItemUint(12u, "FDB_TPM2_M2A_G12", "Temperature port M2-A", 2));
                RawData.Add(new FDBItemUint(13u, "FDB_TPM2_RA_G12", "RDSON compensation", 2));
                RawData.Add(new FDBItemUint(14u, "FDB_TPM2_MI_R_G12", "Internal temperature reference", 2));
                RawData.Add(new FDBItemUint(15u, "FDB_TPM2_MI_RM_G12", "Internal temperature compensation", 2));
                RawData.Add(new FDBItemUint(16u, "FDB_TPM2_MI_M_G12", "Internal temperature measurement", 2));
                // Calculated ids restart at 1, separate from the raw ids. The extra string is N2
                // for the temperatures, N3 for the t values and N6 for the two resistance ratios.
                CalculatedData.Add(new FDBItem(1u, "TPM1_TI", "Internal Temperature (°C)", "N2", 1));
                CalculatedData.Add(new FDBItem(2u, "TPM1_T_RO", "Rds(on) correction", "N3", 1));
                CalculatedData.Add(new FDBItem(3u, "TPM1_T_D", "Δt delay compensation", "N3", 1));
                CalculatedData.Add(new FDBItem(4u, "TPM1_T_R", "tR Reference", "N3", 1));
                CalculatedData.Add(new FDBItem(5u, "TPM1_T_C", "tC Cold", "N3", 1));
                CalculatedData.Add(new FDBItem(6u, "TPM1_T_H", "tH Hot", "N3", 1));
                CalculatedData.Add(new FDBItem(7u, "TPM1_RC_RREF", "RC/RREF", "N6", 1));
                CalculatedData.Add(new FDBItem(8u, "TPM1_RH_RREF", "RH/RREF", "N6", 1));
                CalculatedData.Add(new FDBItem(9u, "TPM1_TemperatureCold", "Temperature Cold Sensor (°C)", "N2", 1));
                CalculatedData.Add(new FDBItem(10u, "TPM1_TemperatureHot", "Temperature Hot Sensor (°C)", "N2", 1));
                CalculatedData.Add(new FDBItem(11u, "TPM2_TI", "Internal Temperature (°C)", "N2", 2));
                CalculatedData.Add(new FDBItem(12u, "TPM2_T_RO", "Rds(on) correction", "N3", 2));
                CalculatedData.Add(new FDBItem(13u, "TPM2_T_D", "Δt delay compensation", "N3", 2));
                CalculatedData.Add(new FDBItem(14u, "TPM2_T_R", "tR Reference", "N3", 2));
                CalculatedData.Add(new FDBItem(15u, "TPM2_T_C", "tC Cold", "N3", 2));
                CalculatedData.Add(new FDBItem(16u, "TPM2_T_H", "tH Hot", "N3", 2));
                CalculatedData.Add(new FDBItem(17u, "TPM2_RC_RREF", "RC/RREF", "N6", 2));
                CalculatedData.Add(new FDBItem(18u, "TPM2_RH_RREF", "RH/RREF", "N6", 2));
                CalculatedData.Add(new FDBItem(19u, "TPM2_TemperatureCold", "Temperature Cold Sensor (°C)", "N2", 2));
                CalculatedData.Add(new FDBItem(20u, "TPM2_TemperatureHot", "Temperature Hot Sensor (°C)", "N2", 2));
            }
        }
    }
}
