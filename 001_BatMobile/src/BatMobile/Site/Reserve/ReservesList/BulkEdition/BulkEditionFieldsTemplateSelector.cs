/*
 * Picks the display template for each bulk-edition field: state, observations and module field
 * view models each get their own template, and every other item goes to the inherited selector.
 */
using BatMobile.Site.Reserve.Forms;
using Xamarin.Forms;

namespace BatMobile.Site.Reserve.ReservesList.BulkEdition
{
	public class BulkEditionFieldsTemplateSelector : FieldsTemplateSelector
	{
		public DataTemplate StateTemplate { get; set; }
		public DataTemplate ModuleTemplate { get; set; }
		public DataTemplate STObservationsTemplate { get; set; }

		protected override DataTemplate OnSelectTemplate(object item, Xamarin.Forms.BindableObject container)
		{
			switch (item)
			{
				case StateFieldViewModel _:
					return StateTemplate;

				case STObservationsFieldViewModel _:
					return STObservationsTemplate;

				case ModuleFieldViewModel _:
					return ModuleTemplate;

				// Any other field kind keeps the template the base selector gives it.
				default:
					return base.OnSelectTemplate(item, container);
			}
		}
	}
}
