/*
 * Lets the user type a positive scale value in a popup and returns the parsed number to an
 * awaiting caller. EditValue creates a fresh completion source, pushes a popup bound to this view
 * model, and waits on that source. ClosePopupCommand runs ClosePopup, which completes the source
 * and then dismisses the popup, so EditValue has to be called before the command can fire.
 */
using SolbeRia.XForms.SDK.Utils;
using Rg.Plugins.Popup.Pages;
using System;
using System.Threading.Tasks;
using BatMobile.Services;

namespace BatMobile.Site.Plan.Mesure
{
    public class PlanScaleValueEditorViewModel : ObservableObject
    {
        private TaskCompletionSource<double> _tcs;

        private string _scaleValue;
        public string ScaleValue
        {
            get
            {
                return _scaleValue;
            }
            set
            {
                _scaleValue = value;
                OnPropertyChanged(nameof(ScaleValue));
                // IsValueValid is derived from ScaleValue, so its change is raised too and
                // bindings re-evaluate on every keystroke.
                OnPropertyChanged(nameof(IsValueValid));
            }
        }

        public bool IsValueValid
        {
            get
            {
                // Text that fails to parse, or parses to zero or less, is invalid; for example "3"
                // gives true, while "0" and "abc" give false.
                if (double.TryParse(ScaleValue, out double doubleValue))
                {
                    return doubleValue > 0;
                }
                return false;
            }
        }

        private string _unit;
        public string Unit
        {
            get
            {
                return _unit;
            }
            set
            {
                _unit = value;
                OnPropertyChanged(nameof(Unit));
            }
        }

        public MutexAsyncCommand ClosePopupCommand { get; protected set; }

        public PlanScaleValueEditorViewModel(MeasureUnitViewModel unit, double initialScale)
        {
            ScaleValue = initialScale.ToString();
            Unit = unit.Symbole;
            ClosePopupCommand = new MutexAsyncCommand<PopupPage>(ClosePopup);
        }

        public async Task<double> EditValue()
        {
            _tcs = new TaskCompletionSource<double>();
            await DisplayPopupService.Instance.PushPopupAsync(new PlanScaleValueEditorPopup(this));
            return await _tcs.Task;
        }

        public async Task ClosePopup(PopupPage popup)
        {
            if (double.TryParse(ScaleValue, out double doubleValue) && doubleValue > 0)
            {
                // Valid input is rounded to two decimals, so 1.256 becomes 1.26; any other input
                // falls back to 2.
                _tcs.SetResult(Math.Round(doubleValue, 2));
            }
            else
            {
                _tcs.SetResult(2);
            }
            // The result is set before the popup closes, so the awaiting EditValue resumes with
            // it.
            await DisplayPopupService.Instance.ClosePopupAsync(popup);
        }
    }
}
