using BatMobile.Wording;
using SolbeRia.XForms.SDK.Controls.Interactive;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;

namespace BatMobile.SDK.Controls.TabbedView
{
    /// <summary>
    /// Content of one tab. Subscribers receive swipe notifications only through OnSwipeChanged,
    /// which raises SwipeChanged with this item as sender.
    /// </summary>
    public class TabbedPageItem : ContentView, ISwipable
    {
        public event System.EventHandler<SwipeEventArgs> SwipeChanged;

        /// <summary>
        /// Gets or sets the tracking name.
        /// </summary>
        /// <value>The tracking name.</value>
        public string TrackingName
        {
            get { return (string)GetValue(TrackingNameProperty); }
            set { SetValue(TrackingNameProperty, value); }
        }

        /// <summary>
        /// If true tabbar title will be displayed in uppercase.
        /// </summary>
        /// <value><c>true</c> if upper; otherwise, <c>false</c>.</value>
        public bool UpperTitle
        {
            // Defaults to true, so titles are uppercased unless this is set to false.
            get { return (bool)GetValue(UpperTitleProperty); }
            set { SetValue(UpperTitleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the asynchronous command that will be executed when the item is selected.
        /// </summary>
        /// <value>The select command.</value>
        public MutexAsyncCommand SelectCommand
        {
            get { return (MutexAsyncCommand)GetValue(SelectCommandProperty); }
            set { SetValue(SelectCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the parameter of the command that will be executed when the item is selected.
        /// </summary>
        /// <value>The select command parameter.</value>
        public object SelectCommandParameter
        {
            get { return (object)GetValue(SelectCommandParameterProperty); }
            set { SetValue(SelectCommandParameterProperty, value); }
        }

        /// <summary>
        /// Gets or sets the tab title.
        /// </summary>
        /// <value>The tab title.</value>
        public string TabTitle
        {
            // Defaults to the noTitle wording. If set to null while UpperTitle is true,
            // FormattedTabTitle throws, because it calls ToUpper on the title. ToUpper uses the
            // current culture.
            get { return (string)GetValue(TabTitleProperty); }
            set { SetValue(TabTitleProperty, value); }
        }

        /// <summary>
        /// Plain field, not a bindable property. IsSelected raises PropertyChanged for bindings
        /// that read it, but it cannot be the target of a binding.
        /// </summary>
        private bool _isSelected;


        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        /// <value><c>true</c> if this instance is selected; otherwise, <c>false</c>.</value>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }

            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Gets the formatted tab title.
        ///
        /// Return the formatted title based on UpperTitle's value, either as is or into uppercase.
        /// </summary>
        /// <value>The formatted tab title.</value>
        public string FormattedTabTitle => UpperTitle ? TabTitle.ToUpper() : TabTitle;

        /// <summary>
        /// Tracking name of the tabbed item.
        ///
        /// By default, empty
        /// </summary>
        public static readonly BindableProperty TrackingNameProperty = BindableProperty.Create("TrackingName", typeof(string), typeof(TabbedPageItem), string.Empty);

        /// <summary>
        /// Select method.
        /// </summary>
        public static readonly BindableProperty SelectCommandProperty = BindableProperty.Create("SelectCommand", typeof(MutexAsyncCommand), typeof(TabbedPageItem));

        /// <summary>
        /// Gets or sets the Title's tabbed item
        /// 
        /// Default is NoTitle, theorically impossible to create a tabbed item without title
        /// </summary>
        public static readonly BindableProperty TabTitleProperty = BindableProperty.Create("TabTitle", typeof(string), typeof(TabbedPageItem), Wording.Skeleton.noTitle, propertyChanged: TitleChanged);

        /// <summary>
        /// Boolean wich indicates if tabbed item's title will be displayed in uppercase or not.
        ///
        /// By default, true
        /// </summary>
        public static readonly BindableProperty UpperTitleProperty = BindableProperty.Create("UpperTitle", typeof(bool), typeof(TabbedPageItem), true);

        /// <summary>
        /// Parameter to use on MutexAsyncCommand to execute SelectMethod.
        /// </summary>
        public static readonly BindableProperty SelectCommandParameterProperty = BindableProperty.Create("SelectCommandParameter", typeof(object), typeof(TabbedPageItem));

        /// <summary>
        /// Occures when Title changed.
        /// </summary>
        /// <param name="bindable"></param>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        private static void TitleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Only TabTitle registers this callback. A change to UpperTitle raises no
            // FormattedTabTitle notification.
            if (bindable is TabbedPageItem item)
            {
                item.OnPropertyChanged("FormattedTabTitle");
            }
        }

        /// <summary>
        /// Occures when Swipe New or Old child NavigationPage
        /// </summary>
        /// <param name="e"></param>
        public void OnSwipeChanged(SwipeEventArgs e) => SwipeChanged?.Invoke(this, e);

    }
}
