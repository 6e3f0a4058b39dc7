using System;
using System.IO;
using System.Windows;
using TelneVia.UFM02Dashboard.ViewModels.Interfaces;
using TelviTia.Common.Utilities;
using TelviTia.Shepherd.Logging;

namespace TelneVia.UFM02Dashboard.Views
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
                // The licence text is the LICENSE.rtf next to the program.
                using (var rtfFile = File.OpenRead(Utils.getAbsolutePathFromRelative("LICENSE.rtf")))
                {
                    eulaDocument.Selection.Load(rtfFile, DataFormats.Rtf);
                }
            }
            catch (Exception e)
            {
                Log.Exception(e);
            }
            ViewModel = viewModel;
        }

        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            this.ViewModel.AcceptLicenseCommand.Execute(null);
            // Setting DialogResult closes the dialog and makes ShowDialog return true, which
            // signals acceptance.
            this.DialogResult = true;
        }
    }
}
