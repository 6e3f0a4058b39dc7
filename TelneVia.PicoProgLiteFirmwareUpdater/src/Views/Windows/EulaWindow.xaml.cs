/*
 * Shows the license in a rich text box filled from an embedded RTF resource. If loading fails, it
 * opens the license file externally and logs the error. Accepting runs the view model's accept
 * command and then ends the dialog with a true result.
 */
using TelviTia.Shepherd.Logging;
using TelneVia.PicoProgLiteFirmwareUpdater.ViewModels.Interfaces;
using TelneVia.PicoProgLiteFirmwareUpdater.Properties;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;
using System.Linq.Expressions;

namespace TelneVia.PicoProgLiteFirmwareUpdater.Views.Windows
{
    /// <summary>
    /// Interaction logic for EulaWindow.xaml
    /// </summary>
    public partial class EulaWindow : Window
    {
        private IEulaWindowViewModel ViewModel { get => (IEulaWindowViewModel)DataContext; set => DataContext = value; }

        public EulaWindow(IEulaWindowViewModel viewModel)
        {
            InitializeComponent();
            try
            {
                // The resource is a string, so it is encoded as UTF-8 into an in-memory stream for
                // the RTF loader, and the using block disposes of that stream after loading.
                using (var rtfFile = new MemoryStream(Encoding.UTF8.GetBytes(TelneVia.PicoProgLiteFirmwareUpdater.Properties.Resources.LICENSE)))
                {
                    eulaDocument.Selection.Load(rtfFile, DataFormats.Rtf);
                }
            }
            catch (Exception e)
            {
                Process.Start(new ProcessStartInfo("LICENSE.rtf")); // fallback. shell-execute the license file with associated application
                Log.Exception(e);
            }
            ViewModel = viewModel;
        }

        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            this.ViewModel.AcceptLicenseCommand.Execute(null);
            this.DialogResult = true;
        }
    }
}
