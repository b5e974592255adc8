using Android.Graphics.Drawables;
using Android.Text;
using Android.Widget;

namespace SolbeRia.XForms.SDK.Droid.HtmlLabel
{
    internal class UrlImageParser : Java.Lang.Object, Html.IImageGetter
    {
        private readonly TextView _container;

        public UrlImageParser(TextView container)
        {
            _container = container;
        }

        /// <summary>
        /// Returns an empty placeholder at once and starts ImageGetterAsyncTask with it and the
        /// TextView to load source in the background.
        /// </summary>
        public Drawable GetDrawable(string source)
        {
            var drawable = new UrlDrawable();

            var asyncTask = new ImageGetterAsyncTask(drawable, _container);

            asyncTask.Execute(source);

            // Return reference to URLDrawable which will asynchronously load the image specified in the src tag
            return drawable;
        }
    }
}
