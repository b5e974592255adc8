/*
 * Wraps an option that has an id and a value in an observable view model, and reads Id and Value
 * straight from it.
 */
using SolbeRia.Forms.Core.Fields.Lists.Options;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.Reserve.Forms.CoreFields.Lists
{
    public class OptionViewModel<T> : ObservableObject
    {
        protected IOptionWithId<T> _option;


        public string Id => _option.Id;
        public virtual T Value => _option.Value;




        #region lifecycle

        public OptionViewModel(IOptionWithId<T> option)
        {
            _option = option;
        }

        /// <summary>
        /// Returns the wrapped option itself, so an overridden Value does not change what callers
        /// get here.
        /// </summary>
        public IOptionWithId<T> GetOption() => _option;
        #endregion lifecycle

    }
}
