// Stand-in for what Android's page renderers do as pages come on screen and leave it: the main page,
// a navigation page's current page and a modal page are told they appear (Page.SendAppearing) or
// disappear.
using Xamarin.Forms;

namespace BatMobile.Host.Platform
{
    public static class HostPages
    {
        /// <summary>
        /// Shows the app's main page, and from then on each page that the app puts on screen.
        /// </summary>
        public static void Show(Application app)
        {
            app.PropertyChanging += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    app.MainPage?.SendDisappearing();
            };
            app.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    Appear(app.MainPage);
            };
            app.ModalPushed += (s, e) => Appear(e.Modal);
            app.ModalPopped += (s, e) => e.Modal.SendDisappearing();
            Appear(app.MainPage);
        }

        private static void Appear(Page page)
        {
            if (page is NavigationPage nav)
            {
                nav.PropertyChanging += (s, e) =>
                {
                    if (e.PropertyName == nameof(NavigationPage.CurrentPage))
                        nav.CurrentPage?.SendDisappearing();
                };
                nav.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(NavigationPage.CurrentPage))
                        nav.CurrentPage?.SendAppearing();
                };
            }
            page?.SendAppearing();
        }
    }
}
