/*
 * Builds the history tab in code: styles and four item templates as resources, a scroll view
 * listing HistoryElements through a template selector, an empty-history label, and a translucent
 * white overlay shown when IsTabEnabled is false.
 */
using BatMobile.SDK.Converters;
using BatMobile.SDK.Loc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.FormTabs.History
{
    public partial class HistoryTabView : ContentView
    {
        private ScrollView histoScrollView;
        private Frame histoFrame;

        /// <summary>
        /// Passes this view to the state template as its parent value.
        /// </summary>
        private object LoadStateTemplate() => new StateHistoryItemTemplate { parentValues = new object[] { this } }.LoadDataTemplate();
        private object LoadModuleTemplate() => CreateModuleMovedTemplate().CreateContent();
        private object LoadRelanceTemplate() => new HistoryElementTemplate().LoadDataTemplate();
        // Approvals have no state: the state row leaves its state span empty for them.
        private object LoadApprovalTemplate() => LoadStateTemplate();

        private void InitializeComponent()
        {
            var stateToColorConverter = new StateToColorConverter();
            var negateBooleanConverter = new NegateBooleanConverter();

            var resources = new ResourceDictionary();
            Resources = resources;
            resources.Add("stateToColorConverter", stateToColorConverter);
            resources.Add("negateBooleanConverter", negateBooleanConverter);

            var defaultLabelStyle = new Style(typeof(Label));
            defaultLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Black });
            resources.Add(defaultLabelStyle);

            var dateIndicator = new Style(typeof(Label));
            dateIndicator.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.FromHex("#7D809A") });
            dateIndicator.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 11d });
            dateIndicator.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.End });
            dateIndicator.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand });
            dateIndicator.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0, 2, 0, 0) });
            resources.Add("dateIndicator", dateIndicator);

            var elemTitle = new Style(typeof(Label));
            elemTitle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Black });
            elemTitle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 15d });
            elemTitle.Setters.Add(new Setter { Property = Label.LineHeightProperty, Value = 0.8 });
            elemTitle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.CenterAndExpand });
            elemTitle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand });
            resources.Add("elemTitle", elemTitle);

            var userName = new Style(typeof(Label));
            userName.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.FromHex("#1f2176") });
            userName.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 16d });
            userName.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            resources.Add("userName", userName);

            var timeLinePortion = new Style(typeof(ContentView));
            timeLinePortion.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#D6D9E9") });
            timeLinePortion.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 2d });
            timeLinePortion.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
            timeLinePortion.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.FillAndExpand });
            resources.Add("timeLinePortion", timeLinePortion);

            resources.Add("lastElementMargin", new Thickness(0, 0, 0, 35));

            var stateTemplate = new DataTemplate(LoadStateTemplate);
            resources.Add("stateTemplate", stateTemplate);
            var moduleTemplate = new DataTemplate(LoadModuleTemplate);
            resources.Add("moduleTemplate", moduleTemplate);
            var relanceTemplate = new DataTemplate(LoadRelanceTemplate);
            resources.Add("relanceTemplate", relanceTemplate);
            var approvalTemplate = new DataTemplate(LoadApprovalTemplate);
            resources.Add("approvalTemplate", approvalTemplate);

            var historyTemplateSelector = new HistoryTemplateSelector
            {
                RelanceTemplate = relanceTemplate,
                StateTemplate = stateTemplate,
                ModuleTemplate = moduleTemplate,
                ApprovalTemplate = approvalTemplate
            };
            resources.Add("historyTemplateSelector", historyTemplateSelector);

            var rootLayout = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            histoScrollView = new ScrollView { StyleId = "histoScrollView", Padding = new Thickness(0) };
            histoScrollView.SetBinding(VisualElement.IsVisibleProperty, "IsTabEnabled");
            AbsoluteLayout.SetLayoutBounds(histoScrollView, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(histoScrollView, AbsoluteLayoutFlags.All);

            histoFrame = new Frame
            {
                StyleId = "histoFrame",
                WidthRequest = 800,
                HorizontalOptions = LayoutOptions.Center,
                Padding = new Thickness(15),
                Margin = new Thickness(10),
                HasShadow = false,
                CornerRadius = 4
            };

            var frameLayout = new AbsoluteLayout();

            var historyStack = new StackLayout();
            historyStack.ChildAdded += StackLayout_ChildAdded;
            AbsoluteLayout.SetLayoutBounds(historyStack, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(historyStack, AbsoluteLayoutFlags.All);
            historyStack.Spacing = 5;
            historyStack.SetBinding(BindableLayout.ItemsSourceProperty, "HistoryElements");
            BindableLayout.SetItemTemplateSelector(historyStack, historyTemplateSelector);
            frameLayout.Children.Add(historyStack);

            var noHistoryLabel = new Label();
            AbsoluteLayout.SetLayoutBounds(noHistoryLabel, new Rectangle(0.5, 0.5, -1, -1));
            AbsoluteLayout.SetLayoutFlags(noHistoryLabel, AbsoluteLayoutFlags.PositionProportional);
            noHistoryLabel.SetBinding(VisualElement.IsVisibleProperty, "IsHistoryEmpty");
            noHistoryLabel.SetBinding(Label.TextProperty, Loc("noHistory"));
            frameLayout.Children.Add(noHistoryLabel);

            histoFrame.Content = frameLayout;
            histoScrollView.Content = histoFrame;
            rootLayout.Children.Add(histoScrollView);

            var needSynchroView = new ContentView();
            needSynchroView.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsTabEnabled", converter: negateBooleanConverter));
            AbsoluteLayout.SetLayoutBounds(needSynchroView, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(needSynchroView, AbsoluteLayoutFlags.All);
            needSynchroView.BackgroundColor = Color.White;
            needSynchroView.Opacity = 0.8;
            needSynchroView.Padding = new Thickness(10);

            var needSynchroLabel = new Label();
            needSynchroLabel.SetBinding(Label.TextProperty, Loc("historyNeedSynchro"));
            needSynchroLabel.HorizontalTextAlignment = TextAlignment.Center;
            needSynchroLabel.VerticalOptions = LayoutOptions.Center;
            needSynchroLabel.HorizontalOptions = LayoutOptions.Center;
            needSynchroLabel.FontSize = 25;
            needSynchroView.Content = needSynchroLabel;
            rootLayout.Children.Add(needSynchroView);

            Content = rootLayout;
        }

        private static BindingBase Loc(string text)
        {
            var loc = new LocExtension { Dict = "Wording.Skeleton", Assembly = "BatMobile", Text = text };
            // Invoked directly with a null service provider to get the localized text binding.
            return ((IMarkupExtension<BindingBase>)loc).ProvideValue(null);
        }
    }
}
