using System.Collections.Generic;
using System.Linq;
using BatMobile.Site.Reserve;
using BatMobile.Site.Reserve.FormTabs.Comments;
using BatMobile.Site.Reserve.ReservesList;
using BatMobile.SDK.Controls;
using BatMobile.Tests.Reserves;
using Xamarin.Forms;
using Xunit;
using static BatMobile.Tests.Framework.FrameworkApp;

namespace BatMobile.Tests.Framework
{
    /// <summary>Views whose bindings write into their view models: the pages are built and keep the view models' commands.</summary>
    public class ViewBindingsTests : SignedInTests
    {
        /// <summary>The views under <paramref name="element"/> (logical children), depth first.</summary>
        public static IEnumerable<Element> Views(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Views));

        [Fact]
        public void ReserveForm_OpensFromAListRow() => AppTestHost.Run(async () =>
        {
            var s = await ReserveSite.CreateAsync();
            await s.AddReserveAsync("Fissure", new Point(0.5, 0.5));

            var list = new ReservesListViewModel(s.Service, s.Site, s.Plan, null, null);
            await BatMobile.AppViewModel.Instance.NavigateAsync(new ReservesListPage(list, true));
            await AppTestHost.Until(() => !list.IsLoading && list.DisplayedReserves.Count == 1);
            var rows = Views(Nav.CurrentPage).OfType<ListView>().Single();
            var row = ((ITemplatedItemsView<Cell>)rows).TemplatedItems[0];
            var open = Views(row).OfType<SolbeRia.XForms.SDK.Controls.Buttons.ContentButton>().Single(b => b.Command == list.OpenReserveInFormCommand);
            await open.OnTappedAction();
            await AppTestHost.Until(() => Nav.CurrentPage is ReserveFormPage);
            var comments = Views(Nav.CurrentPage).OfType<CommentsTabView>().Single();
            var chat = Views(comments).OfType<ChatBar>().Single();
            Assert.Same(((CommentsTabViewModel)comments.BindingContext).ConfirmEditionCommand, chat.ConfirmEditionCommand);
        });
    }
}
