/*
 * Turns number editing into an awaitable call, with the value clamped to a range and shown with a
 * unit. EditNumberAsync creates a completion source, pushes a popup bound to this model and waits.
 * ClosePopup, called from the entry or the command, completes that wait with the current Value and
 * removes the popup.
 */
using BatMobile.SDK.Controls.NumberEditionPopup;
using BatMobile.Services;
using Rg.Plugins.Popup.Pages;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Threading.Tasks;

namespace BatMobile.SDK.Controls.NumberEditionPopup
{
    public class NumberEditionViewModel : ObservableObject
    {
        private TaskCompletionSource<double> _tcs;

        private double _value;
        private double _maximalValue;
        private double _minimalValue;
        private string _unit;
        public double Value { get => _value;
            set {
                // The value is clamped to the range. With min 0 and max 10, setting 12 stores 10
                // and setting -3 stores 0.
                if (value > _maximalValue)
                {
                    _value = _maximalValue;
                }
                else if (value < _minimalValue)
                {
                    _value = _minimalValue;
                }
                else
                {
                    _value = value;
                }

                OnPropertyChanged(nameof(Value));
            }
        }
        public string Unit { get => _unit;
            set
            {
                _unit = value;
                OnPropertyChanged(nameof(Unit));
            }
        }

        public MutexAsyncCommand ClosePopupCommand { get; protected set; }

        public NumberEditionViewModel(double initialValue, double maximalValue, double minimalValue = 0, string unit = "")
        {
            // The bounds must be set before Value, because its setter clamps against them.
            _minimalValue = minimalValue;
            _maximalValue = maximalValue;
            Value = initialValue;
            Unit = unit;

            ClosePopupCommand = new MutexAsyncCommand<PopupPage>(ClosePopup);
        }

        public async Task<double> EditNumberAsync()
        {
            // A fresh source is made for each edit, and ClosePopup completes it. Calling
            // ClosePopup before this has run finds no source.
            _tcs = new TaskCompletionSource<double>();

            await DisplayPopupService.Instance.PushPopupAsync(new NumberEditionPopup(this));

            return await _tcs.Task;
        }

        public async Task ClosePopup(PopupPage popup)
        {
            // TrySetResult makes a second close harmless, since the task has already completed.
            _tcs.TrySetResult(Value);
            await DisplayPopupService.Instance.ClosePopupAsync(popup);
        }
    }
}
