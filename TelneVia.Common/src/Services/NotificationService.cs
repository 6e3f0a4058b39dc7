/*
 * Shows messages through the WPF MessageBox, with Success, Warning and Error as shortcuts that
 * pick the icon and a default caption. Message text passes through SanitizeMessage, which turns
 * blank input into an empty string and cuts long text with an ellipsis. Exception builds its text
 * from optional lines before and after the exception message, limiting the exception part so the
 * total usually stays near 1024 characters.
 */
using TelneVia.Common.Services.Interfaces;
using System;
using System.Windows;

namespace TelneVia.Common.Services
{
    public class NotificationService : INotificationService
    {
        // Interface Methods
        public MessageBoxResult ShowMessage(string messageBoxText,
                                    string caption = "",
                                    MessageBoxButton button = MessageBoxButton.OK,
                                    MessageBoxImage icon = MessageBoxImage.None)
        {
            // Only the message text is sanitized; the caption is shown as given.
            return MessageBox.Show(
                SanitizeMessage(messageBoxText),
                caption,
                button,
                icon,
                MessageBoxResult.None,
                MessageBoxOptions.None
            );
        }

        public void Success(string message, string caption = "Success")
        {
            ShowMessage(message, caption, icon: MessageBoxImage.Information);
        }

        public void Warning(string message, string caption = "Warning")
        {
            ShowMessage(message, caption, icon: MessageBoxImage.Warning);
        }

        public void Error(string message, string caption = "Error")
        {
            ShowMessage(message, caption, icon: MessageBoxImage.Error);
        }

        public void Exception(Exception ex, string messagePre = "", string messagePost = "", string caption = "Error")
        {
            // Non-empty text before or after is separated from the exception message by a blank
            // line.
            messagePre = string.IsNullOrEmpty(messagePre) ? "" : messagePre + Environment.NewLine + Environment.NewLine;
            messagePost = string.IsNullOrEmpty(messagePost) ? "" : Environment.NewLine + Environment.NewLine + messagePost;

            // Prevent message from exceeding 1024 characters, the ellipsis of a cut message included
            var outputExMessageMaxLength = Math.Max(256, 1024 - 3 - (messagePre.Length + messagePost.Length));
            // With 100 characters of surrounding text the exception message keeps up to 1024 - 3 -
            // 100 = 921 characters; the limit never drops below 256, so long surrounding text can
            // push the total past 1024.
            var outputExMessage = SanitizeMessage(ex.Message, outputExMessageMaxLength);

            var message = messagePre + outputExMessage + messagePost;

            // Error sanitizes the combined text again with the 1024 default, so a total over that
            // is cut a second time.
            Error(message, caption);
        }

        // Protected methods
        protected string SanitizeMessage(string raw, int maxLength = 1024)
        {
            // Null and whitespace-only text both become an empty string.
            var outString = string.IsNullOrWhiteSpace(raw) ? "" : raw;

            if (outString.Length > maxLength)
            {
                // The ellipsis is appended after cutting, so a cut result is maxLength + 3
                // characters, e.g. 1027 with the default.
                outString = outString.Substring(0, maxLength);
                outString += "...";
            }
            return outString;
        }
    }
}
