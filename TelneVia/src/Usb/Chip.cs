using TelviTia.Data;

namespace TelneVia.Usb
{
    /// <summary>
    /// UNKNOWN is -1, so it stays outside the zero-based values of the real chips.
    /// </summary>
    public enum ChipType
    {
        AS6031,AS6040,
        UNKNOWN = -1
    }
    /// <summary>
    /// Chip variants by their ChipType; the AS6031_001 is the AS6031.
    /// </summary>
    public static class ChipTypes
    {
        public const ChipType AS6031_001 = ChipType.AS6031;
    }
    public class Chip : ConnectableBindableBase
    {
        /// <summary>
        /// Subclasses set this field; Session uses it to tag session files and to check them on
        /// load.
        /// </summary>
        public ChipType ChipType = ChipType.UNKNOWN;
        protected PicoProgInterface pp;
        public PicoProgInterface PicoProgInterface { get { return pp; } }
        protected Chip(PicoProgInterface pp) { this.pp = pp; }
    }
}
