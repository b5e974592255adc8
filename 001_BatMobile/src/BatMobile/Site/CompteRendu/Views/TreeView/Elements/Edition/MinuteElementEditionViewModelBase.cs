/*
 * Base view model for editing one minute element through the HTML editor popup. It works on a
 * clone made with Clone(true), so Content and IsShownInPlanning read and write that clone rather
 * than the element passed in. The popup's message callback calls LoadContentAsync when the page is
 * ready, sets Content on validate and calls SetEditorFocus on focus changes. LoadContentAsync
 * sends content back through EvaluateJavascript. A dropdown of secondary options is rebuilt
 * whenever the planning flag is toggled. Subclasses supply opening, result handling, editing and
 * creation.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using BatMobile.Services;
using BatMobile.SDK.Loc;
using BatMobile.Site.CompteRendu.Elements;
using BatMobile.Site.CompteRendu.Views.TreeView.Elements;
using SolbeRia.XForms.SDK.Controls.Buttons.DropDown;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;

namespace BatMobile.Site.CompteRendu.Views.TreeView.Elements.Edition
{
    public abstract class MinuteElementEditionViewModelBase : ObservableObject
	{
        protected bool _isEditorFocused;
        /// <summary>
        /// Runs a script in the editor page and returns its result; it has to be assigned before
        /// LoadContentAsync runs with non-empty content, since it is called without a null check.
        /// </summary>
        protected Func<string, Task<string>> _evaluateJavascript;
        protected string _popupTitle;
        protected MinuteElementBase _clone;
		/// <summary>
		/// Popup currently shown; CloseCurrentPopupAsync closes it and resets this to null.
		/// </summary>
		protected MinuteElementEditionPopupBase _currentEditionPopup;

        public Func<string, Task<string>> EvaluateJavascript
        {
            get => _evaluateJavascript;
            set => _evaluateJavascript = value;
        }

        public bool IsEditorFocused 
        {
            get => _isEditorFocused;
            set
            {
                _isEditorFocused = value;
                OnPropertyChanged(nameof(IsEditorFocused));
            }
        }

        public string PopupTitle
        {
            get => _popupTitle;
            set
            {
                _popupTitle = value;
                OnPropertyChanged(nameof(PopupTitle));
            }
        }

        public ObservableCollection<DropDownItem> SecondaryOptions { get; set; }
        /// <summary>
        /// Every set raises PropertyChanged, even when the value is unchanged.
        /// </summary>
        public string Content
        {
            get => _clone.Content;
            set 
            {
                _clone.Content = value;
                OnPropertyChanged(nameof(Content));
            }
        }


        public virtual bool IsShownInPlanning 
        {
            get => _clone.IsShownInPlanning;
            set 
            {
                _clone.IsShownInPlanning = value; 
                OnPropertyChanged(nameof(IsShownInPlanning));
            }
        }

        public Command SwitchIsShownInPlanningCommand { get; protected set; }

        /// <summary>
        /// The clone is made first because InitSecondaryOptions reads IsShownInPlanning from it; an
        /// override of that virtual method runs before the derived constructor body, so it cannot
        /// rely on fields set there.
        /// </summary>
        protected MinuteElementEditionViewModelBase(MinuteElementBase element)
        {
            _clone = element.Clone(true);
            SwitchIsShownInPlanningCommand = new Command(SwitchIsShownInPlanning);
            SecondaryOptions = new ObservableCollection<DropDownItem>();
            InitSecondaryOptions();
        }

        protected void RefreshSecondaryOptions()
        {
            // Cleared and refilled so the item's label and icon follow the current flag.
            SecondaryOptions.Clear();
            InitSecondaryOptions();
        }

        protected virtual void InitSecondaryOptions()
        {
            // The offered action is the opposite of the current state: a shown element gets the
            // hide label, a hidden one the show label.
            SecondaryOptions.Add(new DropDownItem(IsShownInPlanning ? Wording.Minutes.planningHideElement : Wording.Minutes.planningShowElement, SwitchIsShownInPlanningCommand, null)
            {
                Icon = IsShownInPlanning ? "\uF273" : "\uF274",
            });
        }

        protected void SwitchIsShownInPlanning()
        {
            // The flag is flipped before the rebuild so the new option reflects the new value.
            IsShownInPlanning = !IsShownInPlanning;
            RefreshSecondaryOptions();
        }

        protected abstract Task<MinuteElementEditionType> OpenEditorAsync();

        protected async Task CloseCurrentPopupAsync()
        {
			await DisplayPopupService.Instance.ClosePopupAsync(_currentEditionPopup);
			_currentEditionPopup = null;
		}

        public abstract void SetResult(MinuteElementEditionType editionType);

        public abstract Task<MinuteElementEditionType> EditAsync();
        public abstract Task<MinuteElementEditionType> CreateAsync();

        public virtual async Task LoadContentAsync()
        {
            // Null or empty content makes no script call. Backslashes are doubled first so the \r
            // and \n escapes added afterwards are not doubled again; e.g. a"b followed by a line
            // break becomes a&quot;b\n inside the literal.
            if (!string.IsNullOrEmpty(Content))
            {
                // Double quotes become &quot; so the content cannot end the JavaScript string
                // literal; the editor also receives the two-letter UI language, e.g. "fr".
                await EvaluateJavascript($"initContent(\"{Content.Replace("\\", "\\\\").Replace("\"", "&quot;").Replace("\r", "\\r").Replace("\n", "\\n")}\", \"{new CultureInfo(Translator.Language).TwoLetterISOLanguageName}\");");
            }
        }

        /// <summary>
        /// Reached from the popup's main-thread callbacks on focus and unfocus.
        /// </summary>
        public void SetEditorFocus(bool value)
        {
            IsEditorFocused = value;
        }
    }
}
