/*
 * Bindable model for the help panel: whether help is shown and the help text, each setter going
 * through the base class's SetProperty.
 */
using TelviTia.Data;

namespace TelneVia.UFM02Dashboard.Models
{
    public class HelpInfo : BindableBase
    {
        private bool showHelp;
        public bool ShowHelp
        {
            get => showHelp;
            set => SetProperty(ref showHelp, value);
        }

        private string text;
        public string Text
        {
            get => text;
            set => SetProperty(ref text, value);
        }
    }
}
