/*
 * Tests the file-system service's preset and recent-configuration lists, and the localization
 * provider's lookup. The file-system test joins the "Shepherd" collection because it loads
 * process-wide settings through ShepherdTests.LoadSettings. It uses a Presets folder beside the
 * test binaries and a fresh temporary folder for the recent list, and deletes both at the end.
 */
using System;
using System.IO;
using System.Linq;
using System.Resources;
using TelneVia.Common.Localization;
using TelneVia.Common.Services;
using Xunit;

namespace TelneVia.Tests
{
    [Collection("Shepherd")]
    public class FileSystemServiceTests
    {
        [Fact]
        public void ListsPresetsAndKeepsNewestRecentFilesPersisted()
        {
            var presetDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Presets");
            // The GUID in "N" format (32 hex digits) gives each run its own folder, so no recent
            // list is left over from an earlier run.
            var recentDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(presetDir);
            Directory.CreateDirectory(recentDir);
            File.WriteAllText(Path.Combine(presetDir, "flow.cfg"), "");
            // Loaded before any service is created; the cap of 2 is what trims the four adds
            // below.
            ShepherdTests.LoadSettings("MaxRecentConfigs=2");
            try
            {
                var service = new FileSystemService();
                Assert.Equal(new[] { Path.Combine(presetDir, "flow.cfg") }, service.GetPresetConfigurationFiles());

                // The directory is passed before any file is added, because the add and clear
                // calls below take no directory.
                service.GetRecentConfigurationFiles(recentDir);
                foreach (var path in new[] { "a.cfg", "b.cfg", "c.cfg", "b.cfg" })
                    service.AddRecentConfigurationFile(path);
                // Adds of a, b, c, b give c then b: the re-added b counts as the newest, and the
                // cap of 2 drops a.
                Assert.Equal(new[] { "c.cfg", "b.cfg" }, service.GetRecentConfigurationFiles(recentDir));
                // A new instance reads the same list, so the list lives in the folder and not only
                // in memory.
                Assert.Equal(new[] { "c.cfg", "b.cfg" }, new FileSystemService().GetRecentConfigurationFiles(recentDir));

                service.ClearRecentConfigurationFiles();
                Assert.Empty(service.GetRecentConfigurationFiles(recentDir));
                Assert.Empty(new FileSystemService().GetRecentConfigurationFiles(recentDir));
            }
            finally
            {
                // Runs in finally, so both folders go even when an assertion fails.
                Directory.Delete(presetDir, true);
                Directory.Delete(recentDir, true);
            }
        }
    }

    public class LocalizationProviderTests
    {
        [Fact]
        public void LocalizeReturnsTheResourceTextOrTheKey()
        {
            LocalizationProvider.RegisterLocalizationResource(new ResourceManager("TelneVia.Tests.Resources.TestStrings", typeof(LocalizationProviderTests).Assembly));

            Assert.Equal("Amplitude measurement timeout", LocalizationProvider.Localize("AS6031.ErrorFlags.EF_AM_TMO"));
            // A key with no resource text comes back unchanged.
            Assert.Equal("AS6031.ErrorFlags.NOT_THERE", LocalizationProvider.Localize("AS6031.ErrorFlags.NOT_THERE"));
        }
    }
}
