/*
 * Keeps two lists of configuration file paths: the files found in the Presets folder, and a
 * newest-first list of recently used configurations saved one path per line in a data file. Each
 * Get method loads its list on first use and caches it in a property, while the Initialize methods
 * reload it. File system errors are logged rather than thrown, which leaves an empty or unchanged
 * list. AddRecentConfigurationFile and ClearRecentConfigurationFiles work on the cached recent
 * list, so one of the recent-list loaders must run before them.
 */
using TelviTia.Common.Utilities;
using TelviTia.Shepherd.Config;
using TelviTia.Shepherd.Logging;
using TelneVia.Common.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;

namespace TelneVia.Common.Services
{
    public class FileSystemService : IFileSystemService
    {
        // Constants and/or readonly variables
        protected readonly string PresetDirPath = Utils.getAbsolutePathFromRelative(PresetDirName);
        protected const string PresetDirName = "Presets";

        /// <summary>
        /// Not readonly: InitializeRecentConfigurationFiles can point it to another directory, and
        /// later saves and deletes then use that path.
        /// </summary>
        protected string RecentFilePath = Utils.getAbsolutePathFromRelative(RecentFileName);
        protected const string RecentFileName = "RecentConfigs.dat";

        // Properties
        protected IList<string> PresetConfigurationFiles { get; private set; }
        /// <summary>
        /// Observable so bindings see the inserts, removals and clears made by the methods below.
        /// </summary>
        protected ObservableCollection<string> RecentConfigurationFiles { get; private set; }

        // Interface Methods

        public IList<string> GetPresetConfigurationFiles()
        {
            // Only the first call reads the folder; files added later show up only after
            // InitializePresetConfigurationFiles is called again.
            return PresetConfigurationFiles ?? InitializePresetConfigurationFiles();
        }

        public ObservableCollection<string> GetRecentConfigurationFiles(string recentFileDir)
        {
            // recentFileDir matters only on the first call; once the list is cached, the argument
            // is ignored.
            return RecentConfigurationFiles ?? InitializeRecentConfigurationFiles(recentFileDir);
        }

        public IList<string> InitializePresetConfigurationFiles()
        {
            // Created before reading, so a missing or unreadable folder leaves an empty list
            // instead of null.
            PresetConfigurationFiles = new List<string>();

            try
            {
                var dir = new DirectoryInfo(PresetDirPath);

                // Iterate through all files in the preset directory and add them to a list
                foreach (var file in dir.GetFiles())
                {
                    PresetConfigurationFiles.Add(file.FullName);
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }

            return PresetConfigurationFiles;
        }

        public ObservableCollection<string> InitializeRecentConfigurationFiles(string recentFileDir = "")
        {
            try
            {
                // A blank argument keeps the current path; otherwise the file name is joined to
                // the directory, e.g. C:\Data gives C:\Data\RecentConfigs.dat.
                if (!string.IsNullOrWhiteSpace(recentFileDir)) RecentFilePath = Path.Combine(recentFileDir, RecentFileName);

                var recentFile = new FileInfo(RecentFilePath);

                // A missing file is not an error; the list stays as it was.
                if (recentFile.Exists)
                {
                    // Each successful read replaces the collection instance, so anything holding
                    // the previous collection no longer sees later changes.
                    RecentConfigurationFiles = new ObservableCollection<string>(File.ReadAllLines(recentFile.FullName, Encoding.UTF8));
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }

            // Creates an empty list only when none was loaded, so callers and the Add and Clear
            // methods always get a non-null collection.
            return RecentConfigurationFiles ?? (RecentConfigurationFiles = new ObservableCollection<string>());
        }

        public void AddRecentConfigurationFile(string path)
        {
            try
            {
                // Trimmed first so the duplicate check compares the cleaned path; a null path
                // throws here and is only logged.
                path = path.Trim();

                // A path already in the list is neither added again nor moved to the front; the
                // comparison is case-sensitive.
                if (!string.IsNullOrWhiteSpace(path) && !RecentConfigurationFiles.Contains(path))
                {
                    RecentConfigurationFiles.Insert(0, path);

                    // One entry is dropped per call: with a limit of 5 and 5 entries, inserting a
                    // sixth removes the oldest, at the end.
                    if (RecentConfigurationFiles.Count > Settings.MaxRecentConfigs)
                    {
                        RecentConfigurationFiles.RemoveAt(RecentConfigurationFiles.Count - 1);
                    }

                    // The whole list is rewritten after each change, newest first.
                    File.WriteAllLines(RecentFilePath, RecentConfigurationFiles.ToArray());
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }

        public void ClearRecentConfigurationFiles()
        {
            try
            {
                // The list is cleared before the file is deleted, so if deletion fails the file
                // still holds the old entries for the next load.
                RecentConfigurationFiles.Clear();
                File.Delete(RecentFilePath);
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }
    }
}
