/*
 * Writes ENS160/ENS161 readings as delimited text rows to one file per logging session. The
 * constructor builds the header columns, and Row() reads the device's current values in the same
 * column order. Format() joins either array with the configured delimiter, qualifier and newline.
 * Update() appends a row on every call, or at most once per Interval, through OutStreamWriter,
 * which opens the file for CurrentFilePath lazily and reopens it whenever that path changes.
 * Start() makes a new uuid so that later rows go to a new file, and Stop() flushes and closes the
 * writer.
 */
using TelviTia.min.Data;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace TelneVia.Devices.Ens16x
{
    public class MeasurementLogger : ConnectableBindableBase
    {
        private CultureInfo _Locale = CultureInfo.InvariantCulture;
        private readonly CultureInfo InvariantCulture = CultureInfo.InvariantCulture;

        /// <summary>
        /// UseCommaAsDecimalSeparator is derived from Locale, so its change notification is raised
        /// here as well.
        /// </summary>
        public CultureInfo Locale { get => _Locale; set { SetProperty(ref _Locale, value); OnPropertyChanged("UseCommaAsDecimalSeparator"); } }

        /// <summary>
        /// Returns true for any locale other than the invariant one. Setting it to true switches to
        /// de-De, whose decimal separator is a comma, and setting it to false restores the
        /// invariant culture. Setting a value that matches the current state changes nothing.
        /// </summary>
        public bool UseCommaAsDecimalSeparator {
            get {
                // CultureInfo has no == overload, so this compares references with the cached
                // invariant instance.
                if (Locale == InvariantCulture) {
                    return false;
                }
                else { return true; }
            }
            set {
                if (value && Locale == InvariantCulture) {
                    Locale = new CultureInfo("de-De");
                } else
                if (!value && Locale != InvariantCulture) {
                    Locale = InvariantCulture;
                }
            }
        }

        /// <summary>
        /// For example, Name "ENS160" and uuid "42_900" give FolderPath/ENS160_42_900.csv. A null
        /// uuid gives a name ending in "_.csv".
        /// </summary>
        public string CurrentFilePath => Path.Combine(FolderPath, $"{Name}_{uuid ?? ""}.csv");

        private bool _Enabled=true;
        public bool Enabled { get => _Enabled; set => SetProperty(ref _Enabled, value); }

        private string _FolderPath = "";
        public string FolderPath { get => _FolderPath; set => SetProperty(ref _FolderPath, value); }

        private string _Name = "ENS16x";
        public string Name { get => _Name; set => SetProperty(ref _Name, value); }

        /// <summary>
        /// Minimum gap between rows in Update(), in seconds. A value of 0 writes a row on every
        /// call.
        /// </summary>
        private int _Interval = 0;
        public int Interval { get => _Interval; set => SetProperty(ref _Interval, value); }
        
        private int _MaxSize = 1024;
        public int MaxSize { get => _MaxSize; set => SetProperty(ref _MaxSize, value); }
       
        private string _uuid = null;
        private string uuid { get => _uuid; set => SetProperty(ref _uuid, value); }

        private ENS160 device = null;
        private string delimiter = null;
        private string textQualifier = null;
        private string newline = null;
        private string[] head = null;

        public MeasurementLogger(ENS160 device, string delimiter = ";", string textQualifier = "", string newline = "\n" )
        {
            this.device = device;
            this.delimiter = delimiter;
            this.textQualifier = textQualifier;
            this.newline = newline;

            uuid = GenUuid();
            FolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "#Ens160Dashboard");
            Name = device?.ChipType.ToString();
            
            Connect(nameof(CurrentFilePath), nameof(FolderPath), nameof(Name), nameof(uuid));

            List<string> loc_Head = new List<string>();
            loc_Head.Add("Unix Timestamp");
            loc_Head.Add("Iso8601 Timestamp");
            loc_Head.Add("RS0 [Ohm]");
            loc_Head.Add("RS1 [Ohm]");
            loc_Head.Add("RS2 [Ohm]");
            loc_Head.Add("RS3 [Ohm]");
            loc_Head.Add("ECO2 [ppm]");
            loc_Head.Add("TVOC [ppb]");
            loc_Head.Add("RH [%]");
            loc_Head.Add("T [°C]");
            loc_Head.Add("AQI-U");
            // The header must list the same columns, in the same order, as Row(). AQI-S exists
            // only on ENS161, and Row() adds its value under the same condition.
            if (device.ChipType == ChipTypeIdentifier.ENS161) { loc_Head.Add("AQI-S"); }
            loc_Head.Add("Data Status");

            head = loc_Head.ToArray();
        }

        private string GenUuid()
        {
            // Serial plus the current tick count gives each call, such as the one in Start(), its
            // own session id. Any exception yields null instead.
            try { return device.Serial + "_" + DateTime.Now.Ticks; } catch { return null; }
        }

        /// <summary>
        /// Starts at construction time, so with Interval above 0 the first row waits until Interval
        /// seconds have passed.
        /// </summary>
        private DateTime lastUpdate = DateTime.Now;

        private  StreamWriter _OutStreamWriter;
        private string currentStreamWriterPath = null;

        private StreamWriter OutStreamWriter
        {
            get {
                var loc_CurrentFilePath = CurrentFilePath;
                // The file name changed, for example after Start() made a new uuid, so the old
                // file is closed through the setter and a new one is opened below.
                if (_OutStreamWriter != null && currentStreamWriterPath != loc_CurrentFilePath)
                {
                    OutStreamWriter = null;
                }

                if (_OutStreamWriter == null)
                {
                    // Any failure while creating the folder or opening the file is rethrown as
                    // ENSException, and the original exception is discarded.
                    try
                    {
                        Directory.CreateDirectory(FolderPath);

                        // The header goes only into a new or empty file, so reopening an existing
                        // session file does not repeat it.
                        var loc_WriteHead = ((!File.Exists(loc_CurrentFilePath) || (new FileInfo(loc_CurrentFilePath)).Length == 0) && (head != null));

                        // OpenOrCreate keeps existing content. FileShare.Read lets other programs
                        // read the log while it is open.
                        OutStreamWriter = new StreamWriter(new FileStream(loc_CurrentFilePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read));
                        currentStreamWriterPath = loc_CurrentFilePath;

                        if (loc_WriteHead)
                        {
                            _OutStreamWriter.Write(Format(head));
                        }
                        else
                        {
                            // The stream starts at position 0, so without this seek new rows would
                            // overwrite the existing content instead of appending to it.
                            _OutStreamWriter.BaseStream.Seek(0, SeekOrigin.End);
                        }
                    }
                    catch (Exception) { throw new ENSException(); }
                }
                return _OutStreamWriter;
            }
 
            // The setter closes the previous writer and ignores errors from closing. Assigning
            // null therefore closes the current file.
            set {
                if (_OutStreamWriter != null)
                {
                    try
                    {
                        _OutStreamWriter.Close();
                    }
                    catch (Exception) { }
                }
                _OutStreamWriter = value;
            }
        
        
        }

        public void Start()
        {
            //no need to modify base-filepath as we add the serial to it. New serial = new logfile
            if (Enabled)
            {
                uuid = GenUuid();
            }
        }

        /// <summary>
        /// Flush() goes through the getter. If logging is enabled and no file is open yet, Stop()
        /// first creates the file and writes its header, then closes it.
        /// </summary>
        public void Stop()
        {
            Flush();
            OutStreamWriter = null;
        }

        public string[] Row()
        {
            List<string> row = new List<string>();

            var now = DateTime.Now;
            // The local time is converted through DateTimeOffset, so the Unix seconds are correct
            // UTC.
            row.Add(new DateTimeOffset(now).ToUnixTimeSeconds().ToString());
            row.Add(now.ToString("o", Locale));
            // The casts to long drop the fractional part of each reading.
            row.Add(((long)device.RS0).ToString(Locale));
            row.Add(((long)device.RS1).ToString(Locale));
            row.Add(((long)device.RS2).ToString(Locale));
            row.Add(((long)device.RS3).ToString(Locale));
            row.Add(((long)device.ECO2).ToString(Locale));
            row.Add(((long)device.TVOC).ToString(Locale));
            row.Add(device.RelativeHumidity.ToString("N1", Locale));
            row.Add(device.Temperature.ToString("N1", Locale));
            row.Add(((byte)device.AQIU).ToString(Locale));
            if (device.ChipType == ChipTypeIdentifier.ENS161) { row.Add(((long)device.AQIS).ToString(Locale)); }
            // The status byte is written as two hex digits, for example 5 becomes "0x05".
            row.Add("0x" + ((byte)device.Status).ToString("X2", Locale));

            return row.ToArray();
        }

        

        /// <summary>
        /// The delimiter is placed only between fields. For example, ["a","b"] with ";", an empty
        /// qualifier and "\n" gives "a;b\n". A builder passed as b is appended to and returned.
        /// </summary>
        private StringBuilder Format(string [] row, StringBuilder b = null)
        {
            StringBuilder r = b != null ? b : new StringBuilder();
            var delim1 = false;
            foreach (var f in row)
            {
               if(delim1)
                {
                    r.Append(delimiter);
                }else
                {
                    delim1 = true;
                }
                r.Append($"{textQualifier}{f}{textQualifier}");
            }
            r.Append(newline);
            return r;
        }




        public void Update()
        {
            if (Enabled)
            {
                // CUSTOM mode skips the Interval throttle and logs on every call.
                if (Interval == 0 || device.Mode == ENS160.OperatingMode.CUSTOM)
                {
                    OutStreamWriter.Write(Format(Row()));
                }
                else
                {

                    var now = DateTime.Now;
                    // The comparison is strictly greater than. With Interval 5, a call 5.0 seconds
                    // after the last row is skipped and a call at 5.1 seconds writes.
                    if((now - lastUpdate).TotalSeconds > Interval)
                    {
                        lastUpdate = now;
                        OutStreamWriter.Write(Format(Row()));
                    }
                }
            }
        }

        /// <summary>
        /// Like Update(), this opens the file through the getter if it is not open yet.
        /// </summary>
        public void Flush()
        {
            if(Enabled)
            {
                OutStreamWriter.Flush();
            }
        }

        
    }
}
