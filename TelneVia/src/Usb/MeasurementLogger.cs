using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace TelneVia.Usb
{
    public partial class AS6031 : Chip
    {
        /// <summary>
        /// Logs the measurement results to a CSV file (';' separated): a head per measurement run
        /// and a row per update. Rows are buffered and appended to the file at Path.
        /// </summary>
        public class MeasurementLogger
        {
            private const string Delimiter = ";";
            private readonly StringBuilder buffer = new StringBuilder();
            private DateTime start = DateTime.Now;

            /// <summary>
            /// The CSV file; logging is enabled while a path is set.
            /// </summary>
            public string Path { get; set; }
            public bool Enabled { get { return !string.IsNullOrEmpty(Path); } }
            public CultureInfo Locale { get; set; } = CultureInfo.CurrentCulture;
            public bool UseCommaAsDecimalSeparator { get; set; }
            /// <summary>
            /// Log the time of flight columns.
            /// </summary>
            public bool TOF { get; set; } = true;
            /// <summary>
            /// Log the error flags and the system status.
            /// </summary>
            public bool ERR { get; set; }

            /// <summary>
            /// Begins a run: the time column counts from here.
            /// </summary>
            public void Start()
            {
                start = DateTime.Now;
            }

            public void Head(AS6031 device)
            {
                List<string> head = new List<string>();
                head.Add("Time [s]");
                head.Add("Datetime [ISO8601]");
                if (TOF)
                {
                    head.AddRange(new[] { "TOF_SUM_OF_ALL_U [ns]", "TOF_SUM_OF_ALL_D [ns]", "TOF_SUM_OF_ALL_DIFF [ns]", "PW_U", "PW_D" });
                }
                head.AddRange(new[] { "AM_U [mV]", "AM_D [mV]", "T_COLD [°C]", "T_HOT [°C]", "HCC [Hz]" });
                if (ERR)
                {
                    head.AddRange(new[] { "SRR_ERR_FLAG", "SYSTEM_STATUS" });
                }
                Append("# DATE=" + start.ToString("yyyy-MM-ddTHH:mm:ss.fzzz", CultureInfo.InvariantCulture) + "\n"
                    + "# CHIP=" + device.ChipType + "\n# SERIAL=" + device.SerialNumber.ToString("X8") + "\n"
                    + string.Join(Delimiter, head) + "\n");
            }

            public void Row(AS6031 device)
            {
                NumberFormatInfo nf = (NumberFormatInfo)(Locale ?? CultureInfo.CurrentCulture).NumberFormat.Clone();
                nf.NumberDecimalSeparator = UseCommaAsDecimalSeparator ? "," : ".";
                DateTime now = DateTime.Now;
                List<string> row = new List<string>();
                row.Add((now - start).TotalSeconds.ToString("F3", nf));
                row.Add(now.ToString("yyyy-MM-ddTHH:mm:ss.fzzz", CultureInfo.InvariantCulture));
                List<double> values = new List<double>();
                if (TOF)
                {
                    FrontendDataBufferMemoryTOF tof = device.FrontendDataBufferTOF;
                    values.AddRange(new[] { tof.FDB_US_TOF_SUM_OF_ALL_U, tof.FDB_US_TOF_SUM_OF_ALL_D, tof.FDB_US_TOF_SUM_OF_ALL_DIFF, tof.FDB_US_PW_U, tof.FDB_US_PW_D });
                }
                values.AddRange(new[] { device.FrontendDataBufferAM.AM_U_V, device.FrontendDataBufferAM.AM_D_V, device.FrontendDataBufferTM2W.TPM1_TemperatureCold, device.FrontendDataBufferTM2W.TPM1_TemperatureHot, device.HCC });
                foreach (double v in values)
                {
                    row.Add(v.ToString("0.######", nf));
                }
                if (ERR)
                {
                    row.Add(((uint)device.StatusResultRegister.SRR_ERR_FLAG).ToString("X8"));
                    row.Add(((byte)device.Status).ToString("X2"));
                }
                Append(string.Join(Delimiter, row) + "\n");
            }

            public void Stop()
            {
                FlushOrClear();
            }

            /// <summary>
            /// Appends the buffered lines to the file at Path, or drops them when there is none.
            /// </summary>
            public void FlushOrClear()
            {
                lock (buffer)
                {
                    if (Enabled && buffer.Length > 0)
                    {
                        File.AppendAllText(Path, buffer.ToString());
                    }
                    buffer.Clear();
                }
            }

            private void Append(string lines)
            {
                lock (buffer)
                {
                    buffer.Append(lines);
                }
                if (buffer.Length > 0x10000) FlushOrClear();
            }
        }
    }
}
