/*
 * Writes the sensor's readings as CSV rows: one row per measurement update, with a header block
 * that names the software, bridge and sensor. The owning sensor builds it, starts and stops it
 * with the measurement loop, and supplies the serials and current values read here. File naming,
 * formatting and writing come from CsvLogger.
 */
using TelviTia.min.Data;
using TelneVia.Devices;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace TelneVia.Devices.Ens21x
{
    public class MeasurementLogger : CsvLogger
    {
        private Ens21x device;

        /// <summary>
        /// Log measurement along side device parameters to .csv file.
        /// </summary>
        public MeasurementLogger(Ens21x device, String delimiter = ";", String textQualifier = "", string newline = "\n")
            : base(delimiter, textQualifier, newline)
        {
            this.device = device;

            // Setup file and folder
            this.Name = "ENS21x";
            this.uuid = GenUuid();
            // Log files go into a fixed subfolder of the user's personal folder.
            this.FolderPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal).ToString(), "#Ens210Dashboard");
        }
        /// <summary>
        /// The id is the sensor Serial plus the current tick count, so repeated logs from one
        /// sensor get distinct ids. With no device, or if building it throws, the base id is used.
        /// </summary>
        protected override String GenUuid()
        {
            if (device != null)
            {
                try
                {
                    return device.Serial + "_" + DateTime.Now.Ticks.ToString();
                }
                catch
                {
                    return base.GenUuid();
                };
            }
            return base.GenUuid();
        }


        /// <summary>
        /// Writes "# key=value" metadata lines for date, software title and version, bridge serial
        /// and sensor serial, then the column names formatted by the base class.
        /// </summary>
        override protected String GenHead()
        {
            var sb = new StringBuilder();
            String swName = Assembly.GetEntryAssembly().GetCustomAttribute<AssemblyTitleAttribute>().Title;
            String swVersionName = Assembly.GetEntryAssembly().GetName().Version.ToString();

            // The "fzzz" format gives tenths of a second followed by the UTC offset.
            sb.Append("# DATE=" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fzzz") + this.newline);
            sb.Append("# SOFTWARE=" + swName + this.newline);
            sb.Append("# SOFTWARE_VERSION=" + swVersionName + this.newline);
            sb.Append("# BRIDGE=" + device.IODeviceSerial + this.newline);
            sb.Append("# SENSOR=" + device.SensorSerial + this.newline);

            // Content Header
            List<String> head = new List<String>();
            head.Add("Timestamp [Unix]");
            head.Add("Datetime [ISO8601]");
            head.Add("RH [%]");
            head.Add("T [°C]");


            // Format Head
            base.Format(head.ToArray(), sb);

            return sb.ToString();
        }

        /// <summary>
        /// Column order must match the header built in GenHead. The Unix time is in seconds with
        /// one decimal, RH has one decimal, Celsius has two, and all are formatted with the
        /// logger's Locale.
        /// </summary>
        public override string[] Row()
        {
            List<String> ret = new List<String>();
            var now = DateTime.Now;
            ret.Add((new DateTimeOffset(now).ToUnixTimeMilliseconds() / 1000.0).ToString("F1", Locale));
            ret.Add(now.ToString("yyyy-MM-ddTHH:mm:ss.fzzz", Locale));
            ret.Add(device.RelativeHumidity.ToString("N1", Locale));
            ret.Add(device.TemperatureCelsius.ToString("N2", Locale));
            return ret.ToArray();
        }
    }    
}
