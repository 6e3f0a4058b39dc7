using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Diag = System.Diagnostics;
using System.Diagnostics;

namespace TelneVia.Usb
{
    /// <summary>
    /// The AS6031 implementation derrived from the base class <see cref="Chip"/>.
    /// Provide all the chip specific configuration registers and definitions.
    /// </summary>
    public partial class AS6031 : Chip
    {
        #region Chip Core

        private SystemStatus _status;
        private double _hcc;
        private double _vccVoltage;
        private uint _serialNumber;
        private Thread MeasurementThread;
        private volatile bool MeasurementThreadContinueWork;
        private MCMSync SyncLoggerToTaskSequencer = MCMSync.Disabled;

        /// <summary>
        /// Raised by the measurement thread after each update cycle that brought new results.
        /// </summary>
        public event Action TSQ_FNS;
        /// <summary>
        /// Raised when a measurement update finds that the chip no longer answers.
        /// </summary>
        public event Action Disconnected;

        public ConfigurationRegisterMemory ConfigurationRegister { get; private set; }
        public SpecialHandlingRegisterMemory SpecialHandlingRegister { get; private set; }
        public StatusResultRegisterMemory StatusResultRegister { get; private set; }
        public FrontendDataBufferMemoryTOF FrontendDataBufferTOF { get; private set; }
        public FrontendDataBufferMemoryTM2W FrontendDataBufferTM2W { get; private set; }
        public FrontendDataBufferMemoryTM4W FrontendDataBufferTM4W { get; private set; }
        public FrontendDataBufferMemoryAM FrontendDataBufferAM { get; private set; }
        /// <summary>
        /// Free chip words (DWord items) that the user watches; saved with a session.
        /// </summary>
        public Memory.MemoryGroup CustomMemoryMonitor { get; private set; }
        /// <summary>
        /// The CustomFlagsRegister items that back CustomFlagsFacade.
        /// </summary>
        public Memory.MemoryGroup CustomFlagsMemoryMonitor { get; private set; }
        public CustomFlagsObservableCollection CustomFlagsFacade { get; set; }
        public FirmwareMemory Firmware { get; private set; } = new FirmwareMemory();
        public MeasurementLogger Logger { get; private set; } = new MeasurementLogger();

        /// <summary>
        /// The system status byte of the last ReloadSystemStatus.
        /// </summary>
        public SystemStatus Status { get { return _status; } private set { SetProperty(ref _status, value); } }
        public DateTime LastReloadSystemStatus { get; private set; }
        /// <summary>
        /// True unless the last read SRR_MSC_STF shows the watchdog disabled.
        /// </summary>
        public bool WatchdogStatus { get { return !StatusResultRegister.SRR_MSC_STF.HasFlag(MiscellaneousStatusFlags.WD_DIS); } }
        /// <summary>
        /// The calibrated high speed clock in Hz (see <see cref="AS6031Extensions.HCCClock"/>).
        /// </summary>
        public double HCC { get { return _hcc; } private set { SetProperty(ref _hcc, value); } }
        /// <summary>
        /// The supply voltage in mV of the last ReloadVCCVoltage.
        /// </summary>
        public double VCCVoltage { get { return _vccVoltage; } private set { SetProperty(ref _vccVoltage, value); } }
        /// <summary>
        /// The chip's identification word (SRR_UFC_CORE_ID) of the last ReloadSerialNumber.
        /// </summary>
        public uint SerialNumber { get { return _serialNumber; } private set { SetProperty(ref _serialNumber, value); } }
        public bool IsDummy { get { return pp.Type == PicoProgInterface.PicoProgInterfaceType.PicoProgDummy; } }
        public bool MeasurementIsRunning { get; private set; }
        /// <summary>
        /// The nominal high speed oscillator frequency in Hz that GuessHCO derives from HCC.
        /// </summary>
        public uint GuessedHSOFrequency { get; private set; } = 4000000u;
        /// <summary>
        /// The number of hits summed up in FDB_US_TOF_SUM_OF_ALL_*, read from CR_USM_TOF by SetupMeasurement.
        /// </summary>
        public byte TOF_HIT_SUM_NO { get; private set; } = 1;
        /// <summary>
        /// The number of results the calculated values are averaged over, and the number their
        /// standard deviation is taken over.
        /// </summary>
        public int N_AVRG { get; set; } = 10;
        public int N_DEV { get; set; } = 10;
        /// <summary>
        /// The calibrated high speed clock period in s, 0 while HCC is unknown.
        /// </summary>
        public double HSCPeriod { get { return HCC > 0 ? 1.0 / HCC : 0; } }
        /// <summary>
        /// The nominal high speed clock period in s.
        /// </summary>
        public double HSCIdealPeriod { get { return 1.0 / GuessedHSOFrequency; } }
        /// <summary>
        /// If true the calculated display values use HSCPeriod, else HSCIdealPeriod.
        /// </summary>
        public bool ApplyCalibratedClockPeriodToCalculatedDisplayValues { get; set; }

        public AS6031(PicoProgInterface pp) : base(pp)
        {
            ConfigurationRegister = new ConfigurationRegisterMemory(this);
            SpecialHandlingRegister = new SpecialHandlingRegisterMemory(this);
            StatusResultRegister = new StatusResultRegisterMemory(this);
            FrontendDataBufferTOF = new FrontendDataBufferMemoryTOF(this);
            FrontendDataBufferTM2W = new FrontendDataBufferMemoryTM2W(this);
            FrontendDataBufferTM4W = new FrontendDataBufferMemoryTM4W(this);
            FrontendDataBufferAM = new FrontendDataBufferMemoryAM(this);
            CustomMemoryMonitor = new Memory.MemoryGroup(this);
            CustomFlagsMemoryMonitor = new Memory.MemoryGroup(this);
            CustomFlagsFacade = new CustomFlagsObservableCollection(CustomFlagsMemoryMonitor);
        }

        /// <summary>
        /// Reads the chip type and loads the configuration, special handling and status/result
        /// registers and the system status from the chip.
        /// </summary>
        public void Init()
        {
            ChipType = pp.GetChipType();
            ConfigurationRegister.Reload();
            SpecialHandlingRegister.Reload();
            StatusResultRegister.Reload();
            ReloadSystemStatus();
            GuessHCO();
        }

        /// <summary>
        /// Reads len bytes from the register/RAM word address on (RC_RAA_RD).
        /// </summary>
        public byte[] Read(ushort address, ushort len)
        {
            return pp.Read((ushort)RemoteCommand.RC_RAA_RD, address, len);
        }

        public byte[] Read<T>(T address, int len)
        {
            return Read(Convert.ToUInt16(address), (ushort)len);
        }

        /// <summary>
        /// Writes data to the register/RAM word address on (RC_RAA_WR); len 0xFFFF writes all of data.
        /// </summary>
        public void Write<T>(T address, byte[] data, ushort len = 0xFFFF)
        {
            pp.Write((ushort)RemoteCommand.RC_RAA_WR, Convert.ToUInt16(address), data, len);
        }

        /// <summary>
        /// The 4 bytes of a uint, an int or an enum value, most significant byte first, the order
        /// in which Extensions.ToUInt32 reads them back.
        /// </summary>
        public static byte[] ToByteParam(object o)
        {
            byte[] ret = BitConverter.GetBytes(o is int ? (uint)(int)o : Convert.ToUInt32(o));
            if (BitConverter.IsLittleEndian)
                Array.Reverse(ret);
            return ret;
        }

        /// <summary>
        /// Sends a remote command opcode, with the optional index and parameter bytes, and gives
        /// the chip timeout ms to carry it out.
        /// </summary>
        public void Invoke(RemoteCommand command, object index = null, object param = null, int timeout = 0)
        {
            byte[] data = param == null ? null : ToByteParam(param);
            pp.Write((ushort)command, index, data, (ushort)(data == null ? 0 : data.Length));
            if (timeout > 0) pp.Sleep(timeout);
        }

        /// <summary>
        /// Writes the executables to SHR_EXC and gives the chip timeout ms to carry them out.
        /// </summary>
        public void Invoke(ExecutableParams param, int timeout)
        {
            Write(SpecialHandlingRegisterAddress.SHR_EXC, ToByteParam(param));
            if (timeout > 0) pp.Sleep(timeout);
        }

        /// <summary>
        /// Requests the measure tasks (RC_MT_REQ followed by the task byte) and gives the chip
        /// timeout ms to carry them out.
        /// </summary>
        public void Invoke(MeasureTaskRequestParams param, int timeout = 0)
        {
            pp.Write((ushort)RemoteCommand.RC_MT_REQ, (byte)param, null, 0);
            if (timeout > 0) pp.Sleep(timeout);
        }

        /// <summary>
        /// Reads the system status byte (RC_RD_STATUS).
        /// </summary>
        public SystemStatus ReloadSystemStatus()
        {
            Status = (SystemStatus)pp.Read((ushort)RemoteCommand.RC_RD_STATUS, null, 1)[0];
            LastReloadSystemStatus = DateTime.Now;
            return Status;
        }

        public uint ReloadSerialNumber()
        {
            SerialNumber = Read(StatusResultRegisterAddress.SRR_UFC_CORE_ID, 4).ToUInt32();
            return SerialNumber;
        }

        /// <summary>
        /// Reloads the volume pulses of the pulse interface (SHR_PI_NPULSE).
        /// </summary>
        public void ReloadVolume()
        {
            SpecialHandlingRegister.SHR_PI_NPULSE = Read(SpecialHandlingRegisterAddress.SHR_PI_NPULSE, 4).ToInt32();
        }

        /// <summary>
        /// Reads the frontend data buffer once and decodes the TOF and temperature results that the
        /// frontend status flags mark as updated, the way a measurement update does.
        /// </summary>
        public void ReloadFlowAndTemp()
        {
            StatusResultRegister.PartialReload();
            byte[] data = Read(FrontendDataBufferAddressTOF.FDB_US_TOF_SUM_OF_ALL_U, 112);
            FrontendProcessingStatusFlags fep = StatusResultRegister.SRR_FEP_STF;
            if ((fep & (FrontendProcessingStatusFlags.US_U_UPD | FrontendProcessingStatusFlags.US_D_UPD | FrontendProcessingStatusFlags.US_TOF_UPD | FrontendProcessingStatusFlags.US_TOF_EDGE)) != 0)
            {
                FrontendDataBufferTOF.Read(data);
            }
            if (fep.HasFlag(FrontendProcessingStatusFlags.TM_UPD))
            {
                FrontendDataBufferTM2W.Read(data);
                if (ConfigurationRegister.TM_MODE == TemperatureMeasurementMode.T4WireP1 || ConfigurationRegister.TM_MODE == TemperatureMeasurementMode.T4WireP2)
                    FrontendDataBufferTM4W.Read(data);
            }
        }

        /// <summary>
        /// The first line of a legacy assembler include: places the following 'equal' words at label.
        /// </summary>
        private string GenLegacyHexHead(string label)
        {
            return string.Format("org {0}\t; {1} {2:yyyy-MM-dd HH:mm:ss}\n", label, ChipType, DateTime.Now);
        }

        #endregion

        #region Additional Chip Controls

        public void SaveConfigAsLegacyCfg(string path)
        {
            string s;
            s = GenLegacyHexHead("ROM_ADD_CFG");

            string fs = "equal 0x{0}\t; [0x{2}] {1}\n";
            byte[] data;
            data = ConfigurationRegister.GenData();
            for (ushort i = 0xC0; i <= 0xCE; i++)
            {
                int offset;
                // Registers 0xC0 to 0xCE are 4 bytes apart in the generated data, so for example
                // 0xC3 starts at offset 12.
                offset = (i - 0xC0) * 4;
                s += string.Format(fs, data.ToUInt32(offset).ToString("X8"), ConfigurationRegister.AddressToName[i], i.ToString("X2"));
            }
            // The special handling registers are not part of ConfigurationRegister.GenData, so
            // each one is appended as a separate line.
            s += string.Format(fs, SpecialHandlingRegister.SHR_TOF_RATE.ToString("X8"), nameof(SpecialHandlingRegister.SHR_TOF_RATE), ((ushort)SpecialHandlingRegisterAddress.SHR_TOF_RATE).ToString("X2"));
            s += string.Format(fs, SpecialHandlingRegister.SHR_USM_RLS_DLY_U.ToString("X8"), nameof(SpecialHandlingRegister.SHR_USM_RLS_DLY_U), ((ushort)SpecialHandlingRegisterAddress.SHR_USM_RLS_DLY_U).ToString("X2"));
            s += string.Format(fs, SpecialHandlingRegister.SHR_USM_RLS_DLY_D.ToString("X8"), nameof(SpecialHandlingRegister.SHR_USM_RLS_DLY_D), ((ushort)SpecialHandlingRegisterAddress.SHR_USM_RLS_DLY_D).ToString("X2"));
            s += string.Format(fs, SpecialHandlingRegister.SHR_ZCD_FHL_U.ToString("X8"), nameof(SpecialHandlingRegister.SHR_ZCD_FHL_U), ((ushort)SpecialHandlingRegisterAddress.SHR_ZCD_FHL_U).ToString("X2"));
            s += string.Format(fs, SpecialHandlingRegister.SHR_ZCD_FHL_D.ToString("X8"), nameof(SpecialHandlingRegister.SHR_ZCD_FHL_D), ((ushort)SpecialHandlingRegisterAddress.SHR_ZCD_FHL_D).ToString("X2"));

            File.WriteAllText(path, s);
        }

        public void SaveFWDUAsLegacyDat(string path)
        {
            string s;
            s = GenLegacyHexHead("FW_DATA_CONTENT");

            string fs = "equal 0x{0}\t; [0x{2}] {1}\n";
            int index = 0;
            foreach (var item in Firmware.DataUser.Data)
            {
                // The bracketed index counts data entries rather than byte addresses.
                s += string.Format(fs, item.Value.ToString("X8"), item.DisplayName, index.ToString("X3"));
                index++;
            }

            File.WriteAllText(path, s);
        }

        #endregion

        #region measurment check

        /// <summary>
        /// Makes the essential chip initialization to be able to
        /// measure in free running (non stop) mode.
        /// </summary>
        /// <param name="force">
        /// If no CR_IEH.IRQ_EN_TSQ_FNS 'InterruptErrorhandlingFlags.IRQ_EN_TSQ_FNS'
        /// and/or CR_MRG_TS.TS_MCM flag 'MeasureRateGeneratorTaskSequencerFlags.TS_MCM'
        /// are set, the initialization is bad, no measurement is able to be made.
        /// If 'force' is true these two flags are set automatically. An initialization
        /// is declared as sufficient if MCM or TM_MOD are not zero.
        /// </param>
        /// <returns></returns>
        public bool SetupMeasurement(bool force)
        {
            #region setup measument read

            // CR_MRG_TS.TS_MCM - the state of the MCM bit in the task sequencer control register is otherwise fixed
            bool hasMCM = Read(ConfigurationRegisterAddress.CR_MRG_TS, 4).ToEnum<MeasureRateGeneratorTaskSequencerFlags>(0).HasFlag(MeasureRateGeneratorTaskSequencerFlags.TS_MCM);
            // CR_IEH.IRQ_EN_TSQ_FNS - the free measurement mode: The task sequencer IRQ mask enable bit allows a direct IRQ when the DSP result memory for the current task sequencer cycle is ready to be sampled.
            // CR_IEH.IRQ_EN_FW_S - If the FW interface is finished IRQ in firmware mode - the same info is in the SHR_IRQ_FLAG
            InterruptErrorhandlingFlags ieh = Read(ConfigurationRegisterAddress.CR_IEH, 4).ToEnum<InterruptErrorhandlingFlags>(0);
            bool irqEnTsqFns = ieh.HasFlag(InterruptErrorhandlingFlags.IRQ_EN_TSQ_FNS);
            bool irqEnFwS = ieh.HasFlag(InterruptErrorhandlingFlags.IRQ_EN_FW_S);

            // SHR_TOF_RATE - TOF_FR is the frequency the Current Source is enabled. If all bits of this value is equal 0, the echo detection and the TOF measurement is disabled
            uint tofRate = Read(SpecialHandlingRegisterAddress.SHR_TOF_RATE, 4).ToUInt32(0).GetBitRange(5, 0);
            // TS_NOC - the number of cycles is a 9-bit field, allowing from 1 to 512 cycles. A value of all 0s is not allowed and will have the same effect as number = 1
            uint tsNoc = Read(ConfigurationRegisterAddress.CR_TPM, 4).ToUInt32(0).GetBitRange(9, 0);

            // True'ish if the user activated the TOF sub system
            bool hasTOF = tofRate > 0 && tsNoc != 0;

            // The 5-bit field in bits 12 to 8 of CR_USM_TOF is read on every setup, so
            // TOF_HIT_SUM_NO follows the chip rather than the local register copy.
            TOF_HIT_SUM_NO = (byte)Read(ConfigurationRegisterAddress.CR_USM_TOF, 4).ToUInt32(0).GetBitRange(12, 8);

            #endregion

            bool valid = false;

            // do we have core requirements
            if (irqEnTsqFns || irqEnFwS) // we did it
            {
                // When an interrupt mode is enabled and TOF is active, the setup is valid only if
                // MCM is set. Without TOF, the interrupt alone is enough.
                valid = hasTOF ? hasMCM : true;                
            }
            if (!valid && force)
            {
                // The dirty state is saved and restored so that the forced flag commits do not
                // mark the configuration as changed by the user.
                bool tDirty = ConfigurationRegister.IsDirty;

                ConfigurationRegister.CR_IEH |= InterruptErrorhandlingFlags.IRQ_EN_TSQ_FNS;
                ConfigurationRegister.Commit(nameof(ConfigurationRegister.CR_IEH));

                if (hasTOF)
                {
                    ConfigurationRegister.CR_MRG_TS |= MeasureRateGeneratorTaskSequencerFlags.TS_MCM;
                    ConfigurationRegister.Commit(nameof(ConfigurationRegister.CR_MRG_TS));

                    hasMCM = true;
                }

                // The restore happens only when the configuration was clean before, so earlier
                // user edits stay marked as dirty.
                if (!tDirty) ConfigurationRegister.IsDirty = false;

                valid = true;
            }

            // The sync state is reset on every call. It stays Disabled unless both MCM and TOF are
            // present, so the logger then writes every cycle.
            SyncLoggerToTaskSequencer = MCMSync.Disabled;
            if (hasMCM)
            {
                // do we have logger/task sequencer sync states
                if (hasTOF)
                {
                    // TS_MCM is used     :   The state of the MCM bit in the task sequencer table is ignored and TOF is done
                    // SHR_TOF_RATE.TOF_FR:   Tof-frondent measurement rate, TOF_FR is a 6-bit binary code that represents the 
                    //                        frequency current source cell can be activated. If all bits of TOF_FR are equal to 0 
                    //                        (TOF_FR = 0x00), the echo detection and the Time-of-Flight measurement are disabled.
                    // TS_NOC             :   Number of cycles, is a 9-bit field, allowing to set up from 1 to 512 cycles. Please take 
                    //                        care that TS_NOC bits are always set to a value. The case that number of cycles is equal to 0 
                    //                        has to be omitted
                    // The smallest number of current source rate or measurment number of cycles is compared and the resulting sync state
                    // is chosen.
                    SyncLoggerToTaskSequencer = tofRate <= tsNoc ? MCMSync.TOF : MCMSync.TM;
                }
            }

            return valid;
        }
        internal byte[] ReadFDB()
        {
            byte[] data = null;
            // do this call very early as it also updates the data status by DataReadyToRead
            // so we have to call it before HasFlag, because we use the DataReadyToRead field
            data = pp.ContinuousRead();
            if (data != null)
            {
                #region check data validaty

                if (pp.Type == PicoProgInterface.PicoProgInterfaceType.PicoProgLite)
                {
                    // do not use the generic ReloadSystemStatus here, as it issues some special handling
                    // the Lite version generally only can execute a ReloadSystemStatus, but is is not able
                    // to execute any other commands, so we must avoid the other calls in bit lite version
                    SystemStatus temp = Status;
                    if ((byte)ReloadSystemStatus() == 0)
                    {
                        // we must reset the content of status !!! this is an estimated fix to
                        // deal with the 'PP_lite' undeterministic sys status issues
                        Status = temp;
                        return null;
                    }
                }
                else
                {
                    ReloadSystemStatus();
                }

                StatusResultRegister.PartialReload();

                // if custom monitor is defined reload it
                if (CustomMemoryMonitor.Length > 0) CustomMemoryMonitor.Reload();
                if (CustomFlagsMemoryMonitor.Length > 0) CustomFlagsMemoryMonitor.Reload();

                // If the partial reload left the frontend flags at zero, they are read directly so
                // that the update checks in InternalMeasurementUpdate still see the current flags.
                if ((uint)StatusResultRegister.SRR_FEP_STF == 0)
                {
                    StatusResultRegister.SRR_FEP_STF = Read(StatusResultRegisterAddress.SRR_FEP_STF, 4).ToEnum<FrontendProcessingStatusFlags>(0);
                }

                // The flags are cleared only after the buffers and status have been read. Clearing
                // them earlier would drop the update flags for this cycle. Each programmer type
                // takes a different clear set.
                if (pp.Type == PicoProgInterface.PicoProgInterfaceType.PicoProg)
                {
                    // Both Flags must be cleared for this PicoProg Type
                    Invoke(ExecutableParams.IF_CLR | ExecutableParams.FES_CLR, 1);
                }
                else if (pp.Type == PicoProgInterface.PicoProgInterfaceType.PicoProgLite)
                {
                    // only FES_CLR must cleared for LITE
                    Invoke(ExecutableParams.FES_CLR, 0);
                }

                #endregion
            }
            return data;
        }
        /// <summary>
        /// Starts the measurement process.
        /// </summary>
        /// <remarks>
        /// If the 'updateInternal' flag is used, the measurement update is called from
        /// an internal thread with an intervall as fast as possible.
        /// The result values still are filled in the measurement results,
        /// and an update event is raised to notify the change. 'useHighPerformanceTimer'
        /// even more reduces the timer jitter, but the process control flag based measurments
        /// may fail that process.
        /// </remarks>
        /// <param name="updateInternal">If true the measurements are updated by an internal thread.</param>
        /// <param name="useHighPerformanceTimer">
        /// If true a high performance timer is used for thread based timing.
        /// May be more accurate.
        /// </param>
        /// <returns>
        /// Returns >= 0 if measurement could aöso be started.
        /// </returns>
        public int StartMeasurement(bool updateInternal = false, bool useHighPerformanceTimer = false)
        {
            // Returns -1 without sending any command when a measurement is already running or the
            // chip is a dummy. Otherwise it always returns 1.
            if (MeasurementIsRunning || IsDummy) return -1;

            // The start command sequence depends on the chip variant. The AS6031_001 clears the
            // interrupt and runs RAA, while other variants enable MCM with a longer 20 ms timeout.
            if (ChipType == ChipTypes.AS6031_001)
            {
                Invoke(RemoteCommand.RC_IF_CLR, timeout: 10);
                Invoke(RemoteCommand.RC_MCT_ON, timeout: 10);
                Invoke(RemoteCommand.RC_TSC_CLR, timeout: 10);
                Invoke(RemoteCommand.RC_BM_RLS, timeout: 10);
            }
            else
            {
                Invoke(RemoteCommand.RC_TSC_CLR, timeout: 10);
                Invoke(RemoteCommand.RC_MCT_ON, timeout: 20);
                Invoke(RemoteCommand.RC_RF_CLR, timeout: 10);
                Invoke(RemoteCommand.RC_MCT_ON, timeout: 10);
            }

            pp.EnableReadMode();

            MeasurementIsRunning = true;

            // The logger is flushed or cleared before the head row is written, so each measurement
            // run begins a fresh log.
            Logger.FlushOrClear();
            Logger.Start();
            Logger.Head(this);

            if (updateInternal)
            {
                // but not faster then 10ms
                int timer = (ConfigurationRegister.MR_CT / (ConfigurationRegister.TM_RATE != 0 && SpecialHandlingRegister.SHR_TOF_RATE != 0u ? 4 : 2));
                timer = timer < 10 ? 10 : timer;

                MeasurementThreadContinueWork = true;
                MeasurementThread = new Thread(() =>
                {
                    // make it a background thread
                    Thread.CurrentThread.IsBackground = true;
                    try
                    {
                        double[] highPerformanceTimerContext = null;
                        if (useHighPerformanceTimer)
                        {
                            // needs a 'cold' start
                            highPerformanceTimerContext = pp.AccurateSleep(100);
                        }

                        double _lastCheck = 0;
                        double _lastChange = 0;
                        int delay = 1;

                        Stopwatch swMeas = Stopwatch.StartNew();

                        while (MeasurementThreadContinueWork)
                        {
                            _lastCheck = swMeas.Elapsed.TotalMilliseconds;

                            if (InternalMeasurementUpdate())
                            {
                                // send a message/event that we have a good cylce
                                TSQ_FNS?.Invoke();

                                _lastChange = _lastCheck;
                            }

                            // guard case
                            delay = (int)(timer - (swMeas.Elapsed.TotalMilliseconds - _lastChange));
                            delay = delay <= 0 ? 1 : delay;
                            
                            if (useHighPerformanceTimer)
                            {
                                highPerformanceTimerContext = pp.AccurateSleep(delay, highPerformanceTimerContext);
                            }
                            else
                            {
                                pp.AccurateSleep(1);
                            }
                        }
                    }
                    catch (ThreadAbortException)
                    {
                        // we should be silently...
                    }
                    catch (Exception)
                    {
                        // A failed read ends the thread; the caller learns of it as a lost chip.
                        Disconnected?.Invoke();
                    }
                });
                MeasurementThread.Start();
            }

            return 1;
        }
        /// <summary>
        /// Stops any running measurement. The logger implemented in the library
        /// is flushed to file when still using.
        /// </summary>
        public void StopMeasurement()
        {
            if(MeasurementThread != null)
            {
                MeasurementThreadContinueWork = false;
                try
                {
                    // The worker gets 100 ms to leave its loop on its own and is aborted
                    // otherwise. The worker catches ThreadAbortException, so the abort ends
                    // quietly.
                    if(!MeasurementThread.Join(100))
                    {
                        MeasurementThread.Abort();
                    }
                }
                finally
                {
                    // The thread reference is cleared even if Join or Abort throws, so
                    // MeasurementUpdate can be called manually afterwards.
                    MeasurementThread = null;
                }
            }

            Invoke(RemoteCommand.RC_IF_CLR, timeout: 10);
            Invoke(RemoteCommand.RC_MCT_OFF, timeout: 10);

            pp.DisableReadMode();

            // in case its busy
            Invoke(RemoteCommand.RC_BM_RLS, timeout: 10);
            // reload any read only results
            StatusResultRegister.Reload();

            MeasurementIsRunning = false;

            Logger.Stop();
        }
        /// <summary>
        /// (Temporarily) disables the watchdog timer.
        /// </summary>
        /// <remarks>
        /// Intended for evaluation purpose, not for final system.
        /// Any change is immideately applied, you do not need to commit it.
        /// </remarks>
        public void DisableWatchdog()
        {
            ConfigurationRegister.CR_WD_DIS = Watchdog.WatchdogDisable;
            ConfigurationRegister.Commit(ConfigurationRegisterAddress.CR_WD_DIS);
            StatusResultRegister.SRR_MSC_STF = Read(StatusResultRegisterAddress.SRR_MSC_STF, 4).ToEnum<MiscellaneousStatusFlags>(0);
        }
        /// <summary>
        /// Enables the watchdog timer.
        /// </summary>
        /// <remarks>
        /// This is the default behavior.
        /// Any change is immideately applied, you do not need to commit it.
        /// </remarks>
        public void EnableWatchdog()
        {
            ConfigurationRegister.CR_WD_DIS = Watchdog.WatchdogEnable;
            ConfigurationRegister.Commit(ConfigurationRegisterAddress.CR_WD_DIS);
            StatusResultRegister.SRR_MSC_STF = Read(StatusResultRegisterAddress.SRR_MSC_STF, 4).ToEnum<MiscellaneousStatusFlags>(0);
        }
        /// <summary>
        /// Perfoms a system reset of the AS6031.
        /// </summary>
        public void SystemReset()
        {
            Invoke(RemoteCommand.RC_IF_CLR);
            Invoke(RemoteCommand.RC_SYS_RST);

            // The interrupt and error flags are cleared after the reset, then RAA is restarted and
            // given 100 ms before the watchdog state is restored.
            Invoke(ExecutableParams.IF_CLR | ExecutableParams.EF_CLR, 10);
            Invoke(RemoteCommand.RC_BM_RLS);
            pp.Sleep(100);
            if (!WatchdogStatus)
            {
                DisableWatchdog();
            }

            // After a reset the chip no longer matches the local register copies, so both are
            // marked dirty to force a full commit later.
            ConfigurationRegister.IsDirty = true;
            SpecialHandlingRegister.IsDirty = true;

            ReloadSystemStatus();
        }

        #endregion
        #region Non Chip Specific Essentials

        /// <summary>
        /// Tests the 32 bit access capability with SHR_USM_LEN register.
        /// </summary>
        /// <returns>True if access was ok, false otherwise (timeout eg.).</returns>
        public bool TestCommunication()
        {
            Invoke(RemoteCommand.RC_IF_CLR);
            byte[] testData = { 0xA5, 0xB5, 0xC5, 0xD5 };
            byte[] readData;
            // The current register value is saved first and written back afterwards, so the test
            // pattern never stays in SHR_USM_LEN whatever the result.
            byte[] currentData = Read((ushort)SpecialHandlingRegisterAddress.SHR_USM_LEN, 4);
            Write((ushort)SpecialHandlingRegisterAddress.SHR_USM_LEN, testData);
            readData = Read((ushort)SpecialHandlingRegisterAddress.SHR_USM_LEN, 4);

            bool ok = testData.SequenceEqual(readData);

            Write((ushort)SpecialHandlingRegisterAddress.SHR_USM_LEN, currentData);
            Invoke(RemoteCommand.RC_BM_RLS);

            return ok;
        }
        /// <summary>
        /// Begins a high speed clock calibration procedure as perfromed be the chip itself.
        /// </summary>
        /// <returns></returns>
        public double CalibrateHSC()
        {
            Invoke(MeasureTaskRequestParams.EC_MT_REQ_TM, timeout: 100);
            StatusResultRegister.SRR_HCC_VAL = Read(StatusResultRegisterAddress.SRR_HCC_VAL, 4).ToUInt32();
            HCC = StatusResultRegister.SRR_HCC_VAL.HCCClock();

            return HCC;
        }
        private void GuessHCO(bool force = false)
        {
            if (force)
            {
                ClockPowerManagementFlags mem = Read(ConfigurationRegisterAddress.CR_CPM, 4).ToEnum<ClockPowerManagementFlags>(0);

                ClockPowerManagementFlags tmp = mem;
                // Bit 8 is cleared only for the calibration, and the original CR_CPM value is
                // written back afterwards. If CalibrateHSC throws, the restore is skipped.
                tmp &= ~ClockPowerManagementFlags.HSC_DIV;
                Write((ushort)ConfigurationRegisterAddress.CR_CPM, ToByteParam(tmp));

                CalibrateHSC();

                // The threshold lies halfway between the nominal 7.733248 MHz and 3.86624 MHz
                // clocks. Anything above it maps to an 8 MHz guess, and anything else to 4 MHz.
                if (HCC > (7.733248E6 + 3.86624E6) / 2)
                {
                    // we likely have a 7.733248MHz internal clock as source
                    GuessedHSOFrequency = 8000000u;
                }
                else
                {
                    // we likely have a 3.86624MHz internal clock as source
                    GuessedHSOFrequency = 4000000u;
                }

                Write((ushort)ConfigurationRegisterAddress.CR_CPM, ToByteParam(mem));
            }
            else
            {
                // An HCC below 2 is treated as never measured. The stored register is tried first,
                // and a full calibration runs only if that value is also below 2.
                if (HCC < 2)
                {
                    // force it
                    StatusResultRegister.SRR_HCC_VAL = Read(StatusResultRegisterAddress.SRR_HCC_VAL, 4).ToUInt32();
                    HCC = StatusResultRegister.SRR_HCC_VAL.HCCClock();
                }

                if (HCC < 2)
                {
                    CalibrateHSC();
                }

                // we have a 3rd internal clock value at 3.56MHz, but this setting had never been used in the past.
                // So there is no reason to check this range here.
                if (HCC > (7.733248E6 + 3.86624E6) / 2)
                {
                    // we likely have a 7.733248MHz internal clock as source
                    GuessedHSOFrequency = 8000000u;
                }
                else
                {
                    // we likely have a 3.86624MHz internal clock as source
                    GuessedHSOFrequency = 4000000u;
                }
            }
        }

        /// <summary>
        /// Calculates the vcc voltage in mini volt units.
        /// </summary>
        public double ReloadVCCVoltage()
        {
            Invoke(MeasureTaskRequestParams.EC_MT_REQ_VCC, timeout: 100);
            uint data = Read(StatusResultRegisterAddress.SRR_VCC_VAL, 4).ToUInt32();
            VCCVoltage = data.VCCVoltage();

            return VCCVoltage;
        }
        /// <summary>
        /// Clears the data conversion error bit from the system status register.
        /// </summary>
        public void ClearSystemStatusErrorFlag()
        {
            Invoke(ExecutableParams.EF_CLR, 0);
        }
        /// <summary>
        /// Clears the system reset bit from the system status register.
        /// </summary>
        public void ClearSystemStatusResetFlag()
        {
            Invoke(RemoteCommand.RC_RF_CLR, timeout: 0);
        }
        /// <summary>
        /// Releases the complete system from remote request.
        /// </summary>
        public void RemoteControlSystemInit()
        {
            Write((ushort)SpecialHandlingRegisterAddress.SHR_RC_RLS, ToByteParam(RemoteControlReleaseCodes.RC_RLS_2_SYSTEM));
            Write((ushort)SpecialHandlingRegisterAddress.SHR_RC, ToByteParam(RemoteControl.SYS_INIT));
        }
        /// <summary>
        /// Executes a remote reset to all configuration registers and the
        /// whole data pathway.
        /// </summary>
        /// <remarks>
        /// If the system is stoped and the remote reset was executed the system
        /// is waiting for the start of the task sequencer (TSQ_RUN) or the firmware
        /// recall (FWx_RR/FWx_RLS) command.
        /// </remarks>
        public void RemoteControlSystemReset()
        {
            Write((ushort)SpecialHandlingRegisterAddress.SHR_RC_RLS, ToByteParam(RemoteControlReleaseCodes.RC_RLS_2_SYSTEM));
            Write((ushort)SpecialHandlingRegisterAddress.SHR_RC, ToByteParam(RemoteControl.SYS_RST));
        }

        private bool PollFlag<T>(ref T flag, Enum target, Action updateAction = null , int numberOfTries = 3, int delay = 10) where T : Enum
        {
            // The post-decrement runs the body numberOfTries + 1 times, so the default of 3 means
            // four checks with 10 ms waits between them.
            while (numberOfTries-- >= 0)
            {
                if (updateAction != null)
                {
                    updateAction();
                }
                // The flag is passed by reference so that the values written by updateAction on
                // each pass are visible here.
                if (flag.HasFlag(target))
                {
                    return true;
                }
                pp.Sleep(delay);
            }

            return false;
        }

        #endregion
        #region High Speed Measurement

        /// <summary>
        /// Updates the internal results and returns the new state.
        /// </summary>
        /// <returns>
        /// Returns true if there were result updates, false otherwise.
        /// </returns>
        /// <remarks>
        /// Call this function until true is returned. This way you can be sure to have got
        /// all updated results classified in directly accessible results fields.
        /// 
        /// You only have to check every 10ms to get all results, as free measurement mode
        /// works smoothly on timer base. If you use the 'updateInternal' flag this value
        /// is even more improved, because the internally used thread is runs as high as
        /// possible to perform the check and updates internally.
        /// </remarks>
        public bool MeasurementUpdate()
        {
            if (MeasurementThread == null)
            {
                return InternalMeasurementUpdate();
            }

            // Manual updates would race the worker thread over ReadFDB and the shared buffers, so
            // this is allowed only when no internal thread exists.
            throw new InvalidOperationException("MeasurementUpdate must not be called manually when the measurement was stated with the 'UpdateInternal' flag");
        }

        private bool InternalMeasurementUpdate()
        {
            bool updated = false;

            byte[] data = ReadFDB();
            if (data != null)
            {
                bool tmUpdated = StatusResultRegister.SRR_FEP_STF.HasFlag(FrontendProcessingStatusFlags.TM_UPD);
                bool tofUpdated = StatusResultRegister.SRR_FEP_STF.HasFlag(FrontendProcessingStatusFlags.US_D_UPD)
                    || StatusResultRegister.SRR_FEP_STF.HasFlag(FrontendProcessingStatusFlags.US_TOF_EDGE)
                    || StatusResultRegister.SRR_FEP_STF.HasFlag(FrontendProcessingStatusFlags.US_TOF_UPD)
                    || StatusResultRegister.SRR_FEP_STF.HasFlag(FrontendProcessingStatusFlags.US_U_UPD);
                bool amAnyUpdated = StatusResultRegister.SRR_FEP_STF.HasFlag(FrontendProcessingStatusFlags.US_AM_UPD);
                bool amcAnyUpdated = StatusResultRegister.SRR_FEP_STF.HasFlag(FrontendProcessingStatusFlags.US_AMC_UPD);
                bool amUpdated = amAnyUpdated || amcAnyUpdated;

                #region Logging/Task Sequencer Synchronization

                // results are only read when temperature does not coincide with tof or am updates
                if (!(tofUpdated && tmUpdated) && !(amUpdated && tmUpdated))
                {
                    // if user likes to log results...
                    if(tmUpdated)
                    {
                        // we always might have tmUpdated
                        if (ConfigurationRegister.TM_MODE == TemperatureMeasurementMode.T4WireP1 || ConfigurationRegister.TM_MODE == TemperatureMeasurementMode.T4WireP2)
                        {
                            FrontendDataBufferTM2W.Read(data);
                            FrontendDataBufferTM4W.Read(data);
                        }
                        else
                        {
                            FrontendDataBufferTM2W.Read(data);
                        }
                    }
                    // tof
                    if (tofUpdated)
                    {
                        FrontendDataBufferTOF.Read(data);
                    }
                    // and of course we should have amUpdated
                    if (amUpdated)
                    {
                        FrontendDataBufferAM.Read(data, amAnyUpdated, amcAnyUpdated);
                    }

                    if (Logger.Enabled)
                    {
                        // there is no logging/task sequencer sync so we have to log
                        // the set of results
                        if (SyncLoggerToTaskSequencer == MCMSync.Disabled)
                        {
                            Logger.Row(this);
                        }
                        // when the tof and am values are valid...
                        else if(SyncLoggerToTaskSequencer == MCMSync.TOF && tofUpdated)
                        {
                            Logger.Row(this);
                        }
                        // OR is the temperature is valid (TS_NOC = 1) - don't use flag WA010339!
                        else if(SyncLoggerToTaskSequencer == MCMSync.TM && tmUpdated)
                        {
                            Logger.Row(this);
                        }
                    }
                }

                #endregion

                if (StatusResultRegister.SRR_FEP_STF.HasFlag(FrontendProcessingStatusFlags.HCC_UPD))
                {
                    HCC = StatusResultRegister.SRR_HCC_VAL.HCCClock();
                }
                updated = true;
            }

            // Status is reloaded at least every 2 seconds even when no data arrives, so the
            // lost-connection check below still runs.
            if ((DateTime.Now - LastReloadSystemStatus).TotalSeconds > 2)
            {
                ReloadSystemStatus();
            }

            // sometimes we get illegal system status, so double check that by polling the connection
            if ((byte)Status == 0 || Status == (SystemStatus.RAA_BUSY | SystemStatus.NOT_USED | SystemStatus.MT_REQ_CTR_L | SystemStatus.MT_REQ_CTR_H | SystemStatus.MCT_STATE | SystemStatus.COM_FAIL | SystemStatus.RST_FLAG | SystemStatus.ERR_FLAG))
            {
                if (pp.Type == PicoProgInterface.PicoProgInterfaceType.PicoProgLite)
                {
                    // try to hard reset the lite device
                    pp.Clear();
                    ReloadSystemStatus();
                    if (((byte)Status == 0 || Status == (SystemStatus.RAA_BUSY | SystemStatus.NOT_USED | SystemStatus.MT_REQ_CTR_L | SystemStatus.MT_REQ_CTR_H | SystemStatus.MCT_STATE | SystemStatus.COM_FAIL | SystemStatus.RST_FLAG | SystemStatus.ERR_FLAG)) && !pp.TestChipConnection(null))
                    {
                        // panic - we lost the chip - the user should exit?
                        Disconnected?.Invoke();
                    }
                }
                else
                {
                    if (!pp.TestChipConnection(null))
                    {
                        // panic - we lost the chip - the user should exit?
                        Disconnected?.Invoke();
                    }
                }
            }
            return updated;
        }

        #endregion
        #region Firmware
        /// <summary>
        /// Loads the code from a 'code.txt' file.
        /// </summary>
        /// <param name="path">The path of the 'code.txt'</param>
        /// <returns></returns>
        public byte[] LoadFirmwareUserCodeFile(string path)
        {
            List<byte> code = new List<byte>();
            var lines = File.ReadAllLines(path);
            foreach (var item in lines)
            {
                string s = item;
                // Text after "//" is dropped, and only the part after the first ":" on a line is
                // parsed. Lines without a colon are ignored.
                int commentIndex = s.IndexOf("//");
                if (commentIndex != -1)
                {
                    s = s.Substring(0, commentIndex);
                }
                int offsetIndex = s.IndexOf(":");
                if (offsetIndex != -1)
                {
                    s = s.Substring(offsetIndex + 1);
                    s = s.Trim();
                    s = s.Replace(" ", "");
                    if (s.Length > 0)
                    {
                        foreach (var _item in PicoProg.StringToByteArray(s))
                        {
                            code.Add(_item);
                        }
                    }
                }
            }

            // fix bytes
            int length = code.Count();
            byte[] newCode;
            // The result is always exactly SRR_FWU_RNG bytes long: longer code is cut off and
            // shorter code is padded with zeros. SRR_FWU_RNG must already be loaded for this to
            // work.
            if (length > StatusResultRegister.SRR_FWU_RNG)
            {
                newCode = code.Take((int)StatusResultRegister.SRR_FWU_RNG).ToArray();
            }
            else
            {
                long toAdd = StatusResultRegister.SRR_FWU_RNG - length;
                while (toAdd != 0)
                {
                    code.Add(0x00);
                    toAdd--;
                }
                newCode = code.ToArray();
            }
            return newCode;
        }

        /// <summary>
        /// Loads the data from a legacy 'data.dat' file that can be generated with legacy V4 software.
        /// </summary>
        /// <param name="path">An file path to a reagular stream text file.</param>
        /// <returns>Returns a byte array containing the all data.</returns>
        public byte[] LoadFirmwareUserDataFile(string path)
        {
            List<byte> data = new List<byte>();

            var lines = File.ReadAllLines(path);

            // check file format
            if (!lines[0].Contains("FW_DATA_CONTENT"))
            {
                throw new TelneViaUsbException(TelneViaUsbException.ErrorCode.INVALID_FIRMWARE_DATA_FILE);
            }

            foreach (var item in lines.Skip(1))
            {
                string l = item.Trim().ToLower();
                if (l.IndexOf("equal") == 0)
                {
                    // Exactly 8 hex digits are taken after the first "0x", giving 4 bytes per
                    // equal line. A shorter value throws.
                    l = l.Substring((l.IndexOf("0x") + 2), 8);
                    foreach (var _item in PicoProg.StringToByteArray(l))
                    {
                        data.Add(_item);
                    }
                }
            }

            // then take the first bytes, rest is cut
            int bytes = 30 * 16; // 480 bytes

            if (data.Count() > bytes)
            {
                return data.Take(bytes).ToArray();
            }
            return data.ToArray();
        }

        /// <summary>
        /// Recall FW Data from custom flash memory. Has to be called after
        /// connecting the device and before commit() if a non volatile firmware
        /// data is attended. Situally called after any write() call with 'RAM only'
        /// flag.
        /// </summary>
        public void RecallFirmwareData()
        {
            Write((ushort)SpecialHandlingRegisterAddress.SHR_RC_RLS, ToByteParam(RemoteControlReleaseCodes.RC_RLS_1_FIRMWARE));
            Write((ushort)SpecialHandlingRegisterAddress.SHR_RC, ToByteParam(RemoteControl.FWD_RECALL));
        }

        /// <summary>
        /// Recall FW Code from custom flash memory.
        /// </summary>
        public void RecallFirmwareCode()
        {
            Write((ushort)SpecialHandlingRegisterAddress.SHR_RC_RLS, ToByteParam(RemoteControlReleaseCodes.RC_RLS_1_FIRMWARE));
            Write((ushort)SpecialHandlingRegisterAddress.SHR_RC, ToByteParam(RemoteControl.FWC_RECALL));
        }
        
        public uint CalcFirmwareChecksum(byte[] data)
        {
            uint checksum = 0;
            foreach (byte b in data)
            {
                // This is a plain byte sum in a uint. For example, bytes 0x01, 0xFF and 0x10 give
                // 0x110. It wraps only after about 16 million bytes of 0xFF.
                checksum += b;
            }
            return checksum;
        }

        private void PrepareFirmwareProcedure()
        {
            // Set FWU_SET to a value smaller or equal to the memory range of the firmware update memory. Make sure that all other FWU_* configuration fields are matching
            Invoke(RemoteCommand.RC_SYS_RST, timeout: 1);

            ConfigurationRegister.IsDirty = true;
            SpecialHandlingRegister.IsDirty = true;

            // Additionally there may be better safe to stop the internal measurement first before doing chance to the setup.
            Invoke(RemoteCommand.RC_IF_CLR);
            // Furthermore we have to disable the watchdog
            DisableWatchdog();

            // Clear Write TOF/USM/TMM single result-buffers, Allow read/write access to SHR-registers, Clear IRQ_FLAG (service), RAA_BUSY state shall exit
            Write((ushort)ConfigurationRegisterAddress.CR_ARITH, ToByteParam(0x40100000));
            // Stop USM measurement by command/abort a running measurement
            Write((ushort)ConfigurationRegisterAddress.CR_MRG_TS, ToByteParam(4096));
            // Clear RAA_BUSY Flag only (service)
            Invoke(RemoteCommand.RC_BM_REQ, timeout: 1);
            // The default value of MeasureTaskRequestParams sends an empty measure-task request.
            Invoke(default(MeasureTaskRequestParams), timeout: 1);
            // Clear all system flags (service)
            Invoke(ExecutableParams.IF_CLR | ExecutableParams.EF_CLR | ExecutableParams.FES_CLR, 10);
            // Clear update firmware source flags (service)
            Invoke(RemoteCommand.RC_RF_CLR);
            // Enable TRANS & CHKSUM FNS interrupt
            Write((ushort)ConfigurationRegisterAddress.CR_IEH, ToByteParam(
                InterruptErrorhandlingFlags.EF_EN_NVM_FWCU_ERR
                | InterruptErrorhandlingFlags.EF_EN_NVM_FWDU_ERR
                | InterruptErrorhandlingFlags.EF_EN_NVM_FWA_ERR
                | InterruptErrorhandlingFlags.EF_EN_CPU_ERR
                | InterruptErrorhandlingFlags.IRQ_EN_TRANS_FNS
                | InterruptErrorhandlingFlags.IRQ_EN_CHKSUM_FNS
                ));
            Invoke(RemoteCommand.RC_BM_RLS);
        }
        
        /// <summary>
        /// Writes the firmware into the AS6031. 'code' or 'data' can be left empty, to just store the client data part.
        /// </summary>
        /// <param name="code">
        /// The firmware code part, which might be left empty. The maximum size is 32 x 15 (480 bytes)
        /// </param>
        /// <param name="data">
        /// The firmware data part, which might be left empty.
        /// </param>
        /// <param name="withLock">
        /// If true the firmware code and data areas (memory) are locked. Existing
        /// firmware is *not* overwritten!
        /// <div class='alert alert-danger' role='alert'>
        /// This is an one way operation, it can't be undone!
        /// </div>
        /// </param>
        /// <returns>
        ///  The checksum calculation test result after writing and resetting the data.
        /// </returns>
        public FirmwareChecksumTestResult WriteFirmware(byte[] code, byte[] data, bool withLock)
        {
            uint codeChecksum = 0;
            uint dataChecksum = 0;
            
            // first check sizes
            StatusResultRegister.Reload();
            // The size check uses the full code image, including its header. The first 32 bytes
            // are then dropped, and the rest is written starting at offset 32.
            if (code != null)
            {
                if(code.Length > StatusResultRegister.SRR_FWU_RNG)
                {
                    throw new TelneViaUsbException(TelneViaUsbException.ErrorCode.INVALID_FIRMWARE_CODE);
                }
                // remove 32byte head
                code = code.Skip(32).ToArray();
            }
            // The data part is limited to 472 bytes. Bytes 0 and 1 of the data area hold the code
            // and data checksums, and the user data starts at offset 2.
            if (data != null && data.Length > 472)
            {
                throw new TelneViaUsbException(TelneViaUsbException.ErrorCode.INVALID_FIRMWARE_DATA);
            }
            if (code == null && data == null)
            {
                throw new TelneViaUsbException(TelneViaUsbException.ErrorCode.INVALID_FIRMWARE_OPERATION,
                    $"Both, code and data, are empty wich is not allowed here. Use ::{nameof(DeleteFirmware)}() to delete the firmware.");
            }
            // Locking needs both parts, because the lock command stores code and data together and
            // cannot be undone afterwards.
            if (( code == null || data == null) && withLock)
            {
                throw new TelneViaUsbException(TelneViaUsbException.ErrorCode.INVALID_FIRMWARE_OPERATION,
                    $"If '{nameof(withLock)}'==true, both, code and data, must be not null as well.");
            }

            // clear system needed for this task
            PrepareFirmwareProcedure();

            // request data
            RecallFirmwareData();
            // request code
            if (code != null)
            {
                RecallFirmwareCode();
            }

            // wait for FW_TRANS_FNS though this will be done already by recall fw code/data
            if (
                    !PollFlag(
                        ref StatusResultRegister._SRR_IRQ_FLAG,
                        InterruptFlags.FW_TRANS_FNS, 
                        StatusResultRegister.Reload
                        )
                )
            {
                throw new TelneViaUsbException(TelneViaUsbException.ErrorCode.COMMUNICATION_FALIED_FIRMWARE_TRANSACTION_FAILED);
            }

            // write code
            if (code != null)
            {
                pp.Write((ushort)FirmwareCodeMemory.FWC_ADD, 32, code, 65535);
                codeChecksum = CalcFirmwareChecksum(code);
                pp.Write((ushort)FirmwareDataUserMemory.FWD_ADD, 0, ToByteParam(codeChecksum), 65535);
                // The checksum is computed over the code without its 32-byte header, which is
                // exactly the data written to the chip.
                pp.Sleep(200);
            }

            // write data
            if (data != null)
            {
                pp.Write((ushort)FirmwareDataUserMemory.FWD_ADD, 2, data, 65535);
                pp.Sleep(200);

                dataChecksum = CalcFirmwareChecksum(data);
                pp.Write((ushort)FirmwareDataUserMemory.FWD_ADD, 1, ToByteParam(dataChecksum), 65535);
            }

            // fine tune data
            Write((ushort)SpecialHandlingRegisterAddress.SHR_RC_RLS, ToByteParam(RemoteControlReleaseCodes.RC_RLS_1_FIRMWARE), 65535);

            // determine type of request
            if (withLock)
            {
                Write((ushort)SpecialHandlingRegisterAddress.SHR_RC, ToByteParam(RemoteControl.FW_STORE_LOCK), 65535);
            }
            else if (data == null)
            {
                Write((ushort)SpecialHandlingRegisterAddress.SHR_RC, ToByteParam(RemoteControl.FWC_STORE), 65535);
            }
            else if (code == null)
            {
                Write((ushort)SpecialHandlingRegisterAddress.SHR_RC, ToByteParam(RemoteControl.FWD_STORE), 65535);
            }
            else
            {
                Write((ushort)SpecialHandlingRegisterAddress.SHR_RC, ToByteParam(RemoteControl.FW_STORE_ALL), 65535);
            }

            // request data
            RecallFirmwareData();
            // request code
            if (code != null)
            {
                RecallFirmwareCode();
            }

            return TestFirmwareChecksumInternal(codeChecksum, dataChecksum);
        }
        /// <summary>
        /// Clears the customer firmware data storage and firmware code area.
        /// </summary>
        /// <returns>
        /// The checksum calculation test result after writing and resetting the data.
        /// </returns>
        public FirmwareChecksumTestResult DeleteFirmware()
        {
            PrepareFirmwareProcedure();
            // fine tune data
            Write((ushort)SpecialHandlingRegisterAddress.SHR_RC_RLS, ToByteParam(RemoteControlReleaseCodes.RC_RLS_1_FIRMWARE));

            // issue erease command
            Write((ushort)SpecialHandlingRegisterAddress.SHR_RC, ToByteParam(RemoteControl.FW_ERASE));

            // Zero is passed as the expected checksum for both parts, which is the result an
            // erased area should give.
            return TestFirmwareChecksumInternal(0u, 0u);

        }

        /// <summary>
        /// Lets the chip check its firmware areas against the checksums stored in firmware data
        /// words 0 and 1 (RC_FW_CHKSUM), and compares those stored checksums with the ones written,
        /// where one was written (not 0).
        /// </summary>
        private FirmwareChecksumTestResult TestFirmwareChecksumInternal(uint codeChecksum, uint dataChecksum)
        {
            FirmwareChecksumTestResult ret = FirmwareChecksumTestResult.OK;

            Invoke(ExecutableParams.IF_CLR, 1);
            Invoke(RemoteCommand.RC_FW_CHKSUM);
            if (!PollFlag(ref StatusResultRegister._SRR_IRQ_FLAG, InterruptFlags.CHKSUM_FNS, StatusResultRegister.Reload))
            {
                throw new TelneViaUsbException(TelneViaUsbException.ErrorCode.COMMUNICATION_FALIED_FIRMWARE_TRANSACTION_FAILED);
            }

            GeneralPurposeOut gpo = Read(SpecialHandlingRegisterAddress.SHR_GPO, 4).ToEnum<GeneralPurposeOut>(0);
            if (gpo.HasFlag(GeneralPurposeOut.FWCU_CS_ERR)) ret |= FirmwareChecksumTestResult.FWCU_CS_ERR;
            if (gpo.HasFlag(GeneralPurposeOut.FWDU_CS_ERR)) ret |= FirmwareChecksumTestResult.FWDU_CS_ERR;

            byte[] stored = pp.Read((ushort)RemoteCommand.RC_FWD_RD, 0, 8);
            if (codeChecksum != 0 && stored.ToUInt32(0) != codeChecksum) ret |= FirmwareChecksumTestResult.CODE_CHECKSUM_MISMATCH;
            if (dataChecksum != 0 && stored.ToUInt32(4) != dataChecksum) ret |= FirmwareChecksumTestResult.DATA_CHECKSUM_MISMATCH;

            return ret;
        }

        #endregion
    }
}
