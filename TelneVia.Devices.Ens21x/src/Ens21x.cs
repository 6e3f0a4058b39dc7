/*
 * Drives a temperature and humidity sensor reached over I2C through a USB HID bridge, and turns
 * its raw register values into Kelvin, Celsius, Fahrenheit, relative and absolute humidity and dew
 * point. The nested DeviceManager finds bridges by USB vendor and product id, probes each for a
 * sensor, and rebinds known sensors whose connection went dead (zombie). Each measurement cycle
 * runs SingleShotMeasure, then ReadTemperatureAndHumidity, then raises new-data and logs a CSV
 * row. All register access goes through Read and Write, which share deviceSemaphore and turn a
 * zombie state into zero data instead of an exception.
 */
using TelviTia.min;
using TelneVia.Devices.Cp2112;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace TelneVia.Devices.Ens21x
{
    public class Ens21x : Chip
    {
        private double _RelativeHumidity;
        private double _TemperatureK;
        private string _Serial = "";
        private string _SensorSerial = "";
        private string _IODeviceSerial = "";
        private OperatingMode _Mode;

        #region Device Manager
        /// <summary>
        /// Lazy builds one manager on first access to SharedDeviceManager, and its default mode
        /// lets only one thread run the factory.
        /// </summary>
        private static readonly Lazy<DeviceManager> _SharedDeviceManager = new Lazy<DeviceManager>(() => { return new DeviceManager(); });
        public static DeviceManager SharedDeviceManager => _SharedDeviceManager.Value;

        public sealed class DeviceManager : DeviceManager<Ens21x>
        {
            /// <summary>
            /// Takes the list of active sensors and removes every one whose bridge serial is still
            /// enumerated, so what comes back is the sensors that have vanished; the passed list
            /// itself is changed.
            /// </summary>
            protected override System.Collections.Generic.List<Ens21x> FindMissingDevices(System.Collections.Generic.List<Ens21x> activeDevices)
            {
                IEnumerable<HidLibrary.HidDevice> devices = HidLibrary.HidDevices.Enumerate(
                    CP2112.DEVICE_VID,
                    new int[] { CP2112.DEVICE_PID }
                );

                foreach (HidLibrary.HidDevice d in devices)
                {
                    Usb.Hid.HID dev = new Usb.Hid.HID(d);
                    string rawSerial = dev.ReadSerialNumber();


                    foreach (Ens21x s in activeDevices)
                    {
                        // At most one sensor is removed per enumerated bridge; the break also
                        // avoids changing the list while it is still being iterated.
                        if (s.RawSerial.Equals(rawSerial))
                        {
                            activeDevices.Remove(s);
                            break;
                        }
                    }
                }
                return activeDevices;
            }

            /// <summary>
            /// For every enumerated bridge, a serial match with a healthy sensor is skipped, a
            /// zombie match is rebound to the new HID handle, and an unknown serial is probed for a
            /// supported sensor.
            /// </summary>
            protected override void AddNewDevices()
            {
                IEnumerable<HidLibrary.HidDevice> devices = HidLibrary.HidDevices.Enumerate(
                    CP2112.DEVICE_VID,
                    new int[] { CP2112.DEVICE_PID }
                );

                foreach (HidLibrary.HidDevice d in devices)
                {
                    Usb.Hid.HID dev = new Usb.Hid.HID(d);
                    string rawSerial = dev.ReadSerialNumber();


                    bool isKnown = false;


                    foreach (Ens21x s in Devices)
                    {
                        if (s.RawSerial.Equals(rawSerial))
                        {
                            isKnown = true;
                            // Only zombie sensors are rebuilt; a live match keeps its existing
                            // bridge.
                            if (!s.IsZombie) break;

                            // Try to revive
                            I2cBridge bridge = s.device as I2cBridge;
                            if (bridge == null) break;

                            CP2112 cp2112 = new CP2112(dev);
                            // The new bridge reuses the old slave address so the revived sensor
                            // talks to the same chip without probing again.
                            bridge = new I2cBridge(cp2112, bridge.SlaveAddress);
                            s.Revive(bridge
                                );
                            break;
                        }
                    }

                    if (!isKnown)
                    {
                        CP2112 cp2112 = new CP2112(dev);
                        // Returns null when no address answers or the part id is not accepted, and
                        // then nothing is added.
                        Ens21x sensor = GetUnmanagedDevice(cp2112);
                        if (sensor != null) Devices.Add(sensor);
                    }
                }
            }

            /// <summary>
            /// Probes the known slave addresses in list order and takes the first that answers,
            /// then accepts the sensor only if its part id is one of those IsValidChipType allows.
            /// </summary>
            public static Ens21x GetUnmanagedDevice(I2cProtocol ioDevice)
            {
                byte[] slaveAddressList = new byte[] {
            I2CSlaveAddress.Ens210,
            I2CSlaveAddress.Ens211,
            I2CSlaveAddress.Ens212,
            I2CSlaveAddress.Ens213A,
            I2CSlaveAddress.Ens215,
            };

                // 0xFF marks that no address answered; GetI2cSlaveAddress uses the same value for
                // "no I2C bridge".
                byte sa = 0xFF;

                foreach (byte saTest in slaveAddressList)
                {
                    if (ioDevice.Probe(saTest))
                    {
                        sa = saTest;
                        break;
                    }
                }

                if (sa != 0xFF)
                {
                    I2cBridge bridge = new I2cBridge(ioDevice, sa);
                    if (IsValidChipType(GetChipType(bridge)))
                    {
                        return new Ens21x(bridge);
                    }
                }
                return null;
            }

            /// <summary>
            /// Accepts exactly six chip ids, two of them being revisions of the same part; any
            /// other id, including the one read back when nothing answers, rejects the device.
            /// </summary>
            private static bool IsValidChipType(ChipTypeIdentifier id)
            {
                switch (id)
                {
                    case ChipTypeIdentifier.Ens210:
                        return true;
                    case ChipTypeIdentifier.Ens211:
                        return true;
                    case ChipTypeIdentifier.Ens212:
                        return true;
                    case ChipTypeIdentifier.Ens213Rev2:
                        return true;
                    case ChipTypeIdentifier.Ens213Rev1:
                        return true;
                    case ChipTypeIdentifier.Ens215:
                        return true;

                    default:
                        return false;
                }
            }
        }
        #endregion

        public MeasurementLogger Logger { get; private set; }
        public bool FastMode
        {
            get
            {
                return device.FastMode;
            }
            set
            {
                device.FastMode = value;
            }
        }

        public ChipTypeIdentifier ChipType { get; private set; }
        public ushort DieRevisionVersion { get; private set; } = 1;
        public ulong UniqueDeviceId { get; private set; }

        /// <summary>
        /// Init is called in silent mode, so a sensor that fails to answer is still built but stays
        /// not inited and can be inited later. The logger is created after Init so its file id can
        /// already include Serial.
        /// </summary>
        public Ens21x(IOReadWrite device)
            : base(device)
        {
            Init();
            Logger = new MeasurementLogger(this, ";", "", "\n");

            // Each derived property is passed to Connect together with the stored properties it is
            // computed from.
            Connect(nameof(TemperatureCelsius), new string[1] { nameof(TemperatureKelvin) });
            Connect(nameof(TemperatureFahrenheit), new string[1] { nameof(TemperatureKelvin) });
            Connect(nameof(AbsoluteHumidity), new string[2] { nameof(TemperatureKelvin), nameof(RelativeHumidity) });
            Connect(nameof(DewPoint), new string[2] { nameof(TemperatureKelvin), nameof(RelativeHumidity) });
        }

        /// <summary>
        /// Reads the 2-byte PART_ID register; a null response counts as id 0. If the first read
        /// gives None, low power is switched off, 10 ms allowed for wake-up, the id read again, and
        /// low power switched back on, so the chip is left in low power.
        /// </summary>
        internal static ChipTypeIdentifier GetChipType(IOReadWrite d)
        {
            byte[] response = d.Read((ushort)RegisterAddress.PART_ID, 2);
            ChipTypeIdentifier id = (ChipTypeIdentifier)(response == null ? 0 : response.ToUInt16());
            if (id == ChipTypeIdentifier.None)
            {
                // try to wake up the device
                d.Write((ushort)RegisterAddress.SYS_CTRL, new byte[1] { (byte)Command.LOW_POWER_DISABLE });
                Thread.Sleep(10);

                response = d.Read((ushort)RegisterAddress.PART_ID, 2);
                id = (ChipTypeIdentifier)(response == null ? 0 : response.ToUInt16());

                d.Write((ushort)RegisterAddress.SYS_CTRL, new byte[1] { (byte)Command.LOW_POWER_ENABLE });
            }

            return id;
        }

        /// <summary>
        /// With failSilent true, a zombie, an already inited device or any exception while reading
        /// just returns; otherwise each case throws ENSException with NO_DEVICE. Inited is set only
        /// after every read succeeded, so a failed attempt can be repeated.
        /// </summary>
        public void Init(bool failSilent = true)
        {
            if (IsZombie)
            {
                if (failSilent) return;
                else throw new ENSException(ENSException.ErrorCode.NO_DEVICE, "Devices in zombie state can not be inited.");
            }

            if (Inited)
            {
                if (failSilent) return;
                else throw new ENSException(ENSException.ErrorCode.NO_DEVICE, "The device was already inited.");
            }

            try
            {
                // The chip is taken out of low power (with a 10 ms wait) before the identity
                // registers are read and put back into IDLE afterwards.
                SetOperatingMode(OperatingMode.ACTIVE);
                ChipType = GetChipType(device);
                DieRevisionVersion = Read(RegisterAddress.DIE_REV, 2).ToUInt16();
                // The 8 UID bytes are reversed before conversion, and the resulting number is
                // printed as uppercase hex for SensorSerial.
                UniqueDeviceId = Read(RegisterAddress.UID, 8).Reverse().ToArray().ToUInt64();
                IODeviceSerial = device.ReadSerialNumber();
                SensorSerial = UniqueDeviceId.ToString("X");
                // Serial joins bridge serial and sensor id with "_", so two sensors on one bridge
                // still get different serials.
                Serial = IODeviceSerial + "_" + SensorSerial;
                SetOperatingMode(OperatingMode.IDLE);

            }
            catch (Exception)
            {
                if (failSilent) return;
                else throw new ENSException(ENSException.ErrorCode.NO_DEVICE, "Unable to connect to device.");
            }

            Inited = true;
        }

        /// <summary>
        /// Runs once after the next successful Revive and is then cleared.
        /// </summary>
        public Action ReviveMethod { get; set; }

        public override void Revive(IOReadWrite device, bool force = false)
        {
            // Without force, the new IO device must report the same serial as the old one,
            // otherwise the call does nothing.
            if (force || RawSerial.Equals(device.ReadSerialNumber()))
            {
                base.Revive(device, force);
                ReviveMethod?.Invoke();
                ReviveMethod = null;
            }
        }
        
        public byte GetI2cSlaveAddress()
        {
            if (!(device is I2cBridge bridge))
            {
                return 0xFF;
            }
            return bridge.SlaveAddress;
        }

        #region Communication Stuff

        /// <summary>
        /// Never returns null: a zombie device or a null response yields a zero-filled array of len
        /// bytes, so callers that index into the result read zeros.
        /// </summary>
        public byte[] Read(RegisterAddress addr, ushort len = 0x01)
        {
            byte[] response = null;
            lock (deviceSemaphore)
            {
                if (IsZombie) return new byte[len];
                response = device.Read((ushort)addr, len);
            }

            if (response == null)
            {
                response = new byte[len];
            }
            return response;
        }

        /// <summary>
        /// Writes to a zombie device are dropped silently; the lock keeps each write from
        /// interleaving with other register accesses.
        /// </summary>
        public void Write(RegisterAddress addr, byte[] data)
        {
            lock (deviceSemaphore)
            {
                if (IsZombie) return;
                device.Write((ushort)addr, data);
            }
        }

        /// <summary>
        /// Converts integers to big-endian bytes: on a little-endian machine the BitConverter
        /// output is reversed, so (ushort)0x1234 becomes {0x12, 0x34}. A byte or a byte-based enum
        /// becomes one byte; any other type, or an enum with another underlying type, returns null.
        /// </summary>
        public static byte[] ToByteParam(object o)
        {
            byte[] ret = null;
            switch (o)
            {
                case uint _:
                    ret = BitConverter.GetBytes((uint)o);
                    if (BitConverter.IsLittleEndian)
                        Array.Reverse(ret);
                    break;
                case int _:
                    ret = BitConverter.GetBytes((int)o);
                    if (BitConverter.IsLittleEndian)
                        Array.Reverse(ret);
                    break;
                case ushort _:
                    ret = BitConverter.GetBytes((ushort)o);
                    if (BitConverter.IsLittleEndian)
                        Array.Reverse(ret);
                    break;
                case short _:
                    ret = BitConverter.GetBytes((short)o);
                    if (BitConverter.IsLittleEndian)
                        Array.Reverse(ret);
                    break;
                case byte _:
                    ret = new byte[] { (byte)o };
                    break;
                case Enum _:
                    switch (Type.GetTypeCode(Enum.GetUnderlyingType(o.GetType())))
                    {
                        case TypeCode.UInt32:
                            ret = BitConverter.GetBytes((uint)o);
                            if (BitConverter.IsLittleEndian)
                                Array.Reverse(ret);
                            break;
                        case TypeCode.UInt16:
                            ret = BitConverter.GetBytes((ushort)o);
                            if (BitConverter.IsLittleEndian)
                                Array.Reverse(ret);
                            break;
                        case TypeCode.Byte:
                            ret = new byte[] { (byte)o };
                            break;
                    }
                    break;
            }
            return ret;
        }
        #endregion

        #region ENS Specific
        /// <summary>
        /// Values are register offsets sent as ushort by Read and Write; multi-byte registers are
        /// read by length from their start, for example T_VAL with length 6 also covers H_VAL at
        /// 0x33.
        /// </summary>
        public enum RegisterAddress : byte
        {
            /// <summary>
            /// 0x00 .. 0x01 Indication of the Device (0x1002 = ENS210)
            /// </summary>
            /// <remarks>
            /// ReadOnly
            /// </remarks>
            PART_ID = 0x00,

            /// <summary>
            /// 0x02 .. 0x03 Device revision number (1 for ENS210)
            /// </summary>
            /// <remarks>
            /// ReadOnly
            /// </remarks>
            DIE_REV = 0x02,

            /// <summary>
            /// 0x04 .. 0x0B Unique device identification number (Serial number)
            /// </summary>
            /// <remarks>
            /// ReadOnly
            /// </remarks>
            UID = 0x04,


            RESERVED_0 = 0x0C,

            /// <summary>
            /// 0x10 System control register
            /// </summary>
            SYS_CTRL = 0x10,
            /// <summary>
            /// 0x11 System status register.
            /// - Bit 0: Chip is in ACTIVE mode.
            /// </summary>
            /// <remarks>
            /// ReadOnly
            /// </remarks>
            SYS_STAT = 0x11,
            /// <summary>
            /// 0x12 .. 0x14 Reserved for future use.
            /// </summary>
            RESERVED_1 = 0x12,
            SENS_RUN = 0x21,
            /// <summary>
            /// 0x22 Setting of the temperature measuring mode
            ///  Write: Start measurement
            /// </summary>
            SENS_START = 0x22,

            SENS_STOP = 0x23,
            /// <summary>
            /// 0x24 Status information
            /// - Bit 0: Temperature measurement in progress
            /// - Bit 1: Humidity measurement in progress
            /// </summary>
            /// <remarks>
            /// ReadOnly
            /// </remarks>
            SENS_STAT = 0x24,

            RESERVED_2 = 0x25,

            /// <summary>
            /// 0x30 .. 0x32 Raw output of temperature value
            /// </summary>
            /// <remarks>
            /// ReadOnly
            /// </remarks>
            T_VAL = 0x30,

            /// <summary>
            /// 0x33 .. 0x35 Raw output of humidity value
            /// </summary>
            /// <remarks>
            /// ReadOnly
            /// </remarks>
            H_VAL = 0x33,

            RESERVED_3 = 0x36,
        }

        /// <summary>
        /// LOW_POWER_ENABLE and T_START share value 0x01; what it means depends on the register it
        /// is written to, SYS_CTRL or SENS_START.
        /// </summary>
        public enum Command : byte
        {
            RESET = 0x80,
            LOW_POWER_DISABLE = 0x00,
            LOW_POWER_ENABLE = 0x01,
            /// <summary>
            /// 0x01 Single shot temperature measurement
            /// </summary>
            T_START = 0x01,
            /// <summary>
            /// 0x02	Single shot humidity measurement
            /// </summary>
            H_START = 0x02
        }

        [Flags]
        public enum SensorStatus : byte
        {
            /// <summary>
            /// 0x1 Temperature measurement in progress
            /// </summary>
            T_ACTIVE = 0x01,
            /// <summary>
            /// 0x2	Humidity measurement in progress
            /// </summary>
            H_ACTIVE = 0x02
        }

        /// <summary>
        /// SetOperatingMode maps IDLE to LOW_POWER_ENABLE and ACTIVE to LOW_POWER_DISABLE.
        /// </summary>
        public enum OperatingMode : byte
        {
            IDLE,
            ACTIVE
        }

        public double RelativeHumidity
        {
            get => _RelativeHumidity;
            internal set => SetProperty(ref _RelativeHumidity, value);
        }

        public double TemperatureKelvin
        {
            get => _TemperatureK;
            internal set => SetProperty(ref _TemperatureK, value);
        }

        public string Serial
        {
            get => _Serial;
            internal set => SetProperty(ref _Serial, value);
        }

        public string SensorSerial
        {
            get => _SensorSerial;
            internal set => SetProperty(ref _SensorSerial, value);
        }
        public string IODeviceSerial
        {
            get => _IODeviceSerial;
            internal set => SetProperty(ref _IODeviceSerial, value);
        }

        public OperatingMode Mode
        {
            get => _Mode;
            set => SetProperty(ref _Mode, value);
        }

        /// <summary>
        /// A Kelvin value of exactly 0, as set for a zombie or never-read sensor, is reported as 0
        /// °C instead of -273.15.
        /// </summary>
        public double TemperatureCelsius
        {
            get
            {
                if (TemperatureKelvin == 0) return 0.0;
                return TemperatureKelvin - 273.15;
            }
        }

        /// <summary>
        /// Has no zero guard, so an unread sensor gives -459.67; 293.15 K gives 68.0 °F.
        /// </summary>
        public double TemperatureFahrenheit
        {
            get
            {
                return TemperatureKelvin * 1.8 - 459.67;
            }
        }

        /// <summary>
        /// Berechnung der absoluten Feuchte in [g/m^3]
        /// </summary> 
        /// <returns>g/m^3</returns>
        public double AbsoluteHumidity
        {
            // Saturation pressure in hPa from the Magnus form, times relative humidity, divided by
            // absolute temperature. At 20 °C and 50 % RH: 6.112 * exp(1.3412) ≈ 23.37 hPa, times
            // 2.1674 * 50 / 293.15 ≈ 8.64 g/m³.
            get
            {
                double temper = TemperatureCelsius;
                return 6.112 * Math.Exp((17.67 * temper) / (temper + 243.5)) * 2.1674 * RelativeHumidity / ((273.15 + temper));
            }
        }

        // Source: https://de.wikipedia.org/wiki/Taupunkt
        public double DewPoint
        {
            // k is log10 of the saturation vapour pressure in hPa; 10^(k-3) times RH gives the
            // vapour pressure in kPa, which is then put into the inverted Magnus formula. At 20 °C
            // and 50 % RH: 0.02337 * 50 / 0.61078 ≈ 1.913, ln ≈ 0.649, dew point ≈ 241.88 * 0.649
            // / 16.909 ≈ 9.3 °C.
            get
            {
                double temper = TemperatureCelsius;
                double x = 373.15 / (273.15 + temper);
                double k = -7.90298 * (x - 1);
                k += 5.02808 * Math.Log10(x);
                k += -1.3816e-7 * (Math.Pow(10, (11.344 * (1 - 1 / x))) - 1);
                k += 8.1328e-3 * (Math.Pow(10, (-3.49149 * (x - 1))) - 1);
                k += Math.Log10(1013.246);
                double v = Math.Log(Math.Pow(10, (k - 3)) * this.RelativeHumidity / 0.61078);
                return 241.88 * v / (17.558 - v);
            }
        }

        /// <summary>
        /// The logger is started before the base measurement loop so the first update already has
        /// an open log; the returned interval is the requested one as given.
        /// </summary>
        public override int StartMeasurement(bool updateInternal = false, int targetInterval = 1000, bool highAccuracy = false)
        {
            Logger.Start();
            base.StartMeasurement(updateInternal, targetInterval, highAccuracy);

            return targetInterval;
        }

        #region ENS Specific Stuff

        /// <summary>
        /// FastMode is cleared before the RESET byte (0x80) goes to SYS_CTRL.
        /// </summary>
        public void Reset()
        {
            ts.Reset();
            FastMode = false;
            Write(RegisterAddress.SYS_CTRL, ToByteParam(Command.RESET));
        }

        /// <summary>
        /// Writes the current Mode to the chip again, for example after a reset or revive.
        /// </summary>
        public void WriteConfig()
        {
            SetOperatingMode(Mode);
        }


        public void SetOperatingMode(OperatingMode m)
        {
            switch (m)
            {
                case OperatingMode.IDLE: Write(RegisterAddress.SYS_CTRL, ToByteParam(Command.LOW_POWER_ENABLE)); break;
                case OperatingMode.ACTIVE:
                    Write(RegisterAddress.SYS_CTRL, ToByteParam(Command.LOW_POWER_DISABLE));
                    Sleep(10);
                    break;
            }
            // Mode is updated even when the write was dropped because the device is a zombie.
            Mode = m;
        }

        /// <summary>
        /// The lock is held over both the start command and the 130 ms wait, so other register
        /// access waits until the result is ready; the nested Write takes the same lock again,
        /// which C# allows on the owning thread.
        /// </summary>
        public void SingleShotMeasure()
        {
            lock (deviceSemaphore)
            {
                if (IsZombie) { return; }
                // T_START | H_START is the byte 0x03, starting temperature and humidity in one
                // shot.
                Write(RegisterAddress.SENS_START, ToByteParam(Command.T_START | Command.H_START));
                Sleep(130); // waiting for the assurance, that the measurement is ready
            }

        }

        /// <summary>
        /// The six bytes from T_VAL are two 3-byte little-endian values, of which only the low 16
        /// bits are used. Temperature bytes 0x40 0x49 give 0x4940 = 18752 / 64 = 293.0 K; humidity
        /// bytes 0x00 0x64 give 25600 / 512 = 50.0 %. A zombie reads zeros, so both values end at
        /// 0.
        /// </summary>
        public byte[] ReadTemperatureAndHumidity(bool calcCompensationData = false)
        {
            if (IsZombie)
            {
                TemperatureKelvin = 0d;
                RelativeHumidity = 0d;
            }

            byte[] ret = Read(RegisterAddress.T_VAL, 6);

            uint t = ((uint)ret[2] << 16) + ((uint)ret[1] << 8) + ret[0];
            int h = (ret[5] << 16) + (ret[4] << 8) + ret[3];
            uint tMask = t & 0xFFFF;
            uint hMask = (uint)(h & 0xFFFF);
            TemperatureKelvin = tMask/ 64.0;
            RelativeHumidity = hMask / 512.0;

            // Returns the two low bytes of each raw value packed into four bytes, temperature
            // first; otherwise the result is null.
            if (calcCompensationData)
            {
                byte[] tbuf = new byte[4];
                tbuf.InsertBytes(ret.Take(2).ToArray(), 0);
                tbuf.InsertBytes(ret.Skip(3).Take(2).ToArray(), 2);
                return tbuf;
            }

            return null;
        }

        /// <summary>
        /// sync reports how long this update took in milliseconds, including the 130 ms measurement
        /// wait. A zombie only zeroes its values, without raising new-data or logging, and the
        /// result is true in both cases.
        /// </summary>
        protected override bool InternalMeasurementUpdate(out double sync)
        {
            var date = DateTime.Now;
            if (IsZombie)
            {
                TemperatureKelvin = 0d;
                RelativeHumidity = 0d;

            }
            else {
                
                SingleShotMeasure();
                ReadTemperatureAndHumidity();
                InvokeNewData();
                Logger.Update();
            }

            sync = (DateTime.Now - date).TotalMilliseconds;
            return true;
        }


        /// <summary>
        /// The base loop is stopped first, then FastMode is reset and the log file closed.
        /// </summary>
        public override void StopMeasurement()
        {
            base.StopMeasurement();
            FastMode = false;
            Logger.Stop();
        }

        private void Sleep(int ms)
        {
            ts.Sleep(ms);
        }

        private double[] AccurateSleep(int ms, double[] deviation = null)
        {
            return ts.AccurateSleep(ms, deviation);
        }
        #endregion
        #endregion
    }
}
