/*
 * Builds a page of three editable contact lists in code. InitializeComponent sets up the page's
 * name scope and styles, a back-navigation trigger, the secondary toolbar and a scrolling stack of
 * sections. Each section comes from CreateSection, which binds an add button, a bindable list and
 * its empty view to one sub-view-model path on the page's binding context. It also takes a factory
 * that builds each list row. Rows and toolbar items bind to "BindingContext..." with the page as
 * source, so their commands reach the page's view model rather than the row's item. FindStyle and
 * Localized are the shared helpers for styles and translated text.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

using BatMobile.Export.Options;
using BatMobile.SDK;
using BatMobile.SDK.Behaviors;
using BatMobile.SDK.Controls;
using BatMobile.SDK.Loc;
using BatMobile.Site.Obvobex;
using BatMobile.Skeleton.Framework;

using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Controls.FontAwesome;


namespace BatMobile.Site.Clients.SharedAreas
{
    public partial class SharedAreasContactsPage : PageSkeleton
    {
        /// <summary>
        /// Glyph strings drawn with the Solid FontAwesome type; the export glyph is shared by the
        /// report group and both of its items.
        /// </summary>
        private const string ExportIcon = "\uF15C";
        private const string CancelIcon = "\uF0E2";

        private void InitializeComponent ()
        {
            // The page answers to its name, as x:Name does on a XAML root, for the rows' lookups: in the scope that its
            // skeleton's XAML already set (SetNameScope keeps a scope already there).
            NameScope.SetNameScope (this, new NameScope ());
            NameScope.GetNameScope (this).RegisterName ("sharedAreasContactsPage", this);

            Resources = new ResourceDictionary ();
            // Merged here so FindStyle finds the TabStyles keys in the page's own resources before
            // it falls back to the application's.
            Resources.MergedDictionaries.Add (new TabStyles ());

            SetBinding (TitleProperty, Localized ("Wording.Business", "coOwnershipContacts"));

            // While the bound HasChanged reads true, the setter switches the back action to Check.
            // As with any trigger, the setter is undone once the condition stops matching.
            var changedTrigger = new DataTrigger (typeof (PageSkeleton))
            {
                Binding = new Binding ("HasChanged"),
                Value = "True"
            };
            changedTrigger.Setters.Add (new Setter
            {
                Property = NavigationBackActionProperty,
                Value = NavigationBackAction.Check
            });
            Triggers.Add (changedTrigger);

            // A group holding the two report exports; it is the parent entry for them in the
            // secondary toolbar.
            var reportsGroup = new SkeletonToolBarGroupItem ();
            reportsGroup.SetValue (SkeletonToolBarItem.TextProperty, ExportIcon);
            reportsGroup.SetBinding (SkeletonToolBarItem.DescriptionProperty, Localized ("Wording.Business", "pvs"));
            reportsGroup.SetValue (SkeletonToolBarItem.HiddenWhenDisabledProperty, true);
            reportsGroup.SetValue (SkeletonToolBarItem.AwesomeTypeProperty, FontAwesomeTypes.Solid);
            // Each item sends its Report value as the command parameter, so one
            // ExportReportCommand serves both reports.
            reportsGroup.Items.Add (CreateExportItem (Report.PVLivraisonSyndic, "pvDeliveryCommonParts"));
            reportsGroup.Items.Add (CreateExportItem (Report.PVClesSyndic, "pvKeysCommonParts"));
            ToolBarItemsSecondary.Add (reportsGroup);

            var cancelItem = new SkeletonToolBarItem ();
            // Binding through the page as source follows the page's view model even if the toolbar
            // item has another binding context.
            cancelItem.SetBinding (SkeletonToolBarItem.CommandProperty, new Binding ("BindingContext.CancelEditionCommand", source: this));
            cancelItem.SetValue (SkeletonToolBarItem.TextProperty, CancelIcon);
            cancelItem.SetBinding (SkeletonToolBarItem.DescriptionProperty, Localized ("Wording.Skeleton", "cancel"));
            cancelItem.SetValue (SkeletonToolBarItem.AwesomeTypeProperty, FontAwesomeTypes.Solid);
            cancelItem.SetValue (SkeletonToolBarItem.HiddenWhenDisabledProperty, true);
            ToolBarItemsSecondary.Add (cancelItem);

            var mainStack = new StackLayout { Style = FindStyle ("mainStack") };
            // Sections appear in this order. For the first one, the add button binds to
            // "PropertyManagementCompaniesVM.AddClientCommand" and the list binds to
            // "PropertyManagementCompaniesVM.Clients".
            mainStack.Children.Add (CreateSection ("propertyManagementCompany", "propertyManagementCompanyAdd",
                "PropertyManagementCompaniesVM", "propertyManagementCompanyEmpty", LoadPropertyManagementCompanyTemplate));
            mainStack.Children.Add (CreateSection ("coOwnershipBoard", "coOwnershipBoardMemberAdd",
                "CoOwnershipBoardMembersVM", "coOwnershipBoardMemberEmpty", LoadCoOwnershipBoardMemberTemplate));
            mainStack.Children.Add (CreateSection ("projectManagerClient", "projectManagerClientAdd",
                "ProjectManagerClientsVM", "projectManagerClientEmpty", LoadProjectManagerClientTemplate));

            // The scroll view wraps all sections so long lists stay reachable.
            Content = new ExtendedScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = mainStack
            };
        }

        /// <summary>
        /// Builds one export entry for the reports group; descriptionKey selects its translated
        /// text in Wording.Business.
        /// </summary>
        private SkeletonToolBarItem CreateExportItem (Report report, string descriptionKey)
        {
            var item = new SkeletonToolBarItem ();
            item.SetValue (SkeletonToolBarItem.TextProperty, ExportIcon);
            item.SetBinding (SkeletonToolBarItem.CommandProperty, new Binding ("BindingContext.ExportReportCommand", source: this));
            item.SetValue (SkeletonToolBarItem.CommandParameterProperty, report);
            item.SetBinding (SkeletonToolBarItem.DescriptionProperty, Localized ("Wording.Business", descriptionKey));
            item.SetValue (SkeletonToolBarItem.HiddenWhenDisabledProperty, true);
            item.SetValue (SkeletonToolBarItem.AwesomeTypeProperty, FontAwesomeTypes.Solid);
            return item;
        }

        /// <summary>
        /// Builds one section as a title, an add button and a styled list. viewModelPath is the
        /// property name of the sub-view-model, and loadItemTemplate builds one row.
        /// </summary>
        private StackLayout CreateSection (string titleKey, string addKey, string viewModelPath, string emptyKey, Func<object> loadItemTemplate)
        {
            var section = new StackLayout { Style = FindStyle ("subStack") };

            var title = new Label ();
            title.SetBinding (Label.TextProperty, Localized ("Wording.Business", titleKey));
            title.Style = FindStyle ("title");
            section.Children.Add (title);

            var addLabel = new Label
            {
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center
            };
            addLabel.SetBinding (Label.TextProperty, Localized ("Wording.Business", addKey));

            var addButton = new ContentButton { Style = FindStyle ("addToListButton") };
            // A plain path binding resolves against the section's inherited binding context, which
            // is the page's view model.
            addButton.SetBinding (ContentButton.CommandProperty, viewModelPath + ".AddClientCommand");
            addButton.Content = addLabel;
            section.Children.Add (addButton);

            var itemsStack = new StackLayout { Spacing = 0d };
            itemsStack.SetBinding (BindableLayout.ItemsSourceProperty, viewModelPath + ".Clients");
            // DataTemplate calls the loader to build the view for each row of the bound Clients
            // list.
            BindableLayout.SetItemTemplate (itemsStack, new DataTemplate (loadItemTemplate));

            var emptyLabel = new Label { Style = FindStyle ("listEmptyLabel") };
            emptyLabel.SetBinding (Label.TextProperty, Localized ("Wording.Business", emptyKey));
            // The label shows in place of rows when the bound list has no items.
            BindableLayout.SetEmptyView (itemsStack, emptyLabel);

            var listBackground = new PancakeView
            {
                Style = FindStyle ("listBackgroundView"),
                Content = itemsStack
            };
            section.Children.Add (listBackground);

            return section;
        }

        /// <summary>
        /// Hands the page to the template object before loading its row template, so the loaded row
        /// can refer back to this page.
        /// </summary>
        private object LoadCoOwnershipBoardMemberTemplate () => new BoardMemberTemplate { page = this }.LoadDataTemplate ();

        /// <summary>
        /// Same as above, but the page is passed as the first entry of parentValues.
        /// </summary>
        private object LoadProjectManagerClientTemplate () => new ProjectManagerTemplate { parentValues = new object[] { this } }.LoadDataTemplate ();

        /// <summary>
        /// One management company row, as in SharedAreasContactsPage.xaml: its fields, editing on
        /// tap, a delete button, then a separator.
        /// </summary>
        private object LoadPropertyManagementCompanyTemplate ()
        {
            var fields = new StackLayout { Spacing = 10d };
            // Each tuple holds the wording dictionary, the wording key, the item property to show
            // and a line limit. -1 is the Label default of no limit, and the contact text is
            // capped at 2 lines.
            foreach (var (dict, text, path, maxLines) in new[] { ("Wording.Business", "organization", "Societe", -1), ("Wording.Skeleton", "name", "SimpleIdentite", -1), ("Wording.Business", "contact", "ContactString", 2) })
            {
                var title = new Label { Style = FindStyle ("listTitle") };
                title.SetBinding (Label.TextProperty, Localized (dict, text));
                var value = new Label { Style = FindStyle ("listValue"), MaxLines = maxLines };
                value.SetBinding (Label.TextProperty, path);
                fields.Children.Add (new StackLayout { Spacing = 0d, Children = { title, value } });
            }
            // Proportional bounds (0, 0, 1, 1) with the All flag make the fields fill the whole
            // absolute layout.
            AbsoluteLayout.SetLayoutBounds (fields, new Rectangle (0d, 0d, 1d, 1d));
            AbsoluteLayout.SetLayoutFlags (fields, AbsoluteLayoutFlags.All);

            var deleteButton = new ContentButton { Style = FindStyle ("deleteFromListButton") };
            deleteButton.SetBinding (ContentButton.CommandProperty, new Binding ("BindingContext.PropertyManagementCompaniesVM.DeleteClientCommand", source: this));
            // "." passes the row's own item to the command, so the view model knows which entry to
            // delete.
            deleteButton.SetBinding (ContentButton.CommandParameterProperty, ".");
            // X = 1 with PositionProportional pins the button to the right edge, and -1 sizes lets
            // it take its own size. It is added after the fields, so it sits over them.
            AbsoluteLayout.SetLayoutBounds (deleteButton, new Rectangle (1d, 0d, -1d, -1d));
            AbsoluteLayout.SetLayoutFlags (deleteButton, AbsoluteLayoutFlags.PositionProportional);

            // Read from application resources each time a row is built. The whole row is the edit
            // button, so tapping anywhere but the delete button edits the item.
            var editButton = new ContentButton { ClickedBackgroundColor = (Color)Application.Current.Resources["AppColorLum60"], Padding = new Thickness (10d), Content = new AbsoluteLayout { Children = { fields, deleteButton } } };
            editButton.SetBinding (ContentButton.CommandProperty, new Binding ("BindingContext.PropertyManagementCompaniesVM.EditClientCommand", source: this));
            editButton.SetBinding (ContentButton.CommandParameterProperty, ".");

            var separator = new BoxView { Style = FindStyle ("listSeparator") };
            var separatorBehavior = new SeparatorVisibilityBehavior ();
            // The behavior gets the row's item through the separator's own context, and gets the
            // section's whole Clients list through the page.
            separatorBehavior.SetBinding (SeparatorVisibilityBehavior.ItemProperty, new Binding ("BindingContext", source: separator));
            separatorBehavior.SetBinding (SeparatorVisibilityBehavior.SourceProperty, new Binding ("BindingContext.PropertyManagementCompaniesVM.Clients", source: this));
            separator.Behaviors.Add (separatorBehavior);

            return new StackLayout { Spacing = 0d, Children = { editButton, separator } };
        }

        /// <summary>
        /// Looks in the page's resources, including the merged TabStyles, then in the
        /// application's. A key found in neither place, or one that is not a Style, throws.
        /// </summary>
        private Style FindStyle (string key)
        {
            if (Resources.TryGetValue (key, out var value))
                return (Style)value;
            return (Style)Application.Current.Resources[key];
        }

        /// <summary>
        /// Builds a LocExtension for the BatMobile assembly and asks it for its binding without a
        /// service provider; callers pass the result to SetBinding.
        /// </summary>
        private static BindingBase Localized (string dict, string text)
        {
            var extension = new LocExtension
            {
                Dict = dict,
                Assembly = "BatMobile",
                Text = text
            };
            return ((IMarkupExtension<BindingBase>)extension).ProvideValue (null);
        }
    }
}
