/*
 * Control that carries an Image element in the Image dependency property, null by default, so
 * styles, templates or bindings can choose the image it holds.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelneVia.Common.Controls
{
    public class Icon: Control
    {
        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register("Image", typeof(Image), typeof(Icon), new FrameworkPropertyMetadata(null));

        public Image Image
        {
            set { SetValue(ImageProperty, value); }
            get { return (Image)GetValue(ImageProperty); }
        }
    }
}
