/*
 * An exception whose Code property tells the library's failures apart, such as the chip type
 * mismatch raised when loading a session.
 */
using System;

namespace TelneVia.Usb
{
    public class TelneViaUsbException : Exception
    {
        public enum ErrorCode
        {
            NONE = 0x00,
            INVALID_CONFIGURATION_FILE = 0x01,
            INVALID_REMOTE_COMMAND_PARAM = 0x02,
            INVALID_FIRMWARE_FILE = 0x03,
            INVALID_FIRMWARE_DATA_FILE = 0x04,
            INVALID_FIRMWARE_OPERATION = 0x05,
            INVALID_FIRMWARE_CODE = 0x06,
            INVALID_FIRMWARE_DATA = 0x07,
            SESSION_CHIP_TYPE_MISMATCH = 0x08,
            COMPILE_FIRMWARE_FAILED = 0x09,
            
            /// <summary>
            /// Communication codes start at 100, and the ones after it count on as 101, 102 and
            /// 103.
            /// </summary>
            COMMUNICATION_FALIED = 100,
            COMMUNICATION_FALIED_DEVICE_NOT_OPEN,
            COMMUNICATION_FALIED_DEVICE_DISCONNECTED,
            COMMUNICATION_FALIED_FIRMWARE_TRANSACTION_FAILED,

            UNKNOWN = -1
        }
        public ErrorCode Code { get; private set; }
        public TelneViaUsbException() 
        {
            Code = ErrorCode.UNKNOWN;
        }
        /// <summary>
        /// The message is the enum name, for example "SESSION_CHIP_TYPE_MISMATCH".
        /// </summary>
        public TelneViaUsbException(ErrorCode code) : base(code.ToString())
        {
            Code = code;
        }
        public TelneViaUsbException(ErrorCode code, string message) : base(message)
        {
            Code = code;
        }

        /// <summary>
        /// These two constructors set no code, so Code stays 0, which is NONE, while the
        /// parameterless constructor sets UNKNOWN.
        /// </summary>
        public TelneViaUsbException(string message) : base(message) { }
        public TelneViaUsbException(string message, Exception inner) : base(message, inner) { }
    }
}
