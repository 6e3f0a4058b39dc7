using System;
using System.Windows;
using System.Windows.Input;

namespace TelneVia.Common.Commands
{
    /// <summary>
    /// An ICommand that runs a parameterless action, with an optional can-execute check.
    /// </summary>
    public class DelegateCommand : DelegateCommand<object>
    {
        public DelegateCommand(Action execute)
            : this(execute, null)
        {
        }

        public DelegateCommand(Action execute, Func<bool> canExecute)
            : base(parameter => execute(), canExecute == null ? (Func<object, bool>)null : parameter => canExecute())
        {
        }
    }

    /// <summary>
    /// An ICommand that runs an action on its parameter of type T (a value type such as an enum
    /// too; a null parameter then becomes default(T)). The can-execute check is read again when
    /// RaiseCanExecuteChanged is called and whenever WPF requeries its commands.
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> execute;
        private readonly Func<T, bool> canExecute;
        private EventHandler canExecuteChanged;

        public DelegateCommand(Action<T> execute)
            : this(execute, null)
        {
        }

        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                canExecuteChanged += value;
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                canExecuteChanged -= value;
                CommandManager.RequerySuggested -= value;
            }
        }

        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute(ToParameter(parameter));
        }

        public void Execute(object parameter)
        {
            execute(ToParameter(parameter));
        }

        public void RaiseCanExecuteChanged()
        {
            canExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises CanExecuteChanged on the UI thread: queued to the application's dispatcher when
        /// called from another thread, raised at once on the UI thread or when there is no
        /// application.
        /// </summary>
        public void RaiseCanExecuteChangedDispatched()
        {
            var dispatcher = Application.Current?.Dispatcher;

            if (dispatcher != null && !dispatcher.CheckAccess())
            {
                dispatcher.BeginInvoke(new Action(RaiseCanExecuteChanged));
            }
            else
            {
                RaiseCanExecuteChanged();
            }
        }

        private static T ToParameter(object parameter)
        {
            return parameter == null ? default(T) : (T)parameter;
        }
    }
}
