/*
 * Holds the TOF part of the frontend data buffer as typed properties over a list of FDBItem
 * entries, so each time of flight value keeps its running average and standard deviation beside
 * it. The constructor fills Data with 23 items in a fixed order, and each value property reads or
 * writes the item at one list index, as do its _AVG and _DEV twins. The properties from
 * FDB_US_PW_U on are plain auto-properties with no list item, so they carry no average or
 * deviation. MeasurementLogger reads the three sums and the two pulse width values of this class
 * for its TOF columns.
 */
using System.Collections.Generic;

namespace TelneVia.Usb
{
    public partial class AS6031 : Chip
    {
        /// <summary>
        /// The TOF layout of the frontend data buffer (0x80 - 0x9B); Read is in AS6031.FrontendDataBuffer.cs.
        /// </summary>
        public partial class FrontendDataBufferMemoryTOF : Memory
        {
            /// <summary>
            /// Index 0 pairs with the first item added in the constructor, Number 1, and every
            /// value property here sits one below its item's Number, so the list order and these
            /// indices must change together. The private setter only stores into the item; Average
            /// and StdDev stay as they were until the item's Update runs.
            /// </summary>
            public double FDB_US_TOF_SUM_OF_ALL_U { get { return Data[0].Value; } private set { Data[0].Value = value; } }
            /// <summary>
            /// Average is the mean of the last nAvrg values taken in by the item's Update; with the
            /// starting window of 1 it equals the value from the last Update until Clear sets a
            /// wider window.
            /// </summary>
            public double FDB_US_TOF_SUM_OF_ALL_U_AVG { get { return Data[0].Average; } }
            /// <summary>
            /// StdDev is the sample deviation (divided by count minus one) over the last nDev
            /// values, and 0 while fewer than two are held; e.g. values 10, 12 and 14 with nDev = 3
            /// give mean 12, squared sum 8, 8 / 2 = 4 and a result of 2.
            /// </summary>
            public double FDB_US_TOF_SUM_OF_ALL_U_DEV { get { return Data[0].StdDev; } }
            public double FDB_US_TOF_SUM_OF_ALL_D { get { return Data[1].Value; } private set { Data[1].Value = value; } }
            public double FDB_US_TOF_SUM_OF_ALL_D_AVG { get { return Data[1].Average; } }
            public double FDB_US_TOF_SUM_OF_ALL_D_DEV { get { return Data[1].StdDev; } }
            /// <summary>
            /// DIFF has an item of its own at index 2, so its average and deviation are taken over
            /// its own values rather than derived from the up and down averages.
            /// </summary>
            public double FDB_US_TOF_SUM_OF_ALL_DIFF { get { return Data[2].Value; } private set { Data[2].Value = value; } }
            public double FDB_US_TOF_SUM_OF_ALL_DIFF_AVG { get { return Data[2].Average; } }
            public double FDB_US_TOF_SUM_OF_ALL_DIFF_DEV { get { return Data[2].StdDev; } }
            /// <summary>
            /// Indices 3 to 12 are hits 0 to 9 upstream in hit order, so hit n up is Data[n + 3].
            /// </summary>
            public double FDB_US_TOF_0_U { get { return Data[3].Value; } private set { Data[3].Value = value; } }
            public double FDB_US_TOF_0_U_AVG { get { return Data[3].Average; } }
            public double FDB_US_TOF_0_U_DEV { get { return Data[3].StdDev; } }
            public double FDB_US_TOF_1_U { get { return Data[4].Value; } private set { Data[4].Value = value; } }
            public double FDB_US_TOF_1_U_AVG { get { return Data[4].Average; } }
            public double FDB_US_TOF_1_U_DEV { get { return Data[4].StdDev; } }
            public double FDB_US_TOF_2_U { get { return Data[5].Value; } private set { Data[5].Value = value; } }
            public double FDB_US_TOF_2_U_AVG { get { return Data[5].Average; } }
            public double FDB_US_TOF_2_U_DEV { get { return Data[5].StdDev; } }
            public double FDB_US_TOF_3_U { get { return Data[6].Value; } private set { Data[6].Value = value; } }
            public double FDB_US_TOF_3_U_AVG { get { return Data[6].Average; } }
            public double FDB_US_TOF_3_U_DEV { get { return Data[6].StdDev; } }
            public double FDB_US_TOF_4_U { get { return Data[7].Value; } private set { Data[7].Value = value; } }
            public double FDB_US_TOF_4_U_AVG { get { return Data[7].Average; } }
            public double FDB_US_TOF_4_U_DEV { get { return Data[7].StdDev; } }
            public double FDB_US_TOF_5_U { get { return Data[8].Value; } private set { Data[8].Value = value; } }
            public double FDB_US_TOF_5_U_AVG { get { return Data[8].Average; } }
            public double FDB_US_TOF_5_U_DEV { get { return Data[8].StdDev; } }
            public double FDB_US_TOF_6_U { get { return Data[9].Value; } private set { Data[9].Value = value; } }
            public double FDB_US_TOF_6_U_AVG { get { return Data[9].Average; } }
            public double FDB_US_TOF_6_U_DEV { get { return Data[9].StdDev; } }
            public double FDB_US_TOF_7_U { get { return Data[10].Value; } private set { Data[10].Value = value; } }
            public double FDB_US_TOF_7_U_AVG { get { return Data[10].Average; } }
            public double FDB_US_TOF_7_U_DEV { get { return Data[10].StdDev; } }
            public double FDB_US_TOF_8_U { get { return Data[11].Value; } private set { Data[11].Value = value; } }
            public double FDB_US_TOF_8_U_AVG { get { return Data[11].Average; } }
            public double FDB_US_TOF_8_U_DEV { get { return Data[11].StdDev; } }
            public double FDB_US_TOF_9_U { get { return Data[12].Value; } private set { Data[12].Value = value; } }
            public double FDB_US_TOF_9_U_AVG { get { return Data[12].Average; } }
            public double FDB_US_TOF_9_U_DEV { get { return Data[12].StdDev; } }
            /// <summary>
            /// Indices 13 to 22 are hits 0 to 9 downstream, so hit n down is Data[n + 13], ten
            /// above its upstream partner.
            /// </summary>
            public double FDB_US_TOF_0_D { get { return Data[13].Value; } private set { Data[13].Value = value; } }
            public double FDB_US_TOF_0_D_AVG { get { return Data[13].Average; } }
            public double FDB_US_TOF_0_D_DEV { get { return Data[13].StdDev; } }
            public double FDB_US_TOF_1_D { get { return Data[14].Value; } private set { Data[14].Value = value; } }
            public double FDB_US_TOF_1_D_AVG { get { return Data[14].Average; } }
            public double FDB_US_TOF_1_D_DEV { get { return Data[14].StdDev; } }
            public double FDB_US_TOF_2_D { get { return Data[15].Value; } private set { Data[15].Value = value; } }
            public double FDB_US_TOF_2_D_AVG { get { return Data[15].Average; } }
            public double FDB_US_TOF_2_D_DEV { get { return Data[15].StdDev; } }
            public double FDB_US_TOF_3_D { get { return Data[16].Value; } private set { Data[16].Value = value; } }
            public double FDB_US_TOF_3_D_AVG { get { return Data[16].Average; } }
            public double FDB_US_TOF_3_D_DEV { get { return Data[16].StdDev; } }
            public double FDB_US_TOF_4_D { get { return Data[17].Value; } private set { Data[17].Value = value; } }
            public double FDB_US_TOF_4_D_AVG { get { return Data[17].Average; } }
            public double FDB_US_TOF_4_D_DEV { get { return Data[17].StdDev; } }
            public double FDB_US_TOF_5_D { get { return Data[18].Value; } private set { Data[18].Value = value; } }
            public double FDB_US_TOF_5_D_AVG { get { return Data[18].Average; } }
            public double FDB_US_TOF_5_D_DEV { get { return Data[18].StdDev; } }
            public double FDB_US_TOF_6_D { get { return Data[19].Value; } private set { Data[19].Value = value; } }
            public double FDB_US_TOF_6_D_AVG { get { return Data[19].Average; } }
            public double FDB_US_TOF_6_D_DEV { get { return Data[19].StdDev; } }
            public double FDB_US_TOF_7_D { get { return Data[20].Value; } private set { Data[20].Value = value; } }
            public double FDB_US_TOF_7_D_AVG { get { return Data[20].Average; } }
            public double FDB_US_TOF_7_D_DEV { get { return Data[20].StdDev; } }
            public double FDB_US_TOF_8_D { get { return Data[21].Value; } private set { Data[21].Value = value; } }
            public double FDB_US_TOF_8_D_AVG { get { return Data[21].Average; } }
            public double FDB_US_TOF_8_D_DEV { get { return Data[21].StdDev; } }
            public double FDB_US_TOF_9_D { get { return Data[22].Value; } private set { Data[22].Value = value; } }
            public double FDB_US_TOF_9_D_AVG { get { return Data[22].Average; } }
            public double FDB_US_TOF_9_D_DEV { get { return Data[22].StdDev; } }
            /// <summary>
            /// From here on the values are stored directly and are not in Data, so they get no _AVG
            /// or _DEV, and FDBItem.Clear and Update do not reach them.
            /// </summary>
            public double FDB_US_PW_U { get; private set; }
            public double FDB_US_PW_D { get; private set; }
            public uint FDB_US_AM_U { get; private set; }
            public uint FDB_US_AM_D { get; private set; }
            /// <summary>
            /// These two are kept as raw uint words; FormulasForCalculatedValues.AMC_Gradient
            /// spreads the 350 mV between the 700 mV and 350 mV references over the time between a
            /// VH and a VL word, so equal words there give a division by zero and an infinite or
            /// NaN gradient.
            /// </summary>
            public uint FDB_US_AMC_VH { get; private set; }
            public uint FDB_US_AMC_VL { get; private set; }
            /// <summary>
            /// FDB_US_TOF_SUM_OF_ALL is a separate value from the _U, _D and _DIFF sums above,
            /// which live in Data.
            /// </summary>
            public double FDB_US_TOF_SUM_OF_ALL { get; private set; }
            /// <summary>
            /// The period properties run from hit 1 to hit 9 in each direction; there is none for
            /// hit 0.
            /// </summary>
            public double FDB_US_TOF_1_U_PERIOD { get; private set; }
            public double FDB_US_TOF_2_U_PERIOD { get; private set; }
            public double FDB_US_TOF_3_U_PERIOD { get; private set; }
            public double FDB_US_TOF_4_U_PERIOD { get; private set; }
            public double FDB_US_TOF_5_U_PERIOD { get; private set; }
            public double FDB_US_TOF_6_U_PERIOD { get; private set; }
            public double FDB_US_TOF_7_U_PERIOD { get; private set; }
            public double FDB_US_TOF_8_U_PERIOD { get; private set; }
            public double FDB_US_TOF_9_U_PERIOD { get; private set; }
            public double FDB_US_TOF_1_D_PERIOD { get; private set; }
            public double FDB_US_TOF_2_D_PERIOD { get; private set; }
            public double FDB_US_TOF_3_D_PERIOD { get; private set; }
            public double FDB_US_TOF_4_D_PERIOD { get; private set; }
            public double FDB_US_TOF_5_D_PERIOD { get; private set; }
            public double FDB_US_TOF_6_D_PERIOD { get; private set; }
            public double FDB_US_TOF_7_D_PERIOD { get; private set; }
            public double FDB_US_TOF_8_D_PERIOD { get; private set; }
            public double FDB_US_TOF_9_D_PERIOD { get; private set; }
            /// <summary>
            /// The per hit DIFF properties cover hits 0 to 9, unlike the period properties, and
            /// none of them has an average or deviation.
            /// </summary>
            public double FDB_US_TOF_0_DIFF { get; private set; }
            public double FDB_US_TOF_1_DIFF { get; private set; }
            public double FDB_US_TOF_2_DIFF { get; private set; }
            public double FDB_US_TOF_3_DIFF { get; private set; }
            public double FDB_US_TOF_4_DIFF { get; private set; }
            public double FDB_US_TOF_5_DIFF { get; private set; }
            public double FDB_US_TOF_6_DIFF { get; private set; }
            public double FDB_US_TOF_7_DIFF { get; private set; }
            public double FDB_US_TOF_8_DIFF { get; private set; }
            public double FDB_US_TOF_9_DIFF { get; private set; }

            /// <summary>
            /// The averaged values in the order of the properties above.
            /// </summary>
            public List<FDBItem> Data { get; private set; } = new List<FDBItem>();

            /// <summary>
            /// Data's initializer runs before the base constructor, so the Adds below go into an
            /// empty list; 128 passed to the base is 0x80, the start of the range in the class
            /// summary.
            /// </summary>
            internal FrontendDataBufferMemoryTOF(AS6031 device) : base(device, 128, 112)
            {
                // Every item uses the five argument constructor, so averaging and deviation are
                // both on, and Format "N3" shows three decimals. Group 0 takes the three sums,
                // group 1 the up hits and group 2 the down hits.
                Data.Add(new FDBItem(1u, "FDB_US_TOF_SUM_OF_ALL_U", "TOF sum of all hits up (ns)", "N3", 0));
                Data.Add(new FDBItem(2u, "FDB_US_TOF_SUM_OF_ALL_D", "TOF sum of all hits down (ns)", "N3", 0));
                Data.Add(new FDBItem(3u, "FDB_US_TOF_SUM_OF_ALL_DIFF", "TOF sum of all hits diff (ns)", "N3", 0));
                // Group 1 starts at Number 4, index 3, which FDB_US_TOF_0_U reads; moving or
                // inserting a line here shifts every index property after it.
                Data.Add(new FDBItem(4u, "FDB_US_TOF_0_U", "TOF hit 0 up (ns)", "N3", 1));
                Data.Add(new FDBItem(5u, "FDB_US_TOF_1_U", "TOF hit 1 up (ns)", "N3", 1));
                Data.Add(new FDBItem(6u, "FDB_US_TOF_2_U", "TOF hit 2 up (ns)", "N3", 1));
                Data.Add(new FDBItem(7u, "FDB_US_TOF_3_U", "TOF hit 3 up (ns)", "N3", 1));
                Data.Add(new FDBItem(8u, "FDB_US_TOF_4_U", "TOF hit 4 up (ns)", "N3", 1));
                Data.Add(new FDBItem(9u, "FDB_US_TOF_5_U", "TOF hit 5 up (ns)", "N3", 1));
                Data.Add(new FDBItem(10u, "FDB_US_TOF_6_U", "TOF hit 6 up (ns)", "N3", 1));
                Data.Add(new FDBItem(11u, "FDB_US_TOF_7_U", "TOF hit 7 up (ns)", "N3", 1));
                Data.Add(new FDBItem(12u, "FDB_US_TOF_8_U", "TOF hit 8 up (ns)", "N3", 1));
                Data.Add(new FDBItem(13u, "FDB_US_TOF_9_U", "TOF hit 9 up (ns)", "N3", 1));
                // Group 2 starts at Number 14, index 13, which FDB_US_TOF_0_D reads.
                Data.Add(new FDBItem(14u, "FDB_US_TOF_0_D", "TOF hit 0 down (ns)", "N3", 2));
                Data.Add(new FDBItem(15u, "FDB_US_TOF_1_D", "TOF hit 1 down (ns)", "N3", 2));
                Data.Add(new FDBItem(16u, "FDB_US_TOF_2_D", "TOF hit 2 down (ns)", "N3", 2));
                Data.Add(new FDBItem(17u, "FDB_US_TOF_3_D", "TOF hit 3 down (ns)", "N3", 2));
                Data.Add(new FDBItem(18u, "FDB_US_TOF_4_D", "TOF hit 4 down (ns)", "N3", 2));
                Data.Add(new FDBItem(19u, "FDB_US_TOF_5_D", "TOF hit 5 down (ns)", "N3", 2));
                Data.Add(new FDBItem(20u, "FDB_US_TOF_6_D", "TOF hit 6 down (ns)", "N3", 2));
                Data.Add(new FDBItem(21u, "FDB_US_TOF_7_D", "TOF hit 7 down (ns)", "N3", 2));
                Data.Add(new FDBItem(22u, "FDB_US_TOF_8_D", "TOF hit 8 down (ns)", "N3", 2));
                // Number 23 lands at index 22, the highest index the properties use, so Data must
                // hold at least 23 items or the FDB_US_TOF_9_D getters throw.
                Data.Add(new FDBItem(23u, "FDB_US_TOF_9_D", "TOF hit 9 down (ns)", "N3", 2));
            }
        }
    }
}
