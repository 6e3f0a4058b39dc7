/*
 * A text box that writes its bound Text back to the binding source when Enter is pressed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace TelneVia.Common.Controls
{
    public class EnterUpdateTextBox : TextBox
    {
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                BindingExpression b = this.GetBindingExpression(TextBox.TextProperty);
                // When Text has no binding the expression is null, and nothing is updated.
                b?.UpdateSource();
            }
        }
    }
}
