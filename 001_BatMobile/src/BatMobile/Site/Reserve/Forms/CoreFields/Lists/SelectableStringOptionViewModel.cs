/*
 * String option view model that adds a bindable selection flag.
 */
using SolbeRia.Forms.Core.Fields.Lists.Options;

namespace BatMobile.Site.Reserve.Forms.CoreFields.Lists
{
    public class SelectableStringOptionViewModel : StringOptionViewModel
    {
        protected bool _isSelected;

        public bool IsSelected
        {
            get => _isSelected;

            // The setter raises PropertyChanged on every assignment, even when the value does not
            // change.
            set
            {
                _isSelected = value;
                OnPropertyChanged ( );
            }
        }


        public SelectableStringOptionViewModel ( StringOptionWithId option )
            : base ( option )
        {
        }
    }
}
