using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MoreLinq;
using BatMobile.Site.Decoupage.Model.Infos;
using System.Collections.Generic;
using System.Linq;

namespace BatMobile.Site.Obvobex.Contacts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactsTabView : ContentView
    {
        private GestionnairesViewModel _viewModel;

        /// <summary>
        /// Builds its own view model with seven blank contacts, so the tab always shows seven
        /// entries regardless of any other data source.
        /// </summary>
        public ContactsTabView()
        {
            InitializeComponent();
            // The list is created here because the loop below adds to it directly.
            BindingContext = _viewModel = new GestionnairesViewModel() { Gestionnaires = new List<GestionnaireViewModel>() };

            for(int i = 0; i < 7; i++)
            {
                _viewModel.Gestionnaires.Add(new GestionnaireViewModel());
            }

            // Every contact gets the same default company "aaps"; the paired true value is never
            // read.
            _viewModel.Gestionnaires.Select(g => (g, true))
                .ForEach(c => c.g.Societe = "aaps");
        }
    }
}
