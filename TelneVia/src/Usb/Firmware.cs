using System;
using System.Collections.ObjectModel;
using TelviTia.Data;

namespace TelneVia.Usb
{
    public partial class AS6031 : Chip
    {
        /// <summary>
        /// The user firmware of the chip, code and data, as kept with a session.
        /// </summary>
        public class FirmwareMemory
        {
            public FirmwareCodeMemory CodeUser { get; private set; } = new FirmwareCodeMemory();
            public FirmwareDataUserMemory DataUser { get; private set; } = new FirmwareDataUserMemory();
        }

        /// <summary>
        /// The firmware code area, byte addressed.
        /// </summary>
        public class FirmwareCodeMemory : BindableBase
        {
            /// <summary>
            /// The opcode that writes to the firmware code area.
            /// </summary>
            public const RemoteCommand FWC_ADD = RemoteCommand.RC_FWC_WR;
            private ObservableCollection<byte> data = new ObservableCollection<byte>();
            public ObservableCollection<byte> Data { get { return data; } set { SetProperty(ref data, value); } }
        }

        /// <summary>
        /// The firmware data area, in words of 4 bytes: word 0 holds the code checksum, word 1 the
        /// data checksum and the user data starts at word 2.
        /// </summary>
        public class FirmwareDataUserMemory : BindableBase
        {
            /// <summary>
            /// The opcode that writes to the firmware data area.
            /// </summary>
            public const RemoteCommand FWD_ADD = RemoteCommand.RC_FWD_WR;
            private ObservableCollection<FirmwareDataUserItem> data = new ObservableCollection<FirmwareDataUserItem>();
            public ObservableCollection<FirmwareDataUserItem> Data { get { return data; } set { SetProperty(ref data, value); } }

            public class FirmwareDataUserItem : BindableBase
            {
                private uint _value;
                private string _displayName;
                public uint Value { get { return _value; } set { SetProperty(ref _value, value); } }
                public string DisplayName { get { return _displayName; } set { SetProperty(ref _displayName, value); } }
            }
        }

        /// <summary>
        /// The outcome of a firmware checksum test; OK when no flag is set.
        /// </summary>
        [Flags]
        public enum FirmwareChecksumTestResult : uint
        {
            OK = 0,
            /// <summary>
            /// The chip found the code area not matching its stored checksum (SHR_GPO.FWCU_CS_ERR).
            /// </summary>
            FWCU_CS_ERR = 1 << 0,
            /// <summary>
            /// The chip found the data area not matching its stored checksum (SHR_GPO.FWDU_CS_ERR).
            /// </summary>
            FWDU_CS_ERR = 1 << 1,
            /// <summary>
            /// The stored code checksum differs from the one written.
            /// </summary>
            CODE_CHECKSUM_MISMATCH = 1 << 2,
            /// <summary>
            /// The stored data checksum differs from the one written.
            /// </summary>
            DATA_CHECKSUM_MISMATCH = 1 << 3
        }
    }
}
