/*
 * Makes any property change other than IsDirty mark this special-handling memory dirty before
 * handing the change to the base Memory setter, even when the value is unchanged.
 */
using System.Runtime.CompilerServices;

namespace TelneVia.Usb
{
    public partial class AS6031
    {
        public partial class SpecialHandlingRegisterMemory : Memory
        {
            protected override bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
            {
                if(propertyName != nameof(IsDirty))
                {
                    this.IsDirty = true;
                }

                return base.SetProperty(ref storage, value, propertyName);
            }
        }
    }
}
