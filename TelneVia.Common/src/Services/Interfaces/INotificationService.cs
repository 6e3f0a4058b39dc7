/*
 * Declares the contract for user-facing notifications. It covers success, warning and error
 * messages with default captions, exception reports with optional text before and after, and a
 * general message box that returns the user's choice.
 */
using System;
using System.Windows;

namespace TelneVia.Common.Services.Interfaces
{
    public interface INotificationService
    {
        void Success(string message, string caption = "Success");
        void Warning(string message, string caption = "Warning");
        void Error(string message, string caption = "Error");
        void Exception(Exception ex, string messagePre = "", string messagePost = "", string caption = "Error");
        MessageBoxResult ShowMessage(string messageBoxText, string caption = "", MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage icon = MessageBoxImage.None);
    }
}
