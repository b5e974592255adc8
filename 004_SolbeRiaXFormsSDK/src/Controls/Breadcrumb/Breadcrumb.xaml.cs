/*
 * Provides a breadcrumb view whose trail comes from a bindable Levels collection and whose
 * navigation is exposed as two bindable commands. The last item of Levels is treated as the
 * current level, and no item at all means the root is current. When Levels is replaced or an
 * observable collection changes, the control re-raises change notifications for CurrentLevel and
 * CurrentLevelIsRoot so bindings refresh. Scroll events recompute two gradient flags that show
 * whether the trail extends past the left or right edge. Adding a child to the trail's layout
 * scrolls it to the far end.
 */
using SolbeRia.XForms.SDK.Behaviors;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;

namespace SolbeRia.XForms.SDK.Controls.Breadcrumb
{
    public partial class Breadcrumb : ContentView
    {
        public static readonly BindableProperty JumpToRootCommandProperty =
            BindableProperty.Create(nameof(JumpToRootCommand),
                                    typeof(ICommand),
                                    typeof(Breadcrumb));

        public ICommand JumpToRootCommand
        {
            get => (ICommand)this.GetValue(JumpToRootCommandProperty);
            set => this.SetValue(JumpToRootCommandProperty, value);
        }

        public static readonly BindableProperty JumpToLevelCommandProperty =
            BindableProperty.Create(nameof(JumpToLevelCommand),
                                    typeof(ICommand),
                                    typeof(Breadcrumb));

        public ICommand JumpToLevelCommand
        {
            get => (ICommand)this.GetValue(JumpToLevelCommandProperty);
            set => this.SetValue(JumpToLevelCommandProperty, value);
        }

        public static readonly BindableProperty LevelsProperty =
            BindableProperty.Create(nameof(Levels),
                                    typeof(Collection<BreadcrumbLevel>),
                                    typeof(Breadcrumb),
                                    defaultValue: null,
                                    defaultBindingMode: BindingMode.OneWay,
                                    propertyChanged: LevelsChanged);

        public Collection<BreadcrumbLevel> Levels
        {
            get => (Collection<BreadcrumbLevel>)this.GetValue(LevelsProperty);
            set => this.SetValue(LevelsProperty, value);
        }

        public bool DisplayBreadcrumbsLeftScrollGradient
        {
            get
            {
                return this._displayBreadcrumbsLeftScrollGradient;
            }
            set
            {
                this._displayBreadcrumbsLeftScrollGradient = value;
                this.OnPropertyChanged(nameof(DisplayBreadcrumbsLeftScrollGradient));
            }
        }

        public bool DisplayBreadcrumbsRightScrollGradient
        {
            get
            {
                return this._displayBreadcrumbsRightScrollGradient;
            }
            set
            {
                this._displayBreadcrumbsRightScrollGradient = value;
                this.OnPropertyChanged(nameof(DisplayBreadcrumbsRightScrollGradient));
            }
        }

        /// <summary>
        /// Yields null when Levels is null or empty, because LastOrDefault returns null for an
        /// empty sequence.
        /// </summary>
        public BreadcrumbLevel CurrentLevel
        {
            get
            {
                return this.Levels?.LastOrDefault();
            }
        }

        /// <summary>
        /// True for a null or empty Levels, so root status is derived entirely from CurrentLevel.
        /// </summary>
        public bool CurrentLevelIsRoot
        {
            get
            {
                return this.CurrentLevel == null;
            }
        }

        public Breadcrumb()
        {
            InitializeComponent();
        }

        private bool _displayBreadcrumbsLeftScrollGradient;
        private bool _displayBreadcrumbsRightScrollGradient;

        /// <summary>
        /// Runs on every assignment of Levels and moves the change subscription from the old
        /// collection to the new one. Without the unsubscribe, a replaced collection would keep
        /// raising notifications on this control.
        /// </summary>
        private static void LevelsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is Breadcrumb breadcrumb)
            {
                if (oldValue != null && oldValue is INotifyCollectionChanged oldNotifyCollectionChanged)
                {
                    oldNotifyCollectionChanged.CollectionChanged -= breadcrumb.OnCollectionChanged;
                }
                if (newValue != null && newValue is INotifyCollectionChanged newNotifyCollectionChanged)
                {
                    newNotifyCollectionChanged.CollectionChanged += breadcrumb.OnCollectionChanged;
                }
                // Raised even when the new value is not observable, so a plain collection still
                // updates bindings once when assigned.
                breadcrumb.OnPropertyChanged(nameof(CurrentLevel));
                breadcrumb.OnPropertyChanged(nameof(CurrentLevelIsRoot));
            }
        }

        /// <summary>
        /// Any kind of collection change re-raises both derived properties. Neither value is
        /// cached, so bindings simply read the new last item.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.OnPropertyChanged(nameof(CurrentLevel));
            this.OnPropertyChanged(nameof(CurrentLevelIsRoot));
        }

        private void OnBreadcrumbsScrollScrolled(object sender, ScrolledEventArgs e)
        {
            UpdateBreadcrumbsScrollInidcatorsVisibilities();
        }

        /// <summary>
        /// The left flag allows a 5-unit tolerance, so a nearly unscrolled trail shows no left
        /// gradient.
        /// </summary>
        private void UpdateBreadcrumbsScrollInidcatorsVisibilities()
        {
            DisplayBreadcrumbsLeftScrollGradient = this.breadcrumbsScroll.ScrollX > 5;
            // With ScrollX 100, Width 300 and content 500 wide, 400 < 480 gives true. With ScrollX
            // 190, 490 is not below 480, so within 20 units of the end the right gradient hides.
            DisplayBreadcrumbsRightScrollGradient = this.breadcrumbsScroll.ScrollX + this.breadcrumbsScroll.Width < this.breadcrumbsScroll.ContentSize.Width - 20;
        }

        /// <summary>
        /// Scrolls the trail to its end without animation, so the newest crumb is in view.
        /// </summary>
        private async void StackLayout_ChildAdded(object sender, ElementEventArgs e)
        {
            // Yields once before ContentSize.Width is read, so the target is read after the
            // current handler has returned.
            await Task.Delay(1);
            await this.breadcrumbsScroll.ScrollToAsync(this.breadcrumbsScroll.ContentSize.Width, 0, false);
        }
    }
}
