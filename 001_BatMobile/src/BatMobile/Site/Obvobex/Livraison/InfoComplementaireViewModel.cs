/*
 * Exposes an InfoComplementaire model's Intitule and Description for binding; each setter writes
 * straight into the model and then raises a change notification, so the model and any bound view
 * stay in step.
 */
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.Obvobex.Livraison
{
	public class InfoComplementaireViewModel : ObservableObject
	{
		#region Properties

		public string Intitule {
			get { return Model.Intitule; }
			set { Model.Intitule = value; OnPropertyChanged(nameof(Intitule)); }
		}

		public string Description {
			get { return Model.Description; }
			set { Model.Description = value; OnPropertyChanged(nameof(Description)); }
		}

		public InfoComplementaire Model { get; set; }

		#endregion

		public InfoComplementaireViewModel(InfoComplementaire model)
		{
			Model = model;
		}

		/// <summary>
		/// Goes through the setters, so both fields notify; the Model reference itself is kept.
		/// </summary>
		public void Copy(InfoComplementaireViewModel infoComplementaireVM)
		{
			Intitule = infoComplementaireVM.Intitule;
			Description = infoComplementaireVM.Description;
		}
	}
}
