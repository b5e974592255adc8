// Replaces Rg.Plugins.Popup's PopupNavigation (package Rg.Plugins.Popup): the stack of shown popup pages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
        Task PopAllAsync(bool animate = true);
        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    using Rg.Plugins.Popup.Contracts;

    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigationImpl();

        private class PopupNavigationImpl : IPopupNavigation
        {
            private readonly List<PopupPage> _stack = new List<PopupPage>();
            private readonly HashSet<PopupPage> _parented = new HashSet<PopupPage>();

            public IReadOnlyList<PopupPage> PopupStack => _stack.ToList();

            /// <summary>
            /// The animate argument is ignored and nothing reaches the screen: this stub only keeps
            /// the stack and calls the page's hooks, unlike the plugin, which adds the page to the
            /// platform's window and plays its Animation.
            /// </summary>
            public Task PushAsync(PopupPage page, bool animate = true)
            {
                if (_stack.Contains(page))
                    throw new InvalidOperationException("The page has been pushed already. Pop or remove the page before to push it again");
                // As the plugin does: a popup's parent is the main page (Page.OnBackButtonPressed then pops no modal below it).
                if (page.Parent == null && Application.Current?.MainPage != null && _parented.Add(page))
                    page.Parent = Application.Current.MainPage;
                _stack.Add(page);
                page.SendAppearingAnimation(true);
                page.SendAppearing();
                return page.SendAppearingAnimation(false);
            }

            public Task PopAsync(bool animate = true)
            {
                if (_stack.Count == 0)
                    throw new IndexOutOfRangeException("No Page in PopupStack");
                return RemovePageAsync(_stack[_stack.Count - 1], animate);
            }

            public async Task PopAllAsync(bool animate = true)
            {
                if (_stack.Count == 0)
                    throw new IndexOutOfRangeException("No Page in PopupStack");
                foreach (var page in _stack.ToList())
                    await RemovePageAsync(page, animate);
            }

            public async Task RemovePageAsync(PopupPage page, bool animate = true)
            {
                if (!_stack.Remove(page))
                    throw new InvalidOperationException("The page has not been pushed yet or has been removed already");
                await page.SendDisappearingAnimation(true);
                page.SendDisappearing();
                await page.SendDisappearingAnimation(false);
                if (_parented.Remove(page))
                    page.Parent = null;
            }
        }
    }
}
