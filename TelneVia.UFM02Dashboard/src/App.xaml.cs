using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Markup;
using DryIoc;
using TelneVia.Common.Localization;
using TelneVia.Common.Services;
using TelneVia.Common.Services.Interfaces;
using TelneVia.UFM02Dashboard.Services;
using TelneVia.UFM02Dashboard.Services.Interfaces;
using TelneVia.UFM02Dashboard.ViewModels;
using TelneVia.UFM02Dashboard.ViewModels.Interfaces;
using TelneVia.UFM02Dashboard.Views;
using TelviTia.Common.Utilities;
using TelviTia.Shepherd;
using TelviTia.Shepherd.Config;
using TelviTia.Shepherd.Logging;

namespace TelneVia.UFM02Dashboard
{
	public partial class App : Application
	{
		private Container container;
		private string localStoragePath;

		public string ProjectFileName => Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName).Replace(".exe", "");

		private Container RegisterTypes()
		{
			var container = new Container();

			// Register Windows
			container.Register<EulaWindow>();
			container.Register<MainWindow>();
			container.Register<AboutWindow>();
			container.Register<ColorPaletteWindow>();

			// Register ViewModels
			container.Register<IEulaWindowViewModel, EulaWindowViewModel>();
			container.Register<IMainWindowViewModel, MainWindowViewModel>();
			container.Register<IAboutWindowViewModel, AboutWindowViewModel>();
			container.Register<IColorPaletteWindowViewModel, ColorPaletteWindowViewModel>();

			// Register Services; single instances, so all view models share one connection and
			// one help panel text.
			container.Register<IAssemblyInfoService, AssemblyInfoService>(Reuse.Singleton);
			container.Register<IPicoProgService, PicoProgService>(Reuse.Singleton);
			container.Register<IHelpService, HelpService>(Reuse.Singleton);
			container.Register<ISessionService, SessionService>(Reuse.Singleton);
			container.Register<IWindowService, WindowService>(Reuse.Singleton);
			container.Register<INotificationService, NotificationService>(Reuse.Singleton);
			container.Register<IDialogService, DialogService>(Reuse.Singleton);
			container.Register<IFileSystemService, FileSystemService>(Reuse.Singleton);

			return container;
		}

		private void OnApplicationStartup(object sender, StartupEventArgs e)
		{
			// The settings file must be loaded before any Settings value below is read.
			SettingsManager.AddSettingsFile("settings.txt");

			container = RegisterTypes();

			// Define local file storage
			var logsPath = "";
			try
			{
				localStoragePath = container.Resolve<IAssemblyInfoService>().GetLocalStoragePath();

				// Create the log and the data folders if they do not exist
				var fileStoragePath = Path.Combine(localStoragePath, "logs");
				Directory.CreateDirectory(fileStoragePath);
				Directory.CreateDirectory(Path.Combine(localStoragePath, Settings.DefaultStoreDataFolder));

				logsPath = Path.Combine(fileStoragePath, ProjectFileName);
			}
			catch (Exception)
			{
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
				FrameworkElement.LanguageProperty.OverrideMetadata(
					typeof(FrameworkElement),
					new FrameworkPropertyMetadata(
						XmlLanguage.GetLanguage(
							CultureInfo.CurrentCulture
								.IetfLanguageTag)));
			}

			// Binding the localization resources to the Localization
			LocalizationProvider.RegisterLocalizationResource(TelneVia.UFM02Dashboard.Localization.Strings.ResourceManager);

			// The EULA comes before the main window, so no adapter is opened until it is accepted;
			// closing the EULA dialog must not end the application.
			ShutdownMode = ShutdownMode.OnExplicitShutdown;
			if (!IsEulaAccepted())
			{
				Shutdown();
				return;
			}
			ShutdownMode = ShutdownMode.OnMainWindowClose;

			// Resolving the main window creates PicoProgService here on the UI thread, and its view
			// model connects to the first adapter.
			MainWindow = container.Resolve<MainWindow>();
			MainWindow.Show();
		}

		private bool IsEulaAccepted()
		{
			var eulaAgreement = Path.Combine(localStoragePath, "TelneVia.dat");
			var eulaAgreementTemp = Path.Combine(Path.GetTempPath(), "TelneVia.UFM02Dashboard.dat");

			// If the EULA has already been agreed to, don't show it again
			if (File.Exists(eulaAgreement) || File.Exists(eulaAgreementTemp))
				return true;

			// Otherwise, show the eula window
			var view = container.Resolve<EulaWindow>();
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
					File.WriteAllText(eulaAgreementTemp, timestamp);
				}

				return true;
			}

			// Otherwise shutdown
			return false;
		}
	}
}
