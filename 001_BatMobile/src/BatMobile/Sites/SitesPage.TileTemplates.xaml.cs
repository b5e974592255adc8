/*
 * Supplies the tile templates for the sites page's grids and tree. Each method returns a
 * DataTemplate whose factory creates a new tile view for each item. Group templates bind their
 * open command to the page's binding context and take the command parameter from the item. Small
 * loader classes hold the page and turn one of these templates into a single view when asked.
 */
using BatMobile.Sites;
using BatMobile.Site;
using BatMobile.Site.Flags;
using BatMobile.Structure.View;

namespace BatMobile.Sites
{
    using System;
    using System.Threading.Tasks;
    using Skeleton;
    using Skeleton.Framework;
    using SDK;
    using SDK.Controls.TabbedView;
    using SDK.Utils.Tracking;
    using Structure.Models;
    using Utils;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using SolbeRia.XForms.SDK.Controls.Breadcrumb;
    using SolbeRia.XForms.SDK.Controls.TreeView.Tree;
    using SolbeRia.XForms.SDK.Controls.Buttons;
    using SDK.Controls.Tile;

    /// <summary>
    /// Sites page.
    /// </summary>
    public partial class SitesPage : PageSkeleton, ITrackablePage
    {
        private async Task ShowContactPopupAsync()
        {
            await DisplayContactPopup();
        }

        /// <summary>
        /// Each CreateContent call runs the lambda again, so every site item gets its own view with
        /// a 5-unit margin on all sides.
        /// </summary>
        private DataTemplate CreateSiteTileTemplate()
        {
            return new DataTemplate(() => new SiteTileView { Margin = new Thickness(5) });
        }

        private DataTemplate CreateSiteGroupTileTemplate()
        {
            return new DataTemplate(() =>
            {
                var view = new SiteGroupTileView { Margin = new Thickness(5) };
                // The command is read from the page's BindingContext through MPage, not from the
                // tile's item, so every group tile shares one navigation command.
                view.SetBinding(SiteGroupTileView.OpenCommandProperty, new Binding("BindingContext.NavigateToSiteGroupCommand", source: MPage));
                // This path is relative to the tile's own binding context, so the item's SiteGroup
                // becomes the navigation target.
                view.SetBinding(SiteGroupTileView.OpenCommandParameterProperty, new Binding("SiteGroup"));
                return view;
            });
        }

        private DataTemplate CreateSiteGroupTreeTileTemplate()
        {
            return new DataTemplate(() =>
            {
                var view = new SiteGroupTreeTileView();
                // Tree tiles are bound through ContentButton's command properties, yet they reach
                // the same page-level navigation command.
                view.SetBinding(ContentButton.CommandProperty, new Binding("BindingContext.NavigateToSiteGroupCommand", source: MPage));
                // The path goes through Data, so the tree tile's binding context must expose an
                // object under Data that carries SiteGroup.
                view.SetBinding(ContentButton.CommandParameterProperty, new Binding("Data.SiteGroup"));
                return view;
            });
        }

        private DataTemplate CreateSiteTreeTileTemplate()
        {
            // Site tree tiles get no command bindings here, unlike the group tree tiles.
            return new DataTemplate(() => new SiteTreeTileView());
        }

        /// <summary>
        /// Read each time a group view is created, as the explicit binding source for the
        /// navigation command.
        /// </summary>
        private SitesPage MPage;
        private TabbedPageItem allSitesTab;
        private TabbedPageItem favoriteSitesTab;

        private sealed class SiteGridTemplateLoader
        {
            internal object[] parentValues;
            internal SitesPage root;
            /// <summary>
            /// Builds a fresh template on every call and makes one view from it; parentValues is
            /// not read here.
            /// </summary>
            internal object LoadDataTemplate() => root.CreateSiteTileTemplate().CreateContent();
        }

        private sealed class SiteGroupGridTemplateLoader
        {
            internal object[] parentValues;
            internal SitesPage root;
            internal object LoadDataTemplate() => root.CreateSiteGroupTileTemplate().CreateContent();
        }

        private sealed class SiteGroupTreeTemplateLoader
        {
            internal object[] parentValues;
            internal SitesPage root;
            internal object LoadDataTemplate() => root.CreateSiteGroupTreeTileTemplate().CreateContent();
        }

        private sealed class SiteTreeTemplateLoader
        {
            internal object[] parentValues;
            internal SitesPage root;
            internal object LoadDataTemplate() => root.CreateSiteTreeTileTemplate().CreateContent();
        }

        /// <summary>
        /// Favourite sites show the same tile as the sites grid.
        /// </summary>
        private sealed class FavoriteSiteTemplateLoader
        {
            internal object[] parentValues;
            internal SitesPage root;
            internal object LoadDataTemplate() => root.CreateSiteTileTemplate().CreateContent();
        }
    }
}
