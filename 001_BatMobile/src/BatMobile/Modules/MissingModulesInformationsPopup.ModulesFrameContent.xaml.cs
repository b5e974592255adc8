/*
 * Builds the header part of a templated popup's frame as code: a grey header row of four localized
 * column titles split by thin vertical lines, then a one-unit horizontal rule, then a
 * ContentPresenter where the popup's templated content is shown. Local helper functions create
 * each title label and separator and place them in their grid column, and the helpers and the
 * style all share one text colour resource.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SolbeRia.XForms.SDK.Controls.Popups;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using BatMobile.Utils;
using SolbeRia.XForms.SDK.Controls;
using BatMobile.SDK.Loc;

namespace BatMobile.Modules
{
    public partial class MissingModulesInformationsPopup : TemplatedPopupPage
    {
        /// <summary>
        /// Runs a template loader and returns the view it builds.
        /// </summary>
        private static object LoadDataTemplate(Func<object> loader) => loader();

        /// <summary>
        /// The whole view tree is built inside the loader lambda, so a new set of controls is
        /// created each time this method runs.
        /// </summary>
        private object BuildModulesFrameContent() => LoadDataTemplate(() =>
        {
            // The style has no key, so in the grid's Resources it acts as an implicit style and
            // applies to every Label in that grid, including those from HeaderLabel.
            var headerTemplate = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.TextColorProperty, Value = AppResource<Color>("LightBlackTextColor") },
                    new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center },
                    new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center },
                    new Setter { Property = Label.FontSizeProperty, Value = 10d },
                    new Setter { Property = Label.MaxLinesProperty, Value = 3 },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold }
                }
            };

            Label HeaderLabel(int column, string text)
            {
                var label = new Label();
                Grid.SetColumn(label, column);
                // The markup extension is used directly from code: the binding it provides is
                // bound to the label's text, with the wording key looked up in the
                // "Wording.Business" dictionary.
                var wording = new LocExtension { Dict = "Wording.Business", Assembly = "BatMobile", Text = text };
                label.SetBinding(Label.TextProperty, ((IMarkupExtension<BindingBase>)wording).ProvideValue(null));
                return label;
            }

            BoxView Separator(int column)
            {
                // The width of 1 lets the auto-sized separator columns shrink to a one-unit line.
                var separator = new BoxView
                {
                    BackgroundColor = AppResource<Color>("LightBlackTextColor"),
                    WidthRequest = 1
                };
                Grid.SetColumn(separator, column);
                return separator;
            }

            var grid = new StackLayout
            {
                Spacing = 0,
                Children =
                    {
                        new Grid
                        {
                            // With columns "80,auto,*,auto,*,auto,*", the module column is fixed
                            // at 80 and the three star columns share the width left after the
                            // separators equally.
                            BackgroundColor = Color.FromHex("#EAEAEA"),
                            ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("80,auto,*,auto,*,auto,*"),
                            RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("40"),
                            ColumnSpacing = 0,
                            Resources =
                            {
                                headerTemplate,
                            },
                            Children =
                            {
                                HeaderLabel(0, "module"),
                                Separator(1),
                                HeaderLabel(2, "missingModulesAccessSpace"),
                                Separator(3),
                                HeaderLabel(4, "missingModulesAccessProfiles"),
                                Separator(5),
                                HeaderLabel(6, "missingModulesAccessLicenses"),
                            }
                        },
                        new BoxView { BackgroundColor = AppResource<Color>("LightBlackTextColor"), HeightRequest = 1},
                        new ContentPresenter()
                    }
            };

            // The returned stack is the root view, with the ContentPresenter last so the templated
            // content sits below the header and rule.
            return grid;
        });
    }
}
