#pragma warning disable 1591

namespace BatMobile.SDK.Controls {
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class LoadingImage : global::Xamarin.Forms.ContentView {

        public global::Xamarin.Forms.Color LoaderColor {
            get { return (global::Xamarin.Forms.Color)GetValue(LoaderColorProperty); }
            set { SetValue(LoaderColorProperty, value); }
        }

        public int DesiredWidth {
            get { return (int)GetValue(DesiredWidthProperty); }
            set { SetValue(DesiredWidthProperty, value); }
        }
        
        public bool ImageLoading {
            get { return (bool)GetValue(ImageLoadingProperty); }
            set { SetValue(ImageLoadingProperty, value); }
        }

        public string Default {
            get { return (string)GetValue(DefaultProperty); }
            set { SetValue(DefaultProperty, value); }
        }

        public string Source {
            get { return (string)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public global::Xamarin.Forms.Aspect ImageAspect {
            get { return (global::Xamarin.Forms.Aspect)GetValue(ImageAspectProperty); }
            set { SetValue(ImageAspectProperty, value); }
        }

        public bool InErrorState {
            get { return (bool)GetValue(InErrorStateProperty); }
            set { SetValue(InErrorStateProperty, value); }
        }
        
        public bool NeedNoConnectionMessage
        {
            get { return (bool)GetValue(NeedNoConnectionMessageProperty); }
            set { SetValue(NeedNoConnectionMessageProperty, value); }
        }

        public string ConnectionErrorMessage
        {
            get { return (string)GetValue(ConnectionErrorMessageProperty); }
            set { SetValue(ConnectionErrorMessageProperty, value); }
        }

        public LoadingImage() {
            InitializeComponent();
        }

        private static void OnSourceChanged(global::Xamarin.Forms.BindableObject bindable, object oldValue, object newValue) {
            var image = bindable as global::BatMobile.SDK.Controls.LoadingImage;
            if (image != null && !image.ImageLoading) {
                var source = newValue as string;
                if (!string.IsNullOrEmpty(source)) {
                    image.ffimage.IsVisible = true;
                    image.ffloader.IsVisible = true;
                }
            }
        }

        private static void OnInErrorStateChanged(global::Xamarin.Forms.BindableObject bindable, object oldValue, object newValue) {
            var image = bindable as global::BatMobile.SDK.Controls.LoadingImage;
            if (image == null) {
                return;
            }
            if (image.InErrorState && image.NeedNoConnectionMessage) {
                image.mainFrame.BackgroundColor = global::Xamarin.Forms.Color.FromHex("#efefef");
                image.defaultError.IsVisible = true;
            } else {
                image.mainFrame.BackgroundColor = global::Xamarin.Forms.Color.Transparent;
                image.defaultError.IsVisible = false;
            }
        }

        private static readonly string DEFAULTERRORMESSAGE = "\uf071 \n" + global::BatMobile.Wording.Business.noConnectionImage;

        public static readonly global::Xamarin.Forms.BindableProperty ImageLoadingProperty = global::Xamarin.Forms.BindableProperty.Create("ImageLoading", typeof(bool), typeof(global::BatMobile.SDK.Controls.LoadingImage), false, global::Xamarin.Forms.BindingMode.OneWay, null, null, null, null, null);
        public static readonly global::Xamarin.Forms.BindableProperty DefaultProperty = global::Xamarin.Forms.BindableProperty.Create("Default", typeof(string), typeof(global::BatMobile.SDK.Controls.LoadingImage), (object)null, global::Xamarin.Forms.BindingMode.OneWay, null, null, null, null, null);
        public static readonly global::Xamarin.Forms.BindableProperty SourceProperty = global::Xamarin.Forms.BindableProperty.Create("Source", typeof(string), typeof(global::BatMobile.SDK.Controls.LoadingImage), (object)null, global::Xamarin.Forms.BindingMode.OneWay, null, OnSourceChanged, null, null, null);
        public static readonly global::Xamarin.Forms.BindableProperty ImageAspectProperty = global::Xamarin.Forms.BindableProperty.Create("ImageAspect", typeof(global::Xamarin.Forms.Aspect), typeof(global::BatMobile.SDK.Controls.LoadingImage), global::Xamarin.Forms.Aspect.AspectFit, global::Xamarin.Forms.BindingMode.OneWay, null, null, null, null, null);
        public static readonly global::Xamarin.Forms.BindableProperty InErrorStateProperty = global::Xamarin.Forms.BindableProperty.Create("InErrorState", typeof(bool), typeof(global::BatMobile.SDK.Controls.LoadingImage), false, global::Xamarin.Forms.BindingMode.OneWay, null, OnInErrorStateChanged, null, null, null);
        public static readonly global::Xamarin.Forms.BindableProperty NeedNoConnectionMessageProperty = global::Xamarin.Forms.BindableProperty.Create("NeedNoConnectionMessage", typeof(bool), typeof(global::BatMobile.SDK.Controls.LoadingImage), true, global::Xamarin.Forms.BindingMode.OneWay, null, null, null, null, null);
        public static readonly global::Xamarin.Forms.BindableProperty DesiredWidthProperty = global::Xamarin.Forms.BindableProperty.Create("DesiredWidth", typeof(int), typeof(global::BatMobile.SDK.Controls.LoadingImage), 0, global::Xamarin.Forms.BindingMode.OneWay, null, null, null, null, null);
        public static readonly global::Xamarin.Forms.BindableProperty ConnectionErrorMessageProperty = global::Xamarin.Forms.BindableProperty.Create("ConnectionErrorMessage", typeof(string), typeof(global::BatMobile.SDK.Controls.LoadingImage), DEFAULTERRORMESSAGE, global::Xamarin.Forms.BindingMode.OneWay, null, null, null, null, null);
        public static readonly global::Xamarin.Forms.BindableProperty LoaderColorProperty = global::Xamarin.Forms.BindableProperty.Create("LoaderColor", typeof(global::Xamarin.Forms.Color), typeof(global::BatMobile.SDK.Controls.LoadingImage), global::Xamarin.Forms.Color.LightGray, global::Xamarin.Forms.BindingMode.OneWay, null, null, null, null, null);
    }
}
