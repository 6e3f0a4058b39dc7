/*
 * Gives subclasses change notification: SetProperty stores a value only when object.Equals finds
 * it differs, then raises PropertyChanged with the calling property's name, and the event's
 * handlers are kept out of serialization.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TelviTia.min.Data {
    [System.Serializable]
    public abstract class BindableBase : INotifyPropertyChanged {
        [field: System.NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null) {
            // A repeated value returns false and raises no event, so subclasses can use the result
            // to skip follow-up work.
            if (object.Equals(storage, value)) return false;
            storage = value;
            this.OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged( [CallerMemberName] string propertyName = null) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
