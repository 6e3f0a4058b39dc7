/*
 * Implements I2cProtocol over an HID device by exchanging numbered reports: construction and Reset
 * push SMBus and GPIO configuration as feature reports, reads send a request plus a force-send
 * report and then collect DATA_READ_RESPONSE reports, and writes send one DATA_WRITE report.
 * Reads, status requests, Cancel and Reset serialize on a lock on the instance, while Write takes
 * none. The dirty counter is shared state: each locked read or status request raises it while
 * running, a read ending with the wrong byte count leaves it raised, and the next read or status
 * request then runs AutoClear before sending anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelneVia.Usb.Hid;
using TelviTia.min;

namespace TelneVia.Devices.Cp2112 {
    public class CP2112 : I2cProtocol {
        /// <summary>
        /// Report ID bytes placed at offset 0 of every report sent, and checked at offset 0 of
        /// reports read back.
        /// </summary>
        public enum ReportIDs : byte {
            RESET_DEVICE = 1,
            GET_SET_GPIO_CONFIGURATION = 2,
            GET_GPIO = 3,
            SET_GPIO = 4,
            GET_VERSION_INFORMATION = 5,
            GET_SET_SM_BUS_CONFIGURATION = 6,
            DATA_READ_REQUEST = 0x10,
            DATA_WRITE_READ_REQUEST = 0x11,
            DATA_READ_FORCE_SEND = 0x12,
            DATA_READ_RESPONSE = 0x13,
            DATA_WRITE = 0x14,
            TRANSFER_STATUS_REQUEST = 0x15,
            TRANSFER_STATUS_RESPONSE = 0x16,
            CANCEL_TRANSFER = 0x17,
            GET_SET_LOCK_BYTE = 0x20,
            GET_SET_USB_CONFIGURATION = 0x21,
            GET_SET_MANUFACTURING_STRING = 0x22,
            GET_SET_PRODUCT_STRING = 0x23,
            GET_SET_SERIAL_STRING = 0x24
        }
        /// <summary>
        /// Status byte found at offset 1 of DATA_READ_RESPONSE and TRANSFER_STATUS_RESPONSE
        /// reports.
        /// </summary>
        public enum ResponseStatus : byte {
            IDLE = 0x00,
            BUSY = 0x01,
            COMPLETE = 0x02,
            ERROR = 0x03
        }

        public static ushort DEVICE_VID = 0x10C4;
        public static ushort DEVICE_PID = 0xEA90;
        public static byte ENS_ID_ADDRESS = 0x00;

        HID device;

        /// <summary>
        /// Indicator that an active transfer is not done. This will indicator a new command to flush first by issuing cancelling and
        /// purging the read fifo
        /// </summary>
        int dirty = 0;
        /// <summary>
        /// When true, both reads also call AccurateSleep(1) between their request and the
        /// force-send report.
        /// </summary>
        public bool FastMode {
            get { return device.FastMode; }
            set { device.FastMode = value; }
        }
        /// <summary>
        /// Feeds the SMBus configuration report and gates ForceSendResponse: while it is 0x00,
        /// every read is followed by an explicit force-send report.
        /// </summary>
        byte AutoSendRead = 0x00; //0x00 = disabled, 0x01 = enabled 
        TimeScheduler ts = new TimeScheduler();

        /// <summary>
        /// Configuration is sent immediately, so a constructed instance has already written both
        /// feature reports.
        /// </summary>
        public CP2112(HID d) {
            this.device = d;
            Init();
        }

        /// <summary>
        /// Each multi-byte value is copied out of BitConverter in reverse order, so on
        /// little-endian hosts the most significant byte comes first. Reset reruns this.
        /// </summary>
        private void Init() {
            var speed = BitConverter.GetBytes((uint)100000);
            var slave = (byte)(0x02);
            var timeout = BitConverter.GetBytes((ushort)500);
            var retries = BitConverter.GetBytes((ushort)500);
            var noautosend = (byte)0x00; // disable
            var pullupdelay = BitConverter.GetBytes((ushort)100);

            byte[] SMBusConfiguration = new byte[] { (byte)ReportIDs.GET_SET_SM_BUS_CONFIGURATION, speed[3], speed[2], speed[1], speed[0], slave, AutoSendRead, 
                timeout[1], timeout[0], retries[1], retries[0], noautosend, pullupdelay[1], pullupdelay[0] };
            byte[] gpioConfiguration = new byte[] { (byte)ReportIDs.GET_SET_GPIO_CONFIGURATION, 0x1F, 0x00, 0x06, 0x00 };
            device.WriteFeatureData(SMBusConfiguration);
            device.WriteFeatureData(gpioConfiguration);
        }

        /// <summary>
        /// Gathers len bytes from consecutive DATA_READ_RESPONSE reports, where byte 2 says how
        /// many bytes after offset 3 are payload. It allows ten attempts and pauses with
        /// AccurateSleep(1) only before the tenth.
        /// </summary>
        private byte[] Read(ushort len) {
            List<byte> ret = new List<byte>(len);
            int retries = 10; //usually resolved on 2nd read attempt but..
            while (retries > 0) {
                retries--;
                if (retries == 0) {
                    ts.AccurateSleep(1);
                }
                byte[] cp = device.Read(100);
                if (cp != null && cp.Length > 2 && cp[0] == (byte)ReportIDs.DATA_READ_RESPONSE) {
                    byte reportlen = cp[2];
                    ret.AddRange(cp.Skip(3).Take(reportlen));
                    // BUSY gives back the attempt just used, so the loop continues for as long as
                    // BUSY keeps arriving. COMPLETE ends the loop. IDLE ends it only once exactly
                    // len bytes have arrived. Example: with len 4, IDLE reports carrying 2 and
                    // then 2 bytes end the loop after the second report.
                    switch ((ResponseStatus)cp[1]) {
                        case ResponseStatus.BUSY:
                            retries++;
                            break;
                        case ResponseStatus.COMPLETE:
                            retries = 0;
                            break;
                        case ResponseStatus.IDLE: // early exit?
                            if (ret.Count == len)
                                retries = 0;
                            break;
                        case ResponseStatus.ERROR:
                        default:
                            // The address did not answer: null tells callers and Probe so.
                            return null;
                    }
                } else {
                    // too many preliminary responses to recover from. trigger fake data
                    return new byte[len];
                }
            }
            // A short or overlong result marks the bridge as dirty, so the next locked operation
            // runs AutoClear first; the caller gets exactly len bytes, zero-filled when too few
            // arrived, or null after an error status.
            if (ret.Count != len) {
                dirty++;
                if (ret.Count > len)
                    return ret.Take(len).ToArray();
                else
                    return new byte[len];
            }
            return ret.ToArray();
        }

        /// <summary>
        /// When dirty is nonzero, sends two TRANSFER_STATUS_REQUEST reports. It then reads up to
        /// ten reports, discarding stale ones, until a TRANSFER_STATUS_RESPONSE reports IDLE. If
        /// none does, Reset reconfigures the device; its lock re-enters the caller's lock on the
        /// same instance.
        /// </summary>
        private void AutoClear() {
            if (dirty != 0) {
                //request the transfer status
                byte[] cancel = { (byte)ReportIDs.TRANSFER_STATUS_REQUEST, 0x01 };
                device.Write(cancel);
                device.Write(cancel);
                // purge read buffer
                int retries = 10; //usually resolved on 2nd read attempt but..
                while (retries > 0) {
                    byte[] cp = device.Read(100);
                    if (cp != null && cp.Length > 1 && cp[0] == (byte)ReportIDs.TRANSFER_STATUS_RESPONSE && cp[1] == (byte)ResponseStatus.IDLE)
                        break; // done
                    retries--;
                    ts.AccurateSleep(1); //absolute worst case
                }
                if (retries <= 0) {
                    this.Reset();
                }
            }
            // Cleared whether or not the drain succeeded, so one pass covers any number of earlier
            // failures.
            dirty = 0;
        }

        /// <summary>
        /// Does not run AutoClear or change dirty.
        /// </summary>
        public void Cancel() {
            lock (this) {
                byte[] cancel = { (byte)ReportIDs.CANCEL_TRANSFER, 0x01 };
                device.Write(cancel);
            }
        }

        /// <summary>
        /// Leaves dirty unchanged; when AutoClear calls this, dirty is cleared right after it
        /// returns.
        /// </summary>
        public override void Reset() {
            lock (this) {
                {
                    byte[] reset = { (byte)ReportIDs.RESET_DEVICE, 0x01 };
                    device.Write(reset);
                }
                // The bridge is given 1 ms after the reset report before Init resends the SMBus
                // and GPIO configuration, which a reset would otherwise leave at their
                // defaults.
                ts.AccurateSleep(1);
                Init();
            }
        }

        /// <summary>
        /// The 7-bit s_addr is shifted left one bit into the address byte, and len is placed from
        /// offset 2. Raising dirty before the request and lowering it afterward cancels out, so
        /// only the private Read's increment on a wrong count survives. An exception thrown in
        /// between also leaves dirty raised.
        /// </summary>
        public byte[] Read(byte s_addr, ushort len) {
            byte[] ret = null;
            lock (this) {
                AutoClear();
                dirty++;
                {
                    byte[] request1 = new byte[4];
                    request1[0] = (byte)ReportIDs.DATA_READ_REQUEST;
                    request1[1] = (byte)(s_addr << 1);
                    request1.InsertBytes(len, 2);
                    device.Write(request1);
                }
                if (FastMode)
                    ts.AccurateSleep(1); // workaround: give the sm bus some time to settle
                ForceSendResponse(len);
                ret = Read(len);
                if (ret != null && ret.Length != len) {
                    if (ret.Length < len)
                        Array.Resize(ref ret, len);
                    else {
                        // exceptions are very expensive
                        ret = null;
                    }
                }
                dirty--;
            }
            // Either len bytes or null, the latter after an error status.
            return ret;
        }
        /// <summary>
        /// Register read: one DATA_WRITE_READ_REQUEST carries t_addr at offset 5 with 1 at offset
        /// 4, and the rest of the 21 bytes stays zero. Otherwise it follows the same steps as the
        /// plain read.
        /// </summary>
        public override byte[] Read(byte s_addr, byte t_addr, ushort len) {
            byte[] ret = null;
            lock (this) {
                AutoClear();
                dirty++;
                {
                    byte[] request1 = new byte[21];
                    request1[0] = (byte)ReportIDs.DATA_WRITE_READ_REQUEST;
                    request1[1] = (byte)(s_addr << 1);
                    request1.InsertBytes(len, 2);
                    request1[4] = 1;
                    request1[5] = t_addr;
                    device.Write(request1);
                }
                if (FastMode)
                    ts.AccurateSleep(1); // workaround: give the sm bus some time to settle
                ForceSendResponse(len);
                ret = Read(len);
                if (ret != null && ret.Length != len) {
                    if (ret.Length < len) 
                        Array.Resize(ref ret, len);
                    else {
                        // exceptions are very expensive
                        ret = null;
                    }
                }
                dirty--;
            }
            return ret;
        }
        /// <summary>
        /// Sends len from offset 1 while AutoSendRead is 0x00. It takes no lock itself, so both
        /// reads call it inside their own lock, after the request.
        /// </summary>
        public void ForceSendResponse(ushort len) {
            if (AutoSendRead == 0x00) {
                byte[] request2 = new byte[3];
                request2[0] = (byte)ReportIDs.DATA_READ_FORCE_SEND;
                request2.InsertBytes(len, 1);
                device.Write(request2);
            }
        }

        /// <summary>
        /// Requests the current transfer status from the device. 
        /// </summary>
        public ResponseStatus TransferStatusRequest(uint retry = 10) {
            // Each try writes one TRANSFER_STATUS_REQUEST, reads one report and then waits with
            // ts.Sleep(10). The first valid non-BUSY status ends the loop. If every valid reply
            // was BUSY, the result is BUSY. With no valid reply, or a retry of 0, it stays ERROR.
            var ret = ResponseStatus.ERROR;
            lock (this) {
                AutoClear();
                dirty++;
                byte[] tsr = { (byte)ReportIDs.TRANSFER_STATUS_REQUEST, 0x01 };
                for (; retry > 0; retry--) {
                    device.Write(tsr);
                    var resp = device.Read(100);
                    if (resp != null && resp.Length >= 2 && resp[0] == (byte)ReportIDs.TRANSFER_STATUS_RESPONSE) {
                        ret = (ResponseStatus)resp[1];
                        if (ret != ResponseStatus.BUSY)
                            break;
                    }
                    ts.Sleep(10);
                }
                dirty--;
            }
            return ret;
        }

        /// <summary>
        /// Sends one 64-byte report without the lock, AutoClear or dirty. Byte 2 counts len plus
        /// the t_addr byte at offset 3, and data follows from offset 4.
        /// </summary>
        public override void Write(byte s_addr, byte t_addr, byte[] data, byte len = 60) {
            byte[] pkg = new byte[64];

            // The default len shrinks to a shorter array's length, so 3 data bytes give len 3 and
            // a count byte of 4. A len below 60 is kept as given.
            if (len >= 60 && data.Length < 60)
                len = (byte)data.Length;


            pkg[0] = (byte)ReportIDs.DATA_WRITE;
            pkg[1] = (byte)(s_addr << 1);
            pkg[2] = (byte)(len+1);
            pkg[3] = t_addr;
            pkg.InsertBytes(data, 4);

            device.Write(pkg);
        }
        /// <summary>
        /// Any non-null result counts as present, including zero-filled bytes returned after bad or
        /// short replies. Only an error status prompts a transfer-status query: IDLE or COMPLETE
        /// mean present, BUSY or ERROR mean absent, and any other byte falls through to true.
        /// </summary>
        public override bool Probe(byte s_addr) {
            var ret = Read(s_addr, 0x00, 0x01);
            if (ret == null) {
                switch (TransferStatusRequest()) {
                    case ResponseStatus.IDLE:
                        return true;
                    case ResponseStatus.BUSY:
                        return false;
                    case ResponseStatus.COMPLETE:
                        return true;
                    case ResponseStatus.ERROR:
                        return false;
                }
            }
            return true;
        }

        public override List<byte> Scan() {
            List<byte> ret = new List<byte>();
            // Covers 0x03 through 0x7F, 125 addresses. The loop ends when i reaches 0x80, so the
            // byte counter never wraps.
            for (byte i = 0x03; i <= 0x7F; i++) {
                if (Probe(i))
                    ret.Add(i);
            }
            return ret;
        }

        /// <summary>
        /// Sends no report and takes no lock.
        /// </summary>
        public override string ReadSerialNumber() {
            return device.ReadSerialNumber();
        }

    }
}
