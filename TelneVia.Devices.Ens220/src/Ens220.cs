/*
 * Drives a pressure and temperature sensor over an I2C link, and can pair it with a second sensor
 * (CoDevice) to turn their pressure difference into a height difference. The nested DeviceManager
 * enumerates CP2112 HID bridges, probes for matching slave addresses, checks the part ID and wraps
 * each match in an Ens220, reviving zombie instances when their bridge serial reappears.
 * Construction runs Init, which reads the unique ID and builds the serial strings. After
 * StartMeasurement, each InternalMeasurementUpdate starts a one-shot conversion on this sensor and
 * its CoDevice, waits the computed conversion time, reads both results and notifies listeners and
 * the logger. Register access goes through Read and Write, which lock deviceSemaphore and return
 * zeros or skip the write once the device is a zombie.
 */
using HidLibrary; using TelneVia.Usb.Hid; using TelneVia.Devices.Cp2112;
using System; using TelviTia; using System.Collections.Generic;
using System.Runtime.CompilerServices; using System.Collections.ObjectModel;
using System.Linq.Expressions; using System.Linq;
using System.Runtime.Serialization; using TelviTia.min; using TelviTia.min.Data; using System.Collections.Specialized;

namespace TelneVia.Devices.Ens220
{
	public class Ens220 : Chip
	{
		public MeasurementLogger Logger { get; private set; }
		public ChipTypeIdentifier ChipType { get; private set; }
		public UInt64 UniqueDeviceId { get; private set; }
		public MeasurementSettings Settings { get; private set; } = new MeasurementSettings();
		/// <summary>
		/// Set again by every StartMeasurement and cleared after the first successful automatic
		/// height calibration, so each run takes its offset only once.
		/// </summary>
		private bool FirstIteration = true;

		private Ens220	_CoDevice;
		public Ens220	CoDevice       { get { return _CoDevice;       } set { SetProperty(ref _CoDevice,       value); } }
		~Ens220() { DisableAutomaticCoDevice(); } 

#region static stuff

		/// <summary>
		/// Lazy creates the single manager on first access to SharedDeviceManager, and creation
		/// happens only once even if several threads ask at the same time.
		/// </summary>
		private static readonly Lazy<DeviceManager> _SharedDeviceManager = new Lazy<DeviceManager>( () => { return new DeviceManager(); } );
        public static DeviceManager SharedDeviceManager { get{ return _SharedDeviceManager.Value; } }

		public sealed class DeviceManager : DeviceManager<Ens220>
		{
			/// <summary>
			/// A HID bridge whose serial matches a managed device is never probed again. Only
			/// zombie devices bridged through I2cBridge are revived, at their stored slave address.
			/// A bridge with no matching device is probed at the default addresses and its chips
			/// are added.
			/// </summary>
			protected override void AddNewDevices()
			{
				var hidDevices = HidDevices.Enumerate( CP2112.DEVICE_VID, CP2112.DEVICE_PID );
				foreach ( var e in hidDevices )
				{
					var d = new HID( e );
					var rawSerial = d.ReadSerialNumber();
					bool contains = false;
					CP2112 cp2112 = null;
					foreach ( var c in Devices )
					{
						if ( c.RawSerial.Equals( rawSerial ) )
						{
							contains = true;
							if ( c.IsZombie )
							{
								if ( !(c.device is I2cBridge br) ) continue;
								// One CP2112 wrapper is created lazily per HID device and shared
								// by every zombie revived on it, so two sensors on the same bridge
								// share one wrapper.
								c.Revive( new I2cBridge( cp2112 = cp2112 ?? new CP2112( d ), br.SlaveAddress ) );
							}
						}
					}
					if ( !contains )
					{
						var foundDevices = GetUnmanagedDevices( (new CP2112( d ){ FastMode = true }), false );
						if ( foundDevices != null && foundDevices.Count > 0 )
						{
							foreach ( var ens220 in foundDevices ) Devices.Add( ens220 );
						}
					}
				}
			}

			/// <summary>
			/// Works on the caller's list: every device whose raw serial is still enumerated is
			/// removed from it, and the same list, now holding only the devices whose bridge has
			/// gone, is returned.
			/// </summary>
			protected override List<Ens220> FindMissingDevices( List<Ens220> activeDevices )
			{
				var hidDevices = HidDevices.Enumerate( CP2112.DEVICE_VID, CP2112.DEVICE_PID );
				foreach ( var e in hidDevices )
				{
					var serial = (new HID( e )).ReadSerialNumber();
					// ToList iterates over a copy, so removing from activeDevices inside the loop
					// does not invalidate the enumeration.
					foreach ( var d in activeDevices.ToList() )
						if ( d.RawSerial.Equals( serial ) )
						{
							activeDevices.Remove( d );
						}
				}
				return activeDevices;
			}

			/// <summary>
			/// With search false only the two fixed sensor addresses are tried; with search true
			/// every address returned by Scan is tried. An address is kept only if Probe answers
			/// and the part ID passes IsValidChipType. Returns null rather than an empty list when
			/// nothing matches.
			/// </summary>
			public static List<Ens220> GetUnmanagedDevices( I2cProtocol ioDevice, bool search = false )
			{
				List<Ens220> foundDevices = new List<Ens220>();
				List<byte> possibleAddresses = new List<byte>();
				if ( search ) possibleAddresses = ioDevice.Scan();
				else { possibleAddresses.AddRange( new byte[]{ I2CSlaveAddress.Ens220, I2CSlaveAddress.Ens220A } ); }
				foreach ( var adr in possibleAddresses )
				{
					if ( ioDevice.Probe( adr ) )
					{
						var bridgedDevice = new I2cBridge( ioDevice, adr );
						if ( IsValidChipType( GetChipType( bridgedDevice ) ) )
							foundDevices.Add( new Ens220( bridgedDevice ) );
					}
				}
				if ( foundDevices.Count == 0 ) return null;
				return foundDevices;
			}

			private static bool IsValidChipType( ChipTypeIdentifier id )
			{
				switch ( id )
				{
					case ChipTypeIdentifier.Ens220:return true;
					default: return false;
				}
			}
		}
#endregion

		/// <summary>
		/// Reads two bytes from PART_ID. Any value from 0x2003 to 0x2F03 inclusive counts as this
		/// chip; a null response or any other value gives InvalidChipType.
		/// </summary>
		internal static ChipTypeIdentifier GetChipType( IOReadWrite d )
		{
			var resp = d.Read( (ushort)Ens220.RegisterAddress.PART_ID, (ushort)sizeof( ushort ) );
			if ( resp != null )
			{
				ushort r = resp.ToUInt16( 0 );
				if ( r >= 0x2003 && r <= 0x2F03 ) return ChipTypeIdentifier.Ens220;
			}
			return ChipTypeIdentifier.InvalidChip;
		}

		/// <summary>
		/// Init runs with failSilent at its default, so a device that does not answer leaves the
		/// object uninited instead of making the constructor throw.
		/// </summary>
		public Ens220( IOReadWrite device ) : base( device )
		{
			Init();
			Logger = new MeasurementLogger( this );
			// Each Connect call pairs a computed property with the properties its getter reads.
			Connect( nameof(TemperatureCelsius), nameof(TemperatureKelvin) );
			Connect( nameof(TemperatureFahrenheit), nameof(TemperatureKelvin) );
			Connect( nameof(DryAirDensity), nameof(TemperatureKelvin), nameof(PressurePascal) );
			Connect( nameof(HeightDifference), nameof(PressurePascal), nameof(PressurePascal2), nameof(HeightCalibrationValue) );
			Connect( nameof(PressureHectoPascal), nameof(PressurePascal) );
			Connect( nameof(PressureHectoPascal2), nameof(PressurePascal2) );
		}

		/// <summary>
		/// Does nothing when the device is a zombie or already inited, and throws only when
		/// failSilent is false. Any exception during the register reads also leaves Inited false.
		/// The chip is switched to high power for the reads and back to low power afterwards.
		/// </summary>
		public void Init( bool failSilent = true )
		{
			if ( IsZombie )
			{ if ( !failSilent ) throw new ENSException( ENSException.ErrorCode.HardwareSanity, "Devices in zombie state can not be inited." ); return; }
			if ( Inited )
			{ if ( !failSilent ) throw new ENSException( ENSException.ErrorCode.HardwareSanity, "The device was already inited." ); return; }

			try{
				device.FastMode = true;
				SetOperatingMode( OperatingMode.HighPower );
				ChipType = GetChipType( device );
				// The four UID bytes are reversed before conversion, and ToString("X") gives
				// uppercase hex without padding. Serial joins the bridge serial and this hex text
				// with an underscore.
				UniqueDeviceId = Read( RegisterAddress.UID, 4 ).Reverse().ToArray().ToUInt32( 0 );
				IODeviceSerial = device.ReadSerialNumber();
				SensorSerial = UniqueDeviceId.ToString( "X" );
				Serial = IODeviceSerial + "_" + SensorSerial;
				SetOperatingMode( OperatingMode.LowPower );
			} catch( Exception ) { if ( !failSilent ) throw new ENSException( ENSException.ErrorCode.HardwareSanity, "Unable to connect to device." ); return; }
			Inited = true;
		}

#region device access

		/// <summary>
		/// Revives only when forced or when the new IO device reports the same raw serial.
		/// ReviveMethod then runs once and is cleared, so it must be set again for the next
		/// revival.
		/// </summary>
		public override void Revive( IOReadWrite device , bool force = false )
		{ if ( force || RawSerial.Equals( device.ReadSerialNumber() ) ) { base.Revive( device, force ); ReviveMethod?.Invoke(); ReviveMethod = null; } }


		/// <summary>
		/// Returns 0xFF when the IO device is not an I2cBridge and so has no slave address.
		/// </summary>
		public byte GetI2cSlaveAddress()
		{
			var i = device as I2cBridge;
			if (i == null) return 0xff;
			else return i.SlaveAddress;
		}

		/// <summary>
		/// Never returns null: a zombie device or a null read gives a zero-filled array of length
		/// len, so callers see zeros, and a zero DATA_STAT reads as no data ready.
		/// </summary>
		public byte[] Read( RegisterAddress addr, UInt16 len = 1 )
		{
			byte[] r = null;
			lock( deviceSemaphore ) 
			{
				if ( IsZombie ) r = new byte[len];
				else r = device.Read( (UInt16)addr, len );
			}
			if ( r == null ) r = new byte[len];
			return r;
		}

		public void Write( RegisterAddress addr, byte[] data )
		{
			lock( deviceSemaphore ) { if( !IsZombie ) device.Write( (UInt16)addr, data ); }
		}

		/// <summary>
		/// Multi-byte integers are returned big-endian whatever the host byte order, e.g. UInt16
		/// 0x1234 gives {0x12, 0x34}. Enums are converted through their underlying type when it is
		/// UInt32, UInt16 or Byte. Any other type leaves r null.
		/// </summary>
		public static byte[] ToByteParam( object o )
		{
			byte[] r = null;
			if( o is UInt32 ) { r = BitConverter.GetBytes( (UInt32)o ); if( BitConverter.IsLittleEndian ) Array.Reverse( r ); }
			if( o is Int32 )  { r = BitConverter.GetBytes( (Int32)o ); if( BitConverter.IsLittleEndian ) Array.Reverse( r ); }
			if( o is UInt16 ) { r = BitConverter.GetBytes( (UInt16)o ); if( BitConverter.IsLittleEndian ) Array.Reverse( r ); }
			if( o is Int16 )  { r = BitConverter.GetBytes( (Int16)o ); if( BitConverter.IsLittleEndian ) Array.Reverse( r ); }
			if( o is Byte )  { r = new byte[]{ (byte)o }; }
			if( o is Enum )
			{
				var tc = Type.GetTypeCode( Enum.GetUnderlyingType( o.GetType() ) );
				if ( tc == TypeCode.UInt32 ) { r = BitConverter.GetBytes( (UInt32)o ); if( BitConverter.IsLittleEndian ) Array.Reverse( r ); }
				if ( tc == TypeCode.UInt16 ) { r = BitConverter.GetBytes( (UInt16)o ); if( BitConverter.IsLittleEndian ) Array.Reverse( r ); }
				if ( tc == TypeCode.Byte )   { r = new byte[]{ (byte)o }; }
			}
			return r;
		}
#endregion

		private void Sleep( int ms ) { ts.Sleep( ms );}

		private double[] AccurateSleep( int ms, double[] deviation = null ) { return ts.AccurateSleep( ms, deviation ); }

		public override void Reset()
		{
			ts.Reset();
			Write( RegisterAddress.MODE_CFG, ToByteParam( ModeConfiguration.Reset ) );
		}

		/// <summary>
		/// Forces one-shot standby because every conversion is started by SingleShotMeasure.
		/// GenData's first byte is skipped, so the 13 remaining bytes line up with the consecutive
		/// registers MEAS_CFG (0x07) through FIFO_CFG (0x13). The CoDevice receives a copy of these
		/// settings and writes them itself.
		/// </summary>
		public void WriteConfig()
		{
			Reset();
			Settings.StandbyTime = StandbyTime.OneShotOperation;
			MeasurementTimeSingleShot = Settings.MeasurementTimeSingleShot;
			SetOperatingMode( OperatingMode.HighPower );
			Write( RegisterAddress.MEAS_CFG, Settings.GenData().Skip(1).ToArray() );
			SetOperatingMode( OperatingMode.LowPower );

			if ( CoDevice != null )
			{
				CoDevice.Settings.SetData( Settings );
				CoDevice.WriteConfig();
			}
		}

		/// <summary>
		/// Mode is updated only after the write and a 1 ms wait.
		/// </summary>
		public void SetOperatingMode( OperatingMode m )
		{
			Write( RegisterAddress.MODE_CFG, ToByteParam( m ) );
			AccurateSleep( ms: 1 );
			Mode = m;
		}

		/// <summary>
		/// Cached at StartMeasurement and CalibrateHeight so each update sends the same command and
		/// waits the same time without rebuilding them from Settings.
		/// </summary>
		byte SingleShotMode;
		UInt16 MeasurementTimeSingleShot;
		/// <summary>
		/// The interval is never shorter than one conversion: with default settings the conversion
		/// takes 15 ms, so a requested 10 ms becomes 15 ms, which is also returned.
		/// </summary>
		public override int StartMeasurement( bool updateInternal = true, int targetInterval = 10, bool highAccuracy = true )
		{
			FirstIteration = true;
			// With default settings this is Direct (0x00) | None (0x00) | Temperature|Pressure
			// (0x03) | Start (0x10) = 0x13.
			SingleShotMode = (byte)( Settings.SingleShotMode | (byte)(ModeConfiguration.Start) );
			MeasurementTimeSingleShot = Settings.MeasurementTimeSingleShot;
			targetInterval = targetInterval > MeasurementTimeSingleShot ? targetInterval : MeasurementTimeSingleShot;
			Logger.Start();
			base.StartMeasurement( updateInternal, targetInterval, highAccuracy );
			return targetInterval;
		}

		/// <summary>
		/// The lock stays held through the conversion wait, so no other register access on this
		/// device can run until the measurement time has passed.
		/// </summary>
		internal void SingleShotMeasure()
		{
			lock( deviceSemaphore ) 
			{
				if ( IsZombie ) return;
				Write( RegisterAddress.MODE_CFG, ToByteParam( SingleShotMode ) );
				if (CoDevice != null) CoDevice.Write( RegisterAddress.MODE_CFG, ToByteParam( SingleShotMode ) );
				AccurateSleep( MeasurementTimeSingleShot );
			}
		}

		/// <summary>
		/// ready starts true only when the caller passes a status holding every bit of
		/// Settings.Sensor. Otherwise DATA_STAT is polled up to retry times, retryDelay ms apart,
		/// and any nonzero status counts as ready. When no status arrives it returns false and
		/// keeps the last values.
		/// </summary>
		internal bool ReadTemperatureAndPressure( DataStatus dataStatus = DataStatus.None, UInt16 retry = 3, UInt16 retryDelay = 1 )
		{
			bool ready = dataStatus.HasFlag( (DataStatus)Settings.Sensor );

			if ( IsZombie )
			{
				TemperatureKelvin = 0;
				PressurePascal = 0;
				return true;
			}

			while ( !ready && retry > 0 )
			{
				dataStatus = (DataStatus)Read( RegisterAddress.DATA_STAT )[0];
				ready = dataStatus != 0;
				retry--;
				if ( !ready ) AccurateSleep( retryDelay );
			}

			if ( ready )
			{
				// The five bytes run from PRESS_OUT_XL (0x17) to TEMP_OUT_H (0x1B): pressure in
				// bytes 0 to 2 and temperature in bytes 3 and 4, each least significant byte
				// first.
				byte[] data = Read( RegisterAddress.PRESS_OUT_XL, 5 );

				// byte order treatment ( in contrast to the manual )
				if ( dataStatus.HasFlag( DataStatus.TemperatureReady ) )
				{
					int temp = data[ 3 ] | ( data[ 4 ] << 8 );
					// Units of 1/128 K: a raw 37504 gives 293.0 K. A raw zero keeps the previous
					// value.
					if ( temp != 0 ) TemperatureKelvin = (double)temp / 128;
				}
				if ( dataStatus.HasFlag( DataStatus.PressureReady ) )
				{
					int press = data[ 0 ] | ( data[1] << 8 ) | ( data[2] << 16 );
					// Units of 1/64 Pa: a raw 6480000 gives 101250 Pa. A raw zero keeps the
					// previous value.
					if ( press != 0 ) PressurePascal = ( (double)press ) / 64;
				}
				if ( CoDevice != null && !CoDevice.IsZombie )
					ready = CoDevice.ReadTemperatureAndPressure( DataStatus.None );
			}
			return ready;
		}


		/// <summary>
		/// Always returns true. sync is the time in ms spent reading, notifying and logging, and
		/// stays 0 when the read fails.
		/// </summary>
		protected override bool InternalMeasurementUpdate( out double sync )
		{
			sync = 0;
			
			if ( IsZombie )
			{
				TemperatureKelvin = 0;
				PressurePascal = 0;
				return true;
			}

			SingleShotMeasure();
			DateTime now = DateTime.Now;
			if ( ReadTemperatureAndPressure() )
			{
				// The first valid pair of readings in a run becomes the height offset, so
				// HeightDifference starts at zero for the sensors' mounting positions.
				if ( FirstIteration && AutoHeightCalibration &&  HeightDifferenceIsValid )
				{
					FirstIteration = false;
					HeightCalibrationValue = HeightDifferenceRaw;
				}
				InvokeNewData();
				Logger.Update();
				sync = (DateTime.Now-now).TotalMilliseconds;
			}
			return true;
		}

		public override void StopMeasurement()
		{
			base.StopMeasurement();
			Logger.Stop();
		}

		/// <summary>
		/// Acts only when there is no CoDevice or it has become a zombie. It takes the first
		/// managed device with a different raw serial that has no CoDevice of its own.
		/// </summary>
		private void FindAndAssignCoDevice()
		{
			if ( CoDevice == null || CoDevice.IsZombie )
			{
				foreach( var d in SharedDeviceManager.Devices )
				{
					if( d.RawSerial != RawSerial && d.CoDevice == null ) { CoDevice = d; return; }
				}
			}
		}

        /// <summary>
        /// Subscribes to changes of the shared device list so a partner is looked for again
        /// whenever devices are added or removed; DisableAutomaticCoDevice removes the handler.
        /// </summary>
        public void EnableAutomaticCoDevice() { SharedDeviceManager.Devices.CollectionChanged += Devices_CollectionChanged; FindAndAssignCoDevice(); }
        public void DisableAutomaticCoDevice() { SharedDeviceManager.Devices.CollectionChanged -= Devices_CollectionChanged; }

        private void Devices_CollectionChanged( object sender, NotifyCollectionChangedEventArgs e ) { FindAndAssignCoDevice(); }

		/// <summary>
		/// Does nothing without a CoDevice. It switches both sensors to a slower, more heavily
		/// oversampled configuration, takes 20 paired samples and computes the height offset from
		/// their medians. Failed samples are stored as zeros and lower the sample count.
		/// </summary>
		public void CalibrateHeight()
		{
			int samples = 20;
			var pressures = new double[ samples ];
			var pressures2 = new double[ samples ];
			var temperatureKelvins = new double[ samples ];
			var temperatureKelvins2 = new double[ samples ];

			if( CoDevice != null )
			{
				var oldSettings = new MeasurementSettings();
				oldSettings.SetData( Settings );
				
				Settings.Sensor = SensorStatus.Temperature | SensorStatus.Pressure;
				Settings.PressureDataPath = PressureDataPath.Direct;
				Settings.PressureConversionTime = PressureConversionTime.T_4_1;
				Settings.PressureTemperatureRatio = PressureTemperatureRatio.PT_16;
				Settings.OversamplingOfPressure = Oversampling.N_32;
				Settings.OversamplingOfTemperature = Oversampling.N_8;
				SingleShotMode = (byte)( Settings.SingleShotMode | (byte)(ModeConfiguration.Start) );
				MeasurementTimeSingleShot = Settings.MeasurementTimeSingleShot;
				// The 56 ms conversion time for these settings: temperature 3 + 8 = 11, pressure
				// (3 + 32) × 1 = 35, total 46, and 46 × 6 / 5 + 1 = 56.
				WriteConfig();

				for ( int i = 0; i < pressures.Length; i++ )
				{
					SingleShotMeasure();
					if( ReadTemperatureAndPressure() )
					{
						temperatureKelvins[i] = TemperatureKelvin;
						temperatureKelvins2[i] = TemperatureKelvin2;
						pressures[i] = PressurePascal;
						pressures2[i] = PressurePascal2;
					}
					else
					{
						temperatureKelvins[i] = 0;
						temperatureKelvins2[i] = 0;
						pressures[i] = 0;
						pressures2[i] = 0;
						samples--;
					}
				}
				if ( samples > 0 )
				{
					// Turns off the automatic offset so the next measurement run does not replace
					// this value.
					AutoHeightCalibration = false;
					// Each array is sorted on its own, so the four median values can come from
					// different samples.
					Array.Sort( temperatureKelvins );
					Array.Sort( temperatureKelvins2 );
					Array.Sort( pressures );
					Array.Sort( pressures2 );

					// Median index over the sorted arrays: failed samples stay as zeros and sort
					// to the front, so the index skips them. Example with 20 slots and 18 good
					// samples: 20 - 18 + 9 = 11.
					int median = temperatureKelvins.Length - samples + samples/2;
					// Ideal gas density of dry air with the specific gas constant 287.0501
					// J/(kg·K); see DryAirDensity for a worked value.
					double dadOwn = pressures[median] / (temperatureKelvins[median] * 287.0501 );
					double dadOther = pressures2[median] / (temperatureKelvins2[median] * 287.0501 );
					double dad = (dadOwn + dadOther)/2;

					// Hydrostatic relation Δh = Δp / (g · ρ) with standard gravity 9.80665 m/s²: a
					// 12 Pa difference at 1.2 kg/m³ gives about 1.02 m.
					HeightCalibrationValue = (pressures[median]-pressures2[median]) / (9.80665 * dad);
				}
				else
				{
					HeightCalibrationValue = 0;
				}
				// Restores the settings object only. The device keeps the calibration
				// configuration, and the cached SingleShotMode and MeasurementTimeSingleShot keep
				// the calibration values until the next StartMeasurement or WriteConfig.
				Settings.SetData( oldSettings );
			}
		}

#region public bindable properties
		private string _Serial = "";
		public string Serial { get { return _Serial; } internal set { SetProperty( ref _Serial, value ); } }

		private string _SensorSerial = "";
		public string SensorSerial { get { return _SensorSerial; } internal set { SetProperty( ref _SensorSerial, value ); } }

		private string _IODeviceSerial = "";
		public string IODeviceSerial { get { return _IODeviceSerial; } internal set { SetProperty( ref _IODeviceSerial, value ); } }

		private double _PressurePascal;
		public double PressurePascal { get { return _PressurePascal; } internal set { SetProperty( ref _PressurePascal, value ); } }

		private double _TemperatureK;
		public double TemperatureKelvin { get { return _TemperatureK; } internal set { SetProperty( ref _TemperatureK, value ); } }

		private bool _AutoHeightCalibration = true;
		public bool AutoHeightCalibration { get { return _AutoHeightCalibration; } set {SetProperty( ref _AutoHeightCalibration, value );} }

		private double _HeightCalibration;
		public double HeightCalibrationValue { get { return _HeightCalibration; } set {SetProperty( ref _HeightCalibration, value );} }

		/// <summary>
		/// The values ending in 2 read the CoDevice's current values and give 0 when there is no
		/// CoDevice.
		/// </summary>
		public double PressurePascal2 { get { if( CoDevice == null ) return 0; else return CoDevice.PressurePascal; } }
		public double TemperatureKelvin2 { get { if( CoDevice == null ) return  0; else return CoDevice.TemperatureKelvin; } }
		public double TemperatureCelsius2 { get { if( CoDevice == null ) return  0; else return CoDevice.TemperatureCelsius; } }
		public double TemperatureFahrenheit2 { get { if( CoDevice == null ) return  0; else return CoDevice.TemperatureFahrenheit; } }

		private OperatingMode _Mode;
		public OperatingMode Mode { get { return _Mode; } set {SetProperty( ref _Mode, value );} }


		/// <summary>
		/// A Kelvin value of 0 means no reading yet, and gives 0 here rather than −273.15.
		/// </summary>
		public double TemperatureCelsius { get { if( TemperatureKelvin == 0 ) return 0; else return TemperatureKelvin - 273.15; } }
		/// <summary>
		/// 293.15 K gives 293.15 × 1.8 − 459.67 = 68.0 °F.
		/// </summary>
		public double TemperatureFahrenheit { get { return TemperatureKelvin * 1.8 - 459.67; } }

		/// <summary>
		/// At 101325 Pa and 293.15 K this gives 101325 / (293.15 × 287.0501) ≈ 1.204 kg/m³.
		/// </summary>
		public double DryAirDensity { get { if( TemperatureKelvin != 0 ) return PressurePascal / (TemperatureKelvin * 287.0501); else return 0; } }
		/// <summary>
		/// Positive when this sensor sees the higher pressure. It uses the mean density of both
		/// sensors and gives 0 without a CoDevice or when that mean is 0.
		/// </summary>
		public double HeightDifferenceRaw
		{
			get
			{
				if( CoDevice != null )
				{
					double dad = (DryAirDensity + CoDevice.DryAirDensity)/2;
					if (dad != 0) return ( PressurePascal - CoDevice.PressurePascal ) / ( 9.80665 * dad );
				}
				return 0;
			}
		}

		/// <summary>
		/// The calibration offset is subtracted so a value of 0 means the same height difference as
		/// at calibration time.
		/// </summary>
		public double HeightDifference { get { if( CoDevice != null ) return HeightDifferenceRaw - HeightCalibrationValue; else return 0; } }
		/// <summary>
		/// Requires nonzero pressure and temperature from both sensors, because a zero means no
		/// reading and would make the density or the difference meaningless.
		/// </summary>
		public bool HeightDifferenceIsValid
		{
			get
			{
				if( CoDevice == null ) return false;
				if( PressurePascal == 0 || PressurePascal2 == 0 ) return false;
				if( TemperatureKelvin == 0 || TemperatureKelvin2 == 0 ) return false;
				return true;
			}
		}

		public double PressureHectoPascal { get { return PressurePascal/100; } }
		public double PressureHectoPascal2 { get { return PressurePascal2/100; } }
#endregion
		/// <summary>
		/// Run once after the next successful Revive, then cleared.
		/// </summary>
		public System.Action ReviveMethod  { get; set; } = null;
		/// <summary>
		/// Holds the measurement configuration that GenData packs into register bytes. SetData
		/// copies it between sensors and backs it up during calibration.
		/// </summary>
		public class MeasurementSettings : BindableBase
		{
			public ModeConfiguration	ModeConfiguration		{ get; private set; }
			public SensorStatus 		Sensor					{ get; set; }
			public PressureDataPath		PressureDataPath		{ get; set; }
			public PressureConversionTime	PressureConversionTime	{ get { return pressureConversionTime; }	set { SetProperty( ref pressureConversionTime, value ); } }
			public PressureTemperatureRatio	PressureTemperatureRatio { get { return pressureTemperatureRatio; }	set { SetProperty( ref pressureTemperatureRatio, value ); } }
			public StandbyTime	StandbyTime										{ get; set; }
			public Oversampling	OversamplingOfPressure							{ get { return oversamplingOfPressure; }	set { SetProperty( ref oversamplingOfPressure, value ); } }
			public Oversampling	OversamplingOfTemperature						{ get { return oversamplingOfTemperature; }	set { SetProperty( ref oversamplingOfTemperature, value ); } }
			public MovingAverageSamples	MovingAverageSamples						{ get; set; }
			public InterfaceConfiguration	InterfaceConfiguration					{ get; set; }
			public InterruptConfiguration	InterruptConfiguration					{ get; set; }
			public UInt32 LowPressThreshold											{ get; set; }
			public UInt32 HighPressThreshold										{ get; set; }
			public byte FifoThreshold												{ get; set; }

			PressureConversionTime pressureConversionTime;
			PressureTemperatureRatio pressureTemperatureRatio;
			Oversampling oversamplingOfPressure;
			Oversampling oversamplingOfTemperature;

			public MeasurementSettings()
			{
				ModeConfiguration		= ModeConfiguration.None;
				Sensor					= SensorStatus.Temperature | SensorStatus.Pressure;
				PressureDataPath		= PressureDataPath.Direct;
				PressureConversionTime	= PressureConversionTime.T_8_2;
				PressureTemperatureRatio = PressureTemperatureRatio.PT_1;
				StandbyTime				= StandbyTime.ContinuousOperation;
				OversamplingOfPressure	= Oversampling.N_1;
				OversamplingOfTemperature  = Oversampling.N_1;
				MovingAverageSamples	= MovingAverageSamples.N_1;
				InterfaceConfiguration	= (InterfaceConfiguration)0;
				InterruptConfiguration	= InterruptConfiguration.TemperatureDataReady | InterruptConfiguration.PressureFifoLevelHigh |
										  InterruptConfiguration.PressureFifoFull | InterruptConfiguration.PressureFifoEmpty |
										  InterruptConfiguration.PressureDataReady | InterruptConfiguration.PressureHigh | InterruptConfiguration.PressureLow;
				LowPressThreshold		= 0;
				HighPressThreshold		= UInt32.MaxValue;
				FifoThreshold			= 0;
			}

			/// <summary>
			/// ORs the data path, mode bits and sensor selection into one MODE_CFG byte.
			/// StartMeasurement and CalibrateHeight add the Start bit to it.
			/// </summary>
			internal byte SingleShotMode { get { return (byte)((byte)(PressureDataPath) | (byte)(ModeConfiguration) | (byte)Sensor); } }
			/// <summary>
			/// The conversion time in ms is built from oversampling exponents: temperature costs 3
			/// + 2^ovsT, and pressure adds (3 + 2^ovsP) × 2^conversionTime. With the defaults: 4 +
			/// 4 × 2 = 12, then 12 × 6 / 5 + 1 = 15.
			/// </summary>
			internal UInt16 MeasurementTimeSingleShot
			{
				get
				{
					UInt16 r = (UInt16)( 3 + (1 << (byte)OversamplingOfTemperature) );
					if ( Sensor.HasFlag( SensorStatus.Pressure ) )
					{
						UInt16 p = (UInt16)( (3 + (1 << (byte)OversamplingOfPressure )) * (1 << (byte)PressureConversionTime) );
						r += p;
					}
					r = (UInt16)( r * 6 / 5 + 1 ); // this is tc * 1.2 according to section 2.4.2 but we also need a little extra
					return r;
				}
			}

			/// <summary>
			/// Byte 0 is the data path and is skipped by WriteConfig. Byte 1 is conversion time
			/// &lt;&lt; 3 plus the ratio (default 0x08), and byte 3 is pressure oversampling
			/// &lt;&lt; 3 plus temperature oversampling. Bytes 7 to 9 and 10 to 12 hold the low
			/// three bytes of each threshold, least significant first: 0x00123456 gives 56 34 12.
			/// FifoThreshold is masked to 0 to 31.
			/// </summary>
			internal byte[] GenData()
			{
				// config register excluded as it switches the sensor into internal standby mode (which we loose a few uA on)
				byte[] r = new byte[]{ (byte)(PressureDataPath), (byte)(((byte)PressureConversionTime<<3) + (byte)PressureTemperatureRatio), (byte)StandbyTime, (byte)(((byte)OversamplingOfPressure<<3)+(byte)OversamplingOfTemperature), (byte)MovingAverageSamples, (byte)InterfaceConfiguration, (byte)InterruptConfiguration, 0, 0, 0, 0, 0, 0, 0 };
				byte[] t;
				t = ToByteParam( LowPressThreshold ).Reverse().ToArray();
				r[7] = t[0]; r[8] = t[1]; r[9] = t[2];
				t = ToByteParam( HighPressThreshold ).Reverse().ToArray();
				r[10] = t[0]; r[11] = t[1]; r[12] = t[2];
				r[13] = (byte)(0x1f&FifoThreshold);
				return r;
			}

			/// <summary>
			/// Copies every field, ModeConfiguration included, whose setter is private and
			/// reachable only through this copy.
			/// </summary>
			public void SetData( MeasurementSettings other )
			{
				ModeConfiguration = other.ModeConfiguration;
				Sensor = other.Sensor;
				PressureDataPath = other.PressureDataPath;
				PressureConversionTime = other.PressureConversionTime;
				PressureTemperatureRatio = other.PressureTemperatureRatio;
				StandbyTime = other.StandbyTime;
				OversamplingOfPressure = other.OversamplingOfPressure;
				OversamplingOfTemperature = other.OversamplingOfTemperature;
				MovingAverageSamples = other.MovingAverageSamples;
				InterfaceConfiguration = other.InterfaceConfiguration;
				InterruptConfiguration = other.InterruptConfiguration;
				LowPressThreshold = other.LowPressThreshold;
				HighPressThreshold = other.HighPressThreshold;
				FifoThreshold = other.FifoThreshold;
			}
		}

		/// <summary>
		/// Register addresses of the chip. The configuration write relies on MEAS_CFG to FIFO_CFG
		/// being consecutive, and the result read on PRESS_OUT_XL to TEMP_OUT_H being consecutive.
		/// </summary>
		public enum RegisterAddress : byte
		{
			PART_ID = 0x00,
			UID = 0x02,
			MODE_CFG = 0x06,
			MEAS_CFG = 0x07,
			STBY_CFG = 0x08,
			OVS_CFG = 0x09,
			MAVG_CFG = 0x0A,
			INTF_CFG = 0x0B,
			INT_CFG = 0x0C,
			PRESS_LO_XL = 0x0D,
			PRESS_LO_L = 0x0E,
			PRESS_LO_H = 0x0F,
			PRESS_HI_XL = 0x10,
			PRESS_HI_L = 0x11,
			PRESS_HI_H = 0x12,
			FIFO_CFG = 0x13,
			DATA_STAT = 0x14,
			FIFO_STAT = 0x15,
			INT_STAT = 0x16,
			PRESS_OUT_XL = 0x17,
			PRESS_OUT_L = 0x18,
			PRESS_OUT_H = 0x19,
			TEMP_OUT_L = 0x1A,
			TEMP_OUT_H = 0x1B,
			PRESS_OUT_F_XL = 0x27,
			PRESS_OUT_F_L = 0x28,
			PRESS_OUT_F_H = 0x29
		}
		public enum OperatingMode : byte { HighPower = 0x80, LowPower = 0x00 }
		public enum Command : byte
		{
			RESET = 0x80,
			LOW_POWER_DISABLE = 0x00,
			LOW_POWER_ENABLE = 0x01,
			T_START = 0x01,
			H_START = 0x02
		}
		[Flags]
		private enum InterruptStatus : byte
		{
			General = 0x80,
			Temperature = 0x40,
			FifoReachedThreshold = 0x20,
			FifoFull = 0x10,
			FifoEmpty = 0x08,
			Pressure = 0x04,
			HighPressure = 0x02,
			LowPressure = 0x01,
			None = 0x00
		}
		[Flags]
		public enum DataStatus : byte
		{
			PressureOverwrite = 0x08,
			TemperatureOverwrite = 0x04,
			PressureReady = 0x02,
			TemperatureReady = 0x01,
			None = 0x00
		}
		[Flags]
		private enum FifoStatus : byte
		{
			Full = 0x04,
			Empty = 0x02,
			ReachedThreshold = 0x01,
		}

		[Flags]
		public enum ModeConfiguration : byte
		{
			HighPower = 0x80,
			Start = 0x10,
			Reset = 0x08,
			MeasureTemperature = 0x02,
			MeasurePressure = 0x01,
			None = 0x00
		}
		public enum PressureDataPath : byte
		{
			Direct = 0x00,
			Fifo = 0x20,
			MovingAverage = 0x40
		}

		[Flags]
		public enum SensorStatus : byte
		{
			Temperature = 0x02,
			Pressure = 0x01,
		}

		/// <summary>
		/// The position is used as an exponent: T_4_1 = 0 doubles nothing, while T_16_4 = 2
		/// multiplies the pressure time by 4.
		/// </summary>
		public enum PressureConversionTime : byte { T_4_1, T_8_2, T_16_4 }
		public enum StandbyTime : byte
		{
			ContinuousOperation = 0x00,
			OneShotOperation = 0x01,
			T_10 = 0x02, T_20 = 0x03, T_30 = 0x04, T_50 = 0x05,
			T_100 = 0x06, T_250 = 0x07, T_500 = 0x08, T_750 = 0x09,
			T_1000 = 0x0a, T_2000 = 0x0b, T_5000 = 0x0c, 
			T_10000 = 0x0d, T_60000 = 0x0e, T_600000 = 0x0f
		}
		public enum MovingAverageSamples : byte { N_1, N_2, N_4, N_8, N_16, N_32 }
		[Flags]
		public enum InterfaceConfiguration : byte { InterruptEnable = 0x04, InterruptPolarity = 0x02, SpiMode = 0x01 }
		[Flags]
		public enum InterruptConfiguration : byte { TemperatureDataReady = 0x40, PressureFifoLevelHigh = 0x20, PressureFifoFull = 0x10, PressureFifoEmpty = 0x08, PressureDataReady = 0x04, PressureHigh = 0x02, PressureLow = 0x01 }
		[Flags]
		public enum FifoConfiguration : byte { Clear = 0x20 }
		/// <summary>
		/// Each value is the base-2 exponent of the sample count (N_8 = 3, and 1 &lt;&lt; 3 = 8),
		/// as used in MeasurementTimeSingleShot.
		/// </summary>
		public enum Oversampling : byte
		{
			N_1 = 0x00,
			N_2 = 0x01,
			N_4 = 0x02,
			N_8 = 0x03,
			N_16 = 0x04,
			N_32 = 0x05,
			N_64 = 0x06,
			N_128 = 0x07
		}
		public enum PressureTemperatureRatio : byte
		{
			PT_1 = 0x00,
			PT_4 = 0x01,
			PT_8 = 0x02,
			PT_16 = 0x03,
			PT_32 = 0x04,
			PT_64 = 0x05,
			PT_128 = 0x06,
			PT_256 = 0x07
		}
	}
}
