/*
 * Exposes a Numero model for binding: each setter writes straight into Model and raises change
 * notification with no equality check, so even an unchanged value notifies.
 */
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.Obvobex.Bien
{
	public class NumeroViewModel : ObservableObject
	{
		#region Properties

		public string Intitule
		{
			get => Model.Intitule;
			set
			{
				Model.Intitule = value;
				OnPropertyChanged( nameof( Intitule ) );
			}
		}

		public string Numero
		{
			get => Model.Value;
			set
			{
				Model.Value = value;
				OnPropertyChanged( nameof( Numero ) );
			}
		}

		public Numero Model { get; set; }

		#endregion

		public NumeroViewModel( Numero numero )
		{
			Model = numero;
		}

		/// <summary>
		/// Copies through the setters, so the view is notified of both fields.
		/// </summary>
		public void Copy( NumeroViewModel numeroVM )
		{
			Intitule = numeroVM.Intitule;
			Numero = numeroVM.Numero;
		}
	}
}
