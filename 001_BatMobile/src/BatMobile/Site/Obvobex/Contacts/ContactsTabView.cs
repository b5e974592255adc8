/*
 * Builds, in code, the visual tree for one item of the Locataires list. The tree is a two-column
 * grid. Its left cell is a button holding four title-and-value text sections. Its right column
 * holds a delete button and a templated client view, and a separator spans the bottom row.
 * Commands and the separator's source list are reached through the element named "contactsTab", so
 * each row gets the page's view model while its own binding context stays the item. Every
 * resource, reference and localized text goes through Provide, which needs parentValues set before
 * LoadDataTemplate is called.
 */
#pragma warning disable
using global::System;
using global::System.Linq;
using global::Xamarin.Forms;
using global::Xamarin.Forms.Internals;
using global::Xamarin.Forms.Xaml;
using global::Xamarin.Forms.Xaml.Internals;
using global::BatMobile.SDK.Behaviors;
using global::BatMobile.SDK.Loc;
using global::SolbeRia.XForms.SDK.Controls.Buttons;
namespace BatMobile.Site.Obvobex.Contacts {
	public partial class ContactsTabView : global::Xamarin.Forms.ContentView {
		private sealed partial class LocataireTemplate {
			/// <summary>
			/// Ancestor objects appended after the local targets in Provide so lookups can continue
			/// past the template's own elements; must be non-null, since Concat throws on a null
			/// sequence.
			/// </summary>
			internal object[] parentValues;

			internal object LoadDataTemplate() {
				var grid = new Grid();
				var separator = new BoxView();
				// Each call creates its own name scope, so "locSeparator" is registered once per
				// generated row rather than clashing across rows.
				INameScope nameScope = new NameScope();
				NameScope.SetNameScope(grid, nameScope);
				nameScope.RegisterName("locSeparator", separator);
				if (separator.StyleId == null)
					separator.StyleId = "locSeparator";
				// "*,auto" gives the left column all remaining width and the right column only its
				// content's width; the rows split the same way, with the separator in the auto
				// row.
				grid.ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("*,auto");
				grid.RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("*,auto");
				grid.ColumnSpacing = 0;
				grid.RowSpacing = 0;

				var editButton = new ContentButton();
				Grid.SetColumn(editButton, 0);
				Grid.SetRow(editButton, 0);
				editButton.ClickedBackgroundColor = (Color)Provide(new StaticResourceExtension { Key = "AppColorLum60" }, ContentButton.ClickedBackgroundColorProperty, nameScope, editButton, grid);
				editButton.Padding = new Thickness(10);
				// The path goes through the referenced element's BindingContext, so the command
				// comes from the page view model, while the "." parameter below passes this row's
				// item.
				editButton.SetBinding(ContentButton.CommandProperty, new Binding("BindingContext.LocatairesVM.EditLocataireCommand", source: Provide(new ReferenceExtension { Name = "contactsTab" }, null, nameScope, editButton, grid)));
				editButton.SetBinding(ContentButton.CommandParameterProperty, new Binding("."));

				var infoLayout = new StackLayout { Spacing = 10 };

				// Local helper capturing nameScope, infoLayout, editButton and grid; each call
				// appends one section, so sections appear in call order.
				void AddSection(string dict, string text, string path, bool twoLines) {
					var section = new StackLayout { Spacing = 0 };
					var title = new Label();
					// The localization extension yields a binding, which is applied to the title's
					// Text rather than assigned as a fixed string.
					title.SetBinding(Label.TextProperty, (BindingBase)Provide(new LocExtension { Dict = dict, Assembly = "BatMobile", Text = text }, Label.TextProperty, nameScope, title, section, infoLayout, editButton, grid));
					title.Style = (Style)Provide(new StaticResourceExtension { Key = "listTitle" }, VisualElement.StyleProperty, nameScope, title, section, infoLayout, editButton, grid);
					section.Children.Add(title);
					var value = new Label();
					value.SetBinding(Label.TextProperty, path);
					value.Style = (Style)Provide(new StaticResourceExtension { Key = "listValue" }, VisualElement.StyleProperty, nameScope, value, section, infoLayout, editButton, grid);
					// Dates and contact values are capped at two lines; the other values keep the
					// default line limit.
					if (twoLines)
						value.MaxLines = 2;
					section.Children.Add(value);
					infoLayout.Children.Add(section);
				}

				AddSection("Wording.Skeleton", "name", "Identite", false);
				AddSection("Wording.Business", "dates", "DatesString", true);
				AddSection("Wording.Business", "contact", "ContactString", true);
				AddSection("Wording.Business", "observations", "Observations", false);

				editButton.Content = infoLayout;
				grid.Children.Add(editButton);

				var actionsLayout = new StackLayout { Spacing = 10, Padding = new Thickness(10) };
				Grid.SetRow(actionsLayout, 0);
				Grid.SetColumn(actionsLayout, 1);

				var deleteButton = new ContentButton();
				AbsoluteLayout.SetLayoutBounds(deleteButton, new Rectangle(1, 0, -1, -1));
				AbsoluteLayout.SetLayoutFlags(deleteButton, AbsoluteLayoutFlags.PositionProportional);
				deleteButton.Style = (Style)Provide(new StaticResourceExtension { Key = "deleteFromListButton" }, VisualElement.StyleProperty, nameScope, deleteButton, actionsLayout, grid);
				// Same pattern as the edit button: the view-model command is resolved via
				// "contactsTab" and receives the row item.
				deleteButton.SetBinding(ContentButton.CommandProperty, new Binding("BindingContext.LocatairesVM.DeleteLocataireCommand", source: Provide(new ReferenceExtension { Name = "contactsTab" }, null, nameScope, deleteButton, actionsLayout, grid)));
				deleteButton.SetBinding(ContentButton.CommandParameterProperty, new Binding("."));
				actionsLayout.Children.Add(deleteButton);

				var clientView = new ContentView();
				clientView.ControlTemplate = (ControlTemplate)Provide(new StaticResourceExtension { Key = "obvobexClientView" }, TemplatedView.ControlTemplateProperty, nameScope, clientView, actionsLayout, grid);
				actionsLayout.Children.Add(clientView);
				grid.Children.Add(actionsLayout);

				Grid.SetRow(separator, 1);
				Grid.SetColumn(separator, 0);
				Grid.SetColumnSpan(separator, 2);
				separator.Style = (Style)Provide(new StaticResourceExtension { Key = "listSeparator" }, VisualElement.StyleProperty, nameScope, separator, grid);

				var separatorBehavior = new SeparatorVisibilityBehavior();
				// The behaviour receives both the separator's own item and, below, the full
				// Locataires list.
				separatorBehavior.SetBinding(SeparatorVisibilityBehavior.ItemProperty, new Binding("BindingContext", source: separator));
				separatorBehavior.SetBinding(SeparatorVisibilityBehavior.SourceProperty, new Binding("BindingContext.LocatairesVM.Locataires", source: Provide(new ReferenceExtension { Name = "contactsTab" }, null, nameScope, separatorBehavior, separator, grid)));
				separator.Behaviors.Add(separatorBehavior);
				grid.Children.Add(separator);

				return grid;
			}

			/// <summary>
			/// Target order runs from the element outward to its containers, then to parentValues.
			/// The same provider object serves both IProvideValueTarget and IReferenceProvider, so
			/// resource and name lookups walk that chain from the element outward.
			/// </summary>
			private object Provide(IMarkupExtension extension, object property, INameScope nameScope, params object[] targets) {
				var valueTarget = new SimpleValueTargetProvider(targets.Concat(parentValues).ToArray(), property, nameScope);
				var serviceProvider = new XamlServiceProvider();
				serviceProvider.Add(typeof(IProvideValueTarget), valueTarget);
				serviceProvider.Add(typeof(IReferenceProvider), valueTarget);
				return extension.ProvideValue(serviceProvider);
			}
		}
	}
}
