/*
 * Builds in code the control template that shows reservation progress for a templated parent. The
 * template stacks a row of per-state counters above a total line, and the parent's AdvanceMode
 * decides which of the two shows. CountersTemplate builds the counter row. It sets up shared
 * styles and converters on its root grid, then adds one counter per ReserveState through a local
 * factory. Every binding inside reaches the view model through the templated parent's
 * BindingContext, so the template only works once it is applied to an AdvanceView.
 */
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Item;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;

namespace BatMobile.Site.Stats.Avancement
{
    public partial class AdvanceView : ContentView
    {
        /// <summary>
        /// The view: the four counters (hidden in Total mode) above the total line (hidden in
        /// ByStatus mode), built from the templated parent's BindingContext.
        /// </summary>
        private void InitializeComponent()
        {
            ControlTemplate = new ControlTemplate(() =>
            {
                var counters = (View)new CountersTemplate().LoadDataTemplate();
                counters.SetBinding(VisualElement.IsVisibleProperty, new TemplateBinding(nameof(AdvanceMode), converter: new NotEqualConverter(), converterParameter: AdvanceMode.Total));
                var total = new ContentView { Content = CreateTotalCountLabel() };
                total.SetBinding(VisualElement.IsVisibleProperty, new TemplateBinding(nameof(AdvanceMode), converter: new NotEqualConverter(), converterParameter: AdvanceMode.ByStatus));
                return new StackLayout { Spacing = 0, Children = { counters, total } };
            });
        }

        private sealed partial class CountersTemplate
        {
            /// <summary>
            /// Returns the root grid typed as object, so the caller casts it to View.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var stateToColorConverter = new ReserveStateToColorConverter();
                IValueConverter notEqualConverter = new NotEqualConverter();
                int zeroInt = 0;

                // These converters must already be registered in the application resources under
                // these exact keys, because the dictionary indexer throws if a key is absent.
                var negateBooleanConverter = (IValueConverter)Application.Current.Resources["negateBooleanConverter"];
                var superiorOrEqualConverter = (IValueConverter)Application.Current.Resources["superiorOrEqualConverter"];

                // The four Auto-width columns shrink to nothing when their counter is hidden, so
                // the visible counters close up without gaps.
                var root = new Grid
                {
                    ColumnSpacing = 0d,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Auto },
                    },
                };

                // The style is added without a key, so it acts as the implicit Label style for the
                // grid. It hides the count text while the view model's IsCounting is true.
                var labelStyle = new Style(typeof(Label))
                {
                    Setters =
                    {
                        new Setter { Property = Label.FontSizeProperty, Value = 12d },
                        new Setter { Property = Label.TextColorProperty, Value = Color.White },
                        new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center },
                        new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center },
                        new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent },
                        new Setter
                        {
                            Property = VisualElement.IsVisibleProperty,
                            Value = new Binding("BindingContext.IsCounting", converter: negateBooleanConverter, source: RelativeBindingSource.TemplatedParent),
                        },
                    },
                };
                root.Resources.Add(labelStyle);

                // The background glyph's size follows the templated parent's PastilleSize, so that
                // one property scales every counter.
                var backgroundStyle = new Style(typeof(AwesomeLabel))
                {
                    Setters =
                    {
                        new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center },
                        new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center },
                        new Setter { Property = AwesomeLabel.AwesomeTypeProperty, Value = FontAwesomeTypes.Solid },
                        new Setter { Property = Label.TextProperty, Value = "\uF111" },
                        new Setter
                        {
                            Property = Label.FontSizeProperty,
                            Value = new Binding("PastilleSize", source: RelativeBindingSource.TemplatedParent),
                        },
                    },
                };
                root.Resources.Add("BackgroundStyle", backgroundStyle);

                var plusStyle = new Style(typeof(AwesomeLabel))
                {
                    Setters =
                    {
                        new Setter { Property = Label.TextProperty, Value = "\uF067" },
                        new Setter { Property = Label.FontSizeProperty, Value = 7d },
                    },
                };
                root.Resources.Add("PlusStyle", plusStyle);

                // These are registered under keys for lookups by key inside the grid, while the
                // counters below use the same instances directly.
                root.Resources.Add("stateToColorConverter", stateToColorConverter);
                root.Resources.Add("notEqualConverter", notEqualConverter);
                root.Resources.Add("zeroInt", zeroInt);

                // Builds the counter for one state. countPath names a view-model count property,
                // and the label shows the matching property with "Shown" appended. For example,
                // "PendingCount" shows PendingCountShown.
                Grid CreateCounter(int column, string countPath, ReserveState state)
                {
                    var counter = new Grid
                    {
                        ColumnSpacing = 0d,
                        Margin = new Thickness(1d, 0d),
                        ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = GridLength.Auto },
                            new ColumnDefinition { Width = GridLength.Auto },
                        },
                    };
                    Grid.SetColumn(counter, column);
                    // The whole counter collapses whenever the raw count equals zero.
                    counter.SetBinding(VisualElement.IsVisibleProperty,
                        new Binding("BindingContext." + countPath, converter: notEqualConverter, converterParameter: zeroInt, source: RelativeBindingSource.TemplatedParent));

                    var background = new AwesomeLabel { Style = backgroundStyle };
                    Grid.SetColumn(background, 0);
                    // The binding source is the enum value itself, so the colour is fixed per
                    // counter and comes only from stateToColorConverter.
                    background.SetBinding(Label.TextColorProperty, new Binding(".", converter: stateToColorConverter, source: state));
                    counter.Children.Add(background);

                    var count = new Label();
                    // The count shares column 0 with the background glyph, so the number is drawn
                    // on top of it.
                    Grid.SetColumn(count, 0);
                    count.SetBinding(Label.TextProperty, new Binding("BindingContext." + countPath + "Shown", source: RelativeBindingSource.TemplatedParent));
                    counter.Children.Add(count);

                    var plus = new AwesomeLabel { Style = plusStyle };
                    Grid.SetColumn(plus, 1);
                    // The small extra glyph in column 1 shows when the superiorOrEqualConverter
                    // resource, given AdvanceViewModelBase.CountLimit, returns true for the raw
                    // count. It is coloured like its background glyph.
                    plus.SetBinding(VisualElement.IsVisibleProperty,
                        new Binding("BindingContext." + countPath, converter: superiorOrEqualConverter, converterParameter: AdvanceViewModelBase.CountLimit, source: RelativeBindingSource.TemplatedParent));
                    plus.SetBinding(Label.TextColorProperty, new Binding(".", converter: stateToColorConverter, source: state));
                    counter.Children.Add(plus);

                    return counter;
                }

                // The column order fixes the left-to-right order of states: Pending, Raised,
                // Corrected, Validated.
                root.Children.Add(CreateCounter(0, "PendingCount", ReserveState.Pending));
                root.Children.Add(CreateCounter(1, "RaisedCount", ReserveState.Raised));
                root.Children.Add(CreateCounter(2, "CorrectedCount", ReserveState.Corrected));
                root.Children.Add(CreateCounter(3, "ValidatedCount", ReserveState.Validated));

                return root;
            }
        }
    }
}
