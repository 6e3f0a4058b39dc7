/*
 * Builds CSV log content for an Ens220 device: a header of '#'-prefixed metadata lines followed by
 * column names, and rows that each hold one timestamped reading. The constructor stores the device
 * before generating the log id, so the id can include the device serial. GenHead's column list and
 * Row's field list must keep the same order, because the header names Row's fields by position.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using TelviTia.min.Data;
using TelviTia.min;
using System.IO;

namespace TelneVia.Devices.Ens220
{

    /// <summary>Provides dynamic logging capabilities.</summary>
    public class MeasurementLogger : CsvLogger
    {

        /// <summary>Class constructor.</summary>
        public MeasurementLogger(
            Ens220 device,
            string delimiter = ";",
            string textQualifier = "",
            string newline = "\n")
            : base(delimiter, textQualifier, newline)
        {
            this.device = device;
            Name = "Ens220";
            // This must follow the device assignment; otherwise GenUuid would see a null device
            // and fall back to the base id.
            uuid = GenUuid();
            FolderPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments).ToString(),
                "#Ens220Dashboard");
        }

        Ens220 device;

        protected override string GenUuid()
        {
            // Falls back to the base id when there is no device, or when reading its serial
            // throws.
            if (device != null)
            {
                try
                {
                    string serial = device.Serial;
                    // Appending the current tick count keeps ids distinct across sessions with the
                    // same serial.
                    return serial + "_" + DateTime.Now.Ticks;
                }
                catch
                {
                    return base.GenUuid();
                }
            }
            else
            {
                return base.GenUuid();
            }
        }


        protected override string GenHead()
        {
            StringBuilder head = new StringBuilder();
            string appname = Assembly.GetEntryAssembly().GetCustomAttribute<AssemblyTitleAttribute>().Title;
            string appversion = Assembly.GetEntryAssembly().GetName().Version.ToString();
            DateTime now = DateTime.Now;
            // The "f" specifier gives one fractional-second digit, and "zzz" gives the local UTC
            // offset.
            head.Append("# DATE=" + now.ToString($"yyyy-MM-ddTHH:mm:ss.fzzz") + newline);
            head.Append("# SOFTWARE=" + appname + newline);
            head.Append("# SOFTWARE_VERSION=" + appversion + newline);
            head.Append("# BRIDGE=" + device.IODeviceSerial + newline);
            head.Append("# SENSOR=" + device.SensorSerial + newline);

            List<string> columns = new List<string>
            {
                "Timestamp [Unix]",
                "Datetime [ISO8601]",
                "Temperature [°C]",
                "Temperature Co-Device [°C]",
                "Absolute Pressure [hPa]",
                "Absolute Pressure Co-Device [hPa]",
                "Height Difference [m]"
            };

            Format(columns.ToArray(), head);

            return head.ToString();
        }


        /// <summary>
        /// Each call samples the current time and device values, in the same order as the columns
        /// in GenHead.
        /// </summary>
        public override string[] Row()
        {
            List<string> fields = new List<string>();
            DateTime now = DateTime.Now;
            // Milliseconds divided by 1000.0 give seconds with a fraction, for example 1234567 ms
            // becomes 1234.567.
            fields.Add((new DateTimeOffset(now).ToUnixTimeMilliseconds()/1000.0).ToString("G",Locale));
            fields.Add(now.ToString($"yyyy-MM-ddTHH:mm:ss.fzzz",Locale));
            fields.Add(device.TemperatureCelsius.ToString("N2",Locale));
            fields.Add(device.TemperatureCelsius2.ToString("N2",Locale));
            // Pressure and height use four decimals, while temperature uses two.
            fields.Add(device.PressureHectoPascal.ToString("N4",Locale));
            fields.Add(device.PressureHectoPascal2.ToString("N4",Locale));
            fields.Add(device.HeightDifference.ToString("N4",Locale));
            return fields.ToArray();
        }
    }

}
