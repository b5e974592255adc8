/*
 * Builds data templates for four legacy form fields, each wrapping a new field view whose
 * IsEditable follows the page's element form view model.
 */
using BatMobile.SDK;
using BatMobile.Site.Reserve.Forms;
using BatMobile.Site.Reserve.Forms.CoreFields.MultipleChoices;
using BatMobile.Site.Reserve.Forms.LegacyFields.DateButoir;
using BatMobile.Site.Reserve.Forms.LegacyFields.Intitule;
using BatMobile.Site.Reserve.Forms.LegacyFields.Observation;
using BatMobile.Site.Reserve.Forms.LegacyFields.Priority;
using Rg.Plugins.Popup.Extensions;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Audit.Elements.Edition
{
	public partial class DescriptionTabView
	{
		private DataTemplate CreateIntituleFieldTemplate()
		{
			// The lambda runs each time the template creates content, so every item gets its own
			// bound field.
			return new DataTemplate(() => BindIsEditable(new IntituleFieldTemplate()));
		}

		private DataTemplate CreateObservationFieldTemplate()
		{
			return new DataTemplate(() => BindIsEditable(new ObservationFieldTemplate()));
		}

		private DataTemplate CreateDateButoirFieldTemplate()
		{
			return new DataTemplate(() => BindIsEditable(new DateButoirFieldTemplate()));
		}

		private DataTemplate CreatePriorityFieldTemplate()
		{
			return new DataTemplate(() => BindIsEditable(new PriorityFieldTemplate()));
		}

		/// <summary>
		/// Binds to ResPage, not the field's own context, and returns the same instance so each
		/// template creates and binds in one expression.
		/// </summary>
		private T BindIsEditable<T>(T field) where T : BindableObject
		{
			field.SetBinding(FieldTemplateBase.IsEditableProperty,
				new Binding("BindingContext.ElementFormViewModel.IsEditable", source: ResPage));
			return field;
		}
	}
}
