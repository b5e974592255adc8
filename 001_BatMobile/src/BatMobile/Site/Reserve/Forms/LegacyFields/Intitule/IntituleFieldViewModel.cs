/*
 * View model for a free-text title field on a reserve form. It reads and writes the title in the
 * form values through a value helper and copies the result onto a reserve item when asked.
 */
using System;
using BatMobile;
using System.Threading.Tasks;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Values;
using SolbeRia.PCL.SDK.Observable;
using BatMobile.Site.Models;
using BatMobile.Site.Reserve.Item;
using BatMobile.SDK.Controls;
using Humanizer;
using Xamarin.Forms;
using SolbeRia.XForms.SDK;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.Intitule
{
    public class IntituleFieldViewModel : LegacyFieldViewModel
    {
        /// <summary>
        /// Set once in the constructor from GetValueHelper, so subclasses can supply their own
        /// helper.
        /// </summary>
        protected readonly IntituleValueHelper _valueHelper;

        public virtual string Intitule
        {
            get { return _valueHelper.GetValue(_item); }
            set
            {
                // The value is compared with the stored one first, so assigning the same string
                // (or null over null) writes nothing and raises no change notification.
                if (!string.Equals(Intitule, value))
                {
                    _valueHelper.SetValue(_item, value);
                    OnPropertyChanged(nameof(Intitule));
                }
            }
        }

        /// <summary>
        /// Created empty; nothing in this class fills it.
        /// </summary>
        public ObservableCollectionExtended<SimpleEmphasizableItem> ListIntitules { get; set; }

        public IntituleFieldViewModel(IField field, SiteModel chantier, IFormValues formValues) : base(field, chantier, formValues)
        {
            _valueHelper = GetValueHelper();
            ListIntitules = new ObservableCollectionExtended<SimpleEmphasizableItem>();
        }

        protected virtual IntituleValueHelper GetValueHelper()
        {
            return new IntituleValueHelper(_field);
        }

        /// <summary>
        /// Copies the current title onto the reserve and finishes at once, with no asynchronous
        /// work.
        /// </summary>
        public override Task UpdateReserveAsync(ReserveItemViewModel reserve)
        {
            reserve.Intitule = Intitule;

            return Task.FromResult(true);
        }

    }
}
