using System;
using System.Collections.Generic;
using System.Linq;
using TelviTia.Data;

namespace TelneVia.Usb
{
    public partial class AS6031 : Chip
    {
        /// <summary>
        /// A calculated frontend data buffer value with its running average over the last N_AVRG
        /// values and its standard deviation over the last N_DEV values.
        /// </summary>
        public class FDBItem : BindableBase
        {
            private double _value;
            private double _average;
            private double _stdDev;
            private readonly bool average;
            private readonly bool deviation;
            private int nAvrg = 1;
            private int nDev = 1;
            private readonly List<double> averageValues = new List<double>();
            private readonly List<double> deviationValues = new List<double>();

            public uint Number { get; private set; }
            public string Name { get; private set; }
            public string DisplayName { get; private set; }
            /// <summary>
            /// The display format of the values, e.g. "N2"; null for the default.
            /// </summary>
            public string Format { get; private set; }
            public int Group { get; private set; }
            public double Value { get { return _value; } set { SetProperty(ref _value, value); } }
            public double Average { get { return _average; } private set { SetProperty(ref _average, value); } }
            public double StdDev { get { return _stdDev; } private set { SetProperty(ref _stdDev, value); } }

            public FDBItem(uint number, string name, string displayName, string format, int group) : this(number, name, displayName, format, group, true, true)
            {
            }

            /// <param name="average">If false Average just follows Value.</param>
            /// <param name="deviation">If false StdDev stays 0.</param>
            public FDBItem(uint number, string name, string displayName, string format, int group, bool average, bool deviation)
            {
                Number = number;
                Name = name;
                DisplayName = displayName;
                Format = format;
                Group = group;
                this.average = average;
                this.deviation = deviation;
            }

            /// <summary>
            /// Sets the number of values the average and the deviation are taken over; a changed
            /// number starts that series anew.
            /// </summary>
            internal void Clear(int nAvrg, int nDev)
            {
                nAvrg = Math.Max(1, nAvrg);
                nDev = Math.Max(1, nDev);
                if (nAvrg != this.nAvrg) averageValues.Clear();
                if (nDev != this.nDev) deviationValues.Clear();
                this.nAvrg = nAvrg;
                this.nDev = nDev;
            }

            /// <summary>
            /// Adds Value to both series and recalculates Average and StdDev.
            /// </summary>
            internal void Update()
            {
                Average = average ? Add(averageValues, nAvrg).Average() : Value;
                if (deviation)
                {
                    Add(deviationValues, nDev);
                    double mean = deviationValues.Average();
                    StdDev = deviationValues.Count > 1 ? Math.Sqrt(deviationValues.Sum(v => (v - mean) * (v - mean)) / (deviationValues.Count - 1)) : 0;
                }
            }

            private List<double> Add(List<double> values, int n)
            {
                values.Add(Value);
                if (values.Count > n) values.RemoveRange(0, values.Count - n);
                return values;
            }
        }

        /// <summary>
        /// A raw frontend data buffer word.
        /// </summary>
        public class FDBItemUint : BindableBase
        {
            private uint _value;

            public uint Number { get; private set; }
            public string Name { get; private set; }
            public string DisplayName { get; private set; }
            public int Group { get; private set; }
            public uint Value { get { return _value; } set { SetProperty(ref _value, value); } }

            public FDBItemUint(uint number, string name, string displayName, int group)
            {
                Number = number;
                Name = name;
                DisplayName = displayName;
                Group = group;
            }
        }
    }
}
