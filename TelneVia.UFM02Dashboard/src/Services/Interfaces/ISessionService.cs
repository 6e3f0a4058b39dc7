using TelneVia.Usb;
using static TelneVia.Usb.Session;

namespace TelneVia.UFM02Dashboard.Services.Interfaces
{
    /// <summary>
    /// Loads and saves a chip's session files: everything, or only the configuration.
    /// </summary>
    public interface ISessionService
    {
        bool? Load(Chip deviceInterface, string filePath, SessionSettings settings = null);
        bool Save(Chip deviceInterface, string filePath, SessionSettings settings = null);
        bool? LoadAll(Chip deviceInterface, string filePath);
        bool SaveAll(Chip deviceInterface, string filePath);
        bool? LoadConfig(Chip deviceInterface, string filePath);
        bool SaveConfig(Chip deviceInterface, string filePath);
    }
}
