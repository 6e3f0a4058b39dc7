/*
 * Wraps a HidLibrary device and sends report traffic along one of two paths, chosen by FastMode.
 * With FastMode off, reads and writes go through the library's own calls. With it on, they go
 * straight to kernel32 ReadFile and WriteFile on the device's read and write handles. The fast
 * path opens the device if the handle it needs is still zero. Its failures come back as false or
 * null instead of exceptions.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using HidLibrary;

namespace TelneVia.Usb.Hid {
    public class HID {

        protected HidDevice device;

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool WriteFile([In] IntPtr hFile, Byte[] lpBuffer,
            [In] uint nNumberOfBytesToWrite, out uint lpNumberOfBytesWritten,
            [In] ref NativeOverlapped lpOverlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool ReadFile([In] IntPtr hFile, IntPtr lpBuffer,
            [In] uint nNumberOfBytesToRead, out uint lpNumberOfBytesRead,
            [In] ref NativeOverlapped lpOverlapped);


        /// <summary>
        /// Enables fast mode, data get passed through via file system directly to endpoints
        /// Works only when the USB device supports reading and writing with the ReadFile and WriteFile API
        /// </summary>
        public Boolean FastMode { get; set; }

        public HID(HidDevice device) {
            this.device = device;
        }

        /// <summary>
        /// The result may be null when FastMode is on, because FastRead returns null on failure.
        /// </summary>
        public virtual byte[] Read(int timeout = 100) {
            if(!FastMode)
                return device.Read(timeout).Data;
            return FastRead();
        }

        public virtual void Write(byte[] data, int timeout = 100) {
            if (FastMode)
                FastWrite(data);
            else
                device.Write(data, timeout);
        }

        public Boolean WriteFeatureData(byte[] data) {
            return device.WriteFeatureData(data);
        }

        /// <summary>
        /// Reads feature data
        /// </summary>
        /// <param name="reportId">reportId corresponding to the HID Report Descriptor</param>
        /// <returns></returns>
        public byte[] ReadFeatureData(byte reportId = 0) {
            byte[] data;
            device.ReadFeatureData(out data, reportId);
            return data;
        }

        /// <summary>
        /// reads the string descriptor
        /// </summary>
        /// <returns>Decoded string, trailing null characters removed</returns>
        public string ReadSerialNumber() {
            byte[] res;
            device.ReadSerialNumber(out res);
            // Decodes the bytes as UTF-16 little-endian and trims trailing NUL characters, so zero
            // padding in res does not end up in the string.
            return Encoding.Unicode.GetString(res).TrimEnd('\0');
        }

        public Boolean FastWrite(byte[] data) {
            try {
                if (device.WriteHandle == IntPtr.Zero)
                    device.OpenDevice();

                uint bc;
                // The buffer is always OutputReportByteLength long: longer data is cut off and
                // shorter data is zero-padded, so with length 65 and 10 data bytes, bytes 10 to 64
                // are zero.
                var length = device.Capabilities.OutputReportByteLength;
                byte[] buffer = new byte[length];
                Array.Copy(data, buffer, Math.Min(data.Length, length));
                NativeOverlapped n = new NativeOverlapped();
                return WriteFile(device.WriteHandle, buffer, (uint)buffer.Length, out bc, ref n);
            }
            catch {
                // Any exception, including one from OpenDevice, is reported as false.
                return false;
            }
        }

        public byte[] FastRead() {
            byte[] res = null;
            var length = device.Capabilities.InputReportByteLength;
            // The buffer is allocated before the try block, so the finally block frees it on every
            // path, including exceptions.
            IntPtr buffer = Marshal.AllocHGlobal(length);
            try {
                if (device.ReadHandle == IntPtr.Zero)
                    device.OpenDevice();

                uint bc;
                NativeOverlapped n = new NativeOverlapped();
                if (ReadFile(device.ReadHandle, buffer, (uint)length, out bc, ref n)) {
                    // The result is sized by bc, the byte count actually read, rather than by the
                    // report length.
                    res = new byte[bc];
                    Marshal.Copy(buffer, res, 0, (int)bc);
                }
                else
                    res = null;
            }
            catch (Exception) {
                res = null;
            }
            finally {
                Marshal.FreeHGlobal(buffer);
            }
            return res;
        }
    }
}
