/*
 * Builds the page's whole view in code. An absolute layout stacks a tree view, a centred
 * empty-state message, a root drop zone, a bottom creation-button bar, and two overlays bound to
 * ClipboardVM and TrashVM. Item and drop-zone templates get their content from page methods
 * through small loader objects. Two data triggers set the back action to Check while selection
 * mode is on or changes are pending.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using BatMobile.Skeleton.Framework;
using SolbeRia.XForms.SDK.Controls.TreeView;
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Controls.DragAndDrop;
using SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using SolbeRia.XForms.SDK.Animations.Actions;
using SolbeRia.XForms.SDK.Behaviors;
using BatMobile.Site.CompteRendu.Views.TreeView.Clipboard;
using BatMobile.SDK.Loc;
using SdkTreeView = SolbeRia.XForms.SDK.Controls.TreeView.TreeView;

namespace BatMobile.Site.CompteRendu.Views.TreeView.PPSPS
{
    public partial class PpspsMinuteTreePage : PageSkeleton
    {
        private void InitializeComponent()
        {
            var root = new AbsoluteLayout();
            var tree = new SdkTreeView();

            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("thisFile", this);
            if (StyleId == null) StyleId = "thisFile";
            nameScope.RegisterName("treeView", tree);
            if (tree.StyleId == null) tree.StyleId = "treeView";
            thisFile = this;
            treeView = tree;

            // Resources
            var resources = new ResourceDictionary();
            Resources = resources;

            var entrepriseLoader = new EntrepriseTemplate();
            var entrepriseTemplate = new DataTemplate(entrepriseLoader.LoadDataTemplate);
            entrepriseLoader.parentValues = new object[] { entrepriseTemplate, resources, this };
            entrepriseLoader.root = this;
            resources.Add("entrepriseTemplate", entrepriseTemplate);

            var dataTemplateSelector = new PpspsDataTemplateSelector { EntrepriseTemplate = entrepriseTemplate };
            resources.Add("dataTemplateSelector", dataTemplateSelector);

            var clipboardLoader = new ClipboardEntrepriseTemplate();
            var clipboardEntrepriseTemplate = new DataTemplate(clipboardLoader.LoadDataTemplate);
            clipboardLoader.parentValues = new object[] { clipboardEntrepriseTemplate, resources, this };
            clipboardLoader.root = this;
            resources.Add("clipboardEntrepriseTemplate", clipboardEntrepriseTemplate);

            var clipboardDataTemplateSelector = new PpspsDataTemplateSelector { EntrepriseTemplate = clipboardEntrepriseTemplate };
            resources.Add("clipboardDataTemplateSelector", clipboardDataTemplateSelector);

            // Triggers
            Triggers.Add(new DataTrigger(typeof(PageSkeleton))
            {
                Binding = new Binding("IsInSelectionMode"),
                Value = "True",
                Setters = { new Setter { Property = NavigationBackActionProperty, Value = NavigationBackAction.Check } }
            });
            Triggers.Add(new DataTrigger(typeof(PageSkeleton))
            {
                Binding = new Binding("HasChanged"),
                Value = "True",
                Setters = { new Setter { Property = NavigationBackActionProperty, Value = NavigationBackAction.Check } }
            });

            // Primary toolbar
            var trashItem = new SkeletonToolBarItem();
            trashItem.SetBinding(SkeletonToolBarItem.CommandProperty, new Binding("BindingContext.SwitchTrashVisibilityCommand", source: this));
            trashItem.SetValue(SkeletonToolBarItem.TextProperty, "\uF82A");
            trashItem.SetValue(SkeletonToolBarItem.HiddenWhenDisabledProperty, true);
            ToolBarItemsPrimary.Add(trashItem);

            var clipboardItem = new SkeletonToolBarItem();
            clipboardItem.SetBinding(SkeletonToolBarItem.CommandProperty, new Binding("BindingContext.SwitchClipboardVisibilityCommand", source: this));
            clipboardItem.SetValue(SkeletonToolBarItem.TextProperty, "\uF24D");
            clipboardItem.SetValue(SkeletonToolBarItem.HiddenWhenDisabledProperty, true);
            ToolBarItemsPrimary.Add(clipboardItem);

            var selectionItem = new SkeletonToolBarItem();
            selectionItem.SetBinding(SkeletonToolBarItem.CommandProperty, new Binding("BindingContext.OpenSelectionModeCommand", source: this));
            selectionItem.SetValue(SkeletonToolBarItem.TextProperty, "\uF304");
            selectionItem.SetValue(SkeletonToolBarItem.HiddenWhenDisabledProperty, true);
            ToolBarItemsPrimary.Add(selectionItem);

            var deleteItem = new SkeletonToolBarItem();
            deleteItem.SetBinding(SkeletonToolBarItem.CommandProperty, new Binding("BindingContext.DeleteSelectionCommand", source: this));
            deleteItem.SetValue(SkeletonToolBarItem.TextProperty, "\uF2ED");
            deleteItem.SetValue(SkeletonToolBarItem.HiddenWhenDisabledProperty, true);
            deleteItem.SetValue(SkeletonToolBarItem.CommandParameterProperty, true);
            ToolBarItemsPrimary.Add(deleteItem);

            // Secondary toolbar
            var expandItem = new SkeletonToolBarItem();
            expandItem.SetBinding(SkeletonToolBarItem.CommandProperty, new Binding("BindingContext.ExpandAllCommand", source: this));
            expandItem.SetValue(SkeletonToolBarItem.TextProperty, "\uF0FE");
            expandItem.SetBinding(SkeletonToolBarItem.DescriptionProperty, Wording("showAll"));
            expandItem.SetValue(SkeletonToolBarItem.AwesomeTypeProperty, FontAwesomeTypes.Regular);
            expandItem.SetValue(SkeletonToolBarItem.CloseParentWhenClickedProperty, true);
            expandItem.SetValue(SkeletonToolBarItem.HiddenWhenDisabledProperty, true);
            ToolBarItemsSecondary.Add(expandItem);

            var collapseItem = new SkeletonToolBarItem();
            collapseItem.SetBinding(SkeletonToolBarItem.CommandProperty, new Binding("BindingContext.CollapseAllCommand", source: this));
            collapseItem.SetValue(SkeletonToolBarItem.TextProperty, "\uF146");
            collapseItem.SetBinding(SkeletonToolBarItem.DescriptionProperty, Wording("collapseAll"));
            collapseItem.SetValue(SkeletonToolBarItem.AwesomeTypeProperty, FontAwesomeTypes.Regular);
            collapseItem.SetValue(SkeletonToolBarItem.CloseParentWhenClickedProperty, true);
            collapseItem.SetValue(SkeletonToolBarItem.HiddenWhenDisabledProperty, true);
            ToolBarItemsSecondary.Add(collapseItem);

            // Layout
            root.VerticalOptions = LayoutOptions.FillAndExpand;
            root.HorizontalOptions = LayoutOptions.FillAndExpand;

            // Tree
            tree.SetValue(SdkTreeView.InnerPaddingProperty, new Thickness(2, 4, 8, 70));
            tree.ItemTemplateSelector = dataTemplateSelector;
            tree.SetBinding(SdkTreeView.RootNodeProperty, "RootNode");
            AbsoluteLayout.SetLayoutBounds(tree, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(tree, AbsoluteLayoutFlags.All);
            tree.SetBinding(SdkTreeView.CanDragProperty, "CanProfileEdit");
            tree.SetValue(SdkTreeView.DragModeProperty, DragMode.LongPressNeeded);
            tree.SetValue(SdkTreeView.DropAreasHeightProperty, 0d);
            tree.SetValue(SdkTreeView.ShowDropAreasOnDragOnlyProperty, false);
            tree.SetBinding(SdkTreeView.DragContextProperty, "DragContext");
            tree.ElementDropped += TreeView_ElementDropped;
            tree.ContainerHoverIndicatorColor = AppColor("MinuteNoteColor");
            tree.SetBinding(SdkTreeView.GetSkeletonLoaderHeightDelegateProperty, new Binding("GetSkeletonLoaderHeightDelegate", source: this));

            var dropZoneLoader = new DropZoneTemplate();
            var dropZoneTemplate = new ControlTemplate(dropZoneLoader.LoadDataTemplate);
            dropZoneLoader.parentValues = new object[] { dropZoneTemplate, tree, root, this };
            dropZoneLoader.root = this;
            tree.SetValue(SdkTreeView.DropZoneTemplateProperty, dropZoneTemplate);

            tree.Triggers.Add(new DataTrigger(typeof(SdkTreeView))
            {
                Binding = new Binding("ShowEmptyDropZone"),
                Value = "True",
                Setters = { new Setter { Property = SdkTreeView.HoveredDropAreasHeightProperty, Value = 0d } }
            });
            root.Children.Add(tree);

            // Empty message
            var emptyLayout = new StackLayout { Spacing = 0 };
            AbsoluteLayout.SetLayoutBounds(emptyLayout, new Rectangle(0.5, 0.5, -1, -1));
            AbsoluteLayout.SetLayoutFlags(emptyLayout, AbsoluteLayoutFlags.PositionProportional);
            emptyLayout.SetBinding(IsVisibleProperty, "ShowEmpytMessage");

            var emptyLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                TextColor = AppColor("LightBlackTextColor")
            };
            emptyLabel.SetBinding(Label.TextProperty, Wording("subsectionEmpty"));
            emptyLayout.Children.Add(emptyLabel);

            var startLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                TextColor = AppColor("LightBlackTextColor")
            };
            startLabel.SetBinding(IsVisibleProperty, "CanProfileEdit");
            startLabel.SetBinding(Label.TextProperty, Wording("startBy"));
            emptyLayout.Children.Add(startLabel);

            var addButton = new RoundedButton();
            addButton.SetBinding(IsVisibleProperty, "CanProfileEdit");
            addButton.SetBinding(ContentButton.CommandProperty, "AddRootNoteCommand");
            addButton.BackgroundColor = AppColor("MinuteNoteAlternateColor");
            addButton.SetValue(RoundedButton.PaddingProperty, new Thickness(20, 6));
            addButton.Margin = new Thickness(0, 8);
            addButton.SetValue(RoundedButton.RadiusProperty, new CornerRadius(5));
            addButton.HorizontalOptions = LayoutOptions.Center;
            addButton.SetValue(ContentButton.CommandParameterProperty, false);

            var addLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 18,
                TextColor = Color.White
            };
            addLabel.SetBinding(Label.TextProperty, Wording("addingOrganisation"));
            addButton.Content = addLabel;
            emptyLayout.Children.Add(addButton);
            root.Children.Add(emptyLayout);

            // Root drop zone
            var dropFrame = new Frame
            {
                BackgroundColor = Color.White,
                Margin = new Thickness(20),
                CornerRadius = 8f,
                Padding = new Thickness(0)
            };
            AbsoluteLayout.SetLayoutBounds(dropFrame, new Rectangle(0.5, 0.5, 1, 1));
            AbsoluteLayout.SetLayoutFlags(dropFrame, AbsoluteLayoutFlags.All);
            dropFrame.SetBinding(DroppableEffect.DropCommandProperty, "DropAtRootCommand");
            dropFrame.Effects.Add(new DroppableEffect());

            var deactivatedAction = new SizeAndColorAction();
            deactivatedAction.SetValue(SizeAndColorAction.FinalColorProperty, Color.White);
            deactivatedAction.SetValue(SolbeRia.XForms.SDK.Animations.AnimationBase.DurationProperty, 150);
            dropFrame.SetValue(DroppableEffect.DeactivatedActionProperty, deactivatedAction);

            var activatedAction = new SizeAndColorAction();
            activatedAction.SetValue(SizeAndColorAction.FinalColorProperty, Color.FromRgb(248, 248, 248));
            activatedAction.SetValue(SolbeRia.XForms.SDK.Animations.AnimationBase.DurationProperty, 150);
            dropFrame.SetValue(DroppableEffect.ActivatedActionProperty, activatedAction);

            var dropZoneBehavior = new FadeTranslateBehavior();
            dropZoneBehavior.SetBinding(FadeTranslateBehavior.BindingProperty, "ShowEmptyDropZone");
            dropZoneBehavior.SetValue(FadeTranslateBehavior.ReferenceValueProperty, true);
            dropZoneBehavior.SetValue(FadeTranslateBehavior.DurationProperty, 250);
            dropFrame.Behaviors.Add(dropZoneBehavior);

            var dropLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            var dropColorBar = new ContentView
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Start,
                WidthRequest = 10
            };
            dropColorBar.SetBinding(BackgroundColorProperty, "DropZoneColor");
            dropLayout.Children.Add(dropColorBar);

            var dropLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 20,
                TextColor = AppColor("LightBlackTextColor")
            };
            dropLabel.SetBinding(Label.TextProperty, Wording("dropItemHere"));
            dropLayout.Children.Add(dropLabel);
            dropFrame.Content = dropLayout;
            root.Children.Add(dropFrame);

            // Bottom buttons bar
            var buttonsBar = new Xamarin.Forms.PancakeView.PancakeView
            {
                Padding = new Thickness(0, 20, 0, 10),
                InputTransparent = true,
                CascadeInputTransparent = false
            };
            AbsoluteLayout.SetLayoutBounds(buttonsBar, new Rectangle(1, 1, 1, -1));
            AbsoluteLayout.SetLayoutFlags(buttonsBar, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
            buttonsBar.SetValue(Xamarin.Forms.PancakeView.PancakeView.BackgroundGradientStartPointProperty, new Point(0, 0));
            buttonsBar.SetValue(Xamarin.Forms.PancakeView.PancakeView.BackgroundGradientEndPointProperty, new Point(0, 0.35));

            var gradientStops = new Xamarin.Forms.PancakeView.GradientStopCollection();
            gradientStops.Add(new Xamarin.Forms.PancakeView.GradientStop { Color = Color.FromRgba(237, 237, 237, 0), Offset = 0f });
            gradientStops.Add(new Xamarin.Forms.PancakeView.GradientStop { Color = AppColor("LightBackgroundColor"), Offset = 1f });
            buttonsBar.SetValue(Xamarin.Forms.PancakeView.PancakeView.BackgroundGradientStopsProperty, gradientStops);

            var buttonsBarBehavior = new FadeTranslateBehavior();
            buttonsBarBehavior.SetBinding(FadeTranslateBehavior.BindingProperty, "ShowButtonsBar");
            buttonsBarBehavior.SetValue(FadeTranslateBehavior.ReferenceValueProperty, true);
            buttonsBarBehavior.SetValue(FadeTranslateBehavior.YTranslationProperty, (double?)10d);
            buttonsBarBehavior.SetValue(FadeTranslateBehavior.DurationProperty, 250);
            buttonsBar.Behaviors.Add(buttonsBarBehavior);

            var buttonsLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Spacing = 20,
                Orientation = StackOrientation.Horizontal
            };

            var organisationButton = new MinuteElementCreationButton
            {
                Color = AppColor("MinuteNoteAlternateColor")
            };
            organisationButton.SetBinding(MinuteElementCreationButton.LabelProperty, Wording("organisation"));
            organisationButton.SetBinding(DraggableView.DragContextProperty, "NoteToDrop");
            organisationButton.SetBinding(MinuteElementCreationButton.CreateCommandProperty, "AddRootNoteCommand");
            organisationButton.SetValue(MinuteElementCreationButton.CreateCommandParameterProperty, false);
            buttonsLayout.Children.Add(organisationButton);
            buttonsBar.Content = buttonsLayout;
            root.Children.Add(buttonsBar);

            // Clipboard
            var clipboardView = new MinuteClipboardView();
            AbsoluteLayout.SetLayoutBounds(clipboardView, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(clipboardView, AbsoluteLayoutFlags.All);
            clipboardView.SetBinding(BindingContextProperty, "ClipboardVM");
            clipboardView.ClipboardItemsTemplateSelector = clipboardDataTemplateSelector;
            root.Children.Add(clipboardView);

            // Trash
            var trashView = new MinuteClipboardView();
            AbsoluteLayout.SetLayoutBounds(trashView, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(trashView, AbsoluteLayoutFlags.All);
            trashView.SetBinding(BindingContextProperty, "TrashVM");
            trashView.ClipboardItemsTemplateSelector = clipboardDataTemplateSelector;
            root.Children.Add(trashView);

            Content = root;
        }

        private static BindingBase Wording(string key)
        {
            // Turns a key from the "Wording.Minutes" dictionary into a binding, so text follows
            // the active language.
            var extension = new LocExtension { Dict = "Wording.Minutes", Assembly = "BatMobile", Text = key };
            return ((IMarkupExtension<BindingBase>)extension).ProvideValue(null);
        }

        private static Color AppColor(string key)
        {
            // Throws if the application has no resource under this key or it is not a Color.
            return (Color)Application.Current.Resources[key];
        }

        private PageSkeleton thisFile;
        private SdkTreeView treeView;

        // Template loaders that the compiled view above instantiates: the tree item, the clipboard
        // item and the drop zone.
        private sealed class EntrepriseTemplate
        {
            internal object[] parentValues;
            internal PpspsMinuteTreePage root;
            /// <summary>
            /// Calls CreateContent on each load, so every tree item gets its own view instance.
            /// </summary>
            internal object LoadDataTemplate() => root.LoadDataTemplate().CreateContent();
        }

        private sealed class ClipboardEntrepriseTemplate
        {
            internal object[] parentValues;
            internal PpspsMinuteTreePage root;
            internal object LoadDataTemplate() => root.LoadHeaderDataTemplate();
        }

        private sealed class DropZoneTemplate
        {
            internal object[] parentValues;
            internal PpspsMinuteTreePage root;
            internal object LoadDataTemplate() => root.LoadContentTemplate();
        }
    }
}
