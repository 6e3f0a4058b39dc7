/*
 * Label that focuses its Target when clicked, before the normal mouse handling; with no Target
 * only the base handling runs.
 */
using System.Windows.Input;

namespace TelneVia.Common.Controls
{
    public class FocusLabel : System.Windows.Controls.Label
    {
        public FocusLabel()
        {
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            Target?.Focus();
            base.OnMouseDown(e);
        }
    }
}
