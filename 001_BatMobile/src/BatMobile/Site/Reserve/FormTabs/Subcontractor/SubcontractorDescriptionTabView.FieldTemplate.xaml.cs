/*
 * Supplies the row template for subcontractor fields; each instantiation builds a fresh two-column
 * grid whose labels bind by property name to the item's SubcontractorFieldViewModel.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BatMobile.SDK.Utils;
using BatMobile.SDK.Controls.PhotoGallery;
using BatMobile.Site.Reserve.Edition;
using SolbeRia.PCL.SDK.Observable;
using BatMobile.Skeleton.Save;
using SolbeRia.XForms.SDK.Utils;
using BatMobile.Site.Reserve.Forms.Subcontractor;

namespace BatMobile.Site.Reserve.FormTabs.Subcontractor
{
	public partial class SubcontractorDescriptionTabView : ContentView
	{
		// Row of a subcontractor field: its name on the left, its read-only value on the right.
		private DataTemplate CreateFieldTemplate()
		{
			// The factory runs for each rendered item, so no grid or label is shared between rows.
			return new DataTemplate(() =>
			{
				var grid = new Grid
				{
					ColumnDefinitions =
					{
						new ColumnDefinition { Width = 110 },
						new ColumnDefinition { Width = GridLength.Star }
					}
				};

				var nameLabel = new Label();
				Grid.SetColumn(nameLabel, 0);
				nameLabel.SetBinding(Label.TextProperty, nameof(SubcontractorFieldViewModel.Label));
				// Resolved at runtime from resources, so later changes to "fieldName" restyle the
				// label.
				nameLabel.SetDynamicResource(StyleProperty, "fieldName");
				grid.Children.Add(nameLabel);

				var valueLabel = new Label();
				Grid.SetColumn(valueLabel, 1);
				valueLabel.SetBinding(Label.TextProperty, nameof(SubcontractorFieldViewModel.ValueToDisplay));
				valueLabel.SetDynamicResource(StyleProperty, "fieldContent");
				valueLabel.IsEnabled = false;
				grid.Children.Add(valueLabel);

				return grid;
			});
		}
	}
}
