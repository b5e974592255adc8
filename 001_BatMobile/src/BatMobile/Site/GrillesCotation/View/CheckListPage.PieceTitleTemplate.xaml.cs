/*
 * Builds in code the header shown for a piece in the check list: a 35-unit-high, two-column grid
 * with a background colour taken from the "AppColor30Lum10" resource. It holds a large bold name
 * label and, just after it, a medium completion label. Both labels are bound to the item's Nom and
 * Completion properties.
 */
using BatMobile.Site.GrillesCotation.Pieces;
using BatMobile.Site.GrillesCotation.PointsControle;
using BatMobile.Site.GrillesCotation.ReserveGdc;
using SolbeRia.Annotations;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Runtime.CompilerServices;

namespace BatMobile.Site.GrillesCotation.View{
    public partial class CheckListPage : global::Xamarin.Forms.ContentView {
        
        /// <summary>
        /// Returns a new grid and new labels on each call, so no controls are shared between items.
        /// </summary>
        private object LoadDataTemplate() {
            var grid = new Grid
            {
                HeightRequest = 35D,
                ColumnSpacing = 0D,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            object background;
            // Looks in this view's own resources first, and only falls back to the application
            // resources when that lookup fails and an application exists.
            if (!Resources.TryGetValue("AppColor30Lum10", out background) && Application.Current != null)
                Application.Current.Resources.TryGetValue("AppColor30Lum10", out background);
            // The unboxing cast needs the key to be found and to hold a Color; a missing key
            // leaves background null and the cast throws.
            grid.BackgroundColor = (Color)background;

            var nameLabel = new Label
            {
                Margin = new Thickness(2D, 0D, 0D, 0D),
                BackgroundColor = Color.Transparent,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                TextColor = Color.Black,
                LineBreakMode = LineBreakMode.MiddleTruncation,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            // Both columns are Auto width, so the completion label sits right after the name
            // rather than at the far edge.
            Grid.SetColumn(nameLabel, 0);
            // OneTime reads Nom once, when the binding context is set, and ignores later changes.
            nameLabel.SetBinding(Label.TextProperty, "Nom", BindingMode.OneTime);
            grid.Children.Add(nameLabel);

            var completionLabel = new Label
            {
                BackgroundColor = Color.Transparent,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.NoWrap
            };
            Grid.SetColumn(completionLabel, 1);
            // The format adds a separator, so a Completion of "3/10" is shown as " - 3/10".
            completionLabel.SetBinding(Label.TextProperty, "Completion", stringFormat: " - {0}");
            grid.Children.Add(completionLabel);
            return grid;
        }
    }
}
