/*
 * Starts the WPF application by loading settings, optionally refusing to run beside another copy,
 * setting up file logging under a folder in the user's documents, applying a configured culture,
 * and building a DryIoc container of windows, view models and services. The main window is shown
 * only once the EULA has been accepted. The order of steps matters: localStoragePath is set during
 * startup before IsEulaAccepted reads it, and the container must exist before any window is
 * resolved.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Markup;
using DryIoc;
using TelneVia.PicoProgLiteFirmwareUpdater.ViewModels;
using TelneVia.PicoProgLiteFirmwareUpdater.ViewModels.Interfaces;
using TelneVia.PicoProgLiteFirmwareUpdater.Views.Windows;
using TelviTia.Shepherd;
using TelviTia.Shepherd.Config;
using TelviTia.Shepherd.Logging;
using TelneVia.Common.Localization;
using TelviTia.Common.Utilities;
using TelneVia.Common.Services;
using System.Globalization;
using TelneVia.PicoProgLiteFirmwareUpdater.Services.Interfaces;
using TelneVia.PicoProgLiteFirmwareUpdater.Services;
using TelneVia.Common.Services.Interfaces;

namespace TelneVia.PicoProgLiteFirmwareUpdater
{
	public partial class App : Application
	{
		/// <summary>
		/// Kept in a field so the owned mutex stays referenced while the application runs.
		/// </summary>
		public Mutex singleInstanceMutex;

		private Container container;
		private string localStoragePath;

		/// <summary>
		/// Used as both the mutex name and the log file name, for example "Updater.exe" becomes
		/// "Updater"; every ".exe" in the name is removed.
		/// </summary>
		public string ProjectFileName => Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName).Replace(".exe", "");

		private bool IsSingleInstance()
		{
			// The out value is true only when this call created the named mutex, and false when
			// another process already holds that name.
			singleInstanceMutex = new Mutex(initiallyOwned: true, ProjectFileName, out var instanceCountOne);

			if (!instanceCountOne)
			{
				Log.Warning($"{ProjectFileName}.exe is already running, closing this new instance...");

				try
				{
					// Writing to the Windows event log can fail, for example for lack of
					// permissions, so failures are only logged.
					using var eventLog = new EventLog("Application") { Source = "Application" };
					eventLog.WriteEntry($"=== Tried to open {ProjectFileName}.exe, but it is already running, the second instance was closed. ===", EventLogEntryType.Warning, 101);
				}
				catch (Exception exception)
				{
					Log.Exception(exception);
				}

				// Shutdown only requests an exit, so the false return is what makes startup stop
				// early.
				Shutdown();
			}

			return instanceCountOne;
		}

		private Container RegisterTypes()
	    {
		    // Windows and view models use default reuse, so each Resolve builds a new one, while
		    // services are singletons shared by everything resolved.
		    var container = new Container();

			// Register Windows
		    container.Register<EulaWindow>();
		    container.Register<MainWindow>();
		    container.Register<AboutWindow>();

			// Register ViewModels
		    container.Register<IEulaWindowViewModel, EulaWindowViewModel>();
		    container.Register<IMainWindowViewModel, MainWindowViewModel>();
		    container.Register<IAboutWindowViewModel, AboutWindowViewModel>();

			// Register Services
		    container.Register<IAssemblyInfoService, AssemblyInfoService>(Reuse.Singleton);
			container.Register<IPicoProgService, PicoProgService>(Reuse.Singleton);
			container.Register<IWindowService, WindowService>(Reuse.Singleton);
			container.Register<INotificationService, NotificationService>(Reuse.Singleton);
		    container.Register<IDialogService, DialogService>(Reuse.Singleton);
		    container.Register<IFileSystemService, FileSystemService>(Reuse.Singleton);

			return container;
	    }

		private void OnApplicationStartup(object sender, StartupEventArgs e)
		{
		    // Must load first, because SingleInstance and Language are read from it right after.
		    SettingsManager.AddSettingsFile("settings.txt");
		    if (Settings.SingleInstance)
			{
				if (!IsSingleInstance())
					return;
			}

			// Define local file storage
			var logsPath = "";
			try
			{
				// Determine path to logs
				var appGuid = Assembly.GetEntryAssembly().GetCustomAttribute<AssemblyTitleAttribute>().Title;
				// Example of the resulting folder: Documents\<assembly title>\logs, with the log
				// file named after ProjectFileName.
				var personalDirPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				localStoragePath = Path.Combine(personalDirPath, appGuid);
				
				// Create directory if it dor not exist
				var fileStoragePath = Path.Combine(localStoragePath, "logs");
				if (!Directory.Exists(fileStoragePath))
					Directory.CreateDirectory(fileStoragePath);

				// Checked again so logsPath is set only when the folder really exists; otherwise
				// it stays empty.
				if (Directory.Exists(fileStoragePath))
					logsPath = Path.Combine(fileStoragePath, ProjectFileName);
			}
			catch (Exception)
			{
				// Any failure falls back to a relative "log" path.
				logsPath = "log";
			}

			ShepherdLib.Init(useFileRolling: false, useLogFile: true, useDebugWriter: true, logsPath);

			// Setting current culture from the language setting
			if (Settings.Language != "default")
			{
				var ci = new CultureInfo(Settings.Language);
				Thread.CurrentThread.CurrentCulture = ci;
				Thread.CurrentThread.CurrentUICulture = ci;
				CultureInfo.DefaultThreadCurrentCulture = ci;
				CultureInfo.DefaultThreadCurrentUICulture = ci;
				// WPF allows this metadata override only once per type, which holds because
				// startup runs once, and it makes XAML formatting follow the chosen culture.
				FrameworkElement.LanguageProperty.OverrideMetadata(
					typeof(FrameworkElement),
					new FrameworkPropertyMetadata(
						XmlLanguage.GetLanguage(
							CultureInfo.CurrentCulture
								.IetfLanguageTag)));
			}

			// Binding the localization resources to the Localization
			LocalizationProvider.RegisterLocalizationResource(TelneVia.PicoProgLiteFirmwareUpdater.Localization.Strings.ResourceManager);

			container = RegisterTypes();

			// Initial view resolving & showing
			var view = container.Resolve<MainWindow>();
			// Assigned before the EULA check because that method minimizes and hides this window.
			MainWindow = view;

			if (!IsEulaAccepted())
			{
				Shutdown();
				return;
			}

			MainWindow.Show();
			MainWindow.WindowState = WindowState.Normal;
		}

		private void OnApplicationExit(object sender, ExitEventArgs args)
		{

		}
		
		private bool IsEulaAccepted()
		{
			// Acceptance is recorded only by a marker file, found in local storage or in the temp
			// folder, that holds a Unix timestamp.
			var eulaAgreement = Path.Combine(localStoragePath, "TelneVia.dat");
			var eulaAgreementTemp = Path.Combine(Path.GetTempPath(), "TelneVia.dat");

			// If the EULA has already been agreed to, don't show it again
			if (File.Exists(eulaAgreement) || File.Exists(eulaAgreementTemp))
				return true;

			// Otherwise, show the eula window
			MainWindow.WindowState = WindowState.Minimized;
			MainWindow.Show();
			MainWindow.Hide();

			var view = container.Resolve<EulaWindow>();
			// ShowDialog returns a nullable bool, and only true counts as agreement; false or null
			// means declined.
			var viewResult = view.ShowDialog();

			if (viewResult == true)
			{
				// When agreed, save setting to not show the window next time
				var timestamp = Utils.getUnixTimestamp().ToString();

				try
				{
					File.WriteAllText(eulaAgreement, timestamp);
				}
				catch (Exception exception)
				{
					Log.Exception(exception);
					// Falls back to the temp folder, which the existence check above also accepts.
					File.WriteAllText(eulaAgreementTemp, timestamp);
				}

				return true;
			}

			// Otherwise shutdown
			return false;
		}
	}
}
