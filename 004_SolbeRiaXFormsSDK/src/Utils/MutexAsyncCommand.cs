using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SolbeRia.XForms.SDK.Utils
{
    /// <summary>
    /// Asynchronous command that runs one execution at a time: while an execution is running,
    /// CanExecute is false and further executions are refused.
    /// </summary>
    public class MutexAsyncCommand : ICommand
    {
        private readonly Func<object, Task> _execute;
        private readonly Func<object, bool> _canExecute;
        private bool _isRunning;

        public event EventHandler CanExecuteChanged;

        public MutexAsyncCommand(Func<Task> execute, Func<bool> canExecute = null)
            : this(o => execute(), canExecute == null ? null : new Func<object, bool>(o => canExecute()))
        {
        }

        public MutexAsyncCommand(Func<object, Task> execute, Func<object, bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter) => !_isRunning && (_canExecute?.Invoke(parameter) ?? true);

        public async void Execute(object parameter) => await ExecuteAsync(parameter);

        /// <summary>
        /// Runs the command unless it is running already or cannot execute; awaits the end of the execution.
        /// </summary>
        public async Task ExecuteAsync(object parameter = null)
        {
            if (!CanExecute(parameter))
                return;

            _isRunning = true;
            ChangeCanExecute();
            try
            {
                await _execute(parameter);
            }
            finally
            {
                _isRunning = false;
                ChangeCanExecute();
            }
        }

        public void ChangeCanExecute() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// <see cref="MutexAsyncCommand"/> whose parameter is of type T.
    /// </summary>
    public class MutexAsyncCommand<T> : MutexAsyncCommand
    {
        public MutexAsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null)
            : base(o => execute(o == null ? default(T) : (T)o), canExecute == null ? null : new Func<object, bool>(o => canExecute(o == null ? default(T) : (T)o)))
        {
        }
    }
}
