/*
 * A ContentView shows one view built from ItemTemplate with Item as its binding context. A change
 * to Item or ItemTemplate, or becoming visible while empty, calls BuildItem, which builds only
 * while the control is visible and has no content. With AsyncLoading, a grey placeholder frame
 * appears first, and the view is then created on a worker thread. At most five of these creations
 * run at once across all instances, gated by the static _test semaphore. All instances share the
 * static cancellation source, and CancelCurrentBuilds cancels the builds still waiting for a slot
 * and replaces that source.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SolbeRia.XForms.SDK.Controls
{
    /// <summary>
    /// Control that has template defined via <see cref="ItemTemplateProperty"/> and is creating controls via this template. 
    /// This Control has only 1 child (other properties aside).
    /// 
    /// -!IMPORTANT CANCELLATION IS APP WIDE! If you want different cancellation, recreate class.-
    /// <see cref="CancelCurrentBuilds"/>
    /// </summary>
    public class TemplatedControl : ContentView
    {
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(
            nameof(ItemTemplate),
            typeof(DataTemplate),
            typeof(TemplatedControl),
            propertyChanged: ItemTemplateChanged);

        public static readonly BindableProperty ItemProperty = BindableProperty.Create(
            nameof(Item),
            typeof(object),
            typeof(TemplatedControl),
            propertyChanged:SourceChanged);

        public static readonly BindableProperty AsyncLoadingProperty = BindableProperty.Create(
            nameof(AsyncLoading),
            typeof(bool),
            typeof(TemplatedControl),
            false);

        /// <summary>
        /// Receives Item and returns the placeholder height. When the delegate is missing or
        /// returns null, the height is 40.
        /// </summary>
        public static readonly BindableProperty GetSkeletonLoaderHeightDelegateProperty = BindableProperty.Create(
            nameof(GetSkeletonLoaderHeightDelegate),
            typeof(Func<object, double?>),
            typeof(TemplatedControl));

        private static readonly double _defaultSkeletonLoaderHeight = 40;

        /// <summary>
        /// Each build captures the token current when it starts, so a cancel affects only builds
        /// that hold the old token.
        /// </summary>
        private static CancellationTokenSource _cts = new CancellationTokenSource();

        public Func<object, double?> GetSkeletonLoaderHeightDelegate
        {
            get => (Func<object, double?>)GetValue(GetSkeletonLoaderHeightDelegateProperty);
            set => SetValue(GetSkeletonLoaderHeightDelegateProperty, value);
        }

        /// <summary>
        /// Because Content must be null, a new Item or template does not replace a view that has
        /// already been built.
        /// </summary>
        private bool CanBuild => IsVisible && Content == null;

        public bool AsyncLoading
        {
            get => (bool)GetValue(AsyncLoadingProperty);
            set => SetValue(AsyncLoadingProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public object Item
        {
            get => GetValue(ItemProperty);
            set => SetValue(ItemProperty, value);
        }

        /// <summary>
        /// A plain CLR property, not bindable. After each build attempt it sets IsVisible according
        /// to whether Content is non-null.
        /// </summary>
        public bool HideOnNullContent { get; set; } = false;
        
        private static readonly SemaphoreSlim _test = new SemaphoreSlim(5, 5);
        
        private static async void ItemTemplateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as TemplatedControl;
            // Passes the app-wide token current at the time of the change.
            await control.BuildItem(_cts.Token);
        }
        
        private static async void SourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as TemplatedControl;
            await control.BuildItem(_cts.Token);
        }

        /// <summary>
        /// A selector resolves the template per item. A null template, or content that is not a
        /// View (a ViewCell included), throws.
        /// </summary>
        private static View CreateTemplateForItem(object item, DataTemplate itemTemplate)
        {
            if (itemTemplate is DataTemplateSelector selector)
                itemTemplate = selector.SelectTemplate(item, null);

            if (itemTemplate == null)
                throw new Exception("Cannot create control without template.");

            var content = itemTemplate.CreateContent() as View;

            if (content == null)
                throw new Exception("Built element from template is not a View.");

            content.BindingContext = item;

            return content;
        }

        /// <summary>
        /// Override of <see cref="BindableObject.OnPropertyChanged"/> to build the item when the control becomes visible without content
        /// </summary>
        protected override async void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if(propertyName == IsVisibleProperty.PropertyName && IsVisible && Content == null)
                await BuildItem(_cts.Token);
        }
        
        /// <summary>
        /// Method need to be awaited because of SemaphoreSlim 
        /// </summary> 
        protected async Task BuildItem(CancellationToken ct)
        {
            // A null Item clears Content whatever the visibility, and the HideOnNullContent step
            // is skipped.
            if (Item == null)
            {
                Content = null;
                return;
            }

            if (CanBuild)
            {
                try
                {
                    if (AsyncLoading)
                    {
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            var frame = new Frame
                            {
                                HeightRequest = GetSkeletonLoaderHeightDelegate?.Invoke(Item) ?? _defaultSkeletonLoaderHeight,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                BackgroundColor = Color.FromHex("#EDEDED"),
                                CornerRadius = 5,
                                Padding = 0
                            };

                            Content = frame;
                        });

                        // Cancellation is checked only after a slot is acquired, so a cancelled
                        // build releases that slot at once.
                        await _test.WaitAsync();

                        if (ct.IsCancellationRequested)
                        {
                            _test.Release();
                            return;
                        }

                        View template;
                        try
                        {
                            // The view is created on the thread pool, and the finally block frees
                            // the slot even when creation throws.
                            template = await Task.Run(() =>
                            {
                                return CreateTemplateForItem(Item, ItemTemplate);
                            });
                        }
                        finally
                        {
                            _test.Release();
                        }

                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            Content = template;
                        });
                    }
                    else
                    {
                        // Without AsyncLoading, the view is created on the main thread inside the
                        // queued action.
                        MainThread.BeginInvokeOnMainThread(() => Content = CreateTemplateForItem(Item, ItemTemplate));
                    }
                }
                catch
                {
                    Content = null;
                }
                finally
                {
                    if (HideOnNullContent)
                        IsVisible = Content != null;
                }
            }
        }
        
        /// <summary>
        /// Cancels build started by <see cref="BuildItem"/> which are awaiting on <see cref="_test"/> semaphore.
        /// -! APP WIDE! if you want control cancellation recreate class!-
        /// </summary> 
        public static void CancelCurrentBuilds()
        {
            // Cancels first, then installs a fresh source so that later builds get an uncancelled
            // token. Builds already past the semaphore check keep running.
            _cts?.Cancel();
            _cts = new CancellationTokenSource();
        }
    }
}
