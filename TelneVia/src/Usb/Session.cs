/*
 * Saves a chip's memory sections to a text file and loads them back. Save writes a header of
 * protocol version and chip type, then the sections as JSON, with semicolons between the three
 * parts. LoadFile splits the text back apart and checks both header fields. Load copies each
 * section that the settings allow and the file contains into the AS6031 object, while Peek only
 * reports which sections are present. The settings given to the constructor serve as defaults
 * whenever Load or Save get none.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using TelviTia.Data;
using System.Collections.ObjectModel;
namespace TelneVia.Usb
{
    public class Session
    {
        /// <summary>
        /// One flag per section: when a flag is false, Save stores null for that section and Load
        /// skips it.
        /// </summary>
        public class SessionSettings
        {
            public bool FWC { get; set; } = true;
            public bool FWD { get; set; } = true;
            public bool CR { get; set; } = true;
            public bool SHR { get; set; } = true;
            public bool CMM { get; set; } = true;
            public bool CFMM { get; set; } = true;

            public bool FWC_Legacy { get; set; } = false;
            public bool FWD_Legacy { get; set; } = false;
            public bool CR_Legacy { get; set; } = false;
            public bool SHR_Legacy { get; set; } = false;
            public bool Package { get; set; } = false;
        }
        private Chip Chip;
        private string File = null;
        public SessionSettings Settings { get; set; } = null;
        private class SessionData
        {
            internal string Type = "NONE";
            /// <summary>
            /// Save writes this as the first header field and LoadFile compares the header against
            /// it; a file with another version loads as nothing.
            /// </summary>
            internal static int ProtocolVersion = 1;
            public string Application;
            public string Version;
            public string Library;
            public string LibraryVersion;
        }
        private class AS6031_SessionData : SessionData
        {
            internal static string TYPE_AS6031 = "as6031";
            internal static string TYPE_AS6040 = "as6040";
            // Arrays, because Mono's JavaScriptSerializer reads a JSON list back only into an array
            // or a type that List<T> can be assigned to, not into an ObservableCollection<T>.
            public Byte[] FirmwareCode;
            public AS6031.FirmwareDataUserMemory.FirmwareDataUserItem[] FirmwareData;
            public Byte[] ConfigurationRegister;
            public Byte[] SpecialHandlingRegister;
            public AS6031.DWord[] CustomMemoryMonitor;
            public AS6031.CustomFlagsRegister[] CustomFlagsMemoryMonitor;
            /// <summary>
            /// Lets the deserializer create instances; Type then keeps its default, since the chip
            /// type is checked from the header instead.
            /// </summary>
            public AS6031_SessionData() { }
            public AS6031_SessionData(string type)
            {
                Type = type;
            }
        }
        public Session(Chip chip, string path, SessionSettings defaults = null)
        {
            Settings = defaults != null ? defaults : new SessionSettings();
            Chip = chip;
            File = path;
        }
        private SessionData LoadFile(bool ignoreType = false)
        {
            SessionData ret = null;
            // The split count of 3 keeps any semicolons inside the JSON in the third part. A file
            // with fewer parts can throw IndexOutOfRangeException below, which Load turns into
            // false but Peek passes on.
            string[] contents = System.IO.File.ReadAllText(File).Split(new[] { ';' }, 3);
            // A version other than ProtocolVersion returns null rather than throwing.
            if (contents[0] == SessionData.ProtocolVersion.ToString())
            {
                string type = "UNKNOWN";
                // Any other ChipType leaves "UNKNOWN", which Save never writes, so such a chip
                // only loads with ignoreType.
                if (Chip.ChipType == ChipType.AS6031) type = AS6031_SessionData.TYPE_AS6031;
                if (Chip.ChipType == ChipType.AS6040) type = AS6031_SessionData.TYPE_AS6040;
                if (ignoreType || contents[1] == type)
                {
                    // The data is always deserialized as AS6031_SessionData, whichever type name
                    // the header holds.
                    ret = Json.deserialize<AS6031_SessionData>(contents[2]);
                }
                else
                {
                    throw new TelneViaUsbException(TelneViaUsbException.ErrorCode.SESSION_CHIP_TYPE_MISMATCH);
                }
            }
            return ret;
        }
        /// <summary>
        /// Returns true once an AS6031 chip has taken the file's sections. It returns false when
        /// the version differs, when the chip is not an AS6031, or when reading or applying fails.
        /// Sections applied before a failure stay applied.
        /// </summary>
        public bool Load(SessionSettings loadSettings = null, bool ignoreType = false)
        {
            bool ret = false;
            SessionSettings settings = loadSettings != null ? loadSettings : Settings;
            try
            {
                SessionData rawData = LoadFile(ignoreType);
                if (rawData != null)
                {
                    AS6031_SessionData data = rawData as AS6031_SessionData;
                    if (data != null)
                    {
                        AS6031 sensor = Chip as AS6031;
                        if (sensor != null)
                        {
                            // Null means the section was not saved, so the chip keeps its current
                            // contents for it.
                            if (settings.FWC && data.FirmwareCode != null) sensor.Firmware.CodeUser.Data = new ObservableCollection<byte>(data.FirmwareCode);
                            if (settings.FWD && data.FirmwareData != null) sensor.Firmware.DataUser.Data = new ObservableCollection<AS6031.FirmwareDataUserMemory.FirmwareDataUserItem>(data.FirmwareData);
                            if (settings.CR && data.ConfigurationRegister != null) sensor.ConfigurationRegister.Read(data.ConfigurationRegister, true);
                            if (settings.SHR && data.SpecialHandlingRegister != null) sensor.SpecialHandlingRegister.Read(data.SpecialHandlingRegister, true);
                            if (settings.CMM && data.CustomMemoryMonitor != null)
                            {
                                sensor.CustomMemoryMonitor.Read(data.CustomMemoryMonitor);
                                sensor.CustomMemoryMonitor.ReplaceDevice(sensor);
                            }
                            if (settings.CFMM && data.CustomFlagsMemoryMonitor != null)
                            {
                                sensor.CustomFlagsMemoryMonitor.Read(data.CustomFlagsMemoryMonitor);
                                sensor.CustomFlagsMemoryMonitor.ReplaceDevice(sensor);
                                sensor.CustomFlagsFacade.Clear();
                                // The facade is cleared and then rebuilt by scanning the monitor
                                // that was just read.
                                sensor.CustomFlagsFacade = AS6031.CustomFlagsObservableCollection.Scan(sensor.CustomFlagsMemoryMonitor);
                            }
                            ret = true;
                        }
                    }
                }
            }
            catch(TelneViaUsbException ex)
            {
                // A chip type mismatch reaches the caller as an exception; every other exception
                // becomes a false result.
                throw ex;
            }
            catch(Exception)
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Reports which sections the file holds, as a SessionSettings that can be passed to Load;
        /// returns null when the version differs. Unlike Load, it lets errors from reading the file
        /// and a type mismatch propagate.
        /// </summary>
        public SessionSettings Peek()
        {
            SessionSettings ret = null;
            SessionData data = LoadFile();
            AS6031_SessionData as6031 = data as AS6031_SessionData;
            if (as6031 != null)
            {
                ret = new SessionSettings();
                ret.FWC = as6031.FirmwareCode != null;
                ret.FWD = as6031.FirmwareData != null;
                ret.CR = as6031.ConfigurationRegister != null;
                ret.SHR = as6031.SpecialHandlingRegister != null;
                ret.CMM = as6031.CustomMemoryMonitor != null;
                ret.CFMM = as6031.CustomFlagsMemoryMonitor != null;
            }
            return ret;
        }

        /// <summary>
        /// Builds the session from the chip sections chosen by the settings, stamps the application
        /// and library names and versions, and writes "version;type;json" over the file. A
        /// non-AS6031 chip throws NotSupportedException, and a null serializer result throws
        /// NotImplementedException.
        /// </summary>
        public void Save(SessionSettings saveSettings = null)
        {
            SessionData session = null;
            SessionSettings settings = saveSettings != null ? saveSettings : Settings;
            AS6031 sensor = Chip as AS6031;
            if (sensor != null)
            {
                // Every ChipType other than AS6031 is written as "as6040".
                session = new AS6031_SessionData(Chip.ChipType == ChipType.AS6031 ? AS6031_SessionData.TYPE_AS6031 : AS6031_SessionData.TYPE_AS6040)
                {
                    FirmwareCode = settings.FWC ? sensor.Firmware.CodeUser.Data.ToArray() : null,
                    FirmwareData = settings.FWD ? sensor.Firmware.DataUser.Data.ToArray() : null,
                    ConfigurationRegister = settings.CR ? sensor.ConfigurationRegister.GenData() : null,
                    SpecialHandlingRegister = settings.SHR ? sensor.SpecialHandlingRegister.GenData() : null,
                    CustomMemoryMonitor = settings.CMM ? sensor.CustomMemoryMonitor.GenData<AS6031.DWord>() : null,
                    CustomFlagsMemoryMonitor = settings.CFMM ? sensor.CustomFlagsMemoryMonitor.GenData<AS6031.CustomFlagsRegister>() : null
                };
            }

            if(session != null)
            {
                // Without a managed entry point (e.g. a test host) the library names itself.
                Assembly application = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
                session.Application = application.GetCustomAttribute<AssemblyTitleAttribute>().Title;
                session.Version = application.GetName().Version.ToString();
                session.Library = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyTitleAttribute>().Title;
                session.LibraryVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                string sessionText = Json.serialize(session, false);
                if (sessionText != null)
                {
                    System.IO.File.WriteAllText(File, string.Format("{0};{1};{2}",
                        SessionData.ProtocolVersion, session.Type, sessionText));
                }
                else
                {
                    throw new NotImplementedException(
                        "Session handling contains errors for the given chip type. " + Chip.GetType().ToString());
                }
            }
            else
            {
                throw new NotSupportedException(
                    "Session handling is not implemented for the given chip type." + Chip.GetType().ToString());
            }
        }
    }
}
