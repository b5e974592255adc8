/*
 * Code-behind for a view whose XAML is compiled ahead of time; its constructor only loads that
 * markup.
 */
using BatMobile.SDK;
using BatMobile.SDK.Controls;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Obvobex.Paiement
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaiementTabView
    {
        #region Constructeur

        public PaiementTabView()
        {
            // Builds the XAML-declared controls; fields for named elements stay null until this
            // call returns.
            InitializeComponent();
        }

        #endregion

    }
}
