/*
 * Exercises the XForms SDK's controls and helpers off any device: a mutex command, the tree view's
 * drop commands, the drop-down picker's popup menu, the stepped carousel and the Gantt item's
 * state rules. Tests that build views call HostForms.Init and do that work through
 * HostForms.MainLoop.Invoke. Those that need colours put them in Application.Current's resources
 * first. The drop-down test plugs the nested PopupService into ServicesManager, so the picker's
 * menu goes through PopupNavigation, whose stack the test then reads.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Host.Platform;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SolbeRia.XForms.SDK.Controls.Buttons.DropDown;
using SolbeRia.XForms.SDK.Controls.Carousel;
using SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects;
using SolbeRia.XForms.SDK.Controls.Gantt;
using SolbeRia.XForms.SDK.Controls.TreeView;
using SolbeRia.XForms.SDK.Controls.TreeView.Tree;
using SolbeRia.XForms.SDK.Services;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using Xunit;

namespace BatMobile.Tests.XFormsSdk
{
    public class XFormsSdkTests
    {
        /// <summary>
        /// Show and push both go to PopupNavigation's PushAsync and closing goes to
        /// RemovePageAsync, so opened menus land on a stack the test can inspect; MessageAsync does
        /// nothing.
        /// </summary>
        private class PopupService : IDisplayPopupService
        {
            public Task ShowPopupAsync(PopupPage popup) => PopupNavigation.Instance.PushAsync(popup);
            public Task PushPopupAsync(PopupPage popup) => PopupNavigation.Instance.PushAsync(popup);
            public Task ClosePopupAsync(PopupPage popup) => PopupNavigation.Instance.RemovePageAsync(popup);
            public Task CloseAllPopupAsync() => PopupNavigation.Instance.PopAllAsync();
            public Task MessageAsync(string title, string msg, string closeButton) => Task.CompletedTask;
        }

        [Fact]
        public async Task MutexAsyncCommand_RunsOneExecutionAtATime()
        {
            var release = new TaskCompletionSource<bool>();
            var runs = 0;
            // The body adds its argument to runs and then waits on release, so the first execution
            // stays running until the test sets the result.
            var command = new MutexAsyncCommand<int>(async n => { runs += n; await release.Task; });

            var first = command.ExecuteAsync(1);
            // While the first run is pending, the command refuses a second one: ExecuteAsync(2)
            // returns without running the body, and runs stays 1.
            Assert.False(command.CanExecute(2));
            await command.ExecuteAsync(2);
            Assert.Equal(1, runs);

            // Releasing lets the first run finish. CanExecute is then true again, and the second
            // run brings runs to 1 + 2 = 3.
            release.SetResult(true);
            await first;
            Assert.True(command.CanExecute(2));
            await command.ExecuteAsync(2);
            Assert.Equal(3, runs);
        }

        [Fact]
        public void TreeView_InsertsAndMovesDroppedNodes()
        {
            HostForms.Init();
            HostForms.MainLoop.Invoke(() =>
            {
                Leaf<string> a = new Leaf<string>("a"), b = new Leaf<string>("b"), c = new Leaf<string>("c");
                var sub = new Tree<string>("sub");
                var root = new Tree<string>("root", a, b, sub);
                // Add with index 1 inserts c before b, so [a, b, sub] becomes [a, c, b, sub].
                root.Add(c, 1);
                Assert.Equal(new INode[] { a, c, b, sub }, root.Items);

                var treeView = new TreeView { RootNode = root };
                var dropped = 0;
                treeView.ElementDropped += (s, e) => dropped++;

                // Dropping a after b moves it out of its slot: [a, c, b, sub] becomes [c, b, a,
                // sub].
                treeView.DropAfterNodeCommand.Execute(new DroppableEffectArgs(null, a, Point.Zero, b));
                Assert.Equal(new INode[] { c, b, a, sub }, root.Items);

                // DropAtFirst puts b first inside sub, so root loses b and b's parent becomes sub.
                treeView.DropAtFirstCommand.Execute(new DroppableEffectArgs(null, b, Point.Zero, sub));
                Assert.Equal(new INode[] { c, a, sub }, root.Items);
                Assert.Same(sub, b.Parent);

                // A tree is never dropped into itself.
                treeView.DropAtFirstCommand.Execute(new DroppableEffectArgs(null, sub, Point.Zero, sub));
                // sub stays under root, and dropped counts only the two moves above, so the
                // refused drop raises no ElementDropped.
                Assert.Same(root, sub.Parent);
                Assert.Equal(2, dropped);
            });
        }

        [Fact]
        public async Task DropDownPicker_TakesTheMenuChoiceAndClosesTheMenu()
        {
            HostForms.Init();
            // The picker opens its menu through ServicesManager's popup service, so the stub is
            // set before OpenCloseMenuAsync runs.
            ServicesManager.DisplayPopupService = new PopupService();
            DropDownPicker picker = null;
            HostForms.MainLoop.Invoke(() =>
            {
                // The picker's menu colour comes from the application's resources, as in the app.
                Application.Current = Application.Current ?? new Application();
                Application.Current.Resources["BackgroundColor"] = Color.White;
                picker = new DropDownPicker { ItemsSource = new object[] { "one", "two" } };
            });

            await picker.OpenCloseMenuAsync();
            // Single asserts that opening pushed exactly one DropDownPopupMenu.
            var menu = PopupNavigation.Instance.PopupStack.OfType<DropDownPopupMenu>().Single();
            Assert.True(picker.IsOpen);

            // Selecting on the menu and then closing it gives "two" to the picker as both item and
            // label, and takes the menu off the stack.
            HostForms.MainLoop.Invoke(() => menu.SelectedItem = "two");
            await menu.Close();
            Assert.Equal("two", picker.SelectedItem);
            Assert.Equal("two", picker.SelectedItemLabel);
            Assert.Empty(PopupNavigation.Instance.PopupStack.OfType<DropDownPopupMenu>());
            Assert.False(picker.IsOpen);
        }

        private class LabelSelector : DataTemplateSelector
        {
            /// <summary>
            /// Every item gets a Label template, whatever the item is.
            /// </summary>
            protected override DataTemplate OnSelectTemplate(object item, BindableObject container) => new DataTemplate(typeof(Label));
        }

        [Fact]
        public void SteppedCarousel_KeepsOnlyTheShownItemWhenItsItemsChange()
        {
            HostForms.Init();
            HostForms.MainLoop.Invoke(() =>
            {
                Application.Current = Application.Current ?? new Application();
                Application.Current.Resources["AppColorLum030"] = Color.Gray;
                // The app's own copy of the carousel takes the same steps.
                foreach (var (carousel, itemsSource, selector) in new (ContentView, BindableProperty, BindableProperty)[]
                {
                    (new SteppedCarousel(), SteppedCarousel.ItemsSourceProperty, SteppedCarousel.ItemTemplateSelectorProperty),
                    (new BatMobile.SDK.Controls.Carousel.SteppedCarousel(), BatMobile.SDK.Controls.Carousel.SteppedCarousel.ItemsSourceProperty, BatMobile.SDK.Controls.Carousel.SteppedCarousel.ItemTemplateSelectorProperty),
                })
                {
                    var items = new ObservableCollection<object> { "a" };
                    carousel.SetValue(selector, new LabelSelector());
                    carousel.SetValue(itemsSource, items);
                    // The carousel's content layout holds, as its first child, the Grid whose
                    // children are the built item views; the test counts them.
                    var container = (Grid)((Layout<View>)carousel.Content).Children[0];

                    // Adding b to the bound collection still leaves one child, bound to a, so only
                    // the shown item is built.
                    items.Add("b");
                    Assert.Equal("a", Assert.Single(container.Children).BindingContext);
                    // Replacing the whole items source rebuilds the single child, now for c.
                    carousel.SetValue(itemsSource, new ObservableCollection<object> { "c" });
                    Assert.Equal("c", Assert.Single(container.Children).BindingContext);
                }
            });
        }

        [Fact]
        public void GanttItem_StateDecidesProgressionAndRealPeriod()
        {
            // A fixed today is passed in, so the dates are repeatable: the start is five days
            // before today, the end three days after and the expected end eight days after.
            var today = new DateTime(2024, 5, 10);
            var item = new GanttItemViewModel(today) { Progression = 40, StartDate = today.AddDays(-5), EndDate = today.AddDays(3), ExpectedEndDate = today.AddDays(8) };

            item.State = GanttItemState.Todo;
            Assert.Equal(0, item.ComputedProgression);
            Assert.False(item.CanShowRealPeriod);

            // InProgress reports the stored 40 and ends its real period at today.
            item.State = GanttItemState.InProgress;
            Assert.Equal(40, item.ComputedProgression);
            Assert.Equal(today, item.RealEndDate);

            item.State = GanttItemState.Done;
            Assert.Equal("100%", item.ProgressionToDisplay);
            Assert.Equal(today.AddDays(3), item.RealEndDate);
            Assert.NotEqual(GanttItemState.Todo.GetStateColor(), GanttItemState.Done.GetStateColor());

            HostForms.Init();
            // GanttDiagram is built on the main loop after Init; the test checks only that a
            // typeface comes back.
            HostForms.MainLoop.Invoke(() => Assert.NotNull(new GanttDiagram().GetFontAwesomeTypeface()));
        }
    }
}
