/*
 * Bindable state of the connected PicoProg programmer and its chip, which the PicoProg service
 * fills after opening a device and clears on teardown. Every setter goes through SetProperty, so
 * bound views follow each field as it changes.
 */
using TelviTia.Data;
using TelneVia.Usb;

namespace TelneVia.UFM02Dashboard.Models
{
    public class PicoProgInfo : BindableBase
    {
        private bool isInitialized;
        public bool IsInitialized
        {
            get => isInitialized;
            set => SetProperty(ref isInitialized, value);
        }

        private bool isPicoProgDummy;
        public bool IsPicoProgDummy
        {
            get => isPicoProgDummy;
            set => SetProperty(ref isPicoProgDummy, value);
        }

        private string firmwareVersion;
        public string FirmwareVersion
        {
            get => firmwareVersion;
            set => SetProperty(ref firmwareVersion, value);
        }

        private string firmwarePath;
        public string FirmwarePath
        {
            get => firmwarePath;
            set => SetProperty(ref firmwarePath, value);
        }

        private ChipType chipType;
        public ChipType ChipType
        {
            get => chipType;
            set => SetProperty(ref chipType, value);
        }

        private PicoProgInterface.PicoProgInterfaceType interfaceType;
        public PicoProgInterface.PicoProgInterfaceType InterfaceType
        {
            get => interfaceType;
            set => SetProperty(ref interfaceType, value);
        }

        private PicoProgInterface.IoInterfaceType ioInterfaceType;
        public PicoProgInterface.IoInterfaceType IoInterfaceType
        {
            get => ioInterfaceType;
            set => SetProperty(ref ioInterfaceType, value);
        }

        /// <summary>
        /// Starts in the reset state, so a new instance reads as an uninitialized dummy with no
        /// chip or interface.
        /// </summary>
        public PicoProgInfo()
        {
            Reset();
        }

        /// <summary>
        /// Returns every field except FirmwarePath to its disconnected default. FirmwarePath
        /// survives, so a firmware file located once is reused on the next initialization.
        /// IsPicoProgDummy defaults to true, so a reset info reads as a dummy until a real device
        /// is opened.
        /// </summary>
        public void Reset()
        {
            IsInitialized = false;
            IsPicoProgDummy = true;
            FirmwareVersion = "";
            ChipType = ChipType.UNKNOWN;
            InterfaceType = PicoProgInterface.PicoProgInterfaceType.None;
            IoInterfaceType = PicoProgInterface.IoInterfaceType.Disconnected;
        }
    }
}
