/*
 * Builds in code the item template for a list: each item is a two-by-two grid with a tappable left
 * cell of labelled fields, a right column holding a delete button and a client view, and a bottom
 * row holding a separator across both columns. LoadDataTemplate creates this tree, calling
 * CreateField for each field, Loc for localized titles and FindResource for styles, colors,
 * converters and templates. Commands bind back through this view's BindingContext, while field
 * values and command parameters bind to the item itself.
 */
using BatMobile.SDK.Behaviors;
using BatMobile.SDK.Loc;
using SolbeRia.XForms.SDK.Controls.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Obvobex.Contacts
{
	public partial class ContactsTabView : ContentView
	{
		private object LoadDataTemplate()
		{
			// "*,auto" gives a star column and row that take the remaining space and an auto
			// column and row sized to content.
			var grid = new Grid
			{
				ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("*,auto"),
				RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("*,auto"),
				ColumnSpacing = 0,
				RowSpacing = 0
			};

			var editButton = new ContentButton
			{
				ClickedBackgroundColor = (Color)FindResource("AppColorLum60"),
				Padding = new Thickness(10)
			};
			Grid.SetColumn(editButton, 0);
			Grid.SetRow(editButton, 0);
			// The source is this view, not the item, because inside the template the
			// BindingContext is the item. The path reaches the view-model command from there, and
			// the "." binding below passes the item as the parameter.
			editButton.SetBinding(ContentButton.CommandProperty, new Binding("BindingContext.ProprietairesVM.EditProprietaireCommand", source: this));
			editButton.SetBinding(ContentButton.CommandParameterProperty, new Binding("."));

			var details = new StackLayout { Spacing = 10 };
			details.Children.Add(CreateField(Loc("Wording.Skeleton", "name"), "Identite", null));
			details.Children.Add(CreateField(Loc("Wording.Skeleton", "address"), "Adresse", null));
			// Only the contact value is capped at two lines. A null maxLines leaves the label's
			// default.
			details.Children.Add(CreateField(Loc("Wording.Business", "contact"), "ContactString", 2));
			details.Children.Add(CreateField(Loc("Wording.Business", "observations"), "Observations", null));
			editButton.Content = details;
			grid.Children.Add(editButton);

			var actions = new StackLayout
			{
				Spacing = 10,
				Padding = new Thickness(10)
			};
			Grid.SetRow(actions, 0);
			Grid.SetColumn(actions, 1);

			var deleteButton = new ContentButton
			{
				Style = (Style)FindResource("deleteFromListButton")
			};
			deleteButton.SetBinding(ContentButton.CommandProperty, new Binding("BindingContext.ProprietairesVM.DeleteProprietaireCommand", source: this));
			deleteButton.SetBinding(ContentButton.CommandParameterProperty, new Binding("."));
			actions.Children.Add(deleteButton);

			var clientView = new ContentView
			{
				ControlTemplate = (ControlTemplate)FindResource("obvobexClientView")
			};
			actions.Children.Add(clientView);
			grid.Children.Add(actions);

			var propSeparator = new BoxView
			{
				Style = (Style)FindResource("listSeparator")
			};
			Grid.SetRow(propSeparator, 1);
			Grid.SetColumn(propSeparator, 0);
			Grid.SetColumnSpan(propSeparator, 2);
			// The converter receives the item, with proprietairesList as its parameter.
			propSeparator.SetBinding(VisualElement.IsVisibleProperty, new Binding(".", converter: (IValueConverter)FindResource("separatorVisibilityConverter"), converterParameter: proprietairesList));

			var separatorBehavior = new SeparatorVisibilityBehavior();
			// Binding to the separator's own BindingContext hands the behavior the item, and the
			// next binding supplies the view-model's Proprietaires collection to compare against.
			separatorBehavior.SetBinding(SeparatorVisibilityBehavior.ItemProperty, new Binding("BindingContext", source: propSeparator));
			separatorBehavior.SetBinding(SeparatorVisibilityBehavior.SourceProperty, new Binding("BindingContext.ProprietairesVM.Proprietaires", source: this));
			propSeparator.Behaviors.Add(separatorBehavior);
			grid.Children.Add(propSeparator);

			return grid;
		}

		/// <summary>
		/// Returns a stack of a title label bound to the given binding and a value label bound to
		/// valuePath on the item.
		/// </summary>
		private StackLayout CreateField(BindingBase title, string valuePath, int? maxLines)
		{
			var field = new StackLayout { Spacing = 0 };

			var titleLabel = new Label();
			titleLabel.SetBinding(Label.TextProperty, title);
			titleLabel.Style = (Style)FindResource("listTitle");
			field.Children.Add(titleLabel);

			var valueLabel = new Label();
			valueLabel.SetBinding(Label.TextProperty, new Binding(valuePath));
			valueLabel.Style = (Style)FindResource("listValue");
			if (maxLines.HasValue)
				valueLabel.MaxLines = maxLines.Value;
			field.Children.Add(valueLabel);

			return field;
		}

		/// <summary>
		/// ProvideValue is called with a null service provider, and the resulting binding becomes a
		/// field title.
		/// </summary>
		private static BindingBase Loc(string dict, string text)
		{
			var extension = new LocExtension
			{
				Dict = dict,
				Assembly = "BatMobile",
				Text = text
			};
			return ((IMarkupExtension<BindingBase>)extension).ProvideValue(null);
		}

		/// <summary>
		/// Looks in this view's Resources first, then in the application's. A missing key returns
		/// null, so the (Color) cast at a call site would throw when unboxing null.
		/// </summary>
		private object FindResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;
			if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			return null;
		}
	}
}
