/*
 * Builds, in code rather than XAML, the row template for the history list. Each row is a
 * fixed-size avatar cell beside a column of text. Every binding is a StateHistoryElementViewModel
 * property name, so the item's binding context is expected to be that view model.
 */
using BatMobile.Services;
using BatMobile.Sites;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.FormTabs.History
{
    public partial class HistoryTabView : ContentView
    {
        private static DataTemplate CreateHistoryItemTemplate()
        {
            // The factory lambda runs once per realized list item, so each row gets its own views
            // and bindings. No view instance is shared between rows.
            return new DataTemplate(() =>
            {
                var avatarImage = new Image { Aspect = Aspect.AspectFill };
                avatarImage.SetBinding(Image.SourceProperty, nameof(StateHistoryElementViewModel.Avatar));

                var avatarLoading = new ActivityIndicator();
                avatarLoading.SetBinding(ActivityIndicator.IsRunningProperty, nameof(StateHistoryElementViewModel.IsAvatarLoading));
                // Both the spinning state and the visibility follow IsAvatarLoading, so the
                // indicator is shown only while it runs.
                avatarLoading.SetBinding(IsVisibleProperty, nameof(StateHistoryElementViewModel.IsAvatarLoading));

                var initialsLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                initialsLabel.SetBinding(Label.TextProperty, nameof(StateHistoryElementViewModel.Initiales));

                var avatarGrid = new Grid { WidthRequest = 40, HeightRequest = 40 };
                // Children placed in the same single-cell grid stack in insertion order. The
                // initials sit underneath, the image covers them once it has a source, and the
                // loading indicator is drawn on top of both.
                avatarGrid.Children.Add(initialsLabel);
                avatarGrid.Children.Add(avatarImage);
                avatarGrid.Children.Add(avatarLoading);

                var dateLabel = new Label();
                dateLabel.SetBinding(Label.TextProperty, nameof(StateHistoryElementViewModel.DateIndicator));

                var fullNameLabel = new Label { FontAttributes = FontAttributes.Bold };
                fullNameLabel.SetBinding(Label.TextProperty, nameof(StateHistoryElementViewModel.FullName));

                var linkTap = new TapGestureRecognizer();
                // Only the title label carries this tap recognizer, so tapping elsewhere in the
                // row does not run LinkCommand.
                linkTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(StateHistoryElementViewModel.LinkCommand));

                var titleLabel = new Label();
                titleLabel.SetBinding(Label.TextProperty, nameof(StateHistoryElementViewModel.Intitule));
                titleLabel.SetBinding(Label.TextDecorationsProperty, nameof(StateHistoryElementViewModel.LinkDecorations));
                titleLabel.GestureRecognizers.Add(linkTap);

                var stateLabel = new Label();
                stateLabel.SetBinding(Label.TextProperty, nameof(StateHistoryElementViewModel.StateName));
                // While the bound State equals 0, the state label drops to half opacity. It
                // returns to full opacity when State changes to any other value.
                stateLabel.Triggers.Add(new DataTrigger(typeof(Label))
                {
                    Binding = new Binding(nameof(StateHistoryElementViewModel.State)),
                    Value = 0,
                    Setters = { new Setter { Property = OpacityProperty, Value = 0.5 } }
                });

                var detailsStack = new StackLayout
                {
                    Spacing = 2,
                    Children = { dateLabel, fullNameLabel, titleLabel, stateLabel }
                };

                var rowGrid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };
                rowGrid.Children.Add(avatarGrid, 0, 0);
                rowGrid.Children.Add(detailsStack, 1, 0);

                return rowGrid;
            });
        }
    }
}
