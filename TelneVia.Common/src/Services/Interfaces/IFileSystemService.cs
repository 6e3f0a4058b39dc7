/*
 * Declares the contract for finding preset configuration files and keeping a list of recently used
 * ones. The recent files are returned as an ObservableCollection so that bound views can follow
 * changes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TelneVia.Common.Services.Interfaces
{
    public interface IFileSystemService
    {
        IList<string> GetPresetConfigurationFiles();
        IList<string> InitializePresetConfigurationFiles();
        ObservableCollection<string> GetRecentConfigurationFiles(string recentFileDir);
        /// <summary>
        /// Unlike GetRecentConfigurationFiles, this method lets callers omit the directory.
        /// </summary>
        ObservableCollection<string> InitializeRecentConfigurationFiles(string recentFileDir = "");
        void AddRecentConfigurationFile(string path);
        void ClearRecentConfigurationFiles();
    }
}
