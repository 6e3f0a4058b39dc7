/*
 * Runs the firmware update of a PicoProg Lite by starting an STM32 programmer command-line tool as
 * a child process and reading its text output. The update command goes through a chain of steps:
 * confirm the update, confirm going on without a Lite, switch a selected Lite to bootloader mode,
 * let the tool check for exactly one matching bootloader device, pick a file, accept a nonstandard
 * file name, then download. During the download an event handler appends each output line to
 * downloadOutput and updates the progress properties, and the result is classified from that
 * collected text afterwards. A second command runs a driver install batch file elevated. All waits
 * block the thread that runs the command.
 */
using TelviTia.Common.Utilities;
using TelviTia.Shepherd.Logging;
using TelneVia.Common.Commands;
using TelneVia.Common.Services.Interfaces;
using TelneVia.PicoProgLiteFirmwareUpdater.Localization;
using TelneVia.PicoProgLiteFirmwareUpdater.Models;
using TelneVia.PicoProgLiteFirmwareUpdater.Services.Interfaces;
using TelneVia.PicoProgLiteFirmwareUpdater.ViewModels.Interfaces;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using static TelneVia.Usb.PicoProgInterface;

namespace TelneVia.PicoProgLiteFirmwareUpdater.ViewModels
{
    public class MainWindowViewModel : PicoProgViewModelBase, IMainWindowViewModel
    {
        /// <summary>
        /// Last percentage parsed from the tool's output during a download; ResetStates sets it
        /// back to 0.
        /// </summary>
        private int firmwareDownloadProgress;
        /// <summary>
        /// Set by the output handler when the 'Download in Progress:' line arrives and cleared at
        /// 'File download complete' or by ResetStates.
        /// </summary>
        private bool isFirmwareDownloadStarted;
        private DelegateCommand updateFirmwareCommand;
        private DelegateCommand installStm32DriverCommand;

        public string Title
        {
            get { return AppTitle + " v" + AppVersion; }
        }

        public int FirmwareDownloadProgress
        {
            get { return this.firmwareDownloadProgress; }
            set { this.SetProperty(ref this.firmwareDownloadProgress, value); }
        }
        
        public bool FirmwareDownloadStarted
        {
            get { return this.isFirmwareDownloadStarted; }
            set { this.SetProperty(ref this.isFirmwareDownloadStarted, value); }
        }        

        /// <summary>
        /// Created on first access; CanUpdatePicoProgLiteFirmware decides whether bound controls
        /// are enabled.
        /// </summary>
        public DelegateCommand UpdateFirmwareCommand => updateFirmwareCommand ?? (updateFirmwareCommand = 
            new DelegateCommand(ExecuteUpdatePicoProgLiteFirmwareCommand, CanUpdatePicoProgLiteFirmware));

        public DelegateCommand InstallStm32DriverCommand => installStm32DriverCommand ?? (installStm32DriverCommand =
            new DelegateCommand(ExecuteInstallStm32DriverCommand));

        protected bool IsPicoProgLite => PicoProgInterface?.Type == PicoProgInterfaceType.PicoProgLite;

        /// <summary>
        /// Resolved through Utils on every read, so each existence check and process start uses a
        /// freshly built path.
        /// </summary>
        protected string Stm32ProgrammerCliPath => Utils.getAbsolutePathFromRelative(Path.Combine("3rdParty", "STM32", "STM32_Programmer", "STM32_Programmer_CLI.exe"));

        protected INotificationService NotificationService { get; private set; }
        protected IDialogService DialogService { get; private set; }
        
        // collect firmware upload output
        private string downloadOutput = "";

        public MainWindowViewModel(IPicoProgService picoProgService, IAssemblyInfoService assemblyInfoService,
            INotificationService notificationService, IDialogService dialogService) : base(picoProgService, assemblyInfoService)
        {
            NotificationService = notificationService;
            DialogService = dialogService;
            // Reading the property creates the command, and raising CanExecuteChanged makes bound
            // controls evaluate the predicate against the device the base constructor has just
            // set.
            UpdateFirmwareCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// The base updates PicoProgInterface first, so the predicate sees the new device when it
        /// is evaluated again.
        /// </summary>
        protected override void OnDeviceChanged(object sender, EventArgs e)
        {
            base.OnDeviceChanged(sender, e);
            UpdateFirmwareCommand.RaiseCanExecuteChangedDispatched();
        }

        /// <summary>
        /// True for no device, a dummy or a Lite, so an update can start without a connected Lite;
        /// any other device type disables it.
        /// </summary>
        private bool CanUpdatePicoProgLiteFirmware()
        {
            if (PicoProgInterface == null || PicoProgInterface.Type == PicoProgInterfaceType.PicoProgDummy ||
                                             PicoProgInterface.Type == PicoProgInterfaceType.PicoProgLite)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Called at the start and end of the update command and again before each download, so
        /// neither progress nor output carries over from an earlier run.
        /// </summary>
        private void ResetStates()
        {
            FirmwareDownloadProgress = 0;
            FirmwareDownloadStarted = false;
            downloadOutput = "";
        }

        /// <summary>
        /// Starts the driver batch file through cmd and blocks until it exits; a missing file or a
        /// start failure is only logged, and the user gets no notification.
        /// </summary>
        private void ExecuteInstallStm32DriverCommand()
        {
            string bootloaderBatPath = Path.Combine("3rdParty", "STM32", "DFU_Driver", "STM32Bootloader.bat");
            bootloaderBatPath = Utils.getAbsolutePathFromRelative(bootloaderBatPath);

            if(File.Exists(bootloaderBatPath))
            {
                // The runas verb asks Windows to start cmd elevated, and the quotes keep a path
                // with spaces as a single argument to /C.
                ProcessStartInfo procInfo = new ProcessStartInfo()
                {
                    FileName = "cmd.exe",
                    Verb = "runas",
                    Arguments = "/C \"" + bootloaderBatPath + "\""
                };
                try
                {
                    using Process installDriverProc = new Process() { StartInfo = procInfo };
                    bool started = installDriverProc.Start();
                    Log.Info($"STM32 driver install process started: {started}");
                    installDriverProc.WaitForExit();
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                    Log.Error(bootloaderBatPath);
                }
            }
            else
            {
                Log.Error($"File not found: {bootloaderBatPath}");
            }

        }

        private void ExecuteUpdatePicoProgLiteFirmwareCommand()
        {
            ResetStates();

            bool updateRequested = DialogService.Confirm(Strings.DialogPicoProgLiteFwUpdateMessage,
                Strings.DialogPicoProgLiteFwUpdateTitle, MessageBoxButton.YesNo, MessageBoxImage.Question,
                MessageBoxResult.Yes, MessageBoxResult.No);

            if (updateRequested)
            {
                // With a Lite selected, the second question is skipped; otherwise the user must
                // confirm going on without one.
                bool continueWithoutProgLite = IsPicoProgLite || DialogService.Confirm(
                    Strings.DialogPicoProgLiteFwUpdateNoDeviceMessage, Strings.DialogPicoProgLiteFwUpdateTitle,
                    MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.Yes, MessageBoxResult.No);

                if (continueWithoutProgLite)
                {
                    // The command can execute only while a Lite is selected, so the switch to
                    // bootloader mode is attempted only then.
                    if (EnablePicoProgLiteBootloaderCommand.CanExecute(null))
                    {
                        EnablePicoProgLiteBootloaderCommand.Execute(null);
                        // Blocks for five seconds, so the bootloader check below runs that long
                        // after the switch request.
                        Thread.Sleep(5000);
                    }

                    // The check also runs when no switch was requested, so a bootloader device
                    // that the tool already lists is accepted.
                    if (IsSingleBootloaderDeviceDetected())
                    {
                        string fwPath = DialogService.OpenFile(Strings.DialogLoadPicoProgLiteFirmwareTitle, Strings.DialogLoadPicoProgLiteFirmwareFilter);
                        // An empty or whitespace path, as from a cancelled dialog, ends the
                        // command without a download or notification.
                        if (!string.IsNullOrWhiteSpace(fwPath))
                        {
                            try
                            {
                                if (File.Exists(fwPath))
                                {
                                    // Only the file name is checked; a name that fails the pattern
                                    // needs one more confirmation.
                                    bool isValidFirmware = IsValidFirmwareFilename(Path.GetFileName(fwPath));
                                    bool updateFirmware = isValidFirmware || DialogService.Confirm(
                                        Strings.DialogPicoProgLiteFwUpdateInvalidFilenameMessage, Strings.DialogPicoProgLiteFwUpdateTitle,
                                        MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.Yes, MessageBoxResult.No);

                                    if (updateFirmware)
                                    {
                                        FirmwareUpdateResult result = DownloadFirmware(fwPath);

                                        // Success shows a success notice, a failure before erasing
                                        // shows a warning, and a failure after erasing shows an
                                        // error.
                                        switch (result)
                                        {
                                            case FirmwareUpdateResult.Success:
                                                NotificationService.Success(Strings.DialogPicoProgLiteFwUpdateResultSuccess, Strings.DialogPicoProgLiteFwUpdateTitle);
                                                break;

                                            case FirmwareUpdateResult.NotErasedNotWritten:
                                                NotificationService.Warning(Strings.DialogPicoProgLiteFwUpdateResultNotErased, Strings.DialogPicoProgLiteFwUpdateTitle);
                                                break;

                                            case FirmwareUpdateResult.ErasedButNotWritten:
                                                NotificationService.Error(Strings.DialogPicoProgLiteFwUpdateResultErased, Strings.DialogPicoProgLiteFwUpdateTitle);
                                                break;
                                        }
                                    }
                                }
                                else
                                {
                                    Log.Error($"File not found: {fwPath}");
                                }
                            }
                            catch(Exception ex)
                            {
                                // Exceptions from the file checks, the dialog or the notifications
                                // are logged, and the command still ends with ResetStates.
                                Log.Exception(ex);
                            }
                            
                        }

                    }
                    else
                    {
                        // Shown when the tool is missing, fails to run, or does not report exactly
                        // one matching device.
                        NotificationService.Error(Strings.DialogPicoProgLiteFwUpdateNoBootloaderMessage, Strings.DialogPicoProgLiteFwUpdateTitle);
                    }
                }
            }

            // Clears progress and the collected output whichever branch ran.
            ResetStates();
        }

        /// <summary>
        /// Example: 'PicoProgLITE_FW_V1.3.bin' passes, while 'picoproglite_fw_v1.3.bin' fails
        /// because StartsWith and EndsWith compare case-sensitively.
        /// </summary>
        private bool IsValidFirmwareFilename(string filename)
        {
            return !string.IsNullOrWhiteSpace(filename) &&
                    filename.StartsWith("PicoProgLITE_FW_V") &&
                    filename.EndsWith(".bin");
        }

        /// <summary>
        /// Runs the tool with '-l usb' and waits for it to exit. It returns true only when the
        /// output holds both the given Device ID line and a count of exactly one device in DFU
        /// mode; a missing tool, a start failure or any other output gives false.
        /// </summary>
        private bool IsSingleBootloaderDeviceDetected()
        {
            if (File.Exists(Stm32ProgrammerCliPath))
            {
                ProcessStartInfo procInfo = new ProcessStartInfo()
                {
                    FileName = Stm32ProgrammerCliPath,
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    RedirectStandardOutput = true
                };
                try
                {
                    procInfo.Arguments = "-l usb";
                    using Process checkProcess = new Process() { StartInfo = procInfo };
                    bool started = checkProcess.Start();
                    Log.Info($"PicoProgLite FW Update bootloader check started: {started}");
                    // Reading all output before WaitForExit keeps the child from blocking on a
                    // full output pipe while this thread waits for it to end.
                    string result = checkProcess.StandardOutput.ReadToEnd();
                    checkProcess.WaitForExit();

                    if (result.Contains("Device ID              : 0x0448") && result.Contains("Total number of available STM32 device in DFU mode: 1"))
                    {
                        return true;
                    }

                }
                catch(Exception ex)
                {
                    Log.Exception(ex);
                    Log.Error(Stm32ProgrammerCliPath + " " + procInfo.Arguments);
                    return false;
                }
            }
            else
            {
                Log.Error($"File not found: {Stm32ProgrammerCliPath}");
            }

            return false;
        }

        /// <summary>
        /// Writes the file through the tool over USB with verification and classifies the outcome
        /// from the collected output. A missing tool or file, or a start failure, counts as
        /// NotErasedNotWritten.
        /// </summary>
        private FirmwareUpdateResult DownloadFirmware(string fwPath)
        {
            ResetStates();
            if(File.Exists(Stm32ProgrammerCliPath) && File.Exists(fwPath))
            {
                ProcessStartInfo procInfo = new ProcessStartInfo()
                {
                    FileName = Stm32ProgrammerCliPath,
                    Arguments = "-c port=usb1 pid=0xdf11 vid=0x0483 -d \"" + fwPath + "\" 0x08000000 -v",
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                };
                try
                {
                    using Process downloadProcess = new Process() { StartInfo = procInfo };
                    // Attached before Start and BeginOutputReadLine, so the handler receives every
                    // line from the first one.
                    downloadProcess.OutputDataReceived += FirmwareUpdateOutputHandler;
                    bool started = downloadProcess.Start();
                    Log.Info($"PicoProgLite FW Update started: {started}");
                    downloadProcess.BeginOutputReadLine();
                    // The parameterless WaitForExit also waits for the asynchronous output events
                    // to finish, so downloadOutput is complete before the checks below.
                    downloadProcess.WaitForExit();

                    // Success needs all three markers; failing that, the erase marker decides the
                    // result. Example: output with the erase line and 'File download complete' but
                    // no verification line gives ErasedButNotWritten.
                    if (downloadOutput.Contains("File download complete") &&
                        downloadOutput.Contains("Device name : STM32F07x") &&
                         downloadOutput.Contains("Download verified successfully"))
                    {
                        return FirmwareUpdateResult.Success;
                    }

                    if (downloadOutput.Contains("erasing sector 0000 @: 0x08000000 done"))
                    {
                        return FirmwareUpdateResult.ErasedButNotWritten;
                    }

                    return FirmwareUpdateResult.NotErasedNotWritten;
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                    Log.Error(Stm32ProgrammerCliPath + " " + procInfo.Arguments);
                    return FirmwareUpdateResult.NotErasedNotWritten;
                }

            }
            else
            {
                Log.Error($"File not found, either: {Stm32ProgrammerCliPath} or {fwPath}");
            }

            return FirmwareUpdateResult.NotErasedNotWritten;
        }

        /// <summary>
        /// Receives one output line per call and a null when the stream ends, which is skipped.
        /// Lines are appended without separators, so the checks in DownloadFirmware search the
        /// joined text.
        /// </summary>
        private void FirmwareUpdateOutputHandler(object sender, DataReceivedEventArgs e)
        {
            string newText = e.Data;
            if (newText != null)
            {
                downloadOutput += newText;
                // The flag is tested before this line is checked for the start marker, so the
                // 'Download in Progress:' line itself is never parsed for a percentage.
                if (FirmwareDownloadStarted)
                {
                    // The completion line stops progress tracking. Any other line sets the
                    // progress from the last number followed by '%', found by the right-to-left
                    // match: '12% ... 47%' gives 47. On a line with no such number the group is
                    // empty, TryParse fails and the progress keeps its value.
                    if (newText.Contains("File download complete"))
                    {
                        FirmwareDownloadStarted = false;    // skip progress
                    }
                    else if (int.TryParse(Regex.Match(newText, @"(\d+)\s*%", RegexOptions.RightToLeft).Groups[1].Value, out int percent))
                    {
                        FirmwareDownloadProgress = percent;
                    }
                }

                if (newText.Contains("Download in Progress:"))
                {
                    FirmwareDownloadStarted = true;
                }
            }
        }
    }
}
