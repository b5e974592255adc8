/*
 * Builds the data template for each reserve shown on the site plan: every item becomes a draggable
 * button. A tap runs the page view model's open-in-form command and a confirmed long press runs
 * its select command, both with the item as parameter. Whether the button can be dragged comes
 * from a multi-binding over the page's edition state and the item's own editability.
 */
using System;
using BatMobile.SDK.Controls.Buttons;
using BatMobile.SDK.Utils.Tracking;
using BatMobile.Site.Reserve.Item;
using BatMobile.Skeleton.Framework;
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Controls.DragAndDrop;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ContentButton = BatMobile.SDK.Controls.Buttons.ContentButton;
using DragMode = BatMobile.SDK.Controls.Buttons.DragMode;

namespace BatMobile.Site.Plan
{
	/// <summary>
	/// La page qui affiche le plan du site
	/// </summary>
	public partial class PlanPage : PageSkeleton, ITrackablePage
	{
		/// <summary>
		/// Le modèle d'affichage d'une réserve sur le plan
		/// </summary>
		private DataTemplate CreateReserveItemTemplate()
		{
			return new DataTemplate(() =>
			{
				var button = new ExtendedButton();

				button.SetValue(ExtendedButton.DragModeProperty, DragMode.Simple);
				// The item itself is the drag payload.
				button.SetBinding(ExtendedButton.DragContextProperty, new Binding("."));
				button.SetValue(ExtendedButton.LongPressPositioningEnabledProperty, false);

				// Commands go through PageContent's BindingContext because the button's own
				// context is the reserve item, not the page view model.
				button.SetBinding(ContentButton.CommandProperty,
					new Binding("BindingContext.OpenReserveInFormCommand", source: PageContent));
				button.SetBinding(ContentButton.CommandParameterProperty, new Binding("."));

				button.SetBinding(ExtendedButton.LongPressConfirmedCommandProperty,
					new Binding("BindingContext.SelectReserveCommand", source: PageContent));
				button.SetBinding(ExtendedButton.LongPressConfirmedCommandParameterProperty, new Binding("."));

				// OneWayToSource pushes the button's long-press state into the item's
				// ReserveLongPressed; nothing flows back.
				button.SetBinding(ExtendedButton.LongPressedProperty,
					new Binding(nameof(ReserveItemViewModel.ReserveLongPressed), BindingMode.OneWayToSource));

				button.SetValue(ContentButton.ClickedOpacityProperty, 0.2);

				object converter;
				// Page resources win over application resources; if neither has the key, the
				// converter stays null.
				if (!Resources.TryGetValue("allTrueMultiConverter", out converter))
					Application.Current?.Resources?.TryGetValue("allTrueMultiConverter", out converter);

				var isDraggable = new MultiBinding
				{
					Converter = converter as IMultiValueConverter
				};
				isDraggable.Bindings.Add(new Binding("BindingContext.IsEditionEnabled", source: PageContent));
				isDraggable.Bindings.Add(new Binding("IsEditable"));
				button.SetBinding(ExtendedButton.IsDraggableProperty, isDraggable);

				// Each created button gets its own new visual instance.
				button.SetValue(ContentView.ContentProperty, new PastilleVisualTemplate());

				return button;
			});
		}
	}

}
