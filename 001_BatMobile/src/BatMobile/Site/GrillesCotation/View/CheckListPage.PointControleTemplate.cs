/*
 * Builds in code the view for one control point of the checklist and returns it. The view is a
 * grid with a colour strip, a header of buttons and a reserves-and-comment panel that opens and
 * closes. Each visible value comes from bindings to the item's binding context. The drop command
 * is the exception: it is bound to the binding context of an element named "Page", which is found
 * through `parentValues`. `parentValues` and `root` must be set before `LoadDataTemplate` runs,
 * because `FindResource` and `FindReference` walk that chain. `LoadDataTemplate` hands a longer
 * chain, with this row's own elements in front, to the nested `ReserveTemplate` that draws each
 * reserve.
 */
using System;
using SolbeRia.XForms.SDK.Animations;
using SolbeRia.XForms.SDK.Animations.Actions;
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using BatMobile.SDK.Controls;
using BatMobile.Site.GrillesCotation.PointsControle;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BatMobile.Site.GrillesCotation.View {
	public partial class CheckListPage : ContentView {

		private sealed partial class PointControleTemplate {
			/// <summary>
			/// Ordered chain of enclosing objects, searched from first to last by `FindResource`
			/// and `FindReference`. It must be non-null before `LoadDataTemplate` runs, since its
			/// `Length` is read and it is enumerated.
			/// </summary>
			internal object[] parentValues;
			/// <summary>
			/// Not read by this template itself; it is only handed on unchanged to the nested
			/// reserve loader.
			/// </summary>
			internal CheckListPage root;

			internal object LoadDataTemplate() {
				// One text colour shared by the name label, the comment icon and the chevron, so
				// all three stay the same shade.
				var textColor = new Color(0.250980406999588, 0.250980406999588, 0.250980406999588, 1d);

				// Row layout "*,auto,2": the header takes the remaining height, the reserves panel
				// sizes to its content and the separator gets 2 units. Column 0 is 10 wide for the
				// state strip and column 1 takes the rest.
				var itemGrid = new Grid {
					RowSpacing = 0d,
					ColumnSpacing = 0d,
					RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("*,auto,2"),
					ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("10,*"),
				};
				// The command is read once (OneTime) from the binding context of whatever
				// `FindReference` finds under "Page" in the parent chain. If nothing with that
				// name is found, the source passed here is null.
				itemGrid.SetBinding(DroppableEffect.DropCommandProperty, new Binding("BindingContext.LinkReserveByDropCommand", BindingMode.OneTime, source: FindReference("Page")));
				// "." hands the row's own binding context to the drop command, so the command
				// receives the item the drop landed on.
				itemGrid.SetBinding(DroppableEffect.DropCommandParameterProperty, new Binding("."));
				itemGrid.Effects.Add(new DroppableEffect());

				// While a drag hovers over the row, it fades to 0.5 opacity over a duration of
				// 100. The deactivated action below fades it back to 1 with the same duration.
				var activatedAction = new FadeAction();
				activatedAction.SetValue(FadeAction.FinalOpacityProperty, 0.5);
				activatedAction.SetValue(AnimationBase.DurationProperty, 100);
				itemGrid.SetValue(DroppableEffect.ActivatedActionProperty, activatedAction);

				var deactivatedAction = new FadeAction();
				deactivatedAction.SetValue(FadeAction.FinalOpacityProperty, 1d);
				deactivatedAction.SetValue(AnimationBase.DurationProperty, 100);
				itemGrid.SetValue(DroppableEffect.DeactivatedActionProperty, deactivatedAction);

				// Spans all three rows of column 0, so the colour bound from `ColorState` runs the
				// full height of the row, header, open panel and separator included.
				var stateBox = new BoxView { WidthRequest = 10d };
				Grid.SetRow(stateBox, 0);
				Grid.SetRowSpan(stateBox, 3);
				Grid.SetColumn(stateBox, 0);
				stateBox.SetBinding(VisualElement.BackgroundColorProperty, new Binding("ColorState"));
				itemGrid.Children.Add(stateBox);

				// Column 0 (star) holds the unfold button with the title. Auto columns 1 to 4
				// hold, in order, the add-reserve, conforme, non-conforme and indisponible
				// buttons.
				var headerGrid = new Grid {
					RowSpacing = 0d,
					ColumnSpacing = 0d,
					VerticalOptions = LayoutOptions.FillAndExpand,
					RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("*,Auto"),
					ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("*,auto,auto,auto,auto"),
				};
				Grid.SetRow(headerGrid, 0);
				Grid.SetColumn(headerGrid, 1);

				// The whole title block becomes this button's content, so a tap anywhere on the
				// name or its icons runs `UnfoldCommand`. The right padding of 4 separates it from
				// the add button.
				var unfoldButton = new ContentButton();
				Grid.SetRow(unfoldButton, 0);
				Grid.SetColumn(unfoldButton, 0);
				unfoldButton.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(0d, 0d, 4d, 0d));
				unfoldButton.SetBinding(ContentButton.CommandProperty, new Binding("UnfoldCommand", BindingMode.OneTime));
				unfoldButton.ClickedBackgroundColor = (Color)FindResource("AppColorLum030Op040");

				// The 24-wide column 0 stacks the count badge, the comment icon and the chevron in
				// rows "*,auto,12". The name label spans all three rows in column 1.
				var titleGrid = new Grid {
					RowSpacing = 0d,
					ColumnSpacing = 2d,
					RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("*,auto,12"),
					ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("24,*"),
				};

				var nameLabel = new Label {
					BackgroundColor = Color.Transparent,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					HorizontalTextAlignment = TextAlignment.Start,
					VerticalTextAlignment = TextAlignment.Center,
					TextColor = textColor,
					LineBreakMode = LineBreakMode.TailTruncation,
					MaxLines = 2,
					FontSize = 15d,
				};
				Grid.SetRow(nameLabel, 0);
				Grid.SetRowSpan(nameLabel, 3);
				Grid.SetColumn(nameLabel, 1);
				nameLabel.SetBinding(Label.TextProperty, new Binding("Nom", BindingMode.OneTime));
				// While `IsTextPanelOpened` is true, `MaxLines` rises from 2 to 999, so the full
				// name shows instead of a tail-truncated two-line version. When the condition
				// ends, the trigger's setter no longer applies and the value of 2 returns.
				var textPanelTrigger = new DataTrigger(typeof(Label)) {
					Binding = new Binding("IsTextPanelOpened"),
					Value = "True",
				};
				textPanelTrigger.Setters.Add(new Setter { Property = Label.MaxLinesProperty, Value = 999 });
				nameLabel.Triggers.Add(textPanelTrigger);
				titleGrid.Children.Add(nameLabel);

				// The circle and `reservesCountLabel` share cell (0,0). The label is added after
				// the circle, so the white count is drawn over the AppColor circle as a badge.
				var countCircle = new AwesomeLabel {
					Text = "\uF111",
					FontSize = 16d,
					HeightRequest = 20d,
					VerticalTextAlignment = TextAlignment.Center,
					HorizontalTextAlignment = TextAlignment.Center,
				};
				Grid.SetRow(countCircle, 0);
				Grid.SetColumn(countCircle, 0);
				countCircle.TextColor = (Color)FindResource("AppColor");
				countCircle.SetValue(AwesomeLabel.AwesomeTypeProperty, FontAwesomeTypes.Solid);
				titleGrid.Children.Add(countCircle);

				var reservesCountLabel = new Label {
					TextColor = Color.White,
					FontSize = 8d,
					VerticalTextAlignment = TextAlignment.Center,
					HorizontalTextAlignment = TextAlignment.Center,
				};
				Grid.SetRow(reservesCountLabel, 0);
				Grid.SetColumn(reservesCountLabel, 0);
				reservesCountLabel.SetBinding(Label.TextProperty, new Binding("ReservesCount"));
				titleGrid.Children.Add(reservesCountLabel);

				// Shown only while `CommentsVM.HasCommentOrPhotos` is true. Otherwise row 1 of the
				// title column stays empty.
				var commentIcon = new AwesomeLabel {
					Text = "\uF4AD",
					TextColor = textColor,
					FontSize = 12d,
					VerticalTextAlignment = TextAlignment.Center,
					HorizontalTextAlignment = TextAlignment.Center,
					HorizontalOptions = LayoutOptions.FillAndExpand,
				};
				Grid.SetRow(commentIcon, 1);
				Grid.SetColumn(commentIcon, 0);
				commentIcon.SetValue(AwesomeLabel.AwesomeTypeProperty, FontAwesomeTypes.Regular);
				commentIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("CommentsVM.HasCommentOrPhotos"));
				titleGrid.Children.Add(commentIcon);

				var chevronIcon = new AwesomeLabel {
					Text = "\uF077",
					TextColor = textColor,
					FontSize = 12d,
					VerticalOptions = LayoutOptions.End,
					Padding = new Thickness(0d),
					Margin = new Thickness(0d),
					HorizontalTextAlignment = TextAlignment.Center,
				};
				Grid.SetRow(chevronIcon, 2);
				Grid.SetColumn(chevronIcon, 0);
				chevronIcon.SetValue(AwesomeLabel.AwesomeTypeProperty, FontAwesomeTypes.Regular);
				// While `IsReservesPanelOpened` is true the glyph is swapped. When the panel
				// closes, the glyph from the initializer comes back, so the chevron follows the
				// panel state without code.
				var reservesPanelTrigger = new DataTrigger(typeof(AwesomeLabel)) {
					Binding = new Binding("IsReservesPanelOpened"),
					Value = "True",
				};
				reservesPanelTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = "\uF078" });
				chevronIcon.Triggers.Add(reservesPanelTrigger);
				titleGrid.Children.Add(chevronIcon);

				// Set only after all title children are added. From here on, `titleGrid` is the
				// unfold button's content and not a direct child of `headerGrid`.
				unfoldButton.SetValue(ContentView.ContentProperty, titleGrid);
				headerGrid.Children.Add(unfoldButton);

				var addReserveButton = new ContentButton {
					Margin = new Thickness(3d, 0d, 5d, 0d),
					VerticalOptions = LayoutOptions.Center,
				};
				Grid.SetRow(addReserveButton, 0);
				Grid.SetColumn(addReserveButton, 1);
				addReserveButton.SetValue(ContentButton.ClickedTextColorProperty, Color.White);
				addReserveButton.SetValue(ContentButton.ClickedBackgroundColorProperty, Color.Transparent);
				addReserveButton.SetBinding(ContentButton.CommandProperty, new Binding("AddReserveCommand", BindingMode.OneTime));
				// This button has no `IsEnabled` binding. Read-only mode is handled entirely by
				// this trigger, which dims it to 0.2 and disables it while `IsNotReadOnly` is
				// false.
				var addReadOnlyTrigger = new DataTrigger(typeof(ContentButton)) {
					Binding = new Binding("IsNotReadOnly"),
					Value = "False",
				};
				addReadOnlyTrigger.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 0.2 });
				addReadOnlyTrigger.Setters.Add(new Setter { Property = VisualElement.IsEnabledProperty, Value = false });
				addReserveButton.Triggers.Add(addReadOnlyTrigger);

				var addReserveIcon = new AwesomeLabel {
					Text = "\uF055",
					FontSize = 30d,
					HorizontalTextAlignment = TextAlignment.Center,
					VerticalTextAlignment = TextAlignment.Center,
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.FillAndExpand,
				};
				addReserveIcon.TextColor = (Color)FindResource("AppColor");
				addReserveIcon.SetValue(AwesomeLabel.AwesomeTypeProperty, FontAwesomeTypes.Regular);
				addReserveButton.SetValue(ContentView.ContentProperty, addReserveIcon);
				headerGrid.Children.Add(addReserveButton);

				// The three conformity buttons share the "conformeButton" style and the same
				// command, and differ only in the `ConformeValue` passed as parameter. This one
				// sends `Conforme`.
				var conformeButton = new ContentButton();
				Grid.SetRow(conformeButton, 0);
				Grid.SetColumn(conformeButton, 2);
				conformeButton.Style = (Style)FindResource("conformeButton");
				conformeButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsNotReadOnly"));
				conformeButton.SetBinding(ContentButton.CommandProperty, new Binding("ChangeConformeValCommand", BindingMode.OneTime));
				conformeButton.SetValue(ContentButton.CommandParameterProperty, ConformeValue.Conforme);
				// In read-only mode the button is dimmed to 0.05. The value trigger below sets
				// opacity 1 when `ConformeVal` equals this button's value, so the chosen value
				// stands out.
				var conformeReadOnlyTrigger = new DataTrigger(typeof(ContentButton)) {
					Binding = new Binding("IsNotReadOnly"),
					Value = "False",
				};
				conformeReadOnlyTrigger.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 0.05 });
				conformeButton.Triggers.Add(conformeReadOnlyTrigger);
				var conformeValueTrigger = new DataTrigger(typeof(ContentButton)) {
					Binding = new Binding("ConformeVal"),
					Value = ConformeValue.Conforme,
				};
				conformeValueTrigger.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 1d });
				conformeButton.Triggers.Add(conformeValueTrigger);

				var conformeIcon = new AwesomeLabel {
					Text = "\uF058",
					FontSize = 35d,
					HorizontalTextAlignment = TextAlignment.Center,
					VerticalTextAlignment = TextAlignment.Center,
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.FillAndExpand,
				};
				conformeIcon.TextColor = (Color)FindResource("ValidatedColor");
				conformeIcon.SetValue(AwesomeLabel.AwesomeTypeProperty, FontAwesomeTypes.Regular);
				conformeButton.SetValue(ContentView.ContentProperty, conformeIcon);
				headerGrid.Children.Add(conformeButton);

				// Same pattern as the conforme button, but with `NonConforme` as parameter and as
				// trigger value.
				var nonconformeButton = new ContentButton();
				Grid.SetRow(nonconformeButton, 0);
				Grid.SetColumn(nonconformeButton, 3);
				nonconformeButton.Style = (Style)FindResource("conformeButton");
				nonconformeButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsNotReadOnly"));
				nonconformeButton.SetBinding(ContentButton.CommandProperty, new Binding("ChangeConformeValCommand", BindingMode.OneTime));
				nonconformeButton.SetValue(ContentButton.CommandParameterProperty, ConformeValue.NonConforme);
				var nonconformeReadOnlyTrigger = new DataTrigger(typeof(ContentButton)) {
					Binding = new Binding("IsNotReadOnly"),
					Value = "False",
				};
				nonconformeReadOnlyTrigger.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 0.05 });
				nonconformeButton.Triggers.Add(nonconformeReadOnlyTrigger);
				var nonconformeValueTrigger = new DataTrigger(typeof(ContentButton)) {
					Binding = new Binding("ConformeVal"),
					Value = ConformeValue.NonConforme,
				};
				nonconformeValueTrigger.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 1d });
				nonconformeButton.Triggers.Add(nonconformeValueTrigger);

				var nonconformeIcon = new AwesomeLabel {
					Text = "\uF057",
					FontSize = 35d,
					HorizontalTextAlignment = TextAlignment.Center,
					VerticalTextAlignment = TextAlignment.Center,
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.FillAndExpand,
				};
				nonconformeIcon.TextColor = (Color)FindResource("RaisedColor");
				nonconformeIcon.SetValue(AwesomeLabel.AwesomeTypeProperty, FontAwesomeTypes.Regular);
				nonconformeButton.SetValue(ContentView.ContentProperty, nonconformeIcon);
				headerGrid.Children.Add(nonconformeButton);

				// Same pattern again with `SansObjet`. Any change to the shared style or command
				// affects all three buttons.
				var indisponibleButton = new ContentButton();
				Grid.SetRow(indisponibleButton, 0);
				Grid.SetColumn(indisponibleButton, 4);
				indisponibleButton.Style = (Style)FindResource("conformeButton");
				indisponibleButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsNotReadOnly"));
				indisponibleButton.SetBinding(ContentButton.CommandProperty, new Binding("ChangeConformeValCommand", BindingMode.OneTime));
				indisponibleButton.SetValue(ContentButton.CommandParameterProperty, ConformeValue.SansObjet);
				var indisponibleReadOnlyTrigger = new DataTrigger(typeof(ContentButton)) {
					Binding = new Binding("IsNotReadOnly"),
					Value = "False",
				};
				indisponibleReadOnlyTrigger.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 0.05 });
				indisponibleButton.Triggers.Add(indisponibleReadOnlyTrigger);
				var indisponibleValueTrigger = new DataTrigger(typeof(ContentButton)) {
					Binding = new Binding("ConformeVal"),
					Value = ConformeValue.SansObjet,
				};
				indisponibleValueTrigger.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 1d });
				indisponibleButton.Triggers.Add(indisponibleValueTrigger);

				var indisponibleIcon = new AwesomeLabel {
					Text = "\uF056",
					FontSize = 35d,
					HorizontalTextAlignment = TextAlignment.Center,
					VerticalTextAlignment = TextAlignment.Center,
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.FillAndExpand,
				};
				indisponibleIcon.TextColor = (Color)FindResource("AbortedDarkColor");
				indisponibleIcon.SetValue(AwesomeLabel.AwesomeTypeProperty, FontAwesomeTypes.Regular);
				indisponibleButton.SetValue(ContentView.ContentProperty, indisponibleIcon);
				headerGrid.Children.Add(indisponibleButton);

				itemGrid.Children.Add(headerGrid);

				// Holds the reserves list in row 0 and the photos-and-comment line in row 1. It is
				// visible only while `IsReservesPanelOpened` is true, which is the same flag that
				// flips the chevron.
				var reservesGrid = new Grid {
					RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("auto,auto"),
				};
				reservesGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReservesPanelOpened"));
				Grid.SetRow(reservesGrid, 1);
				Grid.SetColumn(reservesGrid, 1);

				// The left margin of 24 matches the width of the title icon column, so the
				// reserves line up under the name. `Reserves.View` is bound OneTime, so the
				// collection object is read once; replacing it later on the view model is not
				// picked up.
				var reservesControl = new ItemsControl {
					Margin = new Thickness(24d, 0d, 0d, 0d),
					VerticalOptions = LayoutOptions.FillAndExpand,
				};
				Grid.SetRow(reservesControl, 0);
				reservesControl.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Reserves.View", BindingMode.OneTime));
				reservesControl.SetValue(ItemsControl.IsVisibleLoadingEnabledProperty, true);
				reservesControl.SetValue(ScrollView.OrientationProperty, ScrollOrientation.Horizontal);

				// The nested chain puts this row's objects in front of the inherited ones. With
				// parentValues [A,B,C], `templateParents` has length 7 and holds [reserveTemplate,
				// reservesControl, reservesGrid, itemGrid, A, B, C]. A nested lookup therefore
				// sees this row's grid before the outer page.
				var reserveTemplate = new DataTemplate();
				int parentCount = parentValues.Length;
				var templateParents = new object[parentCount + 4];
				Array.Copy(parentValues, 0, templateParents, 4, parentCount);
				templateParents[0] = reserveTemplate;
				templateParents[1] = reservesControl;
				templateParents[2] = reservesGrid;
				templateParents[3] = itemGrid;
				var reserveTemplateLoader = new ReserveTemplate();
				reserveTemplateLoader.parentValues = templateParents;
				reserveTemplateLoader.root = root;
				((IDataTemplate)reserveTemplate).LoadTemplate = reserveTemplateLoader.LoadDataTemplate;
				reservesControl.SetValue(ItemsControl.ItemTemplateProperty, reserveTemplate);
				reservesGrid.Children.Add(reservesControl);

				var commentGrid = new Grid {
					VerticalOptions = LayoutOptions.FillAndExpand,
					ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto,*"),
				};
				Grid.SetRow(commentGrid, 1);

				// Runs `CommentsVM.OpenPointControleEditorCommand`. Its content is an
				// `AbsoluteLayout` that puts a camera icon with a photo-count badge over it.
				var photosButton = new ContentButton {
					Margin = new Thickness(24d, 0d, 0d, 0d),
					VerticalOptions = LayoutOptions.Center,
					HeightRequest = 35d,
				};
				Grid.SetColumn(photosButton, 0);
				photosButton.SetBinding(ContentButton.CommandProperty, new Binding("CommentsVM.OpenPointControleEditorCommand", BindingMode.OneTime));
				photosButton.SetValue(ContentButton.ClickedOpacityProperty, 0.5);

				var photosLayout = new AbsoluteLayout();

				var cameraIcon = new AwesomeLabel {
					Text = "\uF302",
					VerticalTextAlignment = TextAlignment.Center,
					HorizontalTextAlignment = TextAlignment.Center,
					FontSize = 22d,
					Margin = new Thickness(0d, 0d, 5d, 0d),
				};
				// With proportional X and Y, (0.5, 1) places the auto-sized camera icon at the
				// bottom centre. The badge below uses (1, 0), which puts it at the top right.
				AbsoluteLayout.SetLayoutBounds(cameraIcon, new Rectangle(0.5, 1d, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
				AbsoluteLayout.SetLayoutFlags(cameraIcon, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional);
				photosLayout.Children.Add(cameraIcon);

				var photosBadge = new AbsoluteLayout();
				AbsoluteLayout.SetLayoutBounds(photosBadge, new Rectangle(1d, 0d, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
				AbsoluteLayout.SetLayoutFlags(photosBadge, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional);

				var badgeCircle = new AwesomeLabel {
					Text = "\uF111",
					FontSize = 20d,
					VerticalTextAlignment = TextAlignment.Center,
					HorizontalTextAlignment = TextAlignment.Center,
				};
				badgeCircle.SetValue(AwesomeLabel.AwesomeTypeProperty, FontAwesomeTypes.Solid);
				badgeCircle.TextColor = (Color)FindResource("AppColor");
				// Both the circle and the count label fill the whole badge, with bounds (0,0,1,1)
				// and all flags proportional, so the centred count sits on the circle.
				AbsoluteLayout.SetLayoutBounds(badgeCircle, new Rectangle(0d, 0d, 1d, 1d));
				AbsoluteLayout.SetLayoutFlags(badgeCircle, AbsoluteLayoutFlags.All);
				photosBadge.Children.Add(badgeCircle);

				var photosCountLabel = new Label {
					FontSize = 10d,
					TextColor = Color.White,
					VerticalTextAlignment = TextAlignment.Center,
					HorizontalTextAlignment = TextAlignment.Center,
				};
				photosCountLabel.SetBinding(Label.TextProperty, new Binding("CommentsVM.PhotosCount"));
				AbsoluteLayout.SetLayoutBounds(photosCountLabel, new Rectangle(0d, 0d, 1d, 1d));
				AbsoluteLayout.SetLayoutFlags(photosCountLabel, AbsoluteLayoutFlags.All);
				photosBadge.Children.Add(photosCountLabel);

				photosLayout.Children.Add(photosBadge);
				photosButton.SetValue(ContentView.ContentProperty, photosLayout);
				commentGrid.Children.Add(photosButton);

				// `TwoWay` sends typed text back into `CommentsVM.Comment`. The entry is disabled
				// while `IsNotReadOnly` is false.
				var commentEntry = new ExtendedEntry {
					Margin = new Thickness(0d, 5d, 5d, 5d),
				};
				Grid.SetColumn(commentEntry, 1);
				commentEntry.SetBinding(Entry.TextProperty, new Binding("CommentsVM.Comment", BindingMode.TwoWay));
				commentEntry.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsNotReadOnly"));
				commentEntry.FocusedColor = (Color)FindResource("AppColor");
				commentEntry.TextColor = Color.Black;
				commentEntry.FontSize = 12d;
				commentEntry.VerticalOptions = LayoutOptions.Center;
				commentGrid.Children.Add(commentEntry);

				reservesGrid.Children.Add(commentGrid);
				itemGrid.Children.Add(reservesGrid);

				var separator = new BoxView {
					BackgroundColor = Color.LightGray,
					HeightRequest = 2d,
				};
				// Placed in row 2, whose fixed height of 2 matches `HeightRequest`, so the line
				// marks the bottom of the row.
				Grid.SetRow(separator, 2);
				itemGrid.Children.Add(separator);

				// Each call builds a new scope on the row's root grid, so the four button names
				// can be found within a row and do not clash between rows.
				var nameScope = new NameScope();
				NameScope.SetNameScope(itemGrid, nameScope);
				RegisterName(nameScope, "addReserveButton", addReserveButton);
				RegisterName(nameScope, "conformeButton", conformeButton);
				RegisterName(nameScope, "nonconformeButton", nonconformeButton);
				RegisterName(nameScope, "indisponibleButton", indisponibleButton);

				return itemGrid;
			}

			/// <summary>
			/// Registers the element under `name` in the scope. It also copies the name into
			/// `StyleId`, but only when `StyleId` is still null, so an existing id is kept.
			/// </summary>
			static void RegisterName(NameScope nameScope, string name, Element element) {
				((INameScope)nameScope).RegisterName(name, element);
				if (element.StyleId == null)
					element.StyleId = name;
			}

			/// <summary>
			/// Returns the value from the first `VisualElement` in `parentValues` whose `Resources`
			/// holds the key. Entries that are not `VisualElement` are skipped. If none matches,
			/// the key is read from `Application.Current.Resources` with no existence check.
			/// Callers cast the result directly to `Color` or `Style`, so a value of another type
			/// fails at the cast.
			/// </summary>
			object FindResource(string key) {
				foreach (var value in parentValues) {
					if (value is VisualElement element && element.Resources.TryGetValue(key, out var resource))
						return resource;
				}
				return Application.Current.Resources[key];
			}

			/// <summary>
			/// Asks each `Element` in `parentValues`, in order, to find `name` through
			/// `FindByName`, and returns the first non-null result. Entries that are not `Element`
			/// are skipped, and the result is null when nothing matches.
			/// </summary>
			object FindReference(string name) {
				foreach (var value in parentValues) {
					if (value is Element element) {
						var found = element.FindByName<object>(name);
						if (found != null)
							return found;
					}
				}
				return null;
			}
		}
	}
}
