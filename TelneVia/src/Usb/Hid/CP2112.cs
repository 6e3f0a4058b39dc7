/*
 * Talks to I2C chips through a CP2112 USB HID bridge by building HID reports. The constructor
 * writes SMBus and GPIO configuration feature reports before any transfer. Reads send a read or
 * write-read request, then a force-send request, then poll input reports until the status byte
 * ends the wait; writes send one data-write report. GetChipType uses these transfers to probe the
 * ENS160 ID register and, when asked, the ENS210 one. Every report goes through the HID wrapper
 * with a 100 ms timeout.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using TelneVia.Usb;
using System.Threading;

namespace TelneVia.Usb.Hid {
    public class CP2112 {
        public static UInt16 DEVICE_VID = 0x10C4;
        public static UInt16 DEVICE_PID = 0xEA90;
        /// <summary>
        /// Register sent ahead of every 2-byte ID read in GetChipType.
        /// </summary>
        public static byte ENS_ID_ADDRESS = 0x0000;

        public bool FastMode {
            get {
                return device.FastMode;
            }
            set {
                device.FastMode = value;
            }
        }

        private HID device;

        private TelviTia.min.TimeScheduler ts = new TelviTia.min.TimeScheduler();

        internal CP2112(HID d) {
            device = d;

            // Configure SMBus and GPIO

            byte[] serial_bitrate = BitConverter.GetBytes(100000);
            // The 100000 bit rate goes in most significant byte first; on a little-endian host
            // that is index 3 down to 0 of BitConverter's output.
            byte[] cmd_conf_serial = new byte[] {
                (byte)ReportIDs.GET_SET_SM_BUS_CONFIGURATION,
                serial_bitrate[3],
                serial_bitrate[2],
                serial_bitrate[1],
                serial_bitrate[0],
                0x02,
                0x00,
                0x01,
                0xf4,
                0x01,
                0xf4,
                0x00,
                0x00,
                0xFF
            };
            byte[] cmd_conf_gpio = new byte[] {
                (byte)ReportIDs.GET_SET_GPIO_CONFIGURATION,
                0x1F,
                0x00,
                0x06,
                0x00
            };

            // Both configuration reports go out as feature reports in the constructor, so every
            // instance is configured before its first read or write.
            device.WriteFeatureData(cmd_conf_serial);
            device.WriteFeatureData(cmd_conf_gpio);
        }

        /// <summary>
        /// Polls input reports until one ends the wait: null, empty or non-response data stops it,
        /// as do COMPLETE, ERROR and IDLE, while BUSY keeps it polling. Example: response [0x13,
        /// 0x02, 0x02, a, b, …] becomes [a, b]. Any stop other than COMPLETE returns null and
        /// prints a message.
        /// </summary>
        private byte[] Read() {
            byte[] output = null;
            bool loop = true;
            while (loop) {
                byte[] data = device.Read(100);
                if (data == null) break;
                if (data.Length == 0) break;
                if (data[0] != (byte)ReportIDs.DATA_READ_RESPONSE) break;
                ResponseStatus respStat = (ResponseStatus)data[1];
                switch (respStat) {
                    case ResponseStatus.COMPLETE:
                        output = data;
                        loop = false;
                        break;
                    case ResponseStatus.ERROR:
                        loop = false;
                        break;
                    case ResponseStatus.IDLE:
                        loop = false;
                        break;
                }
            }

            if (output != null) {
                byte len = output[2];
                // Byte 2 is the payload length; Take stops early if the report holds fewer bytes.
                output = output.Skip(3).Take(len).ToArray();
            } else {
                Console.WriteLine("read err");
            }

            return output;
        }

        public byte[] Read(byte s_addr, UInt16 len) {
            byte[] read_cmd = new byte[4];
            read_cmd[0] = (byte)ReportIDs.DATA_READ_REQUEST;
            // The 7-bit address is shifted left one bit into the 8-bit form carried in the report,
            // for example 0x52 becomes 0xA4.
            read_cmd[1] = (byte)(s_addr << 1);

            read_cmd.InsertBytes(len, 2);
            device.Write(read_cmd, 100);
            // In FastMode a short accurate wait of about 1 ms comes before the force-send request.
            if (FastMode) ts.AccurateSleep(1);
            ForceSendResponse(len);
            var r = Read();
            // The caller always gets exactly len bytes or null. A short reply is padded with
            // zeros, for example len 2 and reply [x] gives [x, 0], while a longer reply is
            // discarded as null.
            if (r != null && r.Length != len) {
                if (r.Length < len) Array.Resize(ref r, len);
                else {
                    r = null;
                }
            }
            return r;
        }

        /// <summary>
        /// Write-read form: the bytes of t_addr_16 are sent to the chip first, then len bytes are
        /// read back. Byte 4 holds their count and the bytes themselves start at offset 5 of the
        /// 21-byte report.
        /// </summary>
        public byte[] Read(byte s_addr, byte[] t_addr_16, UInt16 len) {
            byte[] read_cmd = new byte[21];
            read_cmd[0] = (byte)ReportIDs.DATA_WRITE_READ_REQUEST;
            read_cmd[1] = (byte)(s_addr << 1);
            read_cmd.InsertBytes(len, 2);
            read_cmd[4] = (byte)t_addr_16.Length;
            read_cmd.InsertBytes(t_addr_16, 5);

            device.Write(read_cmd, 100);
            if (FastMode) ts.AccurateSleep(1);
            ForceSendResponse(len);
            var r = Read();
            if (r != null && r.Length != len) {
                if (r.Length < len) Array.Resize(ref r, len);
                else {
                    r = null;
                }
            }
            return r;
        }

        /// <summary>
        /// Asks the bridge to return the read data it holds for a request of len bytes; both Read
        /// overloads call it right after their request.
        /// </summary>
        public void ForceSendResponse(UInt16 len) {
            byte[] cmd = new byte[3];
            cmd[0] = (byte)ReportIDs.DATA_READ_FORCE_SEND;
            cmd.InsertBytes(len, 1);
            device.Write(cmd, 100);
        }

        public void Write(byte s_addr, byte t_addr, byte[] data, byte len = 60) {
            byte[] write_cmd = new byte[64];
            // With the default len of 60, a shorter data array sets the length; for example 1 data
            // byte gives len 1, and byte 2 becomes 2 because it counts t_addr too.
            if (len >= 60 && data.Length < 60) {
                len = (byte)data.Length;
            }
            write_cmd[0] = (byte)ReportIDs.DATA_WRITE;
            write_cmd[1] = (byte)(s_addr << 1);
            write_cmd[2] = (byte)(len + 1);
            write_cmd[3] = t_addr;
            write_cmd.InsertBytes(data, 4);
            device.Write(write_cmd, 100);
        }

        public string ReadSerialNumber() {
            return device.ReadSerialNumber();
        }

        /// <summary>
        /// Builds a flag set: ENS160 is set when its ID register reads ChipTypeIdentifier.ENS160.
        /// ENS210 is probed only when enableEns210 is true; a result of UNKNOWN means no match or
        /// no reply.
        /// </summary>
        public ChipType GetChipType(bool enableEns210 = false) {
            ChipType chipType = ChipType.UNKNOWN;
            var deviceData = this.Read(I2CSlaveAddress.ENS160, new byte[] { ENS_ID_ADDRESS }, 2);
            if (deviceData != null && deviceData.ToUInt16(0) == ChipTypeIdentifier.ENS160) {
                chipType |= ChipType.ENS160;
            }
            if (enableEns210) {
                var device210Data = this.Read(I2CSlaveAddress.ENS210, new byte[] { ENS_ID_ADDRESS }, 2);
                if (device210Data != null && device210Data.ToUInt16(0) == ChipTypeIdentifier.ENS210) {
                    chipType |= ChipType.ENS210;
                } else if(device210Data != null) {
                    this.Write(I2CSlaveAddress.ENS210, 0x10, new byte[]{ 0x00});
                    Thread.Sleep(10);
                    device210Data = this.Read(I2CSlaveAddress.ENS210, new byte[] { ENS_ID_ADDRESS }, 2);
                    if (device210Data != null && device210Data.ToUInt16(0) == ChipTypeIdentifier.ENS210) {
                        this.Write(I2CSlaveAddress.ENS210, 0x10, new byte[] { 0x01 });
                        chipType |= ChipType.ENS210;
                    }
                }
            }
            return chipType;
        }

        /// <summary>
        /// Each value is the first byte of a report; the code here uses the configuration, data
        /// read, force-send, read-response and data-write IDs.
        /// </summary>
        public enum ReportIDs : byte {
            RESET_DEVICE = 0x01,
            GET_SET_GPIO_CONFIGURATION = 0x02,
            GET_GPIO = 0x03,
            SET_GPIO = 0x04,
            GET_VERSION_INFORMATION = 0x05,
            GET_SET_SM_BUS_CONFIGURATION = 0x06,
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
        /// Status byte at index 1 of a read response; the private Read keeps polling only while it
        /// is BUSY.
        /// </summary>
        public enum ResponseStatus : byte {
            IDLE = 0x00,
            BUSY = 0x01,
            COMPLETE = 0x02,
            ERROR = 0x03
        }
    }

    public class ChipTypeIdentifier {
        public static UInt16 ENS160 = 0x6001;
        public static UInt16 ENS210 = 0x1002;
    }

    /// <summary>
    /// 7-bit addresses, shifted left by the Read and Write methods when put into a report.
    /// </summary>
    public class I2CSlaveAddress {
        public static byte ENS160 = 0x52;
        public static byte ENS210 = 0x43;
    }
}
