/*
 * Loads and saves chip sessions through the Session type and turns failures into return values
 * instead of exceptions. Load returns null when there is no chip or the user declines the
 * chip-type-mismatch retry. It returns false when the file is missing or any exception occurs,
 * which is logged, and otherwise returns the result of Session.Load. Save returns true only when
 * Session.Save returns without throwing. The All variants pass null settings, and the Config
 * variants pass one fixed SessionSettings with CR and SHR on and CMM and CFMM off.
 */
using System;
using System.IO;
using TelviTia.Shepherd.Logging;
using TelneVia.Usb;
using TelneVia.Common.Services.Interfaces;
using TelneVia.UFM02Dashboard.Localization;
using TelneVia.UFM02Dashboard.Services.Interfaces;
using static TelneVia.Usb.Session;
using System.Windows;

namespace TelneVia.UFM02Dashboard.Services
{
    /// <summary>
    /// Class implementing the ISessionService interface.
    /// </summary>
    public class SessionService : ISessionService
    {
        #region Properties

        private INotificationService NotificationService { get; }

        private IDialogService DialogService { get; }

        #endregion Properties

        #region Constructor

        public SessionService(INotificationService notificationService, IDialogService dialogService)
        {
            NotificationService = notificationService;
            DialogService = dialogService;
        }

        #endregion Constructor

        #region ISessionServices

        public bool? Load(Chip deviceInterface, string filePath, SessionSettings settings = null)
        {
            if (deviceInterface != null)
            {
                try
                {
                    if (File.Exists(filePath))
                    {
                        var session = new Session(deviceInterface, filePath, settings);

						try
						{
							// The first attempt passes false as the second argument; on a
							// chip-type mismatch the user is asked, and a Yes repeats the load
							// with true on the same Session object.
							return session.Load(null, false);
						}
						catch (TelneViaUsbException usbException)
						{
							if (usbException.Code == TelneViaUsbException.ErrorCode.SESSION_CHIP_TYPE_MISMATCH)
							{
								if (DialogService.Confirm(Strings.DialogLoadSessionChipTypeMismatchMessage, Strings.DialogLoadSessionChipTypeMismatchTitle, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes, MessageBoxResult.No))
								{
									return session.Load(null, true);
								}
								else
								{
									// null tells the caller the user declined, which keeps it
									// apart from false for a failed load.
									return null;
								}
							}
							else
							{
								// Any other USB error leaves this inner handler and lands in the
								// outer TelneViaUsbException catch below, which logs it and
								// returns false; the same holds for an error thrown by the retried
								// load.
								throw usbException;
							}
						}
					}
                    else
                    {
                        // The path is the format argument; a null path also ends here, because
                        // File.Exists returns false for null.
                        NotificationService.Error(string.Format(Strings.ErrorFileNotFoundMessage, filePath), Strings.ErrorFileNotFoundTitle);
                        return false;
                    }
                }
                catch(TelneViaUsbException e)
                {
                    Log.Exception(e);
                    return false;
                }
                catch (Exception e)
                {
                    Log.Exception(e);
                    return false;
                }
            }
            else
            {
                return null;
            }
        }

        public bool Save(Chip deviceInterface, string filePath, SessionSettings settings = null)
        {
            if (deviceInterface != null)
            {
                try
                {
                    // A new Session is built for each call, and the settings, including null, are
                    // handed to it as given.
                    new Session(deviceInterface, filePath, settings).Save();
                    return true;
                }
                catch (Exception e)
                {
                    Log.Exception(e);
                }
            }

            return false;
        }

        public bool? LoadAll(Chip deviceInterface, string filePath)
        {
            return Load(deviceInterface, filePath, null);
        }

        public bool SaveAll(Chip deviceInterface, string filePath)
        {
            return Save(deviceInterface, filePath, null);
        }

        public bool? LoadConfig(Chip deviceInterface, string filePath)
        {
			// Uses the same four flag values that SaveConfig builds.
			var sessionSettings = new SessionSettings
			{
                CR = true,
                SHR = true,
                CMM = false,
                CFMM = false
            };

			return Load(deviceInterface, filePath, sessionSettings);
        }

        public bool SaveConfig(Chip deviceInterface, string filePath)
        {
            var sessionSettings = new SessionSettings
            {
                CR = true,
                SHR = true,
                CMM = false,
                CFMM = false
            };

            return Save(deviceInterface, filePath, sessionSettings);
        }

        #endregion ISessionServices
    }
}
