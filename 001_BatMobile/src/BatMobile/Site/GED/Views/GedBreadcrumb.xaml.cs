/*
 * Breadcrumb view with a bindable list of folder view models and a bindable navigation command;
 * whenever a different list is bound, the view animates its scroll view to the end of its stack
 * layout.
 */
using System.Collections.Generic;
using BatMobile.Site.GED.Folders;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.GED.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GedBreadcrumb : ContentView
    {
        /// <summary>
        /// The property-changed callback runs only when a different value is set, so adding items
        /// to the same list instance does not trigger the scroll.
        /// </summary>
        public static readonly BindableProperty FoldersProperty = BindableProperty.Create(
            "Folders",
            typeof(List<FolderBreadcrumbViewModel>),
            typeof(GedBreadcrumb),
            null,
            BindingMode.OneWay, null, FoldersChanged, null, null, null
        );

        public static readonly BindableProperty GoToCommandProperty = BindableProperty.Create(
            "GoToCommand",
            typeof(Command),
            typeof(GedBreadcrumb)
        );

        public List<FolderBreadcrumbViewModel> Folders
        {
            get => (List<FolderBreadcrumbViewModel>)GetValue(FoldersProperty);
            set => SetValue(FoldersProperty, value);
        }

        public Command GoToCommand
        {
            get => (Command)GetValue(GoToCommandProperty);
            set => SetValue(GoToCommandProperty, value);
        }

        public GedBreadcrumb()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Scrolls to the end each time the list changes, animating the move.
        /// </summary>
        private static async void FoldersChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is GedBreadcrumb breadcrumb)
            {
                await breadcrumb.scrollView.ScrollToAsync(breadcrumb.stackLayout, ScrollToPosition.End, true);
            }
        }
    }
}
