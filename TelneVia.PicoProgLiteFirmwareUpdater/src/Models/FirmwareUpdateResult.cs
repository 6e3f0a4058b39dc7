/*
 * Names the three outcomes of a firmware download: success, or failure with or without an erase.
 */
namespace TelneVia.PicoProgLiteFirmwareUpdater.Models
{
    enum FirmwareUpdateResult
    {
        Success,
        NotErasedNotWritten,
        ErasedButNotWritten
    }
}
