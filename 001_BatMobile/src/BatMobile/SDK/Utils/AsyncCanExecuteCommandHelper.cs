/*
 * Wraps a Command whose enabled state comes from an asynchronous check. Until LoadCanExecute
 * completes, the command reports the constructor's default value; after that, it reports the
 * awaited result.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.SDK.Utils
{

    public class AsyncCanExecuteCommandHelper
    {

        public AsyncCanExecuteCommandHelper(Action execute, Func<Task<bool>> canExecute, bool defaultCanExecuteValue = false)
        {
            Command = new Command(execute, () => CanExecuteP);
            _canExecuteTask = canExecute;
            _defaultCanExecute = defaultCanExecuteValue;
        }

        public Command Command { get; set; }

        Func<Task<bool>> _canExecuteTask = null;

        bool _isLoaded = false;
        bool _defaultCanExecute = false;

        bool _canExecuteF = false;

        bool CanExecuteP
        {
            get
            {
                if (_isLoaded)
                {
                    return _canExecuteF;
                }
                return _defaultCanExecute;
            }
            set
            {
                _canExecuteF = value;
            }
        }

        public async Task LoadCanExecute()
        {
            CanExecuteP = await _canExecuteTask();
            // The flag is set only after the await returns. ChangeCanExecute then makes bound
            // controls query CanExecute again. Each later call runs the check again.
            _isLoaded = true;
            Command.ChangeCanExecute();
        }
    }
}
