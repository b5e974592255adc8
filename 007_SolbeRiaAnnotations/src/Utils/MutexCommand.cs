using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SolbeRia.Annotations.Utils
{
    /// <summary>
    /// Command that refuses to run again while it is still running (a double tap runs it once).
    /// </summary>
    public class MutexCommand<T> : ICommand
    {
        private readonly Func<T, Task> _execute;
        private readonly Func<bool> _canExecute;
        private bool _isExecuting;

        public event EventHandler CanExecuteChanged;

        public MutexCommand(Action<T> execute, Func<bool> canExecute = null)
            : this(parameter => { execute(parameter); return Task.CompletedTask; }, canExecute)
        {
        }

        protected MutexCommand(Func<T, Task> execute, Func<bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter) => !_isExecuting && (_canExecute?.Invoke() ?? true);

        public async void Execute(object parameter)
        {
            if (!CanExecute(parameter))
            {
                return;
            }

            _isExecuting = true;
            try
            {
                await _execute(parameter is T value ? value : default);
            }
            finally
            {
                _isExecuting = false;
            }
        }

        /// <summary>
        /// Tells the bound controls to read <see cref="CanExecute"/> again.
        /// </summary>
        public void ChangeCanExecute() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// <see cref="MutexCommand{T}"/> without parameter.
    /// </summary>
    public class MutexCommand : MutexCommand<object>
    {
        public MutexCommand(Action execute, Func<bool> canExecute = null) : base(_ => execute(), canExecute)
        {
        }
    }

    /// <summary>
    /// <see cref="MutexCommand{T}"/> running an asynchronous action, refused until the action ends.
    /// </summary>
    public class MutexAsyncCommand : MutexCommand<object>
    {
        public MutexAsyncCommand(Func<Task> execute, Func<bool> canExecute = null) : base(_ => execute(), canExecute)
        {
        }
    }
}
