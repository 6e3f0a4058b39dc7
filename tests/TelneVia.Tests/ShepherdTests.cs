/*
 * Tests how the Shepherd settings file reaches Settings, and file logging after ShepherdLib.Init.
 * LoadSettings writes the given lines to a temporary file and hands it to SettingsManager. The
 * tests check comments, spacing, parsing and defaults, then that Log entries land in the file in
 * order.
 */
using System;
using System.IO;
using TelviTia.Shepherd;
using TelviTia.Shepherd.Config;
using TelviTia.Shepherd.Logging;
using Xunit;

namespace TelneVia.Tests
{
    /// <summary>
    /// Settings and Log are process-wide, so every test that sets them runs in this collection.
    /// </summary>
    [Collection("Shepherd")]
    public class ShepherdTests
    {
        internal static void LoadSettings(params string[] lines)
        {
            var path = Path.GetTempFileName();
            File.WriteAllLines(path, lines);
            SettingsManager.AddSettingsFile(path);
            // The file is deleted at once, yet later asserts read the values, so they are taken in
            // during AddSettingsFile.
            File.Delete(path);
        }

        [Fact]
        public void SettingsFileValuesReachSettings()
        {
            // Lines starting with # or ;, the blank line, and the spaces around key and value are
            // all passed over.
            LoadSettings("# comment", "", "; comment", " SingleInstance = true", "Language=de-DE", "MaxRecentConfigs=7",
                "AllowDummyDevice=True", "DefaultStoreDataFolder=measurements");

            Assert.True(Settings.SingleInstance);
            Assert.Equal("de-DE", Settings.Language);
            Assert.Equal(7, Settings.MaxRecentConfigs);
            Assert.True(Settings.AllowDummyDevice);
            Assert.Equal("measurements", Settings.DefaultStoreDataFolder);
        }

        [Fact]
        public void BlankOrUnparsableValuesGiveTheDefaults()
        {
            // "yes" and "1" are not read as true, "many" is not a number, and empty or blank
            // values fall back to the defaults "default", 5 and "data".
            LoadSettings("SingleInstance=yes", "Language=", "MaxRecentConfigs=many", "AllowDummyDevice=1", "DefaultStoreDataFolder= ");

            Assert.False(Settings.SingleInstance);
            Assert.Equal("default", Settings.Language);
            Assert.Equal(5, Settings.MaxRecentConfigs);
            Assert.False(Settings.AllowDummyDevice);
            Assert.Equal("data", Settings.DefaultStoreDataFolder);
        }

        [Fact]
        public void LogWritesToTheLogFileAfterInit()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            try
            {
                // The path has no extension; the log is written to path + ".log".
                ShepherdLib.Init(useFileRolling: false, useLogFile: true, useDebugWriter: false, path);
                Log.Info("first entry");
                Log.Exception(new InvalidOperationException("second entry"));

                var lines = File.ReadAllLines(path + ".log");
                Assert.Contains("[INFO] first entry", lines[0]);
                Assert.Contains("second entry", lines[1]);
            }
            finally
            {
                // Logging is set back to no log file before that file is deleted, even when an
                // assertion fails.
                ShepherdLib.Init(useFileRolling: false, useLogFile: false, useDebugWriter: false, null);
                File.Delete(path + ".log");
            }
        }
    }
}
