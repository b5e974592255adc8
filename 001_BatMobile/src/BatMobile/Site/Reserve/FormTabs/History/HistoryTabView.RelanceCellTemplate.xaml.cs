/*
 * Builds the row template for a list of relance history entries in code rather than XAML. Each row
 * shows an avatar area, three stacked text lines and a remove button, all bound by property name
 * to the row's binding context.
 */
using SolbeRia.XForms.SDK.Utils;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.FormTabs.History
{
    public partial class HistoryTabView : ContentView
    {
        #region Constructor
        #endregion

        #region Action
        #endregion

        #region Reaction
        #endregion

        #region Method
        /// <summary>
        /// Returns a template whose factory runs once for each realised cell, so every row gets its
        /// own controls. The bindings name no source and resolve against the BindingContext the
        /// list assigns, which is meant to be a RelanceHistoryElementViewModel.
        /// </summary>
        internal DataTemplate CreateHistoryElementTemplate()
        {
            return new DataTemplate(() =>
            {
                var avatar = new Image { Aspect = Aspect.AspectFill };
                avatar.SetBinding(Image.SourceProperty, nameof(RelanceHistoryElementViewModel.Avatar));

                var avatarLoading = new ActivityIndicator();
                avatarLoading.SetBinding(ActivityIndicator.IsRunningProperty, nameof(RelanceHistoryElementViewModel.IsAvatarLoading));

                var initiales = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
                initiales.SetBinding(Label.TextProperty, nameof(RelanceHistoryElementViewModel.Initiales));

                var avatarGrid = new Grid { WidthRequest = 40, HeightRequest = 40 };
                // All three children share the grid's single cell, and later ones draw on top: the
                // image covers the initials once loaded, and the spinner sits above both.
                avatarGrid.Children.Add(initiales);
                avatarGrid.Children.Add(avatar);
                avatarGrid.Children.Add(avatarLoading);

                var dateIndicator = new Label();
                dateIndicator.SetBinding(Label.TextProperty, nameof(RelanceHistoryElementViewModel.DateIndicator), BindingMode.OneWay);

                var fullName = new Label { FontAttributes = FontAttributes.Bold };
                fullName.SetBinding(Label.TextProperty, nameof(RelanceHistoryElementViewModel.FullName));

                var intitule = new Label();
                intitule.SetBinding(Label.TextProperty, nameof(RelanceHistoryElementViewModel.Intitule), BindingMode.OneWay);

                var textStack = new StackLayout { Spacing = 2 };
                textStack.Children.Add(dateIndicator);
                textStack.Children.Add(fullName);
                textStack.Children.Add(intitule);

                var removeButton = new Button { Text = "X" };
                removeButton.SetBinding(VisualElement.IsVisibleProperty, nameof(RelanceHistoryElementViewModel.CanRemove));
                removeButton.SetBinding(VisualElement.IsEnabledProperty, nameof(RelanceHistoryElementViewModel.CanRemove));
                // No CommandParameter is set, so the row's own RemoveCommand must already know
                // which entry it removes.
                removeButton.SetBinding(Button.CommandProperty, nameof(RelanceHistoryElementViewModel.RemoveCommand));

                // The Auto columns size to the 40-unit avatar grid and to the button, and the star
                // column gives the text stack all the remaining width.
                var grid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto }
                    }
                };
                grid.Children.Add(avatarGrid, 0, 0);
                grid.Children.Add(textStack, 1, 0);
                grid.Children.Add(removeButton, 2, 0);

                // Wrapped in a ViewCell because list views expect cells, not bare views.
                return new ViewCell { View = grid };
            });
        }
        #endregion
    }
}
